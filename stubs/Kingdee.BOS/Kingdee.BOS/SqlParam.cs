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

        public string Name { get; set; }
        public KDDbType KDDbType { get; set; }
        public object Value { get; set; }
    }
}
