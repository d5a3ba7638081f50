using System;
using System.Data.SqlClient;

using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Gives the connection string of the program's database.
    /// </summary>
    public class ConnectionManager
    {
        #region Statics
        private static readonly ConnectionManager _instance = new ConnectionManager();

        public static ConnectionManager Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Constructor
        private ConnectionManager()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// The configured connection to the database, made to log on with the Windows account of
        /// the user (integrated security, no user name or password).
        /// </summary>
        public string GetConnectionStringForWindowsAuthentication()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(Settings.Default.STOREASSISTANTConnectionString);
            builder.Remove("User ID");
            builder.Remove("Password");
            builder.IntegratedSecurity = true;
            return builder.ConnectionString;
        }
        #endregion
    }
}
