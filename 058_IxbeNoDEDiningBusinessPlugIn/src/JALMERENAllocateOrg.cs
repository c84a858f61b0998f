/*
 * Drives a dialog where the user ticks organizations that base data from the parent form (a list
 * or a single bill) is to be allocated to. On load it checks whether the parent form id is in
 * T_TALNOVEL_META_AUTOAPPROVE and, if so, forces auto-submit on. After binding, it keeps the
 * organization rows in _sourceDynamicObjectList and builds a tree of filter schemes; clicking a
 * node rebuilds the grid from those kept rows, filtered by the scheme, and keeps earlier ticks.
 * Ticking a row records its organization in orgIds and runs a validator picked by the parent form
 * id. The validator queries control policies and the organization's own copies of the data,
 * appends to msg and opResults, and drops failing organizations from orgIds; a non-empty msg shows
 * a warning and cancels the tick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Shared state lives in three places: the kept row list, filled once per bind, and orgIds, msg
    /// and opResults, which persist across tick events of the same dialog.
    /// </summary>
    [HotUpdate]
    [Description("选择分配组织插件")]
    public class JALMERENAllocateOrg : AbstractDynamicFormPlugIn
    {
        #region 字段
        /// <summary>
        /// 源数据
        /// </summary>
        private List<DynamicObject> _sourceDynamicObjectList = new List<DynamicObject>();

        /// <summary>
        /// 是否自动审核
        /// </summary>
        private bool _isAutoApprove;
        #endregion

        #region override
        /// <summary>
        /// The parent form decides whether allocation results are submitted automatically. A form
        /// listed in T_TALNOVEL_META_AUTOAPPROVE forces this on, and AfterBindData then hides the
        /// switch.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Without a parent view no lookup is done, so _isAutoApprove stays false and the
            // FAutoSubmit switch keeps its bound value and stays visible.
            if (this.View.ParentFormView != null)
            {
                string formId = this.View.ParentFormView.BillBusinessInfo.GetForm().Id;
                // Counts rows whose FID equals the parent form id; any count above zero is treated
                // as a match.
                int mapCount = DBUtils.ExecuteScalar<int>(this.Context, "SELECT COUNT(1) FROM T_TALNOVEL_META_AUTOAPPROVE WHERE FID = @FID", 0, new SqlParam("@FID", KDDbType.String, formId));
                if (mapCount > 0)
                {
                    this.View.Model.SetValue("FAutoSubmit", true);
                    this._isAutoApprove = true;

                    // Persists the user parameter as "True" for the current user, so the setting
                    // outlasts this dialog; this method writes it only in the forced case.
                    UserParamterServiceHelper.Save(this.Context, "AutoSubmitAfterAllocateResult", this.Context.UserId, "True");
                }
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (this._isAutoApprove)
            {
                this.View.GetControl("FAutoSubmit").Visible = false;
            }

            // The list holds references to the bound entry row objects, so they survive the
            // DeleteEntryData call in TreeNodeClick and serve as the master copy of every
            // organization row.
            Entity itemEntity = View.Model.BillBusinessInfo.GetEntity("FOrganizationList");
            DynamicObjectCollection entityRows = View.Model.GetEntityDataObject(itemEntity);
            foreach (DynamicObject dyObj in entityRows)
            {
                this._sourceDynamicObjectList.Add(dyObj);
            }

            this.BindTreeData();
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Only the first selected node is used; "0" is the id BindTreeData gives the root
            // node, meaning no filter.
            string nodeId = e.SelectNodeIds.First();
            bool isAll = nodeId == "0";
            DynamicObjectCollection results = null;
            if (!isAll)
            {
                // Returns the numbers of the organizations listed in the clicked scheme, keeping
                // only those with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A'.
                string sqlStr = @"SELECT ORG.FNUMBER FROM T_DE_OrgFilterSchemaentry b
INNER JOIN T_ORG_ORGANIZATIONS org ON org.FORGID = b.forgid AND org.FDOCUMENTSTATUS = 'C' AND org.FFORBIDSTATUS = 'A'
WHERE b.FID = @FID";
                results = DBServiceHelper.ExecuteDynamicObject(this.Context, sqlStr, null, null, System.Data.CommandType.Text, new SqlParam("@FID", KDDbType.String, nodeId));
            }

            // Runs before the grid is cleared, because the ticks exist only on the displayed rows
            // until copied; rows are matched by OrgId.
            foreach (DynamicObject curRow in (DynamicObjectCollection)View.Model.DataObject["OrganizationList"])
            {
                DynamicObject srcRow = this._sourceDynamicObjectList.FirstOrDefault(x => Convert.ToInt64(x["OrgId"]) == Convert.ToInt64(curRow["OrgId"]));
                if (srcRow != null)
                    srcRow["Select"] = curRow["Select"];
            }

            // From here the grid is rebuilt from scratch, in the order of the kept list, so the
            // displayed order never depends on the scheme.
            View.Model.DeleteEntryData("FOrganizationList");
            var dyDataObject = View.Model.DataObject["OrganizationList"] as DynamicObjectCollection;
            // 开始重新填充源数据
            int currentRow = 0;
            foreach (DynamicObject dyObj in this._sourceDynamicObjectList)
            {
                if (!isAll)
                {
                    // Filtering matches on organization number, not id. A scheme organization that
                    // is not in the kept list is ignored, and a kept row whose number is not
                    // returned is skipped. For example, kept rows 101, 102 and 103 with a scheme
                    // returning 101 and 103 give a two-row grid.
                    if (results.FirstOrDefault(x => x["FNUMBER"].ToString() == dyObj["OrgNumber"].ToString()) == null)
                        continue;
                }

                // Each created row is appended at index currentRow, which counts only rows
                // actually added, so skipped rows leave no gaps in dyDataObject.
                View.Model.CreateNewEntryRow("FOrganizationList");
                dyDataObject[currentRow]["OrgNumber"] = dyObj["OrgNumber"];
                dyDataObject[currentRow]["OrgName"] = dyObj["OrgName"];
                dyDataObject[currentRow]["OrgId"] = dyObj["OrgId"];
                // The stored Select state is copied back, so ticks made before switching schemes
                // reappear. Ticks on the shown rows are saved to the stored rows before clearing.
                dyDataObject[currentRow]["Select"] = dyObj["Select"];

                currentRow++;
            }

            // The entry data was changed directly on the data object, so the grid is refreshed
            // explicitly.
            View.UpdateView("FOrganizationList");
        }

        /// <summary>
        /// Only ticking the select column triggers validation; unticking drops the organization
        /// from orgIds. The organization is recorded first because the validators read and prune
        /// orgIds.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            // The key comparison is exact, so only the select column's field key enters the
            // validation path.
            if (e.Key != "FSELECT")
                return;

            // Dictionary.Remove on an id that was never recorded simply returns false, so
            // unticking an unvalidated row is harmless.
            if (!Convert.ToBoolean(e.Value))
            {
                var orgRows = (DynamicObjectCollection)View.Model.DataObject["OrganizationList"];
                this.orgIds.Remove(Convert.ToInt64(orgRows[e.Row]["OrgId"]));
                return;
            }

            this.GetOrgID(e.Row);

            // Validators remove failing organizations from orgIds themselves, so after a cancelled
            // tick the organization is already out of orgIds.
            this.ValidateBeforeAllocate(e.Row);

            // Any text in msg, from this organization or another one still in orgIds, cancels the
            // tick.
            if (msg.Length > 0)
            {
                this.View.ShowWarnningMessage(msg.ToString(), string.Empty, MessageBoxOptions.OK, null, MessageBoxType.Advise);
                // 取消操作
                e.Cancel = true;
                // Clearing msg makes the next tick start with no stale warnings; opResults is not
                // cleared here and keeps accumulating.
                msg.Clear();
            }
        }
        #endregion

        #region 绑定结构树
        /// <summary>
        /// Builds a one-level tree: a root "全部" node with one child per filter scheme, named in the
        /// user's locale.
        /// </summary>
        private void BindTreeData()
        {
            // 绑定左侧树
            string sqlStr = string.Format(@"SELECT A.FID, B.FNAME FROM T_DE_OrgFilterSchema a
INNER JOIN T_DE_OrgFilterSchema_L B ON A.FID = B.FID AND B.FLOCALEID = {0}", this.Context.UserLocale.LCID);
            DynamicObjectCollection treeCoolectoion = DBServiceHelper.ExecuteDynamicObject(Context, sqlStr);
            // With no schemes the method returns before SetRootNode, so the tree control keeps
            // whatever it had and no "全部" node is shown.
            if (treeCoolectoion.Count() <= 0)
                return;

            TreeView v = this.View.GetControl<TreeView>("FORGTreeView");
            TreeNode rootNode = new TreeNode();
            // This id must stay "0": TreeNodeClick treats that value as "show every organization".
            rootNode.id = "0";
            rootNode.text = "全部";
            foreach (var coll in treeCoolectoion)
            {
                TreeNode tnode = new TreeNode();
                tnode.id = coll["FID"].ToString();
                tnode.text = coll["FNAME"].ToString();
                // Every scheme node hangs directly under the root; scheme ids become node ids and
                // are passed back as @FID when clicked.
                tnode.parentid = rootNode.id;
                rootNode.children.Add(tnode);
            }

            v.SetRootNode(rootNode);
        }
        #endregion

        #region 整体分配弃用，勾选分配前执行

        /// <summary>
        /// Maps organization id to name for ticked organizations that passed validation or are
        /// still pending; GetAllocateOrgs and ValidatePosFoodGroup build their SQL IN lists from
        /// these keys.
        /// </summary>
        private Dictionary<long, string> orgIds = new Dictionary<long, string>();
        /// <summary>
        /// Collects one failed OperateResult per problem found, with PKValue set to the
        /// organization id or to "1" for policy errors.
        /// </summary>
        private OperateResultCollection opResults = new OperateResultCollection();
        /// <summary>
        /// Holds the warning lines of the current tick; BeforeUpdateValue shows it and clears it.
        /// </summary>
        private StringBuilder msg = new StringBuilder();

        /// <summary>
        /// 记录勾选行的组织
        /// </summary>
        private void GetOrgID(int row)
        {
            // The loop only acts when i equals row, so at most the ticked row is recorded, and an
            // id already present is not added twice.
            var orgList = (DynamicObjectCollection)View.Model.DataObject["OrganizationList"];
            for (int i = 0; i < orgList.Count; i++)
            {
                if (row == i && !orgIds.ContainsKey(Convert.ToInt64(orgList[i]["OrgId"])))
                    orgIds.Add(Convert.ToInt64(orgList[i]["OrgId"]), orgList[i]["OrgName"].ToString());
            }
        }

        /// <summary>
        /// 单据判断规则
        /// </summary>
        private void ValidateBeforeAllocate(int row)
        {
            // Dispatches on the parent form id. Any other form runs no check, so msg stays empty
            // and the tick goes through.
            if (this.View.ParentFormView.BillBusinessInfo.GetForm().Id == "DE_TALNOVEL_Food")
            {
                // The food category check covers every organization recorded in orgIds, not only
                // the ticked row.
                this.ValidatePosFood();  //校验食品类别
                return;
            }

            if (this.View.ParentFormView.BillBusinessInfo.GetForm().Id == "DE_TALNOVEL_POSFoodGroup")
            {
                this.ValidatePosFoodGroup();  //校验食品子类
                return;
            }

            if (this.View.ParentFormView.BillBusinessInfo.GetForm().Id == "DE_TALNOVEL_FoodMaterialList")
            {
                // The cost card and custom usage checks receive the row, because they test only
                // the organization just ticked.
                this.ValidateFoodCostCard(row);  //校验食品成本卡分配基础资料
                return;
            }

            if (this.View.ParentFormView.BillBusinessInfo.GetForm().Id == "JALMEREN_CustomWYUsage")
            {
                this.ValidateCustomWYUsage(row);  //自定义食品万元销量分配基础资料
                return;
            }
        }

        /// <summary>
        /// 部门
        /// </summary>
        private void ValidatePosFoodKind()
        {
            // Collects the distinct departments (master id to name) referenced by the parent's
            // selected list rows or by its single bill.
            Dictionary<string, string> deptIds = new Dictionary<string, string>();
            // A user parameter key containing "list" is treated as a list view; its selected rows
            // supply the data instead of the bill model.
            if (this.View.ParentFormView.UserParameterKey.IndexOf("list") > -1)
            {
                var rowCollection = ((Kingdee.BOS.Web.List.ListView)View.ParentFormView).SelectedRowsInfo;
                foreach (ListSelectedRow row in rowCollection)
                {
                    string key = row.DataRow["FDept_Id"].ToString();
                    if (key == "0")
                        continue; // 0代表无

                    if (!deptIds.Keys.Contains(key))
                        deptIds.Add(key, ((DynamicObject)row.DataRow["FDept_Ref"])["Name"].ToString());
                }
            }
            else
            {
                var view = this.View.ParentFormView;
                var dyObj = view.Model.DataObject["DeptID"] as DynamicObject;
                if (dyObj != null)
                {
                    deptIds.Add(dyObj["Id"].ToString(), dyObj["Name"].ToString());
                }
            }

            // With no department there is nothing to verify, so no query runs.
            if (deptIds.Count <= 0)
                return;

            // Narrows orgIds to organizations whose policy makes the department field mandatory
            // and locked; the others need no check.
            string allocateOrgsStr = this.GetAllocateOrgs("DE_TALNOVEL_PosFoodKind", "FDept");
            if (string.IsNullOrWhiteSpace(allocateOrgsStr)) // 所有组织都未勾选，不需校验
                return;

            foreach (var deptKeys in deptIds.Keys)
            {
                // RESULT is -1 when the department has no copy in the organization, 0 when the
                // copy is not in status 'C' or is forbidden ('B'), and 1 otherwise. Organizations
                // without a name row in the user's locale drop out of the INNER JOIN and are not
                // checked.
                string sqlStr = $@"SELECT ORG.FORGID, ORGL.FNAME ORGNAME,
ISNULL((SELECT CASE WHEN D.FDOCUMENTSTATUS <> 'C' OR D.FFORBIDSTATUS = 'B' THEN 0 ELSE 1 END FROM T_BD_DEPARTMENT D WHERE D.FUSEORGID = ORG.FORGID AND D.FMASTERID = {deptKeys}), -1) RESULT
FROM T_ORG_ORGANIZATIONS ORG 
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = {this.Context.UserLocale.LCID}
WHERE ORG.FORGID IN ({allocateOrgsStr})";
                var result = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);

                foreach (var row in result)
                {
                    long orgId = Convert.ToInt64(row["FORGID"]);
                    var op = new OperateResult { PKValue = orgId.ToString(), SuccessStatus = false };
                    if (row["RESULT"].ToString() == "-1")
                    {
                        // 部门未分配至使用组织
                        op.Name = "部门分配异常";
                        op.Message = $"部门【{deptIds[deptKeys]}】未分配至使用组织【{row["ORGNAME"]}】！";
                        this.msg.AppendLine(op.Message);
                    }
                    else if (row["RESULT"].ToString() == "0")
                    {
                        // 部门禁用或未审核
                        op.Name = "部门数据状态异常";
                        op.Message = $"部门【{deptIds[deptKeys]}】在使用组织【{row["ORGNAME"]}】中未审核或被禁用！";
                        this.msg.AppendLine(op.Message);
                    }
                    else
                        continue;

                    // Only failures reach here (RESULT 1 continues), so the failing organization
                    // leaves orgIds and its result is recorded.
                    this.orgIds.Remove(orgId);
                    this.opResults.Add(op);
                }
            }
        }

        /// <summary>
        /// 食品类别
        /// </summary>
        private void ValidatePosFood()
        {
            // Same structure as the department check, keyed by food category; the list branch
            // reads FKindNo_Id and FKindNo_Ref from each selected row.
            Dictionary<string, string> foodKindIds = new Dictionary<string, string>();
            if (this.View.ParentFormView.UserParameterKey.IndexOf("list") > -1)
            {
                var rowCollection = ((Kingdee.BOS.Web.List.ListView)View.ParentFormView).SelectedRowsInfo;
                foreach (ListSelectedRow row in rowCollection)
                {
                    string key = row.DataRow["FKindNo_Id"].ToString();
                    if (!foodKindIds.Keys.Contains(key))
                        foodKindIds.Add(key, ((DynamicObject)row.DataRow["FKindNo_Ref"])["Name"].ToString());
                }
            }
            else
            {
                var view = this.View.ParentFormView;
                var dyObj = view.Model.DataObject["FKindNo"] as DynamicObject;
                // Single-bill case: the category on the parent bill is read from FKindNo.
                foodKindIds.Add(dyObj["Id"].ToString(), dyObj["Name"].ToString());
            }
 
            // Only organizations with a mandatory, locked policy on FKindNo are checked; the
            // others keep their tick without a query.
            string allocateOrgsStr = this.GetAllocateOrgs("DE_TALNOVEL_Food", "FKindNo");
            if (string.IsNullOrWhiteSpace(allocateOrgsStr)) // 所有组织都未勾选，不需校验
                return;

            foreach (var foodKindKeys in foodKindIds.Keys)
            {
                // The LEFT JOIN gives NULL columns when the category has no copy in the
                // organization, and that case is reported as -1.
                string sqlStr = $@"SELECT ORG.FORGID, ORGL.FNAME ORGNAME,
CASE WHEN D.FMASTERID IS NULL THEN -1 WHEN ( ( D.FDOCUMENTSTATUS <> 'C' ) OR D.FFORBIDSTATUS = 'B' ) THEN 0 ELSE 1 END RESULT
FROM T_ORG_ORGANIZATIONS ORG 
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = {this.Context.UserLocale.LCID}
LEFT JOIN POS_FOODKIND D ON D.FUSEORGID = ORG.FORGID AND D.FMASTERID = {foodKindKeys}
WHERE ORG.FORGID IN ({allocateOrgsStr})";
                // One query per category. With two categories and three controlled organizations
                // this yields up to six messages in a single tick.
                var result = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);

                foreach (var row in result)
                {
                    long orgId = Convert.ToInt64(row["FORGID"]);
                    var op = new OperateResult { PKValue = orgId.ToString(), SuccessStatus = false };
                    if (row["RESULT"].ToString() == "-1")
                    {
                        // 食品类未分配至使用组织
                        op.Name = "食品类别分配异常";
                        op.Message = $"食品类别【{foodKindIds[foodKindKeys]}】未分配至使用组织【{row["ORGNAME"]}】！";
                        this.msg.AppendLine(op.Message);
                    }
                    else if (row["RESULT"].ToString() == "0")
                    {
                        // 食品类禁用或未审核
                        op.Name = "食品类别数据状态异常";
                        op.Message = $"食品类别【{foodKindIds[foodKindKeys]}】在使用组织【{row["ORGNAME"]}】中未审核或被禁用！";
                        this.msg.AppendLine(op.Message);
                    }
                    else
                        continue;

                    // A failing organization leaves orgIds here, but later categories are still
                    // checked against the same allocateOrgsStr, so it can collect several
                    // messages.
                    this.orgIds.Remove(orgId);
                    this.opResults.Add(op);
                }
            }
        }

        /// <summary>
        /// 食品子类
        /// </summary>
        private void ValidatePosFoodGroup()
        {
            // foodKindIds holds the categories of the selected food groups, and ids holds the
            // groups' primary keys, used later to find their foods.
            Dictionary<string, string> foodKindIds = new Dictionary<string, string>();
            List<string> ids = new List<string>();
            if (this.View.ParentFormView.UserParameterKey.IndexOf("list") > -1)
            {
                var rowCollection = ((Kingdee.BOS.Web.List.ListView)View.ParentFormView).SelectedRowsInfo;
                foreach (ListSelectedRow row in rowCollection)
                {
                    ids.Add(row.PrimaryKeyValue);
                    string key = row.DataRow["FFoodKind_Id"].ToString();
                    if (!foodKindIds.Keys.Contains(key))
                        foodKindIds.Add(key, ((DynamicObject)row.DataRow["FFoodKind_Ref"])["Name"].ToString());
                }
            }
            else
            {
                var view = this.View.ParentFormView;
                ids.Add(view.Model.DataObject["Id"].ToString());
                var foodKindObj = view.Model.DataObject["KindNo"] as DynamicObject;
                foodKindIds.Add(foodKindObj["Id"].ToString(), foodKindObj["Name"].ToString());
            }

            // Unlike the other category checks, this uses every recorded organization directly and
            // reads the policy rows itself.
            string allocateOrgsStr = string.Join(",", orgIds.Select(x => x.Key));
            // Fetches the policy entries for the food and food category fields of the food group
            // data type, per target organization, with localized organization names.
            string sqlStr = $@"SELECT FKEY, FCONTROLTYPEID, FLOCKED, ORGL.FORGID, ORGL.FNAME ORGNAME
FROM T_ORG_BDCtrlPolicy TOB
INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
AND (FKEY = 'FFood' OR FKEY = 'FFoodKind' )
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON TOBT.FTARGETORGID = ORGL.FORGID AND ORGL.FLOCALEID = {this.Context.UserLocale.LCID}
WHERE TOB.FBASEDATATYPEID = 'DE_TALNOVEL_POSFoodGroup'
AND TOBT.FTARGETORGID IN ({allocateOrgsStr})";

            var bdControl = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);
            // No policy row for any recorded organization is one error: orgIds is emptied, so
            // every ticked organization is dropped.
            if (bdControl.Count <= 0) //未设置需要管控的基础资料
            {
                var op = new OperateResult { PKValue = "1", SuccessStatus = false };
                op.Name = "分配策略异常";
                op.Message = "勾选的组织未设置食品子类的基础资料控制策略！";
                this.msg.AppendLine(op.Message);
                this.opResults.Add(op);
                this.orgIds.Clear();
                return;
            }

            // 食品类别&食品分配到下级组织时控制类型FCONTROLTYPEID=1是必选，=2是默认，必须是必选
            string foodKindOrgIdStr = "";
            string foodOrgIdStr = "";
            foreach (var data in bdControl)
            {
                var key = data["FKEY"].ToString();
                var type = data["FCONTROLTYPEID"].ToString();
                var orgId = data["FORGID"].ToString();
                if (key == "FFoodKind" && type == "1")
                    foodKindOrgIdStr += $"{orgId},";
                else if (key == "FFood")
                {
                    if (type == "1")
                        foodOrgIdStr += $"{orgId},";
                    else if (type == "2")
                    {
                        // A single FFood row of type 2 aborts the whole check, empties orgIds and
                        // skips all category and food checks.
                        var op = new OperateResult { PKValue = "1", SuccessStatus = false };
                        op.Name = "分配策略异常";
                        op.Message = $"基础资料控制策略：食品子类的食品编码的控制方式不允许设置【默认】，异常组织【{data["ORGNAME"].ToString()}】！";
                        this.msg.AppendLine(op.Message);
                        this.opResults.Add(op);
                        this.orgIds.Clear();
                        return;
                    }
                }
            }

            // Category check restricted to organizations where the category field is mandatory;
            // the RESULT codes match those of ValidatePosFood.
            if (foodKindOrgIdStr != "")
            {
                foodKindOrgIdStr = foodKindOrgIdStr.TrimEnd(',');
                foreach (var foodKindKeys in foodKindIds.Keys)
                {
                    string subsql = $@"SELECT ORG.FORGID, ORGL.FNAME ORGNAME,
ISNULL((SELECT CASE WHEN D.FDOCUMENTSTATUS <> 'C' OR D.FFORBIDSTATUS = 'B' THEN 0 ELSE 1 END FROM POS_FOODKIND D WHERE D.FUSEORGID = ORG.FORGID AND D.FMASTERID = {foodKindKeys}), -1) RESULT
FROM T_ORG_ORGANIZATIONS ORG 
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = {this.Context.UserLocale.LCID}
WHERE ORG.FORGID IN ({foodKindOrgIdStr})";

                    var subResult = DBUtils.ExecuteDynamicObject(this.Context, subsql);
                    foreach (var row in subResult)
                    {
                        long orgId = Convert.ToInt64(row["FORGID"]);
                        var op = new OperateResult { PKValue = orgId.ToString(), SuccessStatus = false };
                        if (row["RESULT"].ToString() == "-1")
                        {
                            // 食品类未分配至使用组织
                            op.Name = "食品类别分配异常";
                            op.Message = $"食品类别【{foodKindIds[foodKindKeys]}】未分配至使用组织【{row["ORGNAME"]}】！";
                            this.msg.AppendLine(op.Message);
                        }
                        else if (row["RESULT"].ToString() == "0")
                        {
                            // 食品类禁用或未审核
                            op.Name = "食品类别数据状态异常";
                            op.Message = $"食品类别【{foodKindIds[foodKindKeys]}】在使用组织【{row["ORGNAME"]}】中未审核或被禁用！";
                            this.msg.AppendLine(op.Message);
                        }
                        else
                            continue;

                        // The organization leaves orgIds on a category failure, but it stays in
                        // foodOrgIdStr, so the food check below can still report it.
                        this.opResults.Add(op);
                        // 不需要再校验食品，跳过
                        if (orgIds.Keys.Contains(orgId))
                            this.orgIds.Remove(orgId);
                    }
                }

            }

            // Food check for organizations where the food field is mandatory; it covers every food
            // linked to the selected groups.
            if (foodOrgIdStr != "")
            {
                foodOrgIdStr = foodOrgIdStr.TrimEnd(',');
                // 这里查询食品分配状况

                sqlStr = $"SELECT FGF.FOODID, FL.FNAME FROM POS_FOODGROUPFOOD FGF INNER JOIN POS_FOODDEF_L FL ON FGF.FOODID = FL.FOODID WHERE FGF.FID IN ({string.Join(",", ids)})";
                var foodNames = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);
                foreach (var foodName in foodNames)
                {
                    // 判断在一选择的组织里该食品是否已分配
                    sqlStr = $@"SELECT ORG.FORGID, ORGL.FNAME ORGNAME,
ISNULL((SELECT CASE WHEN D.FDOCUMENTSTATUS <> 'C' OR D.FFORBIDSTATUS = 'B' THEN 0 ELSE 1 END FROM POS_FOODDEF D WHERE D.FUSEORGID = ORG.FORGID AND D.FMASTERID = {foodName["FOODID"]}), -1) RESULT
FROM T_ORG_ORGANIZATIONS ORG 
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = {this.Context.UserLocale.LCID}
WHERE ORG.FORGID IN ({foodOrgIdStr})";
                    var foodResult = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);
                    foreach (var row in foodResult)
                    {
                        long orgId = Convert.ToInt64(row["FORGID"]);
                        var op = new OperateResult { PKValue = orgId.ToString(), SuccessStatus = false };
                        if (row["RESULT"].ToString() == "-1")
                        {
                            // 食品未分配至使用组织
                            op.Name = "食品分配异常";
                            op.Message = $"食品【{foodName["FNAME"]}】未分配至使用组织【{row["ORGNAME"]}】！";
                            this.msg.AppendLine(op.Message);
                        }
                        else if (row["RESULT"].ToString() == "0")
                        {
                            // 食品禁用或未审核
                            op.Name = "食品数据状态异常";
                            op.Message = $"食品【{foodName["FNAME"]}】在使用组织【{row["ORGNAME"]}】中未审核或被禁用！";
                            this.msg.AppendLine(op.Message);
                        }
                        else
                            continue;

                        // Records the failure and drops the organization from orgIds if it is
                        // still there.
                        this.opResults.Add(op);
                        if (orgIds.Keys.Contains(orgId))
                            this.orgIds.Remove(orgId);
                    }
                }
            }
        }

        /// <summary>
        /// 食品成本卡
        /// </summary>
        private void ValidateFoodCostCard(int selectOrgRow)
        {
            // Reads the organization of the ticked row from this dialog's model, not from orgIds.
            long orgId = Convert.ToInt64(this.Model.GetValue("FOrgId", selectOrgRow));
            // CanAllocateOrg is true when the organization has a mandatory policy on FFoodId;
            // without one nothing is checked and the tick proceeds.
            if (!this.CanAllocateOrg("DE_TALNOVEL_FoodMaterialList", "FFoodId", orgId))
                return; // 当前组织不需管控，可继续分配

            Dictionary<string, string> foodIds = new Dictionary<string, string>();
            // Collects the distinct foods (master id to name) of the selected cost cards or of the
            // single bill.
            if (this.View.ParentFormView.UserParameterKey.IndexOf("list") > -1)
            {
                var rowCollection = ((Kingdee.BOS.Web.List.ListView)View.ParentFormView).SelectedRowsInfo;
                foreach (ListSelectedRow row in rowCollection)
                {
                    string key = row.DataRow["FFoodId_Id"].ToString();
                    if (!foodIds.Keys.Contains(key))
                        foodIds.Add(key, ((DynamicObject)row.DataRow["FFoodId_Ref"])["Name"].ToString());
                }
            }
            else
            {
                var view = this.View.ParentFormView;
                var dyObj = view.Model.DataObject["FFoodId"] as DynamicObject;
                foodIds.Add(dyObj["Id"].ToString(), dyObj["Name"].ToString());
            }

            foreach (var foodKeys in foodIds.Keys)
            {
                // The query is limited to the one ticked organization, so it returns at most one
                // row per food.
                string sqlStr = $@"SELECT ORG.FORGID, ORGL.FNAME ORGNAME,
ISNULL((SELECT CASE WHEN D.FDOCUMENTSTATUS <> 'C' OR D.FFORBIDSTATUS = 'B' THEN 0 ELSE 1 END FROM POS_FoodDEF D WHERE D.FUSEORGID = ORG.FORGID AND D.FMASTERID = {foodKeys}), -1) RESULT
FROM T_ORG_ORGANIZATIONS ORG 
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = {this.Context.UserLocale.LCID}
WHERE ORG.FORGID = {orgId}";
                var result = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);

                foreach (var row in result)
                {
                    long orgId2 = Convert.ToInt64(row["FORGID"]);
                    var op = new OperateResult { PKValue = orgId2.ToString(), SuccessStatus = false };
                    // Only a missing copy (-1) is reported here; a copy that is not in status 'C'
                    // or is forbidden (0) lets the tick through.
                    if (row["RESULT"].ToString() == "-1")
                    {
                        // 食品未分配至使用组织
                        op.Name = "食品分配异常";
                        op.Message = $"食品【{foodIds[foodKeys]}】未分配至使用组织【{row["ORGNAME"]}】！";
                        this.msg.AppendLine(op.Message);
                        this.orgIds.Remove(orgId2);

                        this.opResults.Add(op);
                    }
                }
            }
        }

        /// <summary>
        /// 自定义食品万元销量分配基础资料
        /// </summary>
        /// <param name="selectOrgRow"></param>
        private void ValidateCustomWYUsage(int selectOrgRow)
        {
            // Like the cost card check, this tests only the ticked organization, and only if it
            // has a mandatory policy on FFoodId.
            long orgId = Convert.ToInt64(this.Model.GetValue("FOrgId", selectOrgRow));
            if (!this.CanAllocateOrg("JALMEREN_CustomWYUsage", "FFoodId", orgId))
                return; // 当前组织不需管控，可继续分配

            string sourceId = string.Empty;
            // sourceId becomes a comma-separated list of the selected usage record ids, or the
            // single bill's id.
            if (this.View.ParentFormView.UserParameterKey.IndexOf("list") > -1)
            {
                var rowCollection = ((Kingdee.BOS.Web.List.ListView)View.ParentFormView).SelectedRowsInfo;
                var ids = rowCollection.GetPrimaryKeyValues().ToList();
                sourceId = string.Join(",", ids);
            }
            else
            {
                var view = this.View.ParentFormView;
                sourceId = view.Model.DataObject["Id"].ToString();
            }

            // 判断食品资料里是否有该组织的资料
            string sql = $@"/*dialect*/WITH ST AS
                (SELECT DISTINCT PFD.FMASTERID,TSCE.FFOODID
                FROM T_SCMS_CustWYUsage TSC
                INNER JOIN T_SCMS_CustWYUsageEntry TSCE ON TSCE.FID = TSC.FID 
                LEFT JOIN T_SCMS_CustWYUsageSubEntry TSCSE ON TSCSE.FENTRYID = TSCE.FENTRYID
                INNER JOIN POS_FoodDEF PFD ON PFD.FOODID = TSCE.FFOODID
                WHERE TSC.FID IN ({sourceId}) AND (TSCSE.FSTORE IS NULL OR TSCSE.FSTORE = {orgId}))
               SELECT ST.FFOODID,PFDL.FNAME FoodName,CASE WHEN PFD.FOODID IS NULL THEN -1 ELSE 0 END RESULT
                FROM ST
                LEFT JOIN POS_FoodDEF PFD ON PFD.FMASTERID = ST.FMASTERID AND PFD.FUSEORGID = {orgId}
                LEFT JOIN POS_FoodDEF_L PFDL ON PFDL.FOODID = ST.FFOODID AND PFDL.FLOCALEID = {this.Context.UserLocale.LCID}
                WHERE PFD.FOODID IS NULL OR PFD.FDOCUMENTSTATUS <> 'C' OR PFD.FFORBIDSTATUS = 'B'";

            var result = DBUtils.ExecuteDynamicObject(this.Context, sql);
            // No rows means every relevant food has a usable copy in the organization, and it
            // stays in orgIds.
            if (result.Count == 0)
                return;

            string orgName = this.Model.GetValue("FORGNAME", selectOrgRow).ToString();
            // Only missing copies are named in the message; all their names go into one line, e.g.
            // "A,B".
            var foodListFid = result.Where(p => p["RESULT"].ToString() == "-1");
            if (foodListFid.Count() > 0)
            {
                var op = new OperateResult { PKValue = orgId.ToString(), SuccessStatus = false };
                var foodNames = foodListFid.Select(p => p["FoodName"].ToString()).ToList();
                op.Name = "自定义食品万元销量分配异常";
                op.Message = $"食品【{string.Join(",", foodNames)}】未分配至使用组织【{orgName}】！";
                this.msg.AppendLine(op.Message);
                this.opResults.Add(op);
            }
            // Reached whenever any row came back, so the organization leaves orgIds even when all
            // rows are RESULT 0 and no message was added.
            orgIds.Remove(orgId);

        }

        /// <summary>
        /// 获取可以分配的组织
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private string GetAllocateOrgs(string tableName, string fieldName)
        {
            // Builds the IN list from the recorded ids, e.g. orgIds {101, 102} gives "101,102".
            string allocateOrgsStr = string.Join(",", orgIds.Select(x => x.Key));
            string sqlStr = $@"SELECT TOBT.FTARGETORGID--下游字段的组织分配策略
FROM   T_ORG_BDCtrlPolicy TOB
       INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
       INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                         AND FKEY = @FKEY
                                         AND FCONTROLTYPEID = 1
                                         AND FLOCKED = 1
WHERE  FBASEDATATYPEID = @FBASEDATATYPEID
AND TOBT.FTARGETORGID IN ({allocateOrgsStr})";
            // Keeps organizations with a policy on the given field that is of control type 1 and
            // locked; with only 102 matching, the result is "102", and with none it is empty,
            // which the callers treat as nothing to check.
            var result = DBUtils.ExecuteEnumerable(this.Context, sqlStr, System.Data.CommandType.Text,
                new SqlParam("@FKEY", KDDbType.String, fieldName),
                new SqlParam("@FBASEDATATYPEID", KDDbType.String, tableName));
            return string.Join(",", result.Select(x => x.GetInt32(0)));
        }

        private bool CanAllocateOrg(string tableName, string fieldName, long orgId)
        {
            // Same policy lookup for a single organization, but without the FLOCKED condition.
            // True means the organization is controlled and the caller must validate it.
            string sqlStr = $@"SELECT 1 --下游字段的组织分配策略
FROM   T_ORG_BDCtrlPolicy TOB
       INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
       INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                         AND FKEY = @FKEY
                                         AND FCONTROLTYPEID = 1
                                         --AND FLOCKED = 1
WHERE  FBASEDATATYPEID = @FBASEDATATYPEID
AND TOBT.FTARGETORGID = {orgId}";
            var result = DBUtils.ExecuteEnumerable(this.Context, sqlStr, System.Data.CommandType.Text,
                new SqlParam("@FKEY", KDDbType.String, fieldName),
                new SqlParam("@FBASEDATATYPEID", KDDbType.String, tableName));
            return result.Count() > 0;
        }

        #endregion

    }
}
