// Stand-in for the host platform: typed reads of a data reader's column.
using System;
using System.Data;

namespace Kingdee.BOS.App.Data
{
    public static class DBReaderUtils
    {
        /// <summary>The column's value as T; the default of T for DBNull.</summary>
        public static T GetValue<T>(IDataReader reader, string name)
        {
            object v = reader[name];
            if (v == null || v == DBNull.Value) return default(T);
            if (v is T) return (T)v;
            return (T)Convert.ChangeType(v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
