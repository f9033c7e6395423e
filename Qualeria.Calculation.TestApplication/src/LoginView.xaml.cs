/*
 * Drives the sign-in window: the view model starts with the last saved server, database, user name
 * and account type, the text boxes bind to it, and the password box pushes its secure password in
 * through a change handler. OK tries a login through a Repository; on success the settings are
 * saved, the calculations list opens as a modal dialog over that same repository, and the login
 * window closes once the dialog returns. On failure the warning row is shown and the window stays
 * open for another try.
 */
using Qualeria.Calculation.Api;
using Qualeria.Utilities;
using Zaltaren.Infrastructure.Commanding;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Qualeria.Calculation.TestApplication
{
	public partial class LoginView : Window, ICloseable
	{
		/// <summary>
		/// Returns null when the DataContext holds anything other than a LoginViewModel.
		/// </summary>
		public LoginViewModel ViewModel
		{
			get => DataContext as LoginViewModel;
			set => DataContext = value;
		}

		public LoginView()
		{
			// The view model is set before InitializeComponent so the bindings in the markup find
			// their source as soon as they are created.
			DataContext = new LoginViewModel();
			InitializeComponent();
		}

		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			// A PasswordBox password cannot be data-bound, so each change copies the whole
			// SecureString into the view model; through dynamic, any DataContext with a settable
			// SecurePassword works, and one without it throws at run time.
			if (DataContext != null)
				if (sender is PasswordBox)//Je ne sais pas pourquoi, mais passwordBox.SecurePassword = parametre.Value; donne un pb en WPF
					((dynamic)DataContext).SecurePassword = ((PasswordBox)sender).SecurePassword;
		}

	}

    public class LoginViewModel : NotifyObject
    {
        private string _userName;
        private string _serverName;
        private string _databaseName;
        private Visibility _warrningVisibility;
        private string _warrningMessage;
        private bool _useDatabaseUser;
        private bool _useWindowUser;



        public string UserName
        {
            get => _userName;

            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// Only Ok reads it; it stays null until the password box first changes or the Windows
        /// account is chosen.
        /// </summary>
        public System.Security.SecureString SecurePassword { private get; set; }

        public string ServerName 
        { 
            get => _serverName;
            set
            {
                _serverName = value;
                RaisePropertyChanged(() => ServerName);
            }
        }

        public string DatabaseName 
        { 
            get => _databaseName;

            set
            {
                _databaseName = value;
                RaisePropertyChanged(() => DatabaseName);
            }
        }

        public Visibility WarrningVisibility
        {
            get => _warrningVisibility;

            set
            {
                _warrningVisibility = value;
                RaisePropertyChanged(() => WarrningVisibility);
            }
        }

        public string WarrningMessage 
        { 
            get => _warrningMessage;
            set
            {
                _warrningMessage = value;
                RaisePropertyChanged(() => WarrningMessage);
            }
        }

        /// <summary>
        /// The two account flags are always opposite; each setter writes both fields and raises
        /// both names so the view sees one consistent pair.
        /// </summary>
        public bool UseDatabaseUser
        {
            get => _useDatabaseUser;

            set
            {
                _useDatabaseUser = value;
                _useWindowUser = !value;
                RaisePropertyChanged(() => UseDatabaseUser);
                RaisePropertyChanged(() => UseWindowsUser);
            }
        }

        public bool UseWindowsUser
        {
            get => _useWindowUser;

            set
            {
                _useWindowUser = value;
                _useDatabaseUser = !value;

                // Only switching to the Windows account clears the credentials; the constructor
                // goes through UseDatabaseUser, so a saved setting of false gives UseWindowsUser
                // true yet keeps the saved user name.
                if (value)
                {
                    SecurePassword = null;
                    UserName = string.Empty;
                }

                RaisePropertyChanged(() => UseDatabaseUser);
                RaisePropertyChanged(() => UseWindowsUser);
            }
        }


        public ICommand OkCommand { get; set; }
        public ICommand CloseWindowCommand { get; set; }

        public LoginViewModel()
        {
            OkCommand = new RelayCommand<ICloseable>(Ok);
            CloseWindowCommand = new RelayCommand<ICloseable>(Close);
            WarrningVisibility = Visibility.Collapsed;
            UserName = Qualeria.Calculation.TestApplication.Properties.Settings.Default.UserName;
            ServerName = Qualeria.Calculation.TestApplication.Properties.Settings.Default.ServerName;
            DatabaseName = Qualeria.Calculation.TestApplication.Properties.Settings.Default.DatabaseName;
            UseDatabaseUser = Qualeria.Calculation.TestApplication.Properties.Settings.Default.UseDatabaseUser;
        }

        private void Close(ICloseable window)
        {
            if (window != null)
                window.Close();
        }

        private void Ok(ICloseable window)
        {
            // Turns the SecureString into a plain string for the login call.
            var sessionId = new NetworkCredential(string.Empty, SecurePassword).Password;

            // The repository stays open while the calculations dialog and any windows it opens use
            // it, and is disposed only after they close.
            using (var rep = new Repository())
            {
                var result = rep.Login(ServerName, DatabaseName, UserName, sessionId);

                if (result.IsLoggedIn)
                {
                    SaveLoginProperties();
                    var calculationsViewModel = new CalculationsViewModel(rep);
                    var calculationsView = new CalculationsView { ViewModel = calculationsViewModel };
                    // ShowDialog blocks until the list window closes, so the login window closes
                    // after it.
                    calculationsView.ShowDialog();

                    Close(window);
                }
                else
                {
                    WarrningVisibility = Visibility.Visible;
                    WarrningMessage = result.Message;
                }
            }
        }

        private void SaveLoginProperties()
        {
            Qualeria.Calculation.TestApplication.Properties.Settings.Default.UserName = UserName;
            Qualeria.Calculation.TestApplication.Properties.Settings.Default.ServerName = ServerName;
            Qualeria.Calculation.TestApplication.Properties.Settings.Default.DatabaseName = DatabaseName;
            Qualeria.Calculation.TestApplication.Properties.Settings.Default.UseDatabaseUser = UseDatabaseUser;
            Qualeria.Calculation.TestApplication.Properties.Settings.Default.Save();
        }
    }
}
