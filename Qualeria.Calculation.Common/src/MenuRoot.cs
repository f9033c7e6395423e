/*
 * Concrete menu root: MenuRootBase specialized to MenuItem, adding nothing.
 */
namespace Qualeria.Calculation.Common
{
    public class MenuRoot : MenuRootBase<MenuItem>
    {
        #region Constructors

        public MenuRoot()
           : base()
        {
        }

        #endregion
    }
}
