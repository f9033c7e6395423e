/*
 * Number text box that selects all its text when it gets keyboard focus or is double-clicked,
 * instead of placing the caret where the first click lands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPF
{
	[Obsolete("Use TextInputHelper.HasClickSelection=\"True\" instead.")]
	public class ClickSelectNumberTextBox : NumberTextBox
	{
		public ClickSelectNumberTextBox()
		{
			// The final argument true makes these handlers run even for events that inner parts of
			// the control have already marked handled.
			AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
			AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectTextBoxContents), true);
			AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectTextBoxContents), true);
		}

		private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
		{
			// Walks up the visual tree from the clicked element to the nearest TextBox; a click
			// outside any TextBox is left alone.
			DependencyObject parent = e.OriginalSource as UIElement;
			while (parent != null && !(parent is System.Windows.Controls.TextBox))
			{
				parent = VisualTreeHelper.GetParent(parent);
			}

			if (parent != null)
			{
				var textBox = (System.Windows.Controls.TextBox)parent;
				if (!textBox.IsKeyboardFocusWithin)
				{

					// If the text box is not yet focused, give it the focus and
					// stop further processing of this click event.
					e.Handled = true;
					textBox.Focus();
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
