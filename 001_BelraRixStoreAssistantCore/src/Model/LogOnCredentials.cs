using System;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// The user name and password typed in the log-on window. IsValid checks them against the
    /// users table and, when they match, keeps the user in LoggedUser.
    /// </summary>
    public class LogOnCredentials : ModelBase
    {
        #region Constructors

        /// <summary>
        /// The check uses the repository manager's user store.
        /// </summary>
        public LogOnCredentials(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
                throw new ArgumentNullException("repositoryManager");

            this._repositoryManager = repositoryManager;
            this.UserName = String.Empty;
            this.Password = String.Empty;
        }

        #endregion

        #region Public Properties

        public String UserName { get; set; }

        public String Password { get; set; }

        /// <summary>
        /// The user found by the last IsValid call that returned true; null otherwise.
        /// </summary>
        public User LoggedUser { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Makes the given server the one that the program connects to, kept in the settings for
        /// later starts, and makes the user store anew for it.
        /// </summary>
        public void UseServer(String server)
        {
            Settings.Default.Server = server;
            this._repositoryManager.CreateRepositories(false);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Clears the list, then checks that both fields are filled and that a user with this name
        /// has exactly this password. The name is matched by the database, the password
        /// case-sensitively here. A wrong name and a wrong password give the same message.
        /// </summary>
        public override Boolean IsValid(ref List<String> errors)
        {
            errors.Clear();
            this.LoggedUser = null;

            if (this.UserName.IsEmpty())
                errors.Add(StringResource.Error_LogOnCredentials_UserName_Empty);

            if (this.Password.IsEmpty())
                errors.Add(StringResource.Error_LogOnCredentials_Password_Empty);

            if (errors.Count > 0)
                return false;

            User user = this._repositoryManager.UserRepository.GetUser(this.UserName);
            if (user == null || user.Password != this.Password)
            {
                errors.Add(StringResource.Error_LogOnCredentials_Invalid);
                return false;
            }

            this.LoggedUser = user;
            return true;
        }

        #endregion

        #region Private Variables

        private readonly RepositoryManager _repositoryManager;

        #endregion
    }
}
