// Stand-in for SQL Server (Compact), used only by the tests on this machine: a connection to the .sdf file
// named by the connection string's Data Source, which it opens as an SQLite database (other keys, such as
// Integrated Security, are ignored). Foreign keys are enforced, as SQL Server does.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to an SQLite database file that LINQ to SQL takes for SQL Server Compact.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        #region Fields
        private readonly SqliteConnection _connection = new SqliteConnection();
        private string _connectionString = string.Empty;
        #endregion

        #region Properties
        /// <summary>
        /// The SQLite connection that does the work.
        /// </summary>
        internal SqliteConnection Inner
        {
            get { return this._connection; }
        }

        public override string ConnectionString
        {
            get
            {
                return this._connectionString;
            }
            set
            {
                this._connectionString = value ?? string.Empty;
                DbConnectionStringBuilder given = new DbConnectionStringBuilder();
                given.ConnectionString = this._connectionString;
                object dataSource;
                given.TryGetValue("Data Source", out dataSource);
                DbConnectionStringBuilder sqlite = new DbConnectionStringBuilder();
                sqlite["Data Source"] = dataSource ?? string.Empty;
                this._connection.ConnectionString = sqlite.ConnectionString;
            }
        }

        public override string Database
        {
            get { return this._connection.Database; }
        }

        public override string DataSource
        {
            get { return this._connection.DataSource; }
        }

        public override string ServerVersion
        {
            get { return this._connection.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return this._connection.State; }
        }
        #endregion

        #region Methods
        public override void Open()
        {
            this._connection.Open();
            using (SqliteCommand command = this._connection.CreateCommand())
            {
                command.CommandText = "PRAGMA foreign_keys = ON";
                command.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            this._connection.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            this._connection.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, this._connection.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            SqlCeCommand command = new SqlCeCommand();
            command.Connection = this;
            return command;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._connection.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
