/*
 * Shows a small modal calendar window that returns the date the user clicks, and sets the hint
 * text shown in an empty DatePicker by finding the inner text box in its visual tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WPF
{
    public class DatePickerHelper
    {
        public static DateTime? SelectDateDialog()
        {
            return SelectDateDialog(null);
        }

        /// <summary>
        /// The window closes itself once a single date is selected; the local flag tells that apart
        /// from closing it any other way, which returns null. The start date, or today, is set
        /// before the handler is attached, so that preselection does not close the window.
        /// </summary>
        public static DateTime? SelectDateDialog(DateTime? start)
        {
            var win = new Window();
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.WindowStyle = WindowStyle.ToolWindow;
            win.SizeToContent = SizeToContent.WidthAndHeight;

            bool select = false;

            var cal = new Calendar();
            cal.FirstDayOfWeek = DayOfWeek.Monday;
            cal.SelectedDate = start ?? DateTime.Today;
            cal.SelectionMode = CalendarSelectionMode.SingleDate;
            win.Content = cal;

            cal.SelectedDatesChanged += (s, e) =>
            {
                if (e.AddedItems != null && e.AddedItems.Count == 1)
                {
                    select = true;
                    win.DialogResult = true;
                    return;
                }
                select = false;
            };

            win.ShowDialog();
            if (select)
            {
                return cal.SelectedDate;
            }
            return null;
        }

        /// <summary>
        /// Works only after the DatePicker's template has been applied; before that no
        /// DatePickerTextBox is found and nothing changes.
        /// </summary>
        public static void SetDatePickerWatermark( DatePicker dp )
        {
            var child = GetChildOfType<DatePickerTextBox>( dp );
            if ( child != null )
            {
                ContentControl watermark = child.Template.FindName( "PART_Watermark", child ) as ContentControl;
                watermark.Content = Localization.LocalizationResourceFactory.Get( "SelectADate" );
            }
        }

        static T GetChildOfType<T>( DependencyObject depObj ) where T : DependencyObject
        {
            if ( depObj == null ) return null;

            for ( int i = 0; i < VisualTreeHelper.GetChildrenCount( depObj ); i++ )
            {
                var child = VisualTreeHelper.GetChild( depObj, i ) ;
                var result = (child as T) ?? GetChildOfType<T>( child );
                if ( result != null ) return result;
            }
            return null;
        }
    }
}
