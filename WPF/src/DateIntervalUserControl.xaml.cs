/*
 * Wraps two date pickers as a start and end date chooser. Each picker change is re-raised as this
 * control's own event; a change of FromDate or ToDate signals that the computed span changed.
 * Callers check the range on demand with ValidateFromAndToDate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
    public partial class DateIntervalUserControl : StandardAccessRightBaseUserControl
    {
        #region Properties
        public DateTime? FromDate
        {
            get { return (DateTime?)GetValue(FromDateProperty); }
            set { SetValue(FromDateProperty, value); }
        }

        public static readonly DependencyProperty FromDateProperty =
            DependencyProperty.Register(
                nameof(FromDate),
                typeof(DateTime?),
                typeof(DateIntervalUserControl),
                new UIPropertyMetadata(null, OnDateChanged)
            );

        public DateTime? ToDate
        {
            get { return (DateTime?)GetValue(ToDateProperty); }
            set { SetValue(ToDateProperty, value); }
        }

        public static readonly DependencyProperty ToDateProperty =
            DependencyProperty.Register(
                nameof(ToDate),
                typeof(DateTime?),
                typeof(DateIntervalUserControl),
                new UIPropertyMetadata(null, OnDateChanged)
            );

        /// <summary>
        /// Computed from FromDate and ToDate, not from the pickers, and null if either is null. For
        /// ToDate 10 March and FromDate 3 March it gives 7 days; a FromDate after ToDate gives a
        /// negative span.
        /// </summary>
        public TimeSpan? TimeSpan
        {
            get
            {
                if(ToDate != null)
                    if(FromDate != null)
                        return ToDate.Value - FromDate.Value;

                return null;
            }
        }

        /// <summary>
        /// TimeSpan has no backing property, so bindings learn that it changed from here, once
        /// FromDate or ToDate holds the new date.
        /// </summary>
        private static void OnDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateIntervalUserControl)d).SendPropertyChanged("TimeSpan");
        }
        #endregion

        /// <summary>
        /// Both events start with an empty delegate, so the handlers below can raise them without a
        /// null check.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectedFromDateChanged = delegate { };
        public event EventHandler<SelectionChangedEventArgs> SelectedToDateChanged = delegate { };

        public DateIntervalUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the pickers directly and checks the start first; a missing date moves focus to its
        /// picker before returning false. Equal dates pass, since only a start later than the end
        /// fails.
        /// </summary>
        public bool ValidateFromAndToDate()
        {
            if (_fromDateDatePicker.SelectedDate == null)
            {
                _fromDateDatePicker.Focus();
                return false;
            }

            if (_toDateDatePicker.SelectedDate == null)
            {
                _toDateDatePicker.Focus();
                return false;
            }

            if (_fromDateDatePicker.SelectedDate > _toDateDatePicker.SelectedDate)
                return false;

            return true;
        }

        private void _fromDateDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedFromDateChanged(this, e);
        }

        private void _toDateDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedToDateChanged(this, e);
        }
    }
}
