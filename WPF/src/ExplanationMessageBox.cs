/*
 * A question window that explains each answer: under a header and a sub-header it lists one large
 * button per option, each with an optional icon, a bold caption and an explanation. Clicking an
 * option closes the window and ShowDialog returns the value that option carries; closing the
 * window any other way returns the default value given to the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WPF.Controls.Headers;

namespace WPF
{
    public class ExplanationMessageBox<T> : Window
    {
        private readonly StackPanel _options = new StackPanel() { Margin = new Thickness(12) };
        private readonly T _defaultValue;
        private T _result;

        public ExplanationMessageBox(string header, string subHeader, T defaultValue)
        {
            _defaultValue = defaultValue;

            var top = new DefaultHeaderControl() { Title = header, Description1 = subHeader };
            DockPanel.SetDock(top, Dock.Top);
            var panel = new DockPanel();
            panel.Children.Add(top);
            panel.Children.Add(_options);
            Content = panel;

            Title = header;
            Width = 450;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            UIHelper.SetStandardIcon(this);
        }

        /// <summary>
        /// Adds an option below the earlier ones; imageUri may be null for an option without an icon.
        /// </summary>
        public void AddOption(string header, string text, string imageUri, T value)
        {
            var captions = new StackPanel();
            captions.Children.Add(new TextBlock() { Text = header, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            captions.Children.Add(new TextBlock() { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 0) });

            var content = new DockPanel();
            if (!string.IsNullOrEmpty(imageUri))
            {
                var image = new Image() { Width = 32, Height = 32, Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Top };
                try
                {
                    image.Source = new BitmapImage(new Uri(imageUri, UriKind.RelativeOrAbsolute));
                }
                catch
                {
                    // A missing icon leaves the option without one.
                }
                DockPanel.SetDock(image, Dock.Left);
                content.Children.Add(image);
            }
            content.Children.Add(captions);

            var button = new Button()
            {
                Content = content,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(8),
                Margin = new Thickness(0, 0, 0, 8)
            };
            button.Click += (s, e) =>
            {
                _result = value;
                DialogResult = true;
            };
            _options.Children.Add(button);
        }

        /// <summary>
        /// Shows the window modally and returns the chosen option's value, or the default value.
        /// </summary>
        public new T ShowDialog()
        {
            _result = _defaultValue;
            base.ShowDialog();
            return _result;
        }
    }
}
