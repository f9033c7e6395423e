/*
 * A warning row: shows Message on a yellow band, e.g. why signing in failed.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPF.Controls.Errors
{
    public partial class WarningControl : UserControl
    {
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(WarningControl), new UIPropertyMetadata(null));

        public WarningControl()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
    }
}
