/*
 * Menu tree node; GetFullNumber joins ancestor numbers with dots from the top down, so floor 2
 * under part 12 yields "12.2".
 */
namespace Qualeria.Calculation.Common.Menu
{
    public class MenuItem : MenuItemBase<MenuItem>
    {
        public MenuItem()
        { }

        public MenuItem(string name, string number) : base(name, number)
        { }

        public string GetFullNumber()
        {
            if (Parent == null)
            {
                return Number;
            }
            return Parent.GetFullNumber()+"."+ Number;
        }
    }
}
