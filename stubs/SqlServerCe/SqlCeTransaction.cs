// Stand-in for SQL Server (Compact), used only by the tests on this machine: a transaction on the SQLite
// database that reports the stand-in connection as its own, as LINQ to SQL checks.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// An SQLite transaction belonging to a <see cref="SqlCeConnection"/>.
    /// </summary>
    public sealed class SqlCeTransaction : DbTransaction
    {
        #region Fields
        private readonly SqlCeConnection _connection;
        private readonly SqliteTransaction _transaction;
        #endregion

        #region Constructor
        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction transaction)
        {
            this._connection = connection;
            this._transaction = transaction;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The SQLite transaction that does the work.
        /// </summary>
        internal SqliteTransaction Inner
        {
            get { return this._transaction; }
        }

        protected override DbConnection DbConnection
        {
            get { return this._connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return this._transaction.IsolationLevel; }
        }
        #endregion

        #region Methods
        public override void Commit()
        {
            this._transaction.Commit();
        }

        public override void Rollback()
        {
            this._transaction.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._transaction.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
