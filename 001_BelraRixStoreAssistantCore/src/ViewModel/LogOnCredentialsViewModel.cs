using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    #region LogOnCredentialsViewModel

    /// <summary>
    /// View model for the log-on window. The log-on command checks the typed user name and
    /// password; a right pair keeps the user and closes the window, a wrong one shows why.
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

        #endregion //Non - Public Members
    }

    #endregion //LogOnCredentialsViewModel
}
