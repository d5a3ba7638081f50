/*
 * Provisions SQL Server access for one database through SMO. The constructor builds a Server over
 * a SqlClient connection and keeps the database name. CreateLogin creates a SQL login, and
 * CreateUserForLogin then creates a database user mapped to it. Call CreateLogin first, because
 * CreateUserForLogin looks up the login that has the same name as the user. Both methods return
 * true when the object already exists. They report any exception through ReportException and
 * return false instead of throwing.
 */
using System;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
	public class DBManager : IDisposable
    {
		#region Fields

        /// <summary>
        /// Set only by the constructor; every other method reads logins and databases through it.
        /// </summary>
        private Server _sqlServerInstance = null;
		private string _databaseName = null;

		#endregion
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DBManager"/> class.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		/// <param name="databaseName">Name of the database.</param>
		public DBManager(string connectionString, string databaseName)
		{
			if (connectionString == null)
			{
				throw new ArgumentNullException("connectionString");
			}
			if (databaseName == null)
			{
				throw new ArgumentNullException("databaseName");
			}

			// A failure while building the Server is reported, not rethrown, so the constructor
			// still returns and both fields keep their null values.
			try
			{				
			    this._sqlServerInstance = new Server(new ServerConnection(new Microsoft.Data.SqlClient.SqlConnection(connectionString)));
				this._databaseName = databaseName;
			}
            catch (Exception e)
            {
                e.ReportException(e.Message);
            }
		}

		#endregion

		#region Instance Methods
		/// <summary>
		/// Creates the login.
		/// </summary>
		/// <param name="loginName">Name of the login.</param>
		/// <param name="loginPassword">The login password.</param>
		/// <param name="roles">The roles.</param>
		/// <returns></returns>
		public bool CreateLogin(string loginName, string loginPassword, string[] roles)
		{
			bool success = false;
			try
			{
                // An existing login counts as success and is left as it is: its password, default
                // database and roles are not touched. DoesLoginExits throws on a null name inside
                // this try, so a null loginName is reported and the method returns false.
                if (this.DoesLoginExits(loginName))
                {
                    return true;
                }
				// The login uses SQL Server authentication and defaults to this manager's
				// database. It is created with the password first, then added to each server role
				// in roles, then enabled.
				Login login = new Login(this._sqlServerInstance, loginName);
				login.LoginType = LoginType.SqlLogin;
				login.DefaultDatabase = this._databaseName;
				login.Create(loginPassword);
                foreach (var role in roles)
                {
                    login.AddToRole(role);
                }
				login.Enable();
				success = true;
			}
			catch (Exception ex)
			{
			    ex.ReportException(ex.Message);
			}

			return success;
		}


		/// <summary>
		/// Creates the user for login.
		/// </summary>
		/// <param name="userName">Name of the user.</param>
		/// <param name="roles">The roles.</param>
		/// <returns></returns>
		public bool CreateUserForLogin(string userName, string[] roles)
		{
			bool success = false;
			try
			{
                // As with logins, an existing user returns true without any of the roles being
                // applied.
                if (this.DoesUserExits(userName))
                {
                    return true;
                }
				LoginCollection loginCollection = this._sqlServerInstance.Logins;
				Login login = loginCollection[userName];

                // When no login has this name, the throw is caught below, so the call reports it
                // and returns false.
                if (login == null)
                    throw new ArgumentNullException("login");

				// The user is created in the configured database under the login's name, so the
				// user name and the login name match. The roles added to it are database roles.
				User user = new User(this._sqlServerInstance.Databases[this._databaseName], login.Name);
				user.Login = login.Name;
				user.UserType = UserType.SqlLogin;
				user.Create();
                foreach (var role in roles)
			    {
			        user.AddToRole(role);
			    }
				success = true;
			}
			catch (Exception ex)
			{
			    ex.ReportException(ex.Message);
			}

			return success;
		}			

		#endregion

		#region Private Methods
		/// <summary>
		/// Check whether the Login is already exists or not
		/// </summary>
		/// <param name="loginName">Name of the login.</param>
		/// <returns></returns>
		private bool DoesLoginExits(string loginName)
		{
		    // This null check sits outside the try, so the ArgumentNullException reaches the
		    // caller. A failure during the lookup inside the try is reported and yields false.
		    if (loginName == null)
		    {
		        throw new ArgumentNullException("loginName");
		    }
            bool flag = false;
            try
            {
                var logins = this._sqlServerInstance.Logins;
                var curLogin = logins[loginName];
                if(curLogin != null)
                    flag = true;
            }
            catch (Exception ex)
            {
                ex.ReportException(ex.Message);
            }
            return flag;
        }

        /// <summary>
        /// Does the user exits.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns></returns>
        private bool DoesUserExits(string userName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            bool flag = false;
            try
            {
                // If the configured database is not on the server, db is null and the next line
                // throws. The catch reports that and the method answers false.
                var db = this._sqlServerInstance.Databases[this._databaseName];
                var curUser = db.Users[userName];
                if (curUser != null)
                    flag = true;
            }
            catch (Exception ex)
            {
                ex.ReportException(ex.Message);
            }
            return flag;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
