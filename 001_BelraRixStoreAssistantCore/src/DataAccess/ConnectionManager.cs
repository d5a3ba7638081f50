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
        /// The configured connection to the database, on the server chosen at the advance log-on
        /// when there is one, made to log on with the Windows account of the user (integrated
        /// security, no user name or password).
        /// </summary>
        public string GetConnectionStringForWindowsAuthentication()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(Settings.Default.STOREASSISTANTConnectionString);
            if (!String.IsNullOrEmpty(Settings.Default.Server))
            {
                builder.DataSource = Settings.Default.Server;
            }
            builder.Remove("User ID");
            builder.Remove("Password");
            builder.IntegratedSecurity = true;
            return builder.ConnectionString;
        }

        /// <summary>
        /// The server that the program connects to.
        /// </summary>
        public string GetServer()
        {
            return new SqlConnectionStringBuilder(GetConnectionStringForWindowsAuthentication()).DataSource;
        }

        /// <summary>
        /// The server of the configured connection string.
        /// </summary>
        public string GetConfiguredServer()
        {
            return new SqlConnectionStringBuilder(Settings.Default.STOREASSISTANTConnectionString).DataSource;
        }
        #endregion
    }
}
