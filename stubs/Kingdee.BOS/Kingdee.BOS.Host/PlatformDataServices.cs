// Stand-in for the host platform: the list data service, over DBUtils.
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Host
{
    public class PlatformListDataService : IListDataService
    {
        public void DeleteTableRows(Context ctx, string tableName, string primaryKey, object[] primaryKeyValues)
        {
            if (primaryKeyValues == null || primaryKeyValues.Length == 0) return;
            var ps = primaryKeyValues.Select((v, i) => new SqlParam("@pk" + i, KDDbType.String, v)).ToList();
            DBUtils.Execute(ctx, string.Format("DELETE FROM {0} WHERE {1} IN ({2})", tableName, primaryKey, string.Join(",", ps.Select(p => p.Name))), ps);
        }
    }
}
