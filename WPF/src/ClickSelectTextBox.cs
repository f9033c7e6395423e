/*
 * Text box that selects all its text on keyboard focus or double-click. The first click on an
 * unfocused box only focuses it, so that click's caret placement does not undo the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPF
{
	[Obsolete("Use TextInputHelper.HasClickSelection=\"True\" instead.")]
	public class ClickSelectTextBox : System.Windows.Controls.TextBox
	{
		public ClickSelectTextBox()
		{
			// Registered with handledEventsToo set to true, so the handlers still run when inner
			// parts of the template have handled the event.
			AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
			AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectTextBoxContents), true);
			AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectTextBoxContents), true);
		}

		private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
		{
			var parentText = WPF.UIHelper.FindVisualParent<System.Windows.Controls.TextBox>(e.OriginalSource as UIElement);

			if (parentText != null)
			{
				if (!parentText.IsKeyboardFocusWithin)
				{

					// If the text box is not yet focused, give it the focus and
					// stop further processing of this click event.
					e.Handled = true;
					parentText.Focus();
				}
			}
		}

		private static void SelectTextBoxContents(object sender, RoutedEventArgs e)
		{
			var tb = e.OriginalSource as System.Windows.Controls.TextBox;
			if (tb != null)
			{
				tb.SelectAll();
			}
		}
	}
}
