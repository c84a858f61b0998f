// Stand-in for the host platform: a named SQL parameter handed to DBUtils.
using System.Data;

namespace Kingdee.BOS
{
    public class SqlParam
    {
        public SqlParam(string name, KDDbType dbType, object value)
        {
            Name = name;
            KDDbType = dbType;
            Value = value;
            Direction = ParameterDirection.Input;
        }

        public SqlParam(string name, DbType dbType, object value)
            : this(name, KDDbType.String, value)
        {
        }

        public SqlParam(string name, KDDbType dbType, object value, ParameterDirection direction)
            : this(name, dbType, value)
        {
            Direction = direction;
        }

        public string Name { get; set; }
        public KDDbType KDDbType { get; set; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; set; }
        public int Size { get; set; }
    }
}
