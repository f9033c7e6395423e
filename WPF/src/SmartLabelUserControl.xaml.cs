/*
 * Holds a caption, a value and a width for that value as string dependency properties, so markup,
 * styles and bindings can set them and the control's XAML can read them. A property that is never
 * set returns the default from its metadata.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
    public partial class SmartLabelUserControl : UserControl
    {
        public SmartLabelUserControl()
        {
            // Loads the control's XAML markup, which must happen before any named element in it
            // exists.
            InitializeComponent();
        }

        /// <summary>
        /// When unset, LabelText reads "Not Set". Bindings and styles write this dependency
        /// property directly, without going through the wrapper below.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty = 
            DependencyProperty.Register("LabelText", typeof(string), typeof(SmartLabelUserControl), 
                new UIPropertyMetadata("Not Set"));

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public static readonly DependencyProperty SumTextProperty = 
            DependencyProperty.Register("SumText", typeof(string), typeof(SmartLabelUserControl), 
                new UIPropertyMetadata("0"));

        public string SumText
        {
            get { return (string)GetValue(SumTextProperty); }
            set { SetValue(SumTextProperty, value); }
        }

        /// <summary>
        /// Stored as a string rather than a number, so both "Auto" and a figure such as "80" fit in
        /// the one property.
        /// </summary>
        public static readonly DependencyProperty SumTextWidthProperty = 
            DependencyProperty.Register("SumTextWidth", typeof(string), typeof(SmartLabelUserControl), 
                new UIPropertyMetadata("Auto"));

        public string SumTextWidth
        {
            get { return (string)GetValue(SumTextWidthProperty); }
            set { SetValue(SumTextWidthProperty, value); }
        }
    }
}
