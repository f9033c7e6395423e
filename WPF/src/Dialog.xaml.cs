/*
 * Builds one modal window that either hosts a caller-supplied UserControl or, depending on
 * DialogType, builds its own text box, combo box, password box, folder-path row or read-only
 * message, and reports the user's answer through DialogResult and the Returned* properties, which
 * are read after ShowDialog. Every public constructor chains through the private one, which wires
 * keyboard, double-click, cursor and icon handling. The public constructors then fill the header
 * and content and call CheckWindowSize to size and place the window. OK, Enter and double-clicking
 * a list item all go to OkButton_Click, which validates by type or through the hosted control's
 * interfaces before setting DialogResult; Cancel and Escape set it to false. The static Show*
 * helpers use the active window as owner when none is given, build the dialog through
 * SafeNewDialog and show it through SafeShowDialog, so a caller can prompt with a single call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Qualeria.ZENVORIA.Helper.Interfaces;
using Qualeria.Utilities.Desktop;
using Localization;
using WPF.Controls.Headers;

namespace WPF
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class Dialog : Window
    {
        /// <summary>
        /// Chooses which content the type-based constructor builds and how OkButton_Click validates
        /// it; Message, MessageTextbox and PasswordBox hide Cancel, and CloseOnly relabels OK as a
        /// close button.
        /// </summary>
        public enum DialogType
        {
            Input,
            InputMultiLine,
            /// <summary>
            /// Text input whose OK is refused unless the text parses as a double, or is blank while
            /// AllowNullValue is set.
            /// </summary>
            InputDouble,
            /// <summary>
            /// Text field plus a browse button; the button opens a folder picker, so browsing fills
            /// in a folder path.
            /// </summary>
            InputFilePath,
            Message,
            /// <summary>
            /// Read-only, scrollable, monospaced text box for long text.
            /// </summary>
            MessageTextbox,
            ComboBox,
            PasswordBox,
            YesNo,
            OkCancel,
            CloseOnly
        }
        /// <summary>
        /// Selects the header icon in GetImageUrl: Default derives it from the DialogType, Custom
        /// uses CustomImageUri, and None produces an empty path, so the header icon is left
        /// untouched.
        /// </summary>
        public enum ImageTypes
        {
            None,
            Default,
            Information,
            Question,
            Warning,
            Error,
            Custom
        }

        /// <summary>
        /// Override cursor that was active when the dialog loaded; it is cleared while the dialog
        /// is open and put back on Closed.
        /// </summary>
        Cursor _orgCursor = null;
        /// <summary>
        /// One field shared by Input, InputMultiLine, InputDouble and InputFilePath; ReturnedValue,
        /// the double getters and the CheckText test in OkButton_Click all read this field.
        /// </summary>
        private readonly TextBox _inputField = new TextBox()
        { Margin = new Thickness(12) };
        /// <summary>
        /// Browse button used only by InputFilePath, where it is docked to the right of _inputField
        /// inside _dockPanel.
        /// </summary>
        private readonly Button _browseDefaultFileDirectory = new Button();
        private readonly DockPanel _dockPanel = new DockPanel()
        { Margin = new Thickness(12) };

        private readonly ComboBox _inputComboBox = new ComboBox()
        { Margin = new Thickness(12) };

        private readonly PasswordBox _passwordBox = new PasswordBox()
        { Margin = new Thickness(12) };

        /// <summary>
        /// Hosted control, set by the UserControl constructors or by SetUpContent. OkButton_Click
        /// checks it for IValidateInterface and IDialogInterface, and CheckWindowSize sizes the
        /// window from it. It stays null for the built-in content types.
        /// </summary>
        private UserControl _dialogUserControl = null;

        /// <summary>
        /// Readonly and assigned only by the type-based constructor; the UserControl constructors
        /// leave it at its default value, Input, the first enum member.
        /// </summary>
        private readonly DialogType _type;

        private ImageTypes _imageType = ImageTypes.Default;

        /// <summary>
        /// When false, OnClosing cancels every close attempt, including the close that assigning
        /// DialogResult triggers and Close() from OkButton_Click.
        /// </summary>
        bool _canCloseWindow = true;

        /// <summary>
        /// Backs AllowNullValue; lets an InputDouble dialog accept blank text on OK.
        /// </summary>
        bool _allowNullValue;
        /// <summary>
        /// Callback run by the print button; stored by ShowPrintButton.
        /// </summary>
        private Action printAction;

        /// <summary>
        /// Setup shared by every public constructor: builds the XAML tree, takes an owner, hooks
        /// Enter, Escape and double-click, and takes over the override cursor while the dialog is
        /// open.
        /// </summary>
        private Dialog(Window owner)
        {
            InitializeComponent();

            DisableKeyDownEvent = false;

            // Use owner as owner
            if (owner != null && owner.IsInitialized && owner.IsLoaded)
            {
                // WPF refuses an Owner window that has never been shown, so an owner that isn't
                // yet loaded is skipped; the dialog then stays ownerless and CheckWindowSize
                // centers it on the screen.
                this.Owner = owner;
            }

            KeyDown += Dialog_KeyDown;
            MouseDoubleClick += Dialog_MouseDoubleClick;

            // Better positioning

            Loaded += (s, e) =>
            {
                // Errors from bringing the window into view or swapping the cursor are swallowed
                // so that loading continues.
                try
                {
                    BringIntoView();

                    // Only a non-null override is saved; when none was set, _orgCursor stays null
                    // and Closed restores null, which is the same state.
                    if (Mouse.OverrideCursor != null)
                    {
                        _orgCursor = Mouse.OverrideCursor;
                        Mouse.OverrideCursor = null;
                    }
                }
                catch { }
            };

            Closed += (s, e) =>
            {
                Mouse.OverrideCursor = _orgCursor;
            };

            UIHelper.SetStandardIcon(this);
        }

        /// <summary>
        /// Header-less variant: the title and description are empty, and the header strip is
        /// collapsed so the hosted control fills the whole client area without a margin.
        /// </summary>
        public Dialog(Window owner, UserControl uc, bool persistMe = false)
            : this(owner, uc, String.Empty, String.Empty, persistMe)
        {
            _top.Visibility = Visibility.Collapsed;
            _content.Margin = new Thickness(0);
        }

        public Dialog(Window owner, UserControl uc, string title)
            : this(owner, uc, title, String.Empty)
        {
        }

        /// <summary>
        /// Hosts the given control as the entire content; a control that implements
        /// IDialogIconUrlInterface supplies the header icon. With persistMe, the control's full
        /// type name is passed to WindowBoundsPersister.PersistMe as the key. showCloseButtonOnly
        /// turns OK into a right-aligned close button, hides Cancel, and puts the window in the
        /// taskbar and on top.
        /// </summary>
        public Dialog(Window owner, UserControl uc, string title, string description, bool persistMe = false, bool showCloseButtonOnly = false)
          : this(owner)
        {
            _dialogUserControl = uc;
            _content.Content = _dialogUserControl;

            if (uc is IDialogIconUrlInterface)
            {
                SetImageFromUrl(((IDialogIconUrlInterface)uc).IconUrl);
            }

            _top.Title = title;
            _top.Description1 = description;

            // Runs after the content is assigned because CheckWindowSize reads the hosted
            // control's size properties.
            CheckWindowSize();

            if (persistMe)
            {
                WindowBoundsPersister.PersistMe(this, _dialogUserControl.GetType().ToString());
            }

            if (showCloseButtonOnly)
            {
                ((ImageButtonData)_okButton.Content).Text = LocalizationResourceFactory.Get("Common_Close_1");
                _okButton.HorizontalAlignment = HorizontalAlignment.Right;
                _closeButton.Visibility = Visibility.Collapsed;
                ShowInTaskbar = true;
                Topmost = true;
            }

        }

        public Dialog(Window owner, DialogType type, string title, string description)
            : this(owner, type, title, description, null)
        {

        }

        /// <summary>
        /// Builds the built-in content for the given type. value is the initial text for the input
        /// types, the item source for ComboBox and the password for PasswordBox. For YesNo,
        /// OkCancel and CloseOnly it is a string or a UserControl handed to SetUpContent, and for
        /// Message and MessageTextbox it is the text shown.
        /// </summary>
        public Dialog(Window owner, DialogType type, string title, string description, object value, ImageTypes imageType = ImageTypes.Default)
            : this(owner)
        {
            _type = type;
            _top.Title = title;
            _top.Description1 = description;
            _imageType = imageType;
            // Must follow the assignment of _imageType, because GetImageUrl reads ImageType.
            SetImageFromType(type);

            if (type == DialogType.Input ||
                type == DialogType.InputMultiLine ||
                type == DialogType.InputDouble)
            {
                _content.Content = _inputField;
                _content.Margin = new Thickness(5);
                // string.Format turns null into an empty string and a double into current-culture
                // text, e.g. 2.5 becomes "2,5" under a comma-decimal culture, which matches the
                // culture that double.TryParse uses on OK.
                _inputField.Text = string.Format("{0}", value);

                if (type == DialogType.InputMultiLine)
                {
                    _inputField.AcceptsReturn = true;
                    _inputField.VerticalContentAlignment = VerticalAlignment.Top;
                    _inputField.Height = 100;
                }

                // SelectAll means typing replaces the initial value instead of adding to it.
                _inputField.Focus();
                _inputField.SelectAll();

                // Turns on the non-empty check in OkButton_Click for all three text types.
                CheckText = true;
            }
            else if (type == DialogType.ComboBox)
            {
                _content.Content = _inputComboBox;
                _content.Margin = new Thickness(5);
                // A value that isn't enumerable becomes a null ItemsSource and leaves the list
                // empty; the Items setter can fill it later.
                _inputComboBox.ItemsSource = value as System.Collections.IEnumerable;
                _inputComboBox.Focus();
            }
            else if (type == DialogType.YesNo)
            {
                ((ImageButtonData)_okButton.Content).Text = LocalizationResourceFactory.Get("Yes");
                ((ImageButtonData)_closeButton.Content).Text = LocalizationResourceFactory.Get("No");

                SetUpContent(value);
            }
            else if (type == DialogType.CloseOnly)
            {
                ((ImageButtonData)_okButton.Content).Text = LocalizationResourceFactory.Get("Common_Close_1");
                _okButton.HorizontalAlignment = HorizontalAlignment.Right;
                SetUpContent(value);
                _closeButton.Visibility = Visibility.Collapsed;
            }
            else if (type == DialogType.OkCancel)
            {
                SetUpContent(value);
            }
            else if (type == DialogType.Message)
            {
                // A null or empty message leaves the content area empty, so only the header and
                // the OK button show.
                if (!string.IsNullOrEmpty(value as string))
                {
                    _content.Content = new TextBlock()
                    {
                        Text = value as string,
                        MaxWidth = 600,
                        MaxHeight = 500,
                        Margin = new Thickness(5),
                        TextWrapping = TextWrapping.Wrap,
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    _content.Margin = new Thickness(5);
                }

                _closeButton.Visibility = Visibility.Collapsed;
            }
            else if (type == DialogType.MessageTextbox)
            {
                // Setting an explicit empty Style keeps any implicit application-wide TextBox
                // style from applying to this box.
                _content.Content = new TextBox()
                {
                    Text = value as string,
                    MaxWidth = 800,
                    MaxHeight = 600,
                    Style = new Style(),
                    Margin = new Thickness(5),
                    TextWrapping = TextWrapping.Wrap,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    IsReadOnly = true,
                    FontFamily = new FontFamily("Consolas, Courier New, Verdana")
                };
                _content.Margin = new Thickness(5);

                _closeButton.Visibility = Visibility.Collapsed;
            }

            else if (type == DialogType.PasswordBox)
            {
                _content.Content = _passwordBox;
                // null gives an empty box, and OkButton_Click refuses an empty password.
                _passwordBox.Password = value != null ? value.ToString() : "";

                _content.Margin = new Thickness(5);
                _closeButton.Visibility = Visibility.Collapsed;
            }
            else if (type == DialogType.InputFilePath)
            {
                // _inputField is moved into the dock panel here, so the same field still backs
                // ReturnedValue.
                _content.Content = _dockPanel;

                _browseDefaultFileDirectory.Content = "...";
                _browseDefaultFileDirectory.Width = 20;
                _browseDefaultFileDirectory.Click += _browseDefaultFileDirectory_Click;
                _inputField.Width = 400;
                _inputField.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                _inputField.ToolTip = LocalizationResourceFactory.Get("EnterAFilePathOrPressTheBrowseButtonToSelectAFile");
                _inputField.Focus();

                DockPanel.SetDock(_inputField, Dock.Left);
                DockPanel.SetDock(_browseDefaultFileDirectory, Dock.Right);

                _dockPanel.Children.Add(_inputField);
                _dockPanel.Children.Add(_browseDefaultFileDirectory);
                _dockPanel.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            }

            // Every type-based dialog is a fixed-size, topmost window that sizes itself to its
            // content before CheckWindowSize applies its limits.
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            Topmost = true;
            CheckWindowSize();
        }

        /// <summary>
        /// Writes the chosen folder into _inputField; cancelling the picker leaves the text as it
        /// was. The Windows Forms picker is disposed by the using block.
        /// </summary>
        private void _browseDefaultFileDirectory_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowser.ShowNewFolderButton = false;
                if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _inputField.Text = folderBrowser.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Setting this refreshes the header icon for the current type at once, so CustomImageUri
        /// must be set before ImageType is set to Custom.
        /// </summary>
        public ImageTypes ImageType
        {
            get
            {
                return _imageType;
            }
            set
            {
                _imageType = value;
                SetImageFromType(_type);
            }
        }

        /// <summary>
        /// Icon source used only when ImageType is Custom, and read at the moment ImageType is set.
        /// </summary>
        public string CustomImageUri { get; set; }

        /// <summary>
        /// When true, Enter, Escape and double-clicking a list item do nothing; the buttons still
        /// work.
        /// </summary>
        public bool DisableKeyDownEvent { get; set; }

        /// <summary>
        /// When true, Enter no longer triggers OK but is still marked handled.
        /// </summary>
        public bool DisableEnterOkButton { get; set; }

        /// <summary>
        /// Write-only; hides Cancel, but Escape still goes through CloseButton_Click.
        /// </summary>
        public bool DisableCancelButton
        {
            set
            {
                _closeButton.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public bool DisableOkButton
        {
            set
            {
                _okButton.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the whole bottom row, including the check box and the print button.
        /// </summary>
        public bool DisableButtonPanel
        {
            set
            {
                _bottom.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public bool ShowDoNotShowDialogAgainCheckBox
        {
            set
            {
                _doNotShowAgainCheckBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// An indeterminate check box reads as false.
        /// </summary>
        public bool IsDoNotShowThisDialogAgainChecked
        {
            get
            {
                return _doNotShowAgainCheckBox.IsChecked ?? false;
            }
            set
            {
                _doNotShowAgainCheckBox.IsChecked = value;
            }
        }

        /// <summary>
        /// Reads the shared text field, so it returns the typed text for the text-input types; for
        /// other types the field is never shown and holds whatever was last set.
        /// </summary>
        public string ReturnedValue
        {
            get
            {
                return _inputField.Text;
            }
            set
            {
                _inputField.Text = value;
            }
        }

        /// <summary>
        /// Parses and writes text in the current culture; text that doesn't parse reads as 0.
        /// </summary>
        public double ReturnedValueAsDouble
        {
            get
            {
                double val;
                return double.TryParse(_inputField.Text, out val) ? val : 0;
            }
            set
            {
                _inputField.Text = value.ToString(CultureInfo.CurrentCulture);
            }
        }
        /// <summary>
        /// Blank or whitespace-only text reads as null, while other text that doesn't parse reads
        /// as 0, not null; writing null empties the field.
        /// </summary>
        public double? ReturnedValueAsNullableDouble
        {
            get
            {
                if (string.IsNullOrEmpty(_inputField.Text.Trim()))
                {
                    return null;
                }
                double val;
                return double.TryParse(_inputField.Text, out val) ? val : 0;
            }
            set
            {
                _inputField.Text = value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
        }

        public bool AllowNullValue { get => _allowNullValue; set => _allowNullValue = value; }

        public string ReturnedPassword
        {
            get
            {
                return _passwordBox.Password;
            }
        }

        /// <summary>
        /// Write-only alternative to passing the list as the constructor's value.
        /// </summary>
        public IEnumerable<object> Items
        {
            set
            {
                _inputComboBox.ItemsSource = value;
            }
        }

        /// <summary>
        /// Null when nothing has been picked.
        /// </summary>
        public object ReturnedItem
        {
            get
            {
                return _inputComboBox.SelectedItem;
            }
        }

        /// <summary>
        /// The hosted control, so callers can read its state after ShowDialog.
        /// </summary>
        public UserControl DialogContent
        {
            get
            {
                return _dialogUserControl;
            }
        }

        public bool CanCloseWindow
        {
            get
            {
                return _canCloseWindow;
            }
            set
            {
                _canCloseWindow = value;
            }
        }

        /// <summary>
        /// Set by the text-input constructor path; while true, OK is refused as long as _inputField
        /// is empty.
        /// </summary>
        public bool CheckText { get; set; }

        #region Static show dialog methods

        public static void ShowInformationDialog(string title, string description)
        {
            ShowInformationDialog((Window)null, title, description);
        }

        public static void ShowInformationDialog(Window owner, string title, string description)
        {
            ShowInformationDialog(owner, title, description, null);
        }

        public static void ShowInformationDialog(string title, string description, string additionalDescription)
        {
            ShowInformationDialog(null, title, description, additionalDescription);
        }

        /// <summary>
        /// A null owner falls back to Application.Current.GetActiveWindow(); additionalDescription
        /// becomes the message body under the header.
        /// </summary>
        public static void ShowInformationDialog(Window owner, string title, string description, string additionalDescription)
        {
            var usedOwner = owner == null ? Application.Current.GetActiveWindow() : owner;

            var dialog = SafeNewDialog(usedOwner, DialogType.Message, title, description, additionalDescription, ImageTypes.Information);
            SafeShowDialog(usedOwner, dialog);
        }
        /// <summary>
        /// Uses MessageTextbox, so long text scrolls in a read-only box.
        /// </summary>
        public static void ShowInformationDialogWithScroll(Window owner, string header, string subHeader, string infoMessage)
        {
            var usedOwner = owner == null ? Application.Current.GetActiveWindow() : owner;
            var dialog = SafeNewDialog(usedOwner, DialogType.MessageTextbox, header, subHeader, infoMessage);
            SafeShowDialog(usedOwner, dialog);
        }

        public static bool? ShowWarningDialog(string title, string description)
        {
            return ShowWarningDialog((Window)null, title, description);
        }

        public static bool? ShowWarningDialog(Window owner, string title, string description)
        {
            return ShowWarningDialog(owner, title, description, null);
        }

        public static bool? ShowWarningDialog(Window owner, string title, string description, string additionalDescription)
        {
            var usedOwner = owner == null ? Application.Current.GetActiveWindow() : owner;
            var dialog = SafeNewDialog(usedOwner, DialogType.Message, title, description, additionalDescription);
            return SafeShowDialog(usedOwner, dialog);
        }

        public static bool? ShowWarningDialog(string title, string description, string additionalDescription)
        {
            var usedOwner = Application.Current.GetActiveWindow();
            var dialog = SafeNewDialog(usedOwner, DialogType.Message, title, description, additionalDescription);
            return SafeShowDialog(usedOwner, dialog);
        }

        /// <summary>
        /// Resolves a null owner again, this time checking for a missing Application.Current. With
        /// an owner, construction goes through the owner's ExecuteThreadSafeAction; without one,
        /// the dialog is built directly on the calling thread.
        /// </summary>
        private static Dialog SafeNewDialog(Window owner, DialogType type, string title, string description, object additionalDescriptionOrValue, ImageTypes imageType = ImageTypes.Default)
        {
            if (owner == null)
            {
                owner = Application.Current != null ? Application.Current.GetActiveWindow() : null;
            }

            if (owner != null)
            {
                return owner.ExecuteThreadSafeAction(() =>
                {
                    return new Dialog(owner, type, title, description, additionalDescriptionOrValue, imageType);
                });
            }
            return new Dialog(owner, type, title, description, additionalDescriptionOrValue, imageType);

        }
        /// <summary>
        /// owner.CheckAccess() is false when the caller is not on the owner's dispatcher thread,
        /// and only then is ShowDialog routed through ExecuteThreadSafeAction. Returns ShowDialog's
        /// nullable result unchanged.
        /// </summary>
        private static bool? SafeShowDialog(Window owner, Dialog dialog)
        {
            if (owner != null && !owner.CheckAccess())
            {
                return owner.ExecuteThreadSafeAction(dialog.ShowDialog);

            }
            return dialog.ShowDialog();
        }
        public static void ShowErrorDialog(string title, string description)
        {
            ShowErrorDialog((Window)null, title, description);
        }

        public static void ShowErrorDialog(Window owner, string title, string description)
        {
            ShowErrorDialog(owner, title, description, null);
        }

        public static void ShowErrorDialog(string title, string description, string additionalDescription)
        {
            ShowErrorDialog(null, title, description, additionalDescription);
        }

        /// <summary>
        /// If showing throws, a plain MessageBox is shown instead: with no description the title
        /// alone is the message; otherwise description and additionalDescription go on two lines
        /// under the title.
        /// </summary>
        public static void ShowErrorDialog(Window owner, string title, string description, string additionalDescription)
        {
            var usedOwner = owner == null ? Application.Current.GetActiveWindow() : owner;

            var dialog = SafeNewDialog(usedOwner, DialogType.Message, title, description, additionalDescription);
            try
            {
                SafeShowDialog(usedOwner, dialog);
            }
            catch
            {
                if (String.IsNullOrEmpty(description) && String.IsNullOrEmpty(additionalDescription))
                {
                    MessageBox.Show(title, "Qualeria", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show($"{description}\r\n{additionalDescription}", title, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Reduces the result to a bool: only an explicit true from Yes or OK counts, and false or
        /// null both give false.
        /// </summary>
        public static bool ShowConfirmationDialog(Window owner, string title, string description, DialogType dialogType, ImageTypes imageType = ImageTypes.Default)
        {
            var usedOwner = owner ?? Application.Current.GetActiveWindow();

            var dialog = SafeNewDialog(usedOwner, dialogType, title, description, null, imageType);

            return SafeShowDialog(usedOwner, dialog) ?? false;
        }

        /// <summary>
        /// For Default, only the input types, ComboBox and YesNo have an icon; Message,
        /// MessageTextbox, PasswordBox, OkCancel and CloseOnly fall through to an empty string,
        /// which SetImageFromUrl ignores.
        /// </summary>
        private string GetImageUrl(DialogType dialogType)
        {
            switch (ImageType)
            {
                case ImageTypes.Default:
                    switch (dialogType)
                    {
                        case DialogType.Input:
                        case DialogType.InputMultiLine:
                        case DialogType.InputDouble:
                        case DialogType.InputFilePath:
                            return "/CYRIVEL;component/Images/Common/edit_w.png";
                        case DialogType.ComboBox:
                            return "/CYRIVEL;component/Images/Common/touch_w.png";
                        case DialogType.YesNo:
                            return "/CYRIVEL;component/Images/Common/question_w.png";
                    }
                    break;
                case ImageTypes.Information:
                    return "/CYRIVEL;component/Images/Common/information_w.png";
                case ImageTypes.Question:
                    return "/CYRIVEL;component/Images/Common/question_w.png";
                case ImageTypes.Warning:
                    return "/CYRIVEL;component/Images/Common/warning_w.png";
                case ImageTypes.Error:
                    return "/CYRIVEL;component/Images/Common/error_w.png";
                // Null if CustomImageUri was never set; SetImageFromUrl treats that the same as
                // empty.
                case ImageTypes.Custom:
                    return CustomImageUri;
            }

            return "";
        }

        public static bool ShowInputDoubleDialog(out double value)
        {
            return ShowInputDoubleDialog(LocalizationResourceFactory.Get("Common_Consumption"), LocalizationResourceFactory.Get("PleaseStateConsumption"), out value);
        }

        /// <summary>
        /// defaultValue is shown as the initial text. On OK the field is parsed again through
        /// ReturnedValueAsDouble; on cancel value becomes 0 rather than defaultValue.
        /// </summary>
        public static bool ShowInputDoubleDialog(string title, string description, out double value, double defaultValue = 0)
        {
            value = defaultValue;

            var owner = Application.Current.GetActiveWindow();

            var dialog = SafeNewDialog(owner, DialogType.InputDouble, title, description, value);
            var result = SafeShowDialog(owner, dialog) ?? false;
            value = result ? dialog.ReturnedValueAsDouble : 0;
            return result;
        }

        /// <summary>
        /// Returns the typed text on OK and defaultValue on cancel; since CheckText is on, an OK
        /// result is never zero-length.
        /// </summary>
        public static string ShowInputDialog(string title, string description, string defaultValue = null)
        {
            string value = defaultValue;

            var owner = Application.Current.GetActiveWindow();

            var dialog = SafeNewDialog(owner, DialogType.Input, title, description, value);
            var result = SafeShowDialog(owner, dialog) ?? false;
            if (result)
            {
                value = dialog.ReturnedValue;
            }

            return value;
        }

        /// <summary>
        /// Returns defaultValue on cancel. PasswordBox hides Cancel, so Escape or the window's
        /// close box are the ways to cancel.
        /// </summary>
        public static string ShowPasswordDialog(string title, string description, string defaultValue = null)
        {
            string value = defaultValue;

            var owner = Application.Current.GetActiveWindow();

            var dialog = SafeNewDialog(owner, DialogType.PasswordBox, title, description, value);
            var result = SafeShowDialog(owner, dialog) ?? false;
            if (result)
            {
                value = dialog.ReturnedPassword;
            }

            return value;
        }

        #endregion

        #region Private

        /// <summary>
        /// Used by YesNo, OkCancel and CloseOnly. A non-empty string becomes wrapping text in a
        /// scroll viewer capped at 600 high. A UserControl is hosted, capped at 800 by 600, and
        /// becomes _dialogUserControl so OK runs its validation. Anything else, null included,
        /// leaves the content area empty.
        /// </summary>
        private void SetUpContent(object windowContent)
        {
            if (!String.IsNullOrEmpty(windowContent as string))
            {

                var scrollViewer = new ScrollViewer()
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    MaxHeight = 600,
                    Content = new TextBlock()
                    {
                        Text = windowContent as string,
                        TextWrapping = TextWrapping.Wrap
                    }
                };

                _content.Content = scrollViewer;
                _content.Margin = new Thickness(5);
            }
            else if (windowContent is UserControl)
            {
                _dialogUserControl = windowContent as UserControl;
                _content.Content = _dialogUserControl;
                _content.Margin = new Thickness(5);
                _dialogUserControl.MaxHeight = 600;
                _dialogUserControl.MaxWidth = 800;

                _dialogUserControl.Focus();
            }
        }

        private void SetImageFromType(DialogType type)
        {
            var url = GetImageUrl(type);
            SetImageFromUrl(url);
        }

        /// <summary>
        /// Relative URIs resolve against the application's resources; exceptions while creating the
        /// image are swallowed.
        /// </summary>
        private void SetImageFromUrl(string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    _top.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(url, UriKind.Relative));
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Takes the hosted control's Width and Height when both are set, otherwise its Min values
        /// (or its Max values when the Min values are unset). The pair is applied only when both
        /// are positive, plus 25 in width and 150 in height, e.g. a 400x300 control gives a 425x450
        /// window.
        /// </summary>
        private void CheckWindowSize()
        {
            if (_dialogUserControl != null)
            {
                var width = 0.0;
                var height = 0.0;

                if (!double.IsNaN(_dialogUserControl.Width) && !double.IsNaN(_dialogUserControl.Height))
                {
                    width = _dialogUserControl.Width;
                    height = _dialogUserControl.Height;
                }
                else if (!double.IsNaN(_dialogUserControl.MinWidth) && !double.IsNaN(_dialogUserControl.MinHeight))
                {
                    width = _dialogUserControl.MinWidth;
                    height = _dialogUserControl.MinHeight;
                }
                else if (!double.IsNaN(_dialogUserControl.MaxWidth) && !double.IsNaN(_dialogUserControl.MaxHeight))
                {
                    width = _dialogUserControl.MaxWidth;
                    height = _dialogUserControl.MaxHeight;
                }

                if (width > 0 && height > 0)
                {
                    Width = width + 25;
                    Height = height + 150;
                }
            }

            // Limits start at the primary screen size and become the main window's current size
            // when there is an owner.
            double maxWidth = SystemParameters.PrimaryScreenWidth;
            double maxHeight = SystemParameters.PrimaryScreenHeight;

            try
            {
                if (Owner != null)
                {
                    // An owned dialog copies its owner's caption and is centered on the owner.
                    Title = Owner.Title;
                    WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    maxWidth = Application.Current.MainWindow.ActualWidth;
                    maxHeight = Application.Current.MainWindow.ActualHeight;
                }
                else
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            catch (Exception)
            {
                // Any failure here, such as a missing MainWindow, falls back to a topmost,
                // screen-centered window that keeps the screen limits.
                Topmost = true;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // Shrinks to the limit minus 45 when the laid-out size is unknown or exceeds the
            // limit, e.g. a 1920-wide limit gives 1875.
            if (double.IsNaN(ActualWidth) || double.IsNaN(ActualHeight) || ActualWidth > maxWidth || ActualHeight > maxHeight)
            {
                Width = maxWidth - 45;
                Height = maxHeight - 45;
            }

        }

        /// <summary>
        /// A double-click inside any ListBoxItem, such as a list in hosted content, acts as OK; it
        /// passes the sender check because this is the sender.
        /// </summary>
        private void Dialog_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DisableKeyDownEvent)
            {
                return;
            }

            if (e.OriginalSource is UIElement element && UIHelper.FindVisualParent<System.Windows.Controls.ListBoxItem>(element) != null)
            {
                OkButton_Click(this, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter runs OK unless DisableEnterOkButton is set, and is marked handled either way;
        /// Escape always runs the Cancel logic.
        /// </summary>
        private void Dialog_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (DisableKeyDownEvent)
            {
                return;
            }

            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (!DisableEnterOkButton)
                {
                    OkButton_Click(this, null);
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (DisableEnterOkButton)
                {
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Escape)
            {
                CloseButton_Click(this, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Makes the print button visible and stores the action it runs.
        /// </summary>
        public void ShowPrintButton(Action action)
        {
            _printButton.Visibility = Visibility.Visible;
            printAction = action;
        }
        #endregion

        #region Events

        /// <summary>
        /// Sets DialogResult only when IsModal() reports a modal window; assigning it is what
        /// closes the window, so otherwise nothing happens.
        /// </summary>
        public void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsModal())
            {
                DialogResult = false;
            }
        }

        /// <summary>
        /// Any sender other than the OK button or the dialog itself returns at once.
        /// </summary>
        public void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender != this && sender != _okButton)
            {
                return;
            }

            // Message dialogs, and Input dialogs that aren't modal, close at once with no
            // validation and no DialogResult. Since UserControl dialogs leave _type at Input, a
            // modeless hosted dialog also closes here without validating.
            if (_type == DialogType.Message || (!this.IsModal() && _type == DialogType.Input))
            {
                Close();
                return;
            }

            if (_type == DialogType.InputDouble)
            {
                double val;
                // With AllowNullValue, blank text passes; otherwise the text must parse as a
                // double in the current culture, e.g. "abc" shows a message and keeps the dialog
                // open. The parsed value is thrown away; callers read it again through
                // ReturnedValueAsDouble.
                if (AllowNullValue && string.IsNullOrWhiteSpace(_inputField.Text.Trim()))
                {
                    val = 0;
                }
                else if (!double.TryParse(_inputField.Text, out val))
                {
                    ShowInformationDialog(LocalizationResourceFactory.Get("InvalidValue"), LocalizationResourceFactory.Get("YouMustStateAValidFigure"));
                    return;
                }
            }

            // Whitespace counts as text here; only a zero-length field is refused.
            if (CheckText && _inputField.Text.Length < 1 && !(_type == DialogType.InputDouble && AllowNullValue))
            {
                ShowInformationDialog(Owner, LocalizationResourceFactory.Get("Common_Information"), LocalizationResourceFactory.Get("YouMustEnterAText"));
                return;
            }

            if (_type == DialogType.PasswordBox && _passwordBox.Password.Length < 1)
            {
                ShowInformationDialog(Owner, LocalizationResourceFactory.Get("Common_Information"), LocalizationResourceFactory.Get("YouMustEnterAText"));
                return;
            }

            // Hosted controls take part in OK: IValidateInterface.Validate() must return true to
            // accept, and after a failed check an IDialogInterface error message is shown when one
            // is set.
            var validateInterface = _dialogUserControl as IValidateInterface;
            var dialogInterface = _dialogUserControl as IDialogInterface;
            if (validateInterface != null || dialogInterface != null)
            {
                if (validateInterface != null && validateInterface.Validate())
                {
                    if (this.IsModal())
                    {
                        DialogResult = true;
                    }
                }
                else
                {
                    if (_dialogUserControl is IDialogInterface && !string.IsNullOrEmpty(dialogInterface.ValidateErrorMessage))
                    {
                        ShowInformationDialog(Owner, LocalizationResourceFactory.Get("Common_Information"), dialogInterface.ValidateErrorMessage);
                        return;
                    }
                }
            }
            else
            {
                // Content that implements neither interface, which includes every built-in type
                // that gets this far, is accepted.
                if (this.IsModal())
                {
                    DialogResult = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// base.OnClosing raises Closing first, and CanCloseWindow can then still cancel the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!CanCloseWindow)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs the action from ShowPrintButton; the button is only visible after that call.
        /// </summary>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            printAction.Invoke();
        }
    }
}
