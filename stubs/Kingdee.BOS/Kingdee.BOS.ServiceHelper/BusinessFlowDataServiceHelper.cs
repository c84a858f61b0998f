// Stand-in for the host platform: business flow instances read from the link tables: an entry
// table T has its links in T_LK (FENTRYID: the row; FSTABLENAME, FSID: the source row), and each
// source row is followed the same way through its own table's links, as far as they go.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.Core.BusinessFlow.ServiceArgs;

namespace Kingdee.BOS.ServiceHelper
{
    public static class BusinessFlowDataServiceHelper
    {
        /// <summary>One instance per given row that was made from another row.</summary>
        public static BusinessFlowInstanceCollection LoadInstancesByEntityId(Context ctx, LoadInstancesByEntityIdArgs args)
        {
            var result = new BusinessFlowInstanceCollection();
            TableDefine td = BusinessFlowServiceHelper.LoadTableDefine(ctx, args.FormId, args.EntityKey);
            if (td == null || args.EntityIds == null) return result;
            foreach (long id in args.EntityIds)
            {
                var inst = new BusinessFlowInstance();
                var node = new RouteTreeNode(td.TableNumber, id);
                inst.Nodes.Add(node);
                AddSources(ctx, inst, node, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
                if (inst.Nodes.Count > 1) result.Add(inst);
            }
            return result;
        }

        private static void AddSources(Context ctx, BusinessFlowInstance inst, RouteTreeNode node, HashSet<string> seen)
        {
            if (!seen.Add(node.Id.Tbl + "#" + node.Id.EId) || !LinkTableExists(ctx, node.Id.Tbl + "_LK")) return;
            var links = DBUtils.ExecuteDynamicObject(ctx, "SELECT FSTABLENAME, FSID FROM " + node.Id.Tbl + "_LK WHERE FENTRYID = @id", null, null, System.Data.CommandType.Text,
                new SqlParam("@id", KDDbType.Int64, node.Id.EId));
            foreach (var link in links)
            {
                var parent = new RouteTreeNode(Convert.ToString(link["FSTABLENAME"]), Convert.ToInt64(link["FSID"]));
                node.ParentNode = parent;
                inst.Nodes.Add(parent);
                AddSources(ctx, inst, parent, seen);
            }
        }

        private static bool LinkTableExists(Context ctx, string table)
        {
            return DBUtils.ExecuteScalar<long>(ctx, "SELECT COUNT(1) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t", 0L,
                new SqlParam("@t", KDDbType.String, table)) > 0;
        }
    }
}
