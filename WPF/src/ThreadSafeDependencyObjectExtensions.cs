/*
 * Reads and writes dependency properties from any thread: on the object's own thread the value is
 * read or written directly, from another thread the call is marshalled through the object's
 * Dispatcher and waits for it.
 */
using System.Windows;

namespace WPF
{
    public static class ThreadSafeDependencyObjectExtensions
    {
        public static T GetThreadSafeValue<T>(this DependencyObject source, DependencyProperty property)
        {
            if (source.CheckAccess())
            {
                return (T)source.GetValue(property);
            }

            return source.Dispatcher.Invoke(() => (T)source.GetValue(property));
        }

        public static void SetThreadSafeValue<T>(this DependencyObject source, DependencyProperty property, T value)
        {
            if (source.CheckAccess())
            {
                source.SetValue(property, value);
            }
            else
            {
                source.Dispatcher.Invoke(() => source.SetValue(property, value));
            }
        }
    }
}
