/*
 * The header strip of a dialog: a bold title, a description under it and an icon on the right.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPF.Controls.Headers
{
    public partial class DefaultHeaderControl : UserControl
    {
        /// <summary>
        /// Each property is registered under the same name as its wrapper below, with a default of
        /// null, so the title, description and icon stay null until a value is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DefaultHeaderControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty Description1Property =
            DependencyProperty.Register("Description1", typeof(string), typeof(DefaultHeaderControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(DefaultHeaderControl), new UIPropertyMetadata(null));

        public DefaultHeaderControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. Bindings and styles set values
        /// through the registered properties directly, so logic added here would not run for them.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Description1
        {
            get { return (string)GetValue(Description1Property); }
            set { SetValue(Description1Property, value); }
        }

        /// <summary>
        /// Any ImageSource fits, for example a BitmapImage or a DrawingImage.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
