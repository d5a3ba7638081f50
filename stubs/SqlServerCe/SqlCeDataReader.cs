// Stand-in for SQL Server (Compact), used only by the tests on this machine: the reader over SQLite's
// results. LINQ to SQL builds its materializer for this type by name, so it must be called SqlCeDataReader
// and live beside SqlCeConnection. Its typed getters turn what SQLite holds (integers, reals, texts) into
// what the mapping asks for: Int64/Int32/Int16, Boolean from integers, Double, Decimal, DateTime from text.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Reads the rows of an SQLite query as SQL Server's types.
    /// </summary>
    public sealed class SqlCeDataReader : DbDataReader
    {
        #region Fields
        private readonly SqliteDataReader _reader;
        #endregion

        #region Constructor
        internal SqlCeDataReader(SqliteDataReader reader)
        {
            this._reader = reader;
        }
        #endregion

        #region Properties
        public override int Depth
        {
            get { return this._reader.Depth; }
        }

        public override int FieldCount
        {
            get { return this._reader.FieldCount; }
        }

        public override bool HasRows
        {
            get { return this._reader.HasRows; }
        }

        public override bool IsClosed
        {
            get { return this._reader.IsClosed; }
        }

        public override int RecordsAffected
        {
            get { return this._reader.RecordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return this.GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return this.GetValue(this.GetOrdinal(name)); }
        }
        #endregion

        #region Methods
        public override bool Read()
        {
            return this._reader.Read();
        }

        public override bool NextResult()
        {
            return this._reader.NextResult();
        }

        public override void Close()
        {
            this._reader.Close();
        }

        public override DataTable GetSchemaTable()
        {
            return this._reader.GetSchemaTable();
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        public override string GetName(int ordinal)
        {
            return this._reader.GetName(ordinal);
        }

        public override int GetOrdinal(string name)
        {
            return this._reader.GetOrdinal(name);
        }

        public override string GetDataTypeName(int ordinal)
        {
            return this._reader.GetDataTypeName(ordinal);
        }

        public override Type GetFieldType(int ordinal)
        {
            return this._reader.GetFieldType(ordinal);
        }

        public override bool IsDBNull(int ordinal)
        {
            return this._reader.IsDBNull(ordinal);
        }

        public override object GetValue(int ordinal)
        {
            return this._reader.GetValue(ordinal);
        }

        public override int GetValues(object[] values)
        {
            return this._reader.GetValues(values);
        }

        /// <summary>
        /// Like the other Convert-based getters below, this converts whatever SQLite holds, such as
        /// 0 or 1, or a text Convert accepts. SQL Server Compact's reader instead throws
        /// InvalidCastException when the column is not already of the requested type.
        /// </summary>
        public override bool GetBoolean(int ordinal)
        {
            return Convert.ToBoolean(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        public override byte GetByte(int ordinal)
        {
            return Convert.ToByte(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        public override short GetInt16(int ordinal)
        {
            return Convert.ToInt16(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        public override int GetInt32(int ordinal)
        {
            return Convert.ToInt32(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        public override long GetInt64(int ordinal)
        {
            return Convert.ToInt64(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        public override float GetFloat(int ordinal)
        {
            return Convert.ToSingle(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        public override double GetDouble(int ordinal)
        {
            return Convert.ToDouble(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        public override decimal GetDecimal(int ordinal)
        {
            return Convert.ToDecimal(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A DateTime already held is returned as it is. Text is parsed with the invariant culture
        /// and throws FormatException if it cannot be parsed. SQL Server Compact's reader parses no
        /// text and needs a datetime column.
        /// </summary>
        public override DateTime GetDateTime(int ordinal)
        {
            object value = this.GetValue(ordinal);
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public override string GetString(int ordinal)
        {
            return Convert.ToString(this.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        public override char GetChar(int ordinal)
        {
            return this._reader.GetChar(ordinal);
        }

        public override Guid GetGuid(int ordinal)
        {
            return this._reader.GetGuid(ordinal);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return this._reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return this._reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._reader.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
