// Stand-in for the host platform: one row of a query result kept after its reader closed, so the
// records ExecuteEnumerable hands out stay readable however the caller enumerates them.
using System;
using System.Data;

namespace Kingdee.BOS.App.Data
{
    internal class RowRecord : IDataRecord
    {
        private readonly DataRow row;

        public RowRecord(DataRow row)
        {
            this.row = row;
        }

        public int FieldCount { get { return row.Table.Columns.Count; } }
        public object this[int i] { get { return row[i]; } }
        /// <summary>
        /// A name that is not a column throws ArgumentException here, from DataRow, where the
        /// IDataRecord contract throws IndexOutOfRangeException.
        /// </summary>
        public object this[string name] { get { return row[name]; } }

        public string GetName(int i) { return row.Table.Columns[i].ColumnName; }
        public string GetDataTypeName(int i) { return row.Table.Columns[i].DataType.Name; }
        public Type GetFieldType(int i) { return row.Table.Columns[i].DataType; }
        public object GetValue(int i) { return row[i]; }

        public int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = row[i];
            return n;
        }

        /// <summary>
        /// A name that is not a column gives -1 here, from DataColumnCollection.IndexOf, where the
        /// IDataRecord contract has GetOrdinal throw IndexOutOfRangeException.
        /// </summary>
        public int GetOrdinal(string name) { return row.Table.Columns.IndexOf(name); }
        public bool GetBoolean(int i) { return Convert.ToBoolean(row[i]); }
        public byte GetByte(int i) { return Convert.ToByte(row[i]); }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            var data = (byte[])row[i];
            if (buffer == null) return data.Length;
            long n = Math.Min(length, data.Length - fieldOffset);
            Array.Copy(data, fieldOffset, buffer, bufferoffset, n);
            return n;
        }

        public char GetChar(int i) { return Convert.ToChar(row[i]); }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            string s = Convert.ToString(row[i]);
            if (buffer == null) return s.Length;
            long n = Math.Min(length, s.Length - fieldoffset);
            s.CopyTo((int)fieldoffset, buffer, bufferoffset, (int)n);
            return n;
        }

        public Guid GetGuid(int i) { return row[i] is Guid ? (Guid)row[i] : new Guid(Convert.ToString(row[i])); }
        public short GetInt16(int i) { return Convert.ToInt16(row[i]); }
        public int GetInt32(int i) { return Convert.ToInt32(row[i]); }
        public long GetInt64(int i) { return Convert.ToInt64(row[i]); }
        public float GetFloat(int i) { return Convert.ToSingle(row[i]); }
        public double GetDouble(int i) { return Convert.ToDouble(row[i]); }
        public string GetString(int i) { return Convert.ToString(row[i]); }
        public decimal GetDecimal(int i) { return Convert.ToDecimal(row[i]); }
        public DateTime GetDateTime(int i) { return Convert.ToDateTime(row[i]); }
        public IDataReader GetData(int i) { throw new NotSupportedException(); }
        public bool IsDBNull(int i) { return row.IsNull(i); }
    }
}
