using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.DataAccess;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    #region LogOnCredentialsViewModel

    /// <summary>
    /// View model for the log-on window and the advance log-on window that it opens. The log-on
    /// command checks the typed user name and password; a right pair keeps the user and closes the
    /// windows, a wrong one shows why. The advance log-on does the same on the server given there.
    /// Closing the window any other way leaves ValidLogOn false.
    /// </summary>
    public class LogOnCredentialsViewModel : WorkspaceViewModel
    {
        #region Private Members

        /// <summary>
        /// Contains the log-on command.
        /// </summary>
        private RelayCommand _logOnCommand;

        /// <summary>
        /// Contains the commands of the advance log-on.
        /// </summary>
        private RelayCommand _showAdvanceLogInCommand;
        private RelayCommand _advanceLogOnCommand;
        private RelayCommand _resetServerCommand;

        /// <summary>
        /// Contains the server typed in the advance log-on window.
        /// </summary>
        private string _server;

        /// <summary>
        /// Contains the credentials typed in the window.
        /// </summary>
        private LogOnCredentials _logOnCredentials;

        #endregion //Private Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the LogOnCredentialsViewModel class.
        /// </summary>
        public LogOnCredentialsViewModel(LogOnCredentials logOnCredentials)
        {
            if (logOnCredentials == null)
                throw new ArgumentNullException("logOnCredentials");
            _logOnCredentials = logOnCredentials;
            _server = ConnectionManager.Instance.GetServer();
        }

        #endregion //Constructors

        #region Public Members

        /// <summary>
        /// Gets whether the last log-on succeeded.
        /// </summary>
        public bool ValidLogOn
        {
            get { return this.LoggedUser != null; }
        }

        /// <summary>
        /// Gets the user who logged on; null until a log-on succeeds.
        /// </summary>
        public User LoggedUser
        {
            get { return _logOnCredentials.LoggedUser; }
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get
            {
                return _logOnCredentials.UserName;
            }
            set
            {
                if (value == _logOnCredentials.UserName)
                    return;
                _logOnCredentials.UserName = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Gets or sets the password. A PasswordBox cannot be bound, so the window sets it.
        /// </summary>
        public string Password
        {
            get
            {
                return _logOnCredentials.Password;
            }
            set
            {
                if (value == _logOnCredentials.Password)
                    return;
                _logOnCredentials.Password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Gets or sets the database server of the advance log-on.
        /// </summary>
        public string Server
        {
            get
            {
                return _server;
            }
            set
            {
                if (value == _server)
                    return;
                _server = value;
                OnPropertyChanged("Server");
            }
        }

        /// <summary>
        /// Gets a command to open the advance log-on window.
        /// </summary>
        public ICommand ShowAdvanceLogInCommand
        {
            get
            {
                if (_showAdvanceLogInCommand == null)
                    _showAdvanceLogInCommand = new RelayCommand((param) => NavigationActions.ShowAdvanceLogInDialog(this));
                return _showAdvanceLogInCommand;
            }
        }

        /// <summary>
        /// Gets a command to log on to the typed server with the typed user name and password.
        /// </summary>
        public ICommand AdvanceLogOnCommand
        {
            get
            {
                if (_advanceLogOnCommand == null)
                    _advanceLogOnCommand = new RelayCommand((param) => this.AdvanceLogOn());
                return _advanceLogOnCommand;
            }
        }

        /// <summary>
        /// Gets a command to put back the server of the configured connection.
        /// </summary>
        public ICommand ResetServerCommand
        {
            get
            {
                if (_resetServerCommand == null)
                    _resetServerCommand = new RelayCommand((param) => this.Server = ConnectionManager.Instance.GetConfiguredServer());
                return _resetServerCommand;
            }
        }

        /// <summary>
        /// Gets a command to log on with the typed user name and password.
        /// </summary>
        public ICommand LogOnCommand
        {
            get
            {
                if (_logOnCommand == null)
                    _logOnCommand = new RelayCommand((param) => this.LogOn());
                return _logOnCommand;
            }
        }

        #endregion //Public Members

        #region Non - Public Members

        /// <summary>
        /// Checks the credentials. On success the user is kept and the window closed; otherwise
        /// the reasons are shown and the window stays open for another try.
        /// </summary>
        private void LogOn()
        {
            List<string> errors = new List<string>();
            if (_logOnCredentials.IsValid(ref errors))
            {
                base.CloseCommand.Execute(null);
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(GlobalUtilities.CreateSingleString(errors), StringResource.Close);
            }
        }

        /// <summary>
        /// Connects to the typed server, then logs on as the log-on window does.
        /// </summary>
        private void AdvanceLogOn()
        {
            _logOnCredentials.UseServer(this.Server);
            this.LogOn();
        }

        #endregion //Non - Public Members
    }

    #endregion //LogOnCredentialsViewModel
}
