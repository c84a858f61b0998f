// Stand-in for the host platform: one SQL statement with its parameters, for batches.
using System.Collections.Generic;
using Kingdee.BOS;

namespace Kingdee.BOS.App.Data
{
    public class SqlObject
    {
        public SqlObject(string sql, List<SqlParam> param)
        {
            Sql = sql;
            Param = param ?? new List<SqlParam>();
        }

        public SqlObject(string sql, SqlParam param) : this(sql, new List<SqlParam> { param }) { }

        public string Sql { get; set; }
        public List<SqlParam> Param { get; set; }

        public string SqlText { get { return Sql; } }
        public List<SqlParam> Parameters { get { return Param; } }
    }
}
