/*
 * Hosts a navigation panel that is either pinned in the layout or floats in a popup, and closes
 * the floating popup when the mouse leaves it or the window changes. OnApplyTemplate reads named
 * parts and a view-model resource from the template. It then hands the view model a callback, so a
 * change of pin state moves the shared "_main" presenter between the pinned host and the popup's
 * child. Mouse-leave handlers wait half a second before checking hover again, and window size,
 * location and focus events clear IsOpen. The handlers read fields that OnApplyTemplate sets, so
 * they depend on it having run first.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WPF.Navigation
{
    public class PinControl : ContentControl
    {
        private NavViewModel _viewModel;
        private FrameworkElement _nav;
        private Popup _popupContent;
        private ContentControl _pinedContent;
        private Window _window;

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(PinControl));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        static PinControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PinControl), new FrameworkPropertyMetadata(typeof(PinControl)));
        }

        public PinControl()
        {
            Loaded += (s, e) => AttachWindow();
            Unloaded += (s, e) => DetachWindow();
        }

        private void AttachWindow()
        {
            DetachWindow();
            _window = UIHelper.FindVisualParent<Window>(this);
            if (_window != null)
            {
                _window.SizeChanged += CloseNav;
                _window.LocationChanged += CloseNav;
                _window.Deactivated += CloseNav;
            }
        }

        private void DetachWindow()
        {
            if (_window != null)
            {
                _window.SizeChanged -= CloseNav;
                _window.LocationChanged -= CloseNav;
                _window.Deactivated -= CloseNav;
                _window = null;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The view model comes from the template's resources rather than from DataContext; the
            // callback below lets it move the content when the pin state changes.
            _viewModel = (NavViewModel)Template.Resources["viewModel"];
            if (_viewModel != null)
            {
                _viewModel.UpdateTabVisualParent = UpdateTabVisualParent;
            }

            _nav = (FrameworkElement)Template.FindName("_nav", this);
            _pinedContent = (ContentControl)Template.FindName("_pinedContent", this);

            var ff = (FrameworkElement)Template.FindName("_pinedContent", this);
            if (ff != null)
            {
                ff.MouseLeave += ElementOnMouseLeave;
            }
            
            _popupContent = (Popup)Template.FindName("_popupContent", this);
            if (_popupContent != null)
            {
                _popupContent.MouseLeave += ElementOnMouseLeave;
            }

            AttachWindow();
        }

        private void UpdateTabVisualParent(bool isPined)
        {
            // Only one presenter exists, so it is cleared from its old host before being set on
            // the new one, because an element can have just one logical parent.
            var main = (ContentPresenter)Template.FindName("_main", this);
            var popup = (ContentControl)_popupContent.Child;

            if (isPined)
            {
                popup.Content = null;
                _pinedContent.Content = main;
            }
            else
            {
                _pinedContent.Content = null;
                popup.Content = main;
            }

            InvalidateVisual();
            UpdateLayout();
        }
        private async void ElementOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            // The delay runs on a pool thread while the await frees the UI thread. Execution then
            // resumes on the UI thread, so moving from the panel into the popup within 500 ms
            // leaves it open.
            await Task.Run(() => { System.Threading.Thread.Sleep(500); });
            if (!_viewModel.IsPined && _viewModel.IsOpen && !_nav.IsMouseOver && !_popupContent.IsMouseOver)
            {
                _viewModel.IsOpen = false;
            }
        }
        /// <summary>
        /// Shared by SizeChanged, LocationChanged and Deactivated; it clears IsOpen whenever it is
        /// set, without checking IsPined.
        /// </summary>
        private void CloseNav(object sender, EventArgs eventArgs)
        {
            if (_viewModel.IsOpen)
            {
                _viewModel.IsOpen = false;
            }
        }
    }

    public class NavItem : ListBoxItem
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(NavItem));
        /// <summary>
        /// Data holds a Geometry that the item's style can draw as the entry's icon.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(System.Windows.Media.Geometry), typeof(NavItem));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public System.Windows.Media.Geometry Data
        {
            get { return (System.Windows.Media.Geometry)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        static NavItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (NavItem), new FrameworkPropertyMetadata(typeof (NavItem)));
        }
    }
}
