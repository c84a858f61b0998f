// Stand-in for the host platform: business flow instances read from the link tables: an entry
// table T has its links in T_LK (FENTRYID: the row; FSTABLENAME, FSID: the source row), and each
// source row is followed the same way through its own table's links, as far as they go. A row is
// pushed when some T_LK names it as a source.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.Core.BusinessFlow.ServiceArgs;
using Kingdee.BOS.Orm;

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

        /// <summary>Whether a target row's links (any table's T_LK) name this row of the entity's table as its source.</summary>
        public static bool IsPush(Context ctx, IsPushArgs args)
        {
            var entity = args.BusinessInfo.GetEntity(args.EntityKey);
            if (entity == null || args.DataEntity == null) return false;
            var linkTables = DBUtils.ExecuteDynamicObject(ctx, "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME LIKE '%\\_LK'");
            foreach (var t in linkTables)
            {
                if (DBUtils.ExecuteScalar<long>(ctx, "SELECT COUNT(1) FROM " + t["TABLE_NAME"] + " WHERE FSTABLENAME = @t AND FSID = @id", 0L,
                    new SqlParam("@t", KDDbType.String, entity.TableName), new SqlParam("@id", KDDbType.Int64, Convert.ToInt64(OrmUtils.GetPrimaryKeyValue(args.DataEntity)))) > 0)
                    return true;
            }
            return false;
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
