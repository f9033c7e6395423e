/*
 * Mirrors the other label control with a title, a value and a width for the value, each a string
 * dependency property with its own default. The value property is registered and wrapped as
 * GiraffText, while its static field is named TextProperty.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPF

{
    public partial class SmartSumLabelUserControl : UserControl
    {
        public SmartSumLabelUserControl()
        {
            // Builds the element tree from the XAML markup before the control is used.
            InitializeComponent();
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(SmartSumLabelUserControl),
            new UIPropertyMetadata("notSet"));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Bindings and XAML find the property by its registered name "GiraffText", so the name
        /// string and the wrapper's name must change together.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "GiraffText",
                typeof(string),
                typeof(SmartSumLabelUserControl),
                new UIPropertyMetadata("0")
                );

        public string GiraffText
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextWidthProperty =
            DependencyProperty.Register(
            "TextWidth",
            typeof(string),
            typeof(SmartSumLabelUserControl),
            new UIPropertyMetadata("notSet"));

        public string TextWidth
        {
            get { return (string)GetValue(TextWidthProperty); }
            set { SetValue(TextWidthProperty, value); }
        }
    }
}
