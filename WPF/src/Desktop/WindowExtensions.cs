/*
 * Window helpers for dialogs: the application's active window (the owner of a new dialog),
 * running a function on a window's own thread, and whether a window is shown modally.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Qualeria.Utilities.Desktop
{
    public static class WindowExtensions
    {
        /// <summary>
        /// The window of the application that has the focus, else its main window. Callable from
        /// any thread.
        /// </summary>
        public static Window GetActiveWindow(this Application application)
        {
            Func<Window> find = () => application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;
            return application.CheckAccess() ? find() : application.Dispatcher.Invoke(find);
        }

        /// <summary>
        /// Runs the function on the window's thread and returns its result, e.g.
        /// owner.ExecuteThreadSafeAction(dialog.ShowDialog).
        /// </summary>
        public static T ExecuteThreadSafeAction<T>(this Window window, Func<T> action)
        {
            return window.CheckAccess() ? action() : window.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// True while the window is shown through ShowDialog, i.e. when DialogResult may be set.
        /// </summary>
        public static bool IsModal(this Window window)
        {
            FieldInfo showingAsDialog = typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);
            return showingAsDialog != null && (bool)showingAsDialog.GetValue(window);
        }
    }
}
