// Stand-in for SQL Server (Compact), used only by the tests on this machine: the factory that LINQ to SQL
// gets from DbProviderFactories under "System.Data.SqlServerCe.3.5" when a connection string names an .sdf
// file. It makes the connections, commands and parameters that keep the data in SQLite.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Makes the stand-in's connections, commands and parameters.
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        #region Statics
        /// <summary>
        /// The one factory, found by DbProviderFactories through this field.
        /// </summary>
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();
        #endregion

        #region Constructor
        private SqlCeProviderFactory()
        {
        }
        #endregion

        #region Methods
        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqlCeCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new SqlCeCommand().CreateParameter();
        }
        #endregion
    }
}
