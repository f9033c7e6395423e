/*
 * Moves keyboard focus away when Return is pressed, trying the element below first, then to the
 * left, then to the right. It marks the key as handled so the box does nothing more with it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace WPF
{
    public class EnterAcceptedTextBox : ClickSelectTextBox
    {
        public EnterAcceptedTextBox()
        {
            KeyDown += OnKeyDown;
        }

        void OnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Return)
            {
                // Only a Return whose original source is itself an EnterAcceptedTextBox moves
                // focus; any other source leaves the key unhandled.
                var edt = keyEventArgs.OriginalSource as EnterAcceptedTextBox;
                if (edt != null)
                {
                    var tRequest = new TraversalRequest( FocusNavigationDirection.Down );
                    if (!edt.MoveFocus(tRequest))
                    {
                        tRequest = new TraversalRequest( FocusNavigationDirection.Left );
                    }
                    if (!edt.MoveFocus(tRequest))
                    {
                        tRequest = new TraversalRequest( FocusNavigationDirection.Right);
                    }
                    edt.MoveFocus(tRequest);
                    keyEventArgs.Handled = true;
                }
            }
        }
    }
}
