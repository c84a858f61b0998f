// Stand-in for the host platform: the model of a list form: the organisation it is isolated to.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Core.List
{
    public class ListModel : Kingdee.BOS.Host.HostFormModel, ITreeListModel
    {
        public ListModel(Context ctx, Kingdee.BOS.Core.Metadata.BusinessInfo info) : base(ctx, info)
        {
            IsolationOrgList = new List<long>();
        }

        /// <summary>The chosen rows' bills, loaded by their primary keys.</summary>
        public Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetData(ListSelectedRowCollection rows)
        {
            var result = new Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection(BusinessInfo.GetDynamicObjectType());
            object[] pks = rows.Select(r => (object)r.PrimaryKeyValue).Distinct().ToArray();
            foreach (var o in Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(Context, pks, BusinessInfo.GetDynamicObjectType())) result.Add(o);
            return result;
        }

        /// <summary>The list's rows from startRow on, at most count of them: the form's bills in the
        /// order of their keys (the stand-in list shows every bill of its form). The last argument (whether
        /// the list pages) is not regarded.</summary>
        public Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetData(int startRow, int count, bool isPaging)
        {
            var form = BusinessInfo.GetForm();
            var keys = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, string.Format("SELECT {0} FROM {1} ORDER BY {0}",
                form.PkFieldName, BusinessInfo.GetEntity(0).TableName));
            object[] pks = keys.Skip(startRow).Take(count).Select(k => k[0]).ToArray();
            var result = new Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection(BusinessInfo.GetDynamicObjectType());
            foreach (var o in Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(Context, pks, BusinessInfo.GetDynamicObjectType())) result.Add(o);
            return result;
        }

        public string CurrGroupId { get; private set; }
        public object CurrSelectIds { get; private set; }
        public object CurrGroupParentId { get; private set; }
        public List<Kingdee.BOS.Core.Metadata.TreeNode> LoadedGroupNodes { get; } = new List<Kingdee.BOS.Core.Metadata.TreeNode>();
        public Dictionary<string, int> GroupNodePosition { get; } = new Dictionary<string, int>();

        /// <summary>A node of the group tree chosen: the form's (first) group and the node (none for the root "0").</summary>
        public void SelectGroupNode(string nodeId)
        {
            var group = BusinessInfo.GetForm().FormGroups == null ? null : BusinessInfo.GetForm().FormGroups.FirstOrDefault();
            CurrGroupId = group == null ? null : group.Id;
            CurrSelectIds = CurrGroupParentId = string.IsNullOrWhiteSpace(nodeId) || nodeId == "0" ? null : nodeId;
        }

        /// <summary>The group tree's nodes under a node: the group form's rows of that parent (FPARENTID;
        /// the root is "0"), numbered and named, kept as loaded with their places; none without a group.</summary>
        public List<Kingdee.BOS.Core.Metadata.TreeNode> LoadGroupNodes(string parentId)
        {
            var nodes = new List<Kingdee.BOS.Core.Metadata.TreeNode>();
            var group = BusinessInfo.GetForm().FormGroups == null ? null : BusinessInfo.GetForm().FormGroups.FirstOrDefault();
            var field = group == null ? null : group.GroupField as Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField;
            if (field == null || field.LookUpObject.TableName == null) return nodes;
            var o = field.LookUpObject;
            string sql = string.Format("SELECT {0}, {1}, {2} FROM {3} WHERE FPARENTID = @parent ORDER BY {1}", o.PkFieldName, o.NumberFieldName, o.NameFieldName, o.TableName);
            foreach (var r in Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, sql, null, null, System.Data.CommandType.Text,
                new Kingdee.BOS.SqlParam("@parent", Kingdee.BOS.KDDbType.String, string.IsNullOrEmpty(parentId) ? "0" : parentId)))
            {
                var node = new Kingdee.BOS.Core.Metadata.TreeNode { id = r[o.PkFieldName].ToString(), parentid = parentId, text = string.Format("({0}){1}", r[o.NumberFieldName], r[o.NameFieldName]) };
                GroupNodePosition[node.id] = nodes.Count;
                LoadedGroupNodes.RemoveAll(n => n.id == node.id);
                LoadedGroupNodes.Add(node);
                nodes.Add(node);
            }
            return nodes;
        }

        public long IsolationOrgId { get; set; }
        public List<long> IsolationOrgList { get; private set; }
    }
}
