/*
 * A ListBox whose child content in XAML fills Items; its default style is looked up by its own
 * type, and its item container styles target NavItem.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace WPF.Navigation
{
    [ContentProperty("Items")]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(NavItem))]
    public class NavBox : ListBox
    {
        static NavBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (NavBox), new FrameworkPropertyMetadata(typeof (NavBox)));
        }
    }
}
