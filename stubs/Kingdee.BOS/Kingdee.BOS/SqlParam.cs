// Stand-in for the host platform: a named SQL parameter handed to DBUtils.
namespace Kingdee.BOS
{
    public class SqlParam
    {
        public SqlParam(string name, KDDbType dbType, object value)
        {
            Name = name;
            KDDbType = dbType;
            Value = value;
        }

        /// <summary>A parameter typed by its ADO.NET type (Int32, Int64, else a string).</summary>
        public SqlParam(string name, System.Data.DbType dbType, object value)
            : this(name, dbType == System.Data.DbType.Int64 ? KDDbType.Int64 : dbType == System.Data.DbType.Int32 ? KDDbType.Int32 : KDDbType.String, value)
        {
        }

        public string Name { get; set; }
        public KDDbType KDDbType { get; set; }
        public object Value { get; set; }
    }
}
