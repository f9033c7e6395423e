/*
 * Registers mouse and focus handlers on TextBox, ComboBox and PasswordBox elements when the
 * attached HasClickSelection property changes; other element types get nothing. A first click on
 * an unfocused control is swallowed and turned into a focus request, the keyboard focus event that
 * follows selects the whole text, and later clicks pass through so the caret can be placed
 * normally.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPF
{
    // Attached behavior that lets TextBoxes, editable ComboBoxes and PasswordBoxes
    // take focus on the first mouse click and select their whole content when they
    // get keyboard focus or are double-clicked.
    public static class TextInputHelper
    {
        #region Dependency Property
        public static readonly DependencyProperty HasClickSelectionProperty = DependencyProperty.RegisterAttached("HasClickSelection", typeof(bool), typeof(TextInputHelper),
            new PropertyMetadata(false, new PropertyChangedCallback(HasClickSelection_PropertyChangedCallback)));
        #endregion

        #region Public static methods
        public static bool GetHasClickSelection(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasClickSelectionProperty);
        }
        public static void SetHasClickSelection(DependencyObject obj, bool value)
        {
            obj.SetValue(HasClickSelectionProperty, value);
        }
        #endregion

        #region Private static methods
        private static void HasClickSelection_PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is TextBox)
            {
                SetHandlers((UIElement)dependencyObject);
            }
            else if (dependencyObject is ComboBox)
            {
                SetHandlers((UIElement)dependencyObject);
            }
            else if (dependencyObject is PasswordBox)
            {
                SetHandlers((UIElement)dependencyObject);
            }
        }
        private static void SetHandlers(UIElement targetElement)
        {
            targetElement.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton));
            targetElement.RemoveHandler(UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(SelectTextBoxContents));
            targetElement.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(SelectTextBoxContents));
            if (!GetHasClickSelection(targetElement))
                return;
            // Passing true makes the handlers run even when the control's own inner parts have
            // already handled the event.
            targetElement.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            targetElement.AddHandler(UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(SelectTextBoxContents), true);
            targetElement.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(SelectTextBoxContents), true);
        }
        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // The click usually lands on an inner element of the control's template, so the
            // enclosing control of the sender's type is looked up above it.
            UIElement userControl = e.OriginalSource as UIElement;
            if (sender is TextBox)
            {
                userControl = UIHelper.FindVisualParent<TextBox>(userControl);
            }
            else if (sender is ComboBox)
            {
                userControl = UIHelper.FindVisualParent<ComboBox>(userControl);
            }
            else if (sender is PasswordBox)
            {
                userControl = UIHelper.FindVisualParent<PasswordBox>(userControl);
            }

            // Once the control already holds keyboard focus the click is left alone, so clicking
            // inside focused text places the caret instead of selecting everything again.
            if (userControl != null && !userControl.IsKeyboardFocusWithin)
            {
                e.Handled = true;  // Always handle event
                userControl.Focus();  // Gives us a chance to select when the control gets Keyboard focus
            }
        }
        private static void SelectTextBoxContents(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            // Only select text in a ComboBox if it's editable
            if (comboBox != null && !comboBox.IsEditable)
                return;

            // The original source is checked rather than the sender, so an inner TextBox, as in an
            // editable ComboBox, is selected when it is the element that raised the event.
            TextBox tb = e.OriginalSource as TextBox;
            if (tb != null) tb.SelectAll();

            PasswordBox pb = e.OriginalSource as PasswordBox;
            if (pb != null) pb.SelectAll();
        }
        #endregion
    }
}
