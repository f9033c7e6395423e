/*
 * Concrete menu item: MenuItemBase closed over itself, adding nothing.
 */
namespace Qualeria.Calculation.Common
{
    public class MenuItem : MenuItemBase<MenuItem>
    {
        #region Constructors

        public MenuItem()
            : base()
        {
        }

        #endregion
    }
}
