/*
 * Drives the food unit list. It restricts rows to ENMFEELKIND '3', builds a tree of food kinds and
 * their foods for the current organization, and filters the grid by the foods of a clicked kind.
 * It also handles the batch "set default unit" button. PreOpenForm stores the open parameters that
 * AfterBindData later reads to hide the toolbar or single menu items. Building the tree fills
 * kindFoodsDic, which TreeNodeClick then reads. For each selected row that is not yet default, the
 * batch button marks it default in pos_feels and pos_fooddef across the use organization and the
 * policy target organizations, then demotes the other defaults of the same food.
 */
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.CommonFilter;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.List.PlugIn.Args;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 描述：食品单位维护列表插件
    /// </summary>
    [Description("食品单位维护列表插件"), HotUpdate]
    public class JALMERENFoodUnitList : AbstractListPlugIn
    {
        /// <summary>
        /// Maps a kind node id to a comma list of its food ids, filled while the tree is built. For
        /// example, kind "12" with foods 5 and 9 gives "5,9".
        /// </summary>
        Dictionary<string, string> kindFoodsDic = new Dictionary<string, string>();
        /// <summary>
        /// Stays "1" unless the ShowMenu open parameter sets it. A value of "0" hides the whole
        /// toolbar in AfterBindData.
        /// </summary>
        string showMenu = "1";

        /// <summary>
        /// Open parameters saved in PreOpenForm. AfterBindData reads HiddenMnus from them, so this
        /// must be set before binding.
        /// </summary>
        Dictionary<string, object> customParams;

        /// <summary>
        /// 打开界面前参数准备
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            customParams = e.OpenParameter.GetCustomParameters();

            if (customParams.ContainsKey("ShowMenu"))
            {
                showMenu = customParams["ShowMenu"].ToString();
            }
        }

        /// <summary>
        /// 界面绑定数据后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // "0" hides the whole toolbar and ignores HiddenMnus. Otherwise HiddenMnus holds
            // comma-separated bar item keys, each hidden one by one, e.g. "tbNew,tbDelete".
            if (showMenu == "0")
                this.HideToolBar();
            else
            {
                if (customParams.ContainsKey("HiddenMnus"))
                {
                    string[] hiddenMenus = customParams["HiddenMnus"].ToString().Split(',');
                    foreach (string menu in hiddenMenus)
                    {
                        this.View.GetMainBarItem(menu).Visible = false;
                    }
                }
            }
            // When the list is embedded in the food form, the first panel of FListSpliter is
            // hidden. The appearance check skips layouts that have no such splitter.
            if (this.View.ParentFormView != null && this.View.ParentFormView.UserParameterKey.EqualsIgnoreCase("DE_TALNOVEL_Food"))
            {
                string key = "FListSpliter";
                var appearance = this.View.LayoutInfo.GetAppearance(key);
                if (appearance != null)
                {
                    this.View.GetControl<SplitContainer>(key).HideFirstPanel(true);
                }
            }
        }
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            // Joins with AND so an existing filter keeps applying. For example, "FX = 1" becomes
            // "FX = 1 AND  ENMFEELKIND = '3'", and an empty filter gets only the condition.
            if (!string.IsNullOrWhiteSpace(e.FilterString))
            {
                e.FilterString += " AND ";
            }
            e.FilterString += " ENMFEELKIND = '3'";
        }
        /// <summary>
        /// 工具栏按钮单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Lowercasing makes the key match regardless of case.
            if (e.BarItemKey.ToLower() == "tbbatchsetdefunit")
            {
                var selectedRowsInfo = this.ListView.SelectedRowsInfo;
                if (!selectedRowsInfo.Any())
                {
                    this.View.ShowWarnningMessage("请选择默认食品单位");
                    return;
                }
                // Validation covers the whole selection before any write, so one bad row stops the
                // batch with nothing changed.
                if (!CheckSelect(selectedRowsInfo))
                {
                    return;
                }
                List<int> orgIds = GetAllcateOrgIds();
                for (int i = 0; i < selectedRowsInfo.Count; i++)
                {
                    bool isDefault = Convert.ToBoolean(selectedRowsInfo[i].DataRow["FISDEFAULT"]);
                    // Rows that are already default are skipped, yet the success message still
                    // shows at the end.
                    if (!isDefault)
                    {
                        int id = Convert.ToInt32(selectedRowsInfo[i].DataRow["FID"]);
                        int orgId = Convert.ToInt32(selectedRowsInfo[i].DataRow["FUseOrgId_Id"]);
                        int foodId = Convert.ToInt32(selectedRowsInfo[i].DataRow["FUseUnitFood_Id"]);
                        string foodNumber = ((DynamicObject)selectedRowsInfo[i].DataRow["FUseUnitFood_Ref"])["Number"].ToString();
                        // This row is marked default first. HandleElseFoodDefaultUnit then demotes
                        // only rows with a different fid, so the new default survives.
                        UpdateFoodDefaultUnit(orgId, orgIds, id);
                        HandleElseFoodDefaultUnit(orgId, orgIds, id, foodNumber);
                    }
                }
                this.View.ShowMessage("设置成功！");
                // Reloads the grid so the new FISDEFAULT values show.
                this.View.Refresh();
            }

        }
        /// <summary>
        /// 加载树形列表数据
        /// </summary>
        /// <param name="e"></param>
        public override void TreeLoadData(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeLoadDataArgs e)
        {
            var treeView = this.View.GetControl<TreeView>("FGroupTreeView");
            //构建树结构
            TreeNode topNode = this.BuildTreeNode();
            //设置顶级节点
            treeView.SetRootNode(topNode);
            //默认展开节点
            treeView.SetExpanded(true);
            // Cancelling stops the framework's own tree load, so only the tree built here is
            // shown.
            e.Cancel = true;
        }
        /// <summary>
        /// 树节点点击过滤表格
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            var filterParam = this.Model.TreeViewFilterParameter as TreeViewFilterParameter;
            // The filter is reset before the node is checked. Clicking the root "0", a food leaf
            // or a kind without foods therefore leaves the grid unfiltered by food.
            filterParam.FilterString = string.Empty;
            filterParam.IgnoreSelectedGroupIds = false;
            string filterString = string.Empty;
            if (e.NodeId == "0")
                return;
            if (kindFoodsDic.ContainsKey(e.NodeId))
            {
                // For example, this gives " FUSEUNITFOOD IN (5,9)". Group ids are ignored so the
                // kind's food list alone decides the rows.
                filterString = string.Format(" FUSEUNITFOOD IN ({0})", kindFoodsDic[e.NodeId]);
                filterParam.FilterString = filterString;
                filterParam.IgnoreSelectedGroupIds = true;
            }
        }
        /// <summary>
        /// 生成树节点
        /// </summary>
        /// <returns></returns>
        private TreeNode BuildTreeNode()
        {
            TreeNode topNode = new TreeNode();
            // The root uses id "0", which TreeNodeClick treats as "show all".
            topNode.id = "0";
            topNode.parentid = "0";
            topNode.text = "全部";
            PerformBindingToTree(topNode);
            return topNode;
        }
        /// <summary>
        /// 绑定数据到树
        /// </summary>
        /// <param name="topNode"></param>
        private void PerformBindingToTree(TreeNode topNode)
        {
            // Loads kinds of the current organization that match the status codes, with names in
            // the user's locale by LCID.
            string sql = string.Format(@"SELECT FK.FID, FK.FNUMBER, FKL.FNAME FROM POS_FOODKIND FK
INNER JOIN POS_FOODKIND_L FKL ON FK.FID = FKL.FID AND FKL.FLOCALEID = {0}
WHERE FK.FDOCUMENTSTATUS = 'C' AND FK.FFORBIDSTATUS = 'A' AND FK.FUSEORGID = {1}", Context.UserLocale.LCID, Context.CurrentOrganizationInfo.ID);

            DataSet foodKindDataSet = DBUtils.ExecuteDataSet(Context, sql);
            // With no kind table the root is returned without children.
            if (foodKindDataSet == null || foodKindDataSet.Tables.Count == 0)
                return;
            DataTable foodKindsTable = foodKindDataSet.Tables[0];

            // Loads foods of the same organization with PARENTID set to their kind's FID, ordered
            // by kind number.
            sql = string.Format(@"
SELECT F.FOODID AS FID, F.FNUMBER, FL.FNAME, FK.FID PARENTID FROM POS_FOODDEF F
INNER JOIN  POS_FOODKIND FK ON FK.FID = F.KINDNO
INNER JOIN POS_FOODDEF_L FL ON F.FOODID = FL.FOODID AND FL.FLOCALEID = {0}
WHERE F.FDOCUMENTSTATUS = 'C' AND F.FFORBIDSTATUS = 'A' AND F.FUSEORGID = {1} ORDER BY FK.FNUMBER", Context.UserLocale.LCID, Context.CurrentOrganizationInfo.ID);

            DataSet foodsDataSet = DBUtils.ExecuteDataSet(Context, sql);
            DataTable foodsTable = foodsDataSet.Tables[0];


            // Each kind scans all food rows to find its children. Kinds without foods still appear
            // as empty nodes, and foods whose kind is not in the first result are never shown.
            foreach (DataRow dr in foodKindsTable.Rows)
            {
                TreeNode node = CreateTreeNode(dr, topNode.id);
                foreach (DataRow foodDr in foodsTable.Rows)
                {
                    // Ids are compared as strings because node ids are strings built by
                    // CreateTreeNode.
                    if (foodDr["PARENTID"].ToString() != node.id)
                        continue;

                    if (kindFoodsDic.ContainsKey(node.id))
                        kindFoodsDic[node.id] = kindFoodsDic[node.id] + "," + foodDr["FID"].ToString();
                    else
                        kindFoodsDic.Add(node.id, foodDr["FID"].ToString());

                    TreeNode childNode = CreateTreeNode(foodDr, node.id);
                    node.children.Add(childNode);
                }
                topNode.children.Add(node);
            }
        }
        private TreeNode CreateTreeNode(DataRow dr, string parentId)
        {
            TreeNode node = new TreeNode();
            node.id = dr["FID"].ToString();
            // The label is "number(name)", e.g. "F001(Rice)".
            node.text = string.Format("{0}({1})", dr["FNUMBER"], dr["FNAME"]);
            node.parentid = parentId;
            return node;
        }

        /// <summary>
        /// Rejects the selection on the first row without a food, or on a second row whose
        /// organization and food key is already in the set, each time with an error message.
        /// </summary>
        private bool CheckSelect(ListSelectedRowCollection selectedRowsInfo)
        {
            HashSet<string> set = new HashSet<string>();
            for (int i = 0; i < selectedRowsInfo.Count; i++)
            {
                DynamicObject orgObj = selectedRowsInfo[i].DataRow["FUseOrgId_Ref"] as DynamicObject;
                int id = Convert.ToInt32(selectedRowsInfo[i].DataRow["FID"]);
                int orgId = Convert.ToInt32(selectedRowsInfo[i].DataRow["FUseOrgId_Id"]);
                int foodId = Convert.ToInt32(selectedRowsInfo[i].DataRow["FUseUnitFood_Id"]);
                if (foodId == 0)
                {
                    this.View.ShowErrMessage(string.Format("使用组织【{0}】的食品单位【{1}】的使用食品为空", orgObj["Name"], selectedRowsInfo[i].DataRow["FNUMBER"]));
                    return false;
                }
                // HashSet.Add returns false when the key is already present, which marks a
                // duplicate organization and food pair.
                if (!set.Add(string.Format("{0}{1}", orgId, foodId)))
                {
                    DynamicObject foodObj = selectedRowsInfo[i].DataRow["FUseUnitFood_Ref"] as DynamicObject;
                    this.View.ShowErrMessage(string.Format("使用组织【{0}】的使用食品【{1}】重复设置默认食品单位！", orgObj["Name"], foodObj["Name"]), "一个使用组织的食品只能设置一个默认食品单位");
                    return false;
                }
            }
            return true;
        }

        private List<int> GetAllcateOrgIds()
        {
            string sql = string.Format(@"SELECT  tobt.FTARGETORGID
FROM    T_ORG_BDCtrlPolicy TOB
        INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
        INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                 AND FKEY = 'FIsDefault'
                                                 AND FCONTROLTYPEID = 1
                                                 AND FLOCKED = 1
WHERE  FBASEDATATYPEID = 'JALMEREN_FoodUnitEntry'");
            // Returns the target organizations of the locked FIsDefault control policy, or an
            // empty list.
            return DBUtils.ExecuteEnumerable(this.Context, sql).Select(x => x.GetInt32(0)).ToList();
        }
        private void HandleElseFoodDefaultUnit(int orgId, List<int> orgIds, int id, string foodNumber)
        {
            string sql = $@"SELECT f.fid FROM  pos_feels f 
INNER JOIN pos_fooddef def ON def.FOODID = f.fuseunitfood
WHERE def.FNUMBER=@FNumber and f.ISDEFAULT = 1 AND f.fid<>{id} AND f.FMASTERID = f.fid and f.fuseorgid = {orgId}";
            // Finds other default master rows of the same food number in this organization, each
            // then demoted through SetElseNotDefault.
            var feels = DBUtils.ExecuteEnumerable(this.Context, sql, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, foodNumber));
            if (!feels.Any())
                return;
            foreach (var feel in feels)
            {
                int feelId = feel.GetInt32(0);
                SetElseNotDefault(feelId, orgId, orgIds);
            }
        }
        private void SetElseNotDefault(int id, int orgId, List<int> orgIds)
        {
            string sql = $@"update pos_feels set isdefault = 0 where FMASTERID = {id} and fuseorgid in ({AppendOrgId(orgId, orgIds)})";
            DBUtils.Execute(this.Context, sql);
            if (!orgIds.Any())
                return;
            // Clears defFoodUnitId only where it still points to this row's fid, so a food whose
            // default is another unit keeps it.
            sql = $@"/*dialect*/ UPDATE def set def.defFoodUnitId= 0 FROM pos_fooddef def
INNER JOIN pos_feels f ON def.FOODID = f.fuseunitfood
WHERE f.FMASTERID = {id} and f.fuseorgid in ({string.Join(",", orgIds)}) and def.defFoodUnitId = f.fid";
            DBUtils.Execute(this.Context, sql);
        }
        private void UpdateFoodDefaultUnit(int orgId, List<int> orgIds, int id)
        {
            // Points defFoodUnitId at this record and then sets isdefault = 1 for every row
            // sharing this master id in the organizations.
            string sql = $@"/*dialect*/ UPDATE def set def.defFoodUnitId= f.fid FROM pos_fooddef def
INNER JOIN pos_feels f ON def.FOODID = f.fuseunitfood
WHERE f.FMASTERID = {id} and f.fuseorgid in ({AppendOrgId(orgId, orgIds)})";
            DBUtils.Execute(this.Context, sql);

            sql = $@"update pos_feels set isdefault = 1 where FMASTERID = {id} and fuseorgid in ({AppendOrgId(orgId, orgIds)})";
            DBUtils.Execute(this.Context, sql);
        }

        /// <summary>
        /// For example, orgId 100 with orgIds [101] gives "100,101", and an empty list gives "100".
        /// </summary>
        private string AppendOrgId(int orgId, List<int> orgIds)
        {
            if (orgIds.Any())
            {
                return orgId + "," + string.Join(",", orgIds);
            }
            else
                return orgId.ToString();
        }
    }
}
