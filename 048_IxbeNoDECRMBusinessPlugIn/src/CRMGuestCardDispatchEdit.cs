/*
 * Form plug-in that edits which organizations receive member cards automatically from the current
 * organization. At initialization every organization becomes one TreeNode, and the saved id list
 * for the current organization splits these nodes between the available-organizations tree and the
 * dispatch tree. Clicking a node records it as that tree's selection. The add and delete buttons
 * move the selected node from one list to the other and redraw both trees. Save joins the dispatch
 * tree's ids with commas and writes them as one row per creator organization.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 会员卡自动分发设置
    /// </summary>
    [Description("会员卡自动分发设置插件")]
    public class CRMGuestCardDispatchEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// These fields belong to this form instance only.
        /// OnInitialize clears and refills them for this form.
        /// </summary>
        private List<TreeNode> allOrgTreeNodes = new List<TreeNode>();
        /// <summary>
        /// These two lists share node instances with allOrgTreeNodes, and after initialization each
        /// organization sits in exactly one of them. UpdateTree keeps that true by moving a node
        /// out of one list as it goes into the other, matching nodes by reference.
        /// </summary>
        private List<TreeNode> orgTreeNodes = new List<TreeNode>();
        private List<TreeNode> dispTreeNodes = new List<TreeNode>();
        private TreeNode orgRoot = null;
        private TreeNode dispRoot = null;
        /// <summary>
        /// These hold the last clicked node id per tree and are kept after the node moves, so
        /// pressing add twice for the same node changes nothing the second time.
        /// </summary>
        private string orgTreeSelectedNodeId = string.Empty;
        private string dispatchTreeSelectedNodeId = string.Empty;
        /// <summary>
        /// The organization id is narrowed from long to int, and it keys both the read and the save
        /// of the dispatch row.
        /// </summary>
        private int currentOrgId = 0;

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            currentOrgId = (int)Context.CurrentOrganizationInfo.ID;
            // Cleared so that a repeated initialization does not list organizations twice.
            allOrgTreeNodes.Clear();

            //初始化树中数据
            List<OrganizationInfo> orginfos = GetAllOrganizations(this.Context);
            foreach (OrganizationInfo info in orginfos)
            {
                TreeNode node = new TreeNode();
                node.id = info.ID.ToString();
                node.text = info.Name;
                allOrgTreeNodes.Add(node);
            }
            // Both roots use id "0". The trees add their nodes under it, and UpdateTree ignores it
            // as a selection.
            orgRoot = new TreeNode();
            orgRoot.id = "0";
            orgRoot.text = "可选组织";
            dispRoot = new TreeNode();
            dispRoot.id = "0";
            dispRoot.text = "自动发放到";

            // One saved id list drives both trees: one takes the nodes whose ids are in it and the
            // other takes the rest. Ids in the list with no matching organization appear in
            // neither tree.
            var dispatchedOrgIds = GetDispatchedOrgIds(this.Context, currentOrgId);
            InitOrgTree(dispatchedOrgIds);
            InitDispatchTree(dispatchedOrgIds);
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.View.Model.SetValue("FOrgId", Context.CurrentOrganizationInfo.ID);
            this.View.Model.SetValue("FOrgName", Model.Context.CurrentOrganizationInfo.Name);
        }

        #region 初始化树
        private void InitOrgTree(List<int> dispatedOrgs)
        {
            var orgTree = this.View.GetControl<TreeView>("FTreeOrg");
            orgTree.SetMutliSelect(false);
            orgTree.SetRootNode(orgRoot);
            orgTreeNodes.Clear();
            foreach (TreeNode node in allOrgTreeNodes)
            {
                // Node ids were made from long values, so int.Parse turns them back to match the
                // saved ints.
                if (!dispatedOrgs.Contains(int.Parse(node.id)))
                {
                    orgTreeNodes.Add(node);
                }
            }
            orgTree.AddNodes("0", orgTreeNodes);
        }

        private void InitDispatchTree(List<int> dispatedOrgs)
        {
            var dispatchTree = this.View.GetControl<TreeView>("FTreeDispatchOrg");
            dispatchTree.SetMutliSelect(false);
            dispatchTree.SetRootNode(dispRoot);
            dispTreeNodes.Clear();
            foreach (TreeNode node in allOrgTreeNodes)
            {
                if (dispatedOrgs.Contains(int.Parse(node.id)))
                {
                    dispTreeNodes.Add(node);
                }
            }
            dispatchTree.AddNodes("0", dispTreeNodes);
        }

        #endregion

        #region 树事件
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Keys are compared in lower case, and a click is recorded only for the tree it came
            // from.
            if (e.Key.ToLower() == "ftreeorg")
            {
                orgTreeSelectedNodeId = e.NodeId;
                return;
            }
            if (e.Key.ToLower() == "ftreedispatchorg")
            {
                dispatchTreeSelectedNodeId = e.NodeId;
            }
        }
        #endregion

        #region 按钮控制
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            switch (e.Key.ToLower())
            {
                case "fbtnadd":
                    UpdateTree(orgTreeSelectedNodeId, true);
                    break;
                case "fbtndel":
                    UpdateTree(dispatchTreeSelectedNodeId, false);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 菜单控制
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string key = e.BarItemKey.ToLower();
            switch (key)
            {
                case "tbsave":
                    string dispatchIds = string.Empty;
                    // Ids are joined in list order with commas and no trailing comma. Nodes 101
                    // and 205 give "101,205", and an empty list gives an empty string, which
                    // GetDispatchedOrgIds later reads as no dispatch.
                    int idscount = dispTreeNodes.Count;
                    for (int i = 0; i < idscount; i++)
                    {
                        dispatchIds = dispatchIds + dispTreeNodes[i].id;
                        if (i != idscount - 1)
                            dispatchIds += ",";
                    }
                    string notificationstr = (SaveDispatchOrgs(this.Context, currentOrgId, dispatchIds)) ? "保存成功。" : "保存失败。";
                    View.ShowMessage(notificationstr, MessageBoxType.Notice);
                    break;
                default:
                    break;
            }
            // For this form, the base handler runs after the save.
            base.BarItemClick(e);
        }
        #endregion

        #region 私有方法

        private void UpdateTree(string nodeid, bool isAdd)
        {
            // When nothing is selected yet, or the root is selected, nothing moves.
            if (string.IsNullOrEmpty(nodeid) || nodeid == "0")
            {
                return;
            }
            // The id is looked up among all organizations so that the same node instance is moved
            // between the lists.
            var orgNode = allOrgTreeNodes.Where(r => r.id == nodeid).FirstOrDefault();
            if (orgNode == null)
            {
                return;
            }
            if (isAdd)
            {
                if (orgTreeNodes.Contains(orgNode))
                {
                    orgTreeNodes.Remove(orgNode);
                }
                if (!dispTreeNodes.Contains(orgNode))
                {
                    dispTreeNodes.Add(orgNode);
                }
            }
            else
            {
                if (!orgTreeNodes.Contains(orgNode))
                {
                    orgTreeNodes.Add(orgNode);
                }
                if (dispTreeNodes.Contains(orgNode))
                {
                    dispTreeNodes.Remove(orgNode);
                }
            }

            // Both trees are rebuilt from the current lists by resetting their roots and adding
            // all their nodes under root "0".
            var orgTree = this.View.GetControl<TreeView>("FTreeOrg");
            orgTree.SetMutliSelect(false);
            orgTree.SetRootNode(orgRoot);
            orgTree.AddNodes("0", orgTreeNodes);

            var dispatchTree = this.View.GetControl<TreeView>("FTreeDispatchOrg");
            dispatchTree.SetMutliSelect(false);
            dispatchTree.SetRootNode(dispRoot);
            dispatchTree.AddNodes("0", dispTreeNodes);
        }
        #endregion
        #region static
        /// <summary>
        /// 获取所有组织信息
        /// </summary>
        /// <returns></returns>
        private List<OrganizationInfo> GetAllOrganizations(Context ctx)
        {
            List<OrganizationInfo> infos = new List<OrganizationInfo>();
            // The left join keeps organizations that have no name row for locale id 2052.
            string strSql = @"/*dialect*/ 
							select t.FORGID, tl.FNAME from T_ORG_ORGANIZATIONS t
							left join T_ORG_ORGANIZATIONS_L tl on tl.FORGID = t.FORGID and tl.FLOCALEID = 2052 ";
            var result = DBUtils.ExecuteDynamicObject(ctx, strSql);
            foreach (var item in result)
            {
                OrganizationInfo info = new OrganizationInfo();
                info.ID = long.Parse(item["FORGID"].ToString());
                info.Name = item["FNAME"].ToString();
                infos.Add(info);
            }
            return infos;
        }


        private static List<int> GetDispatchedOrgIds(Context ctx, int creatorOrgId)
        {
            List<int> orgids = new List<int>();

            // A non-positive organization id reads nothing and gives an empty list.
            if (creatorOrgId <= 0)
            {
                return orgids;
            }
            string checkSql = string.Format(@"/*dialect*/ select FDispatchOrgId from T_CRM_GUESTCARD_DISP where FCreatorOrgId={0} ", creatorOrgId);
            DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(ctx, checkSql);
            if (dc.Count > 0)
            {
                // Only the first matching row is read and its comma-separated ids are parsed:
                // "101,205" gives 101 and 205, and "101" gives just 101.
                string strIds = dc[0]["FDispatchOrgId"].ToString();
                if (string.IsNullOrEmpty(strIds))
                {
                    return orgids;
                }
                if (strIds.IndexOf(",") < 0)
                {
                    orgids.Add(int.Parse(strIds));
                }
                else
                {
                    List<string> listids = strIds.Split(new char[] { ',' }).ToList();
                    foreach (string id in listids)
                    {
                        orgids.Add(int.Parse(id));
                    }
                }
            }
            return orgids;
        }

        private static bool SaveDispatchOrgs(Context ctx, int currentOrgId, string dispatchOrgs)
        {
            // A non-positive organization id is reported as a failed save without touching the
            // database.
            if (currentOrgId <= 0)
            {
                return false;
            }
            // One statement updates this organization's row if it exists and otherwise inserts it.
            // The organization id is formatted into the text, while the id list is passed as
            // @FDispatchOrgId. The insert names no columns, so its two values fill the table's
            // columns in declared order.
            string saveSql = string.Format(@"/*dialect*/
			if exists (select 1 from T_CRM_GUESTCARD_DISP where FCreatorOrgId={0})
				update T_CRM_GUESTCARD_DISP set FDispatchOrgId=@FDispatchOrgId where FCreatorOrgId={0};
			else
				insert into T_CRM_GUESTCARD_DISP values({0},@FDispatchOrgId);", currentOrgId);
            List<SqlParam> paramList = new List<SqlParam>();
            paramList.Add(new SqlParam("@FDispatchOrgId", KDDbType.String, dispatchOrgs));
            // The save counts as successful when at least one row was affected.
            return DBUtils.Execute(ctx, saveSql, paramList) > 0;
        }
        #endregion
    }
}
