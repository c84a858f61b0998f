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

        /// <summary>A parameter typed by the framework's DbType: the KDDbType of the same name (String if none).</summary>
        public SqlParam(string name, System.Data.DbType dbType, object value)
        {
            KDDbType kdType;
            Name = name;
            KDDbType = System.Enum.TryParse(dbType.ToString(), out kdType) ? kdType : KDDbType.String;
            Value = value;
        }

        public string Name { get; set; }
        public KDDbType KDDbType { get; set; }
        public object Value { get; set; }
    }
}
