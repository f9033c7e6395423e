/*
 * Turns a nullable start and end moment into two second counts that drive a progress bar: the span
 * from start to end becomes its maximum, and the time since the start becomes its value. Both
 * counts are computed when read, so the control announces them through PropertyChanged whenever
 * either moment changes, and that makes the bindings read them again. The style and the display
 * templates are plain dependency properties held for the view.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
    /// <summary>
    /// Interaction logic for TimeLineStatusUserControl.xaml
    /// </summary>
    public partial class TimeLineStatusUserControl : UserControl, INotifyPropertyChanged
    {
		public TimeLineStatusUserControl()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The inner progress bar takes this style through an element binding; null, the default,
        /// leaves the bar's default look.
        /// </summary>
        public static readonly DependencyProperty ProgressbarStyleProperty
    = DependencyProperty.Register("ProgressbarStyle", typeof(Style), typeof(TimeLineStatusUserControl), new UIPropertyMetadata(null));
        public Style ProgressbarStyle
        {
            get { return (Style)GetValue(ProgressbarStyleProperty); }
            set { SetValue(ProgressbarStyleProperty, value); }
        }

        public static readonly DependencyProperty StartTimeTemplateProperty
    = DependencyProperty.Register("StartTimeTemplate", typeof(DataTemplate), typeof(TimeLineStatusUserControl), new UIPropertyMetadata(null));

        public DataTemplate StartTimeTemplate
        {
            get { return (DataTemplate)GetValue(StartTimeTemplateProperty); }
            set { SetValue(StartTimeTemplateProperty, value); }
        }

        public static readonly DependencyProperty CurrentTimeTemplateProperty
 = DependencyProperty.Register("CurrentTimeTemplate", typeof(DataTemplate), typeof(TimeLineStatusUserControl), new UIPropertyMetadata(null));

        public DataTemplate CurrentTimeTemplate
        {
            get { return (DataTemplate)GetValue(CurrentTimeTemplateProperty); }
            set { SetValue(CurrentTimeTemplateProperty, value); }
        }

        public static readonly DependencyProperty EndTimeTemplateProperty
= DependencyProperty.Register("EndTimeTemplate", typeof(DataTemplate), typeof(TimeLineStatusUserControl), new UIPropertyMetadata(null));

        public DataTemplate EndTimeTemplate
        {
            get { return (DataTemplate)GetValue(EndTimeTemplateProperty); }
            set { SetValue(EndTimeTemplateProperty, value); }
        }

        
        /// <summary>
        /// Null by default, which makes both second counts read as zero.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty
    = DependencyProperty.Register("StartTime", typeof(DateTime ?), typeof(TimeLineStatusUserControl), new UIPropertyMetadata(null));

        public DateTime ? StartTime
        {
            get { return (DateTime ?)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public static readonly DependencyProperty EndTimeProperty
    = DependencyProperty.Register("EndTime", typeof(DateTime ?), typeof(TimeLineStatusUserControl), new UIPropertyMetadata(null));

        public DateTime ? EndTime
        {
            get { return (DateTime ?)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public double EndStatus {
            get {
                // Both moments are needed; e.g. a start of 10:00:00 and an end of 10:05:00 give
                // 300 seconds, which becomes the bar's Maximum.
                if (StartTime.HasValue && EndTime.HasValue) {
                    return (EndTime.Value - StartTime.Value).TotalSeconds;
                } else {
                    return 0d;
                }
            }
        }

        public double CurrentStatus
        {
            get
            {
                // Taken from the clock only when a binding reads it, so it does not advance on its
                // own; e.g. a start 90 seconds ago yields 90. The bar coerces the value into its
                // range, so an elapsed time past the span shows a full bar.
                if (StartTime.HasValue) {
                    return (DateTime.Now - StartTime.Value).TotalSeconds;
                } else {
                    return 0d;
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The two counts are ordinary properties, so bindings see a change only through these
            // notifications; no other dependency property affects them.
            if (e.Property == StartTimeProperty || e.Property == EndTimeProperty)
            {
                SendPropertyChanged("EndStatus");
                SendPropertyChanged("CurrentStatus");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Callers must pass the name when they are not the property itself, as OnPropertyChanged
		/// does, or the event would carry the caller's name.
		/// </summary>
		protected void SendPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
