using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the change password dialog. The current password must match the user's, and
    /// the new password must be confirmed; the user's password is then updated and stored.
    /// </summary>
    public class ChangePasswordViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private User _user;
        private ChangePassword _changePassword;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The caller's user gets the new password once it is stored.
        /// </summary>
        public ChangePasswordViewModel(ref User user, ref ChangePassword changePassword, RepositoryManager repositoryManager)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (changePassword == null)
            {
                throw new ArgumentNullException("changePassword");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _user = user;
            _changePassword = changePassword;
            _repositoryManager = repositoryManager;
        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => this.Save());
                }
                return _saveCommand;
            }
        }

        #endregion

        #region Properties

        public override string TitleName
        {
            get
            {
                return StringResource.ChangePasswordTitle;
            }
        }

        /// <summary>
        /// True once the new password has been stored.
        /// </summary>
        public bool PasswordUpdated { get; private set; }

        public string CurrentPassword
        {
            get
            {
                return _changePassword.CurrentPassword;
            }
            set
            {
                if (value == _changePassword.CurrentPassword)
                {
                    return;
                }
                _changePassword.CurrentPassword = value;
                OnPropertyChanged("CurrentPassword");
            }
        }

        public string NewPassword
        {
            get
            {
                return _changePassword.NewPassword;
            }
            set
            {
                if (value == _changePassword.NewPassword)
                {
                    return;
                }
                _changePassword.NewPassword = value;
                OnPropertyChanged("NewPassword");
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return _changePassword.ConfirmPassword;
            }
            set
            {
                if (value == _changePassword.ConfirmPassword)
                {
                    return;
                }
                _changePassword.ConfirmPassword = value;
                OnPropertyChanged("ConfirmPassword");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks the three fields, that the current password is the user's and that the new one
        /// is confirmed, then stores the new password. The dialog closes only when the repository
        /// stored it; otherwise the user keeps the old password and the dialog stays open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            if (_changePassword.IsValid(ref errors))
            {
                if (!String.Equals(_changePassword.CurrentPassword, _user.Password))
                {
                    errors.Add(StringResource.Error_ChangePassword_CurrentPassword_Wrong);
                }
                if (!String.Equals(_changePassword.NewPassword, _changePassword.ConfirmPassword))
                {
                    errors.Add(StringResource.Error_ChangePassword_ConfirmPassword_Mismatch);
                }
            }
            if (errors.Count > 0)
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_ChangePasswordViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            string oldPassword = _user.Password;
            _user.Password = _changePassword.NewPassword;
            if (_repositoryManager.UserRepository.UpdateUser(_user))
            {
                PasswordUpdated = true;
                CloseCommand.Execute(null);
            }
            else
            {
                _user.Password = oldPassword;
            }
        }

        #endregion
    }
}
