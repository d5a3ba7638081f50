// Stand-in for SQL Server (Compact), used only by the tests on this machine: a command whose T-SQL text
// is translated to SQLite (see SqlTranslator) before it runs on the SQLite connection. Parameters (@p0 ...)
// pass through; DateTime values are written as SQL Server shows them, "yyyy-MM-dd HH:mm:ss.fff", so that
// the stored texts compare in date order. A broken UNIQUE constraint is reported by its name, as SQL Server
// does.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A T-SQL command run on SQLite.
    /// </summary>
    public sealed class SqlCeCommand : DbCommand
    {
        #region Fields
        private readonly SqliteCommand _command = new SqliteCommand();
        private string _commandText = string.Empty;
        private SqlCeConnection _connection;
        private SqlCeTransaction _transaction;
        #endregion

        #region Properties
        /// <summary>
        /// The T-SQL text as given; it is translated when the command runs.
        /// </summary>
        public override string CommandText
        {
            get { return this._commandText; }
            set { this._commandText = value ?? string.Empty; }
        }

        public override int CommandTimeout
        {
            get { return this._command.CommandTimeout; }
            set { this._command.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return this._command.CommandType; }
            set { this._command.CommandType = value; }
        }

        public override bool DesignTimeVisible
        {
            get { return this._command.DesignTimeVisible; }
            set { this._command.DesignTimeVisible = value; }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return this._command.UpdatedRowSource; }
            set { this._command.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get
            {
                return this._connection;
            }
            set
            {
                this._connection = (SqlCeConnection)value;
                this._command.Connection = this._connection == null ? null : this._connection.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get
            {
                return this._transaction;
            }
            set
            {
                this._transaction = (SqlCeTransaction)value;
                this._command.Transaction = this._transaction == null ? null : this._transaction.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return this._command.Parameters; }
        }
        #endregion

        #region Methods
        protected override DbParameter CreateDbParameter()
        {
            return this._command.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return this.Run(() => new SqlCeDataReader(this._command.ExecuteReader(behavior)));
        }

        public override int ExecuteNonQuery()
        {
            return this.Run(() => this._command.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            return this.Run(() => this._command.ExecuteScalar());
        }

        public override void Prepare()
        {
            this.PrepareToRun();
            this._command.Prepare();
        }

        public override void Cancel()
        {
            this._command.Cancel();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._command.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs the translated command; a broken UNIQUE constraint is told by its name.
        /// </summary>
        private T Run<T>(Func<T> run)
        {
            this.PrepareToRun();
            try
            {
                return run();
            }
            catch (SqliteException ex)
            {
                // SQLite names the table and columns: "UNIQUE constraint failed: Firms.FirmName".
                Match failed = Regex.Match(ex.Message, @"UNIQUE constraint failed: ((\w+)\..*)$", RegexOptions.Multiline);
                if (!failed.Success)
                {
                    throw;
                }
                string table = failed.Groups[2].Value;
                string constraint = this.FindUniqueConstraint(table, failed.Groups[1].Value);
                if (constraint == null)
                {
                    throw;
                }
                throw new SqlCeException(string.Format(CultureInfo.InvariantCulture, "Violation of UNIQUE KEY constraint '{0}'. Cannot insert duplicate key in object 'dbo.{1}'.", constraint, table), ex);
            }
        }

        /// <summary>
        /// The name of the table's UNIQUE constraint over the given columns ("Firms.FirmName, ..."), read from its
        /// definition; null when it has none.
        /// </summary>
        private string FindUniqueConstraint(string table, string columns)
        {
            List<string> failedColumns = Regex.Matches(columns, @"\w+\.(\w+)").Cast<Match>().Select(m => m.Groups[1].Value.ToUpperInvariant()).OrderBy(c => c).ToList();
            using (SqliteCommand command = this._command.Connection.CreateCommand())
            {
                command.Transaction = this._command.Transaction;
                command.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @table";
                command.Parameters.AddWithValue("@table", table);
                string definition = (string)command.ExecuteScalar();
                foreach (Match unique in Regex.Matches(definition, @"CONSTRAINT\s+\[?(\w+)\]?\s+UNIQUE\s*\(([^)]*)\)", RegexOptions.IgnoreCase))
                {
                    List<string> uniqueColumns = unique.Groups[2].Value.Split(',').Select(c => Regex.Match(c, @"\w+").Value.ToUpperInvariant()).OrderBy(c => c).ToList();
                    if (uniqueColumns.SequenceEqual(failedColumns))
                    {
                        return unique.Groups[1].Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the SQLite command the translated text and the DateTime parameters their text form.
        /// </summary>
        private void PrepareToRun()
        {
            this._command.CommandText = SqlTranslator.Translate(this._commandText);
            foreach (SqliteParameter parameter in this._command.Parameters)
            {
                if (parameter.Value is DateTime)
                {
                    string text = ((DateTime)parameter.Value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    parameter.DbType = DbType.String;
                    parameter.Value = text;
                }
            }
        }
        #endregion
    }
}
