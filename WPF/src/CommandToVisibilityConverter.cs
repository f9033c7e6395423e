/*
 * Decides an element's visibility from a bound command. It asks the command whether it can run at
 * the moment the binding converts. It does not listen for CanExecuteChanged, so the result only
 * changes when the binding itself re-evaluates.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace WPF
{
    /// <summary>
    /// Converts a command to a Visibility: visible when the command can execute (or the value is not a command),
    /// collapsed when the value is null or the command cannot execute. The parameter 'True' inverts the result.
    /// </summary>
    public class CommandToVisibilityConverter : IValueConverter
    {
        public CommandToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the text "True" inverts the result. A boolean true parameter also inverts,
            // because its ToString is "True", but the lowercase string "true" does not.
            bool inverted = (parameter != null && parameter.ToString() == "True");
            Visibility visibleVisibility = inverted ? Visibility.Collapsed : Visibility.Visible;
            Visibility collapsedVisibility = inverted ? Visibility.Visible : Visibility.Collapsed;
            if (value == null)
            {
                return collapsedVisibility;
            }
            else if (value is ICommand)
            {
                // CanExecute is called with a null argument, so a command whose answer depends on
                // its parameter sees none here.
                return (((ICommand)value).CanExecute(null)) ? visibleVisibility : collapsedVisibility;
            }
            return visibleVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
