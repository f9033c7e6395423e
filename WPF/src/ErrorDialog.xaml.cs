/*
 * Shows a modal error window for an exception or a detail string, always through the static
 * ShowDialog overloads, since the constructor is private and Show throws. The overloads that take
 * an Exception log it through FileUtils.LogError and pass its ToString() text on to the final
 * overload, which builds and shows the window on the owner's dispatcher. A static flag drops new
 * requests while one dialog is open, and the static VersionInfo set by a call feeds the support
 * e-mail. While the window is loaded it clears any override cursor, and it puts that cursor back
 * when it closes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Qualeria.Utilities;
using Qualeria.Utilities.Desktop;

namespace WPF
{
    /// <summary>
    /// Plain data about the running application; MailHelper.BuildApplicationInfoString turns it
    /// into the mail body, and its ActiveProduct names the mail subject.
    /// </summary>
    public class ZenvoriaApplicationVersionInfo
    {
        public string Path { get; set; }
        public string AssemblyVersion { get; set; }
        public string DatabaseFrameworkVersion { get; set; }
        public string DatabaseFacilityManagementVersion { get; set; }
        public string DatabaseProjectEconomyVersion { get; set; }
        public string DatabaseSmartKalkVersion { get; set; }
        public string DatabaseProjectTrackingVersion { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string LoginMode { get; set; }
        public string ActiveProduct { get; set; }
        public string OSVersion { get; set; }
        public string ServicePack { get; set; }
        public string CustomerNumber { get; set; }
        public string MachineId { get; set; }
        public string FriendlyVersion { get; set; }
        public string Bit { get; set; }
    }

    /// <summary>
    ///     Interaction logic for ErrorDialog.xaml
    /// </summary>
    public partial class ErrorDialog : Window
    {
        #region Static

        /// <summary>
        /// Backs ExceptionDetails, which the details text box in the markup binds to one-way, so
        /// setting it fills the box.
        /// </summary>
        public static readonly DependencyProperty ExceptionDetailsProperty =
            DependencyProperty.Register("ExceptionDetails", typeof(string), typeof(ErrorDialog),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Set just before the modal ShowDialog call and cleared in the finally block after it
        /// returns, so calls made while a dialog is open return at once and show nothing.
        /// </summary>
        private static bool _dialogIsShowing;

        /// <summary>
        /// Static, so it outlives one dialog: it is replaced only when a call passes a non-null
        /// versionInfo, and otherwise keeps the value from an earlier call.
        /// </summary>
        public static ZenvoriaApplicationVersionInfo VersionInfo { get; set; }
        
        #endregion

        #region Property

        public string ExceptionDetails
        {
            get
            {
                return (string) GetValue(ExceptionDetailsProperty);
            }
            set
            {
                SetValue(ExceptionDetailsProperty, value);
            }
        }

        #endregion

        #region Constructor

        private ErrorDialog()
        {
            InitializeComponent();
			Loaded += ErrorDialog_Loaded;
        }

        #endregion

        #region Methods

        [Obsolete("Use any of ShowDialog methods instead.")]
        public new void Show()
        {
            throw new Exception("Do not use this");
        }

        public static void ShowDialog(Exception exception, ZenvoriaApplicationVersionInfo versionInfo = null)
        {
            ShowDialog(null, exception, versionInfo);
        }

        public static void ShowDialog(Exception exception, string header, string subHeader, ZenvoriaApplicationVersionInfo versionInfo = null)
        {
            ShowDialog(null, exception, header, subHeader, false, versionInfo);
        }

        public static void ShowDialog(Window owner, Exception exception, ZenvoriaApplicationVersionInfo versionInfo = null)
        {
            ShowDialog(owner, exception, null, null, false, versionInfo);
        }

        public static void ShowDialog(Window owner, Exception exception, string header, string subHeader, bool hideDetails, ZenvoriaApplicationVersionInfo versionInfo = null)
        {
            FileUtils.LogError(exception);
            var errorString = exception == null ? null : exception.ToString();
            ShowDialog(owner, errorString, header, subHeader, hideDetails, versionInfo);
        }

        public static void ShowDialog(Window owner, string details, string header, string subHeader, bool hideDetails, ZenvoriaApplicationVersionInfo versionInfo)
        {
            if (_dialogIsShowing) return;

            try
            {
                // Without an owner the application's dispatcher is used when there is one, else the
                // calling thread's, so the window is always built on a UI thread.
                var dispatcher = owner != null ? owner.Dispatcher : (Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher);
                Action @todo = () =>
                              {
                                  var dlg = new ErrorDialog();
                                  if (versionInfo != null)
                                  {
                                      VersionInfo = versionInfo;
                                      // The send-to-support link appears only when this call
                                      // passes version info.
                                      dlg._sendMailTextBlock.Visibility = Visibility.Visible;
                                  }

                                  if (!string.IsNullOrEmpty(header))
                                  {
                                      dlg._headerTextBlock.Text = header;
                                  }

                                  if (!string.IsNullOrEmpty(subHeader))
                                  {
                                      dlg._subHeaderTextBlock.Text = subHeader;
                                  }

                                  dlg._detailExpander.Visibility = hideDetails ? Visibility.Hidden : Visibility.Visible;

                                  dlg.ExceptionDetails = details;
                                  // Owner is set only to a window that is loaded, because WPF
                                  // refuses an owner window that has not been shown; without an
                                  // owner, CenterOwner has nothing to center on.
                                  if (dlg.Owner == null && (owner != null && owner.IsInitialized && owner.IsLoaded))
                                  {
                                      dlg.Owner = owner;
                                  }

                                  _dialogIsShowing = true;
                                  dlg.ShowDialog();
                              };

                // Invoke runs the lambda synchronously on the owner's UI thread, so a caller on a
                // worker thread also waits until the dialog closes.
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.Invoke(todo);
                }
                else
                {
                    todo();
                }
            }
            catch
            {
                // Any failure while building or showing the window falls back to a plain message
                // box showing the localized text followed by the raw details.
                MessageBox.Show(Localization.LocalizationResourceFactory.Get("AnErrorHasOccurredRN", null, false) + details, Localization.LocalizationResourceFactory.Get("Common_Error", null, false), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                _dialogIsShowing = false;    
            }            
        }
        #endregion

        #region Eventhandlers

        private void ErrorDialog_Loaded(object sender, RoutedEventArgs e)
        {
			// Remembers the cursor override, such as a wait cursor set by the caller, and clears
			// it so the normal pointer shows over the dialog; OnClosed restores it.
			_orgCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = null;
		}

		private void ErrorDialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                try
                {
                    // DialogResult can be set only on a window shown as a dialog, so otherwise
                    // Close alone is used; any error while closing is ignored.
                    if (this.IsModal())
                    {
                        DialogResult = true;
                    }
                    
                    Close();
                }
                catch
                {
                }
            }
        }

        private void ErrorDialog_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The window has no title bar, so a press anywhere on it drags the window.
            DragMove();
        }

        private void CopyToClipboard_Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            // Selecting the text only shows the user what was copied; the clipboard receives the
            // full ExceptionDetails string.
            _exceptionTextBox.SelectAll();
            Clipboard.SetData(DataFormats.Text, ExceptionDetails);
        }

        private void EmailToSupportTeam_Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            var sb = new StringBuilder();
            string subject;
            if (VersionInfo == null)
            {
                // Without version info, the subject names the entry assembly by the part of its
                // full name before the first comma, which is its simple name.
                var fullname = Assembly.GetEntryAssembly().FullName;
                fullname = fullname.Substring(0, fullname.IndexOf(','));
                subject = string.Format(Localization.LocalizationResourceFactory.Get("AutomaticErrorMessageFrom0", null, false), fullname);
            }
            else
            {
                sb.Append(MailHelper.BuildApplicationInfoString(VersionInfo));
                sb.AppendLine();
                subject = string.Format(Localization.LocalizationResourceFactory.Get("AutomaticErrorMessageFrom0", null, false), VersionInfo.ActiveProduct);
            }

            sb.Append("------------------------------Exception----------------------------");
            sb.AppendLine();
            sb.Append(ExceptionDetails);

            // The recipient comes from the link's NavigateUri in the markup; the body is the
            // application info, a separator line, and then the details.
            MailHelper.SendMail(this, _supportEmail_Hyperlink.NavigateUri.AbsoluteUri, subject, sb.ToString(), null);
        }

        private void Ok_Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on the modal window closes it, which ends the blocking
            // ShowDialog call in the static method.
            DialogResult = true;
		}

		private Cursor _orgCursor = null;
		#endregion

		#region Protected methods

		protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
			if (_orgCursor != null)
			{
				Mouse.OverrideCursor = _orgCursor;
			}
		}

		#endregion
	}
}
