/*
 * Borderless, transparent busy window whose markup storyboard moves CurrentAngle from 360 down to
 * 0 every second, rotating a dashed ring above a line of text. In Busy mode the property-change
 * handler appends a growing number of dots to the base text as the angle passes set thresholds.
 * Otherwise callers set the text, for example through UpdatePercentage. Dispose closes the window
 * once.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Qualeria.Utilities;
using Qualeria.Utilities.Desktop;

namespace WPF
{
	public partial class ZenvoriaAnimProgressDialog : Window, IDisposable
	{
		private readonly string _baseText;
		private bool _isDisposing;
		/// <summary>
		/// The angle below which the dot count grows next; it steps from 270 to 180 to 90 as the
		/// angle falls, then 0 until the next turn begins.
		/// </summary>
		private double _nextAngleChange = 270;

        public static readonly DependencyProperty ZENVORIAProgressDialogFillBrushProperty =
			DependencyProperty.Register("ZENVORIAProgressDialogFillBrush", typeof(Brush),
				typeof(ZenvoriaAnimProgressDialog), null);

		public static readonly DependencyProperty CurrentAngleProperty =
			DependencyProperty.Register("CurrentAngle", typeof(double),
				typeof(ZenvoriaAnimProgressDialog), new UIPropertyMetadata(0.0));

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string),
				typeof(ZenvoriaAnimProgressDialog), new UIPropertyMetadata(null));

		public ZenvoriaAnimProgressDialog(string baseText, ProgressMode mode)
		{
			InitializeComponent();
			_baseText = baseText;
			Text = _baseText;
			Mode = mode;
			try
			{
				// Any failure to find an active window is ignored, which leaves the dialog without
				// an owner.
				Owner = System.Windows.Application.Current.GetActiveWindow();
			}
			catch
			{
			}
		}

        public Brush ZENVORIAProgressDialogFillBrush
		{
			get => (Brush) GetValue(ZENVORIAProgressDialogFillBrushProperty);
			set => SetValue(ZENVORIAProgressDialogFillBrushProperty, value);
		}

		public ProgressMode Mode { get; set; }

		public double CurrentAngle
		{
			get => this.GetThreadSafeValue<double>(CurrentAngleProperty);
			set => this.SetThreadSafeValue(CurrentAngleProperty, value);
		}

		public string Text
		{
			get => this.GetThreadSafeValue<string>(TextProperty);
			set => this.SetThreadSafeValue(TextProperty, value);
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == CurrentAngleProperty && Mode == ProgressMode.Busy && CurrentAngle < _nextAngleChange)
			{
				// With a base text of "Loading", during the first turn the angle dropping below
				// 270 gives "Loading.", below 180 gives "Loading..", and below 90 gives
				// "Loading...".
				if (_nextAngleChange >= 270)
				{
					Text = string.Format("{0}.", _baseText);
					_nextAngleChange = 180;
				}
				else if (_nextAngleChange >= 180)
				{
					Text = string.Format("{0}..", _baseText);
					_nextAngleChange = 90;
				}
				else if (_nextAngleChange >= 90)
				{
					Text = string.Format("{0}...", _baseText);
					_nextAngleChange = 0;
				}
			}
			else if (e.Property == CurrentAngleProperty && Mode == ProgressMode.Busy && _nextAngleChange < 90 && CurrentAngle >= 270)
			{
				Text = _baseText;
				_nextAngleChange = 270;
			}
		}

		public void UpdatePercentage(double percentage)
		{
			// Formats in the current culture without rounding, so 42.5 shows as "42.5%".
			Text = string.Format("{0}%", percentage);
		}

		public void Dispose()
		{
			if (!_isDisposing)
			{
				_isDisposing = true;
				Close();
			}
		}
	}
}
