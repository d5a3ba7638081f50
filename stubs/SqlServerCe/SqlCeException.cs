// Stand-in for SQL Server (Compact), used only by the tests on this machine: the error raised when a row
// breaks a UNIQUE constraint, worded as SQL Server words it ("Violation of UNIQUE KEY constraint 'UK_...'"),
// since the repositories tell duplicates apart by that text. SQLite's own error is kept as the inner one.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A database error in SQL Server's words.
    /// </summary>
    public sealed class SqlCeException : DbException
    {
        #region Constructor
        internal SqlCeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        #endregion
    }
}
