/*
 * Drives a food list form: it swaps the platform's group tree for a tree of food kinds and their
 * groups, filters the list through a hidden group path kept on each food, and checks or cancels
 * toolbar actions against the food, combo and kind tables. The hidden path holds ".kind.group;"
 * for each group, or ".kind" alone: SyncPosFoodGroupField rebuilds it,
 * UpdateFoodGroupFieldAfterBatch rewrites its kind part after a bulk edit, and TreeNodeClick
 * filters on it. O2O publishing runs as a chain of callbacks, from SyncFoodInfoToO2O to a Yes/No
 * prompt, then SyncPostToCompany with an optional company picker, then PostFoodInfo, and each step
 * reads the mode stored in _syncType. Other buttons push foods, pictures or takeout data to the
 * platform with a portal token, while import and refresh move FDOCUMENTSTATUS between 'D' and 'C'.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// Handlers share state through instance fields, so the order in which OnInitialize,
    /// TreeLoadData, TreeNodeClick, BarItemClick and OnLoad run decides what each handler sees.
    /// </summary>
    [Description("食品信息维护列表插件"), HotUpdate]
    public class FoodList : AbstractListPlugIn
    {
        #region 变量
        /// <summary>
        /// Set to 1 by the publish button and to 0 by the unpublish button just before
        /// SyncFoodInfoToO2O runs. IsSyncO2O, GetSyncOperationName and UpdateSyncO2OStatus read it
        /// later, some of them inside dialog callbacks, so the value used is whatever the last O2O
        /// button set.
        /// </summary>
        private int _syncType;
        #endregion

        #region 公共类
        /// <summary>
        /// Filled only by the company picker callback in SyncPostToCompany and read by
        /// PostFoodInfo. While it has entries, PostFoodInfo posts once per company with that
        /// company's app id and secret instead of making one post with empty credentials. Nothing
        /// in this class clears it between syncs.
        /// </summary>
        private List<CompanyInfo> _selectedCompanyList = new List<CompanyInfo>();//选中的商户
        /// <summary>
        /// True from OnInitialize until the first TreeLoadData, which then builds the kind tree
        /// whatever the current grouping is.
        /// </summary>
        private bool _firstLoad = true;
        /// <summary>
        /// Filled by the bulk edit button with each selected food id. OnLoad consumes and clears it
        /// through UpdateFoodGroupFieldAfterBatch, which reads only the keys.
        /// </summary>
        private Dictionary<int, int> dicBatchUpdateFoodKind = new Dictionary<int, int>(); //批量修改的食品列表<foodid, kindno>
        #endregion

        #region 过滤条件处理
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Sets the fhasfoodmaterial flag to '1' for every food that has at least one row in
            // POS_FoodMaterialDef, so the flag matches the material table before the list shows
            // it.
            DBUtils.Execute(this.Context, "UPDATE POS_FOODDEF SET fhasfoodmaterial='1' WHERE fhasfoodmaterial <> '1' AND EXISTS (SELECT FFoodId FROM POS_FoodMaterialDef fm WHERE fm.FFoodId=POS_FOODDEF.FOODID)");
            // TreeLoadData, AfterBindData and TreeNodeClick compare against this element id to
            // decide whether the custom kind tree and its path filter apply.
            this.Model.CurrGroupId = this.Model.BillBusinessInfo.GetElement("FKindNo").Id;
            this._firstLoad = true;

            // 初始化套餐主选项默认食品
            SetFoodCombineDefault();
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // 执行批量修改字段的后续更新
            if (dicBatchUpdateFoodKind.Any())
            {
                // Foods recorded by tbBulkEdit get their hidden group path rewritten to their new
                // kind here. Clearing the dictionary afterwards stops the next load from rewriting
                // the same foods again.
                UpdateFoodGroupFieldAfterBatch();
                dicBatchUpdateFoodKind.Clear();
            }
        }

        public override void BeforeBindData(EventArgs e)
        {
            base.BeforeBindData(e);
        }

        /// <summary>
        /// The import data set goes to SetUnAudit, which reads food ids from the first column of
        /// its first table and sets those foods to FDOCUMENTSTATUS 'D' in POS_FOODDEF. The refresh
        /// button can later move them to 'C' through SetAudit.
        /// </summary>
        public override void BeforeImportData(BeforeImportDataArgs e)
        {
            base.BeforeImportData(e);
            // 导入完成再根据系统参数修改为未审核状态
            SetUnAudit(e.DataSource);
        }
        #endregion

        /// <summary>
        /// 按钮添加实现方法，处理工具栏点击事件逻辑
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // A case either cancels the click with e.Cancel after a failed check or runs a custom
            // action. Keys that are not listed are left alone.
            switch (e.BarItemKey)
            {
                // Selected rows are checked in order, and the first failure cancels the approval
                // for the whole selection. A row fails when its kind reference is null, or when
                // its kind has a POS_FOODKIND row in the same use org whose status is not 'C'.
                case "tbSplitApprove":
                    ListSelectedRowCollection Rows = this.ListView.SelectedRowsInfo;
                    for (int i = 0; i < Rows.Count; i++)
                    {
                        int useorgid = Convert.ToInt32(Rows[i].DataRow["FUseOrgId_Id"]);
                        int kindno = Convert.ToInt32(Rows[i].DataRow["FKindNo_Id"]);
                        DynamicObject kind = Rows[i].DataRow["FKindNo_Ref"] as DynamicObject;
                        if (kind == null)
                        {
                            e.Cancel = true;
                            this.View.ShowErrMessage(ResManager.LoadKDString("食品类别未审核，请审核后再审核该食品！", "016061000000929", SubSystemType.INV), "");
                            return;
                        }
                        string kindName = kind["Name"].ToString();
                        //判断食品类别是否审核。
                        bool result = this.GetIsAudit(useorgid, kindno);
                        if (result)
                        {
                            e.Cancel = true;
                            this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("食品类别为{0}未审核，请审核后再审核该食品！", "016061000000929", SubSystemType.INV), kindName), "");
                            return;
                        }
                    }
                    break;
                case "tbForbid"://禁用
                    // Stops a food from being disabled while it is a member of a combo whose
                    // FFORBIDSTATUS is 'A'. In POS_FoodCombine, FOGNO holds the member and FOODID
                    // the combo, so def is the selected member and d is the combo that uses it.
                    ListSelectedRowCollection rows = this.ListView.SelectedRowsInfo;
                    if (rows.Count <= 0)
                        return;
                    // Only rows with FFoodType "1" are checked. If the selection has none, every
                    // selected id goes into the IN list instead. Example: rows of types 1, 1 and 3
                    // check only the two type 1 ids, while a selection of type 3 rows alone checks
                    // all of them.
                    var nocombinefood = rows.Where(x => x.DataRow["FFoodType"].ToString() == "1");
                    var sql = string.Format(@"select def.FNUMBER foodnumber,l.FNAME foodname, d.FNUMBER refnumber, defl.FNAME refname from POS_FOODDEF def 
inner join POS_FOODDEF_L l on def.FOODID = l.FOODID
inner join POS_FoodCombine fc on def.FOODID = fc.FOGNO 
inner join POS_FOODDEF d on fc.FOODID = d.foodid
inner join POS_FOODDEF_L defl on d.FOODID = defl.FOODID
where d.FFORBIDSTATUS = 'A' and def.FOODID IN ({0})", string.Join(",", nocombinefood.Count() == 0 ? rows.Select(x => x.DataRow["FOODID"]) : nocombinefood.Select(x => x.DataRow["FOODID"])));
                    // One or more returned rows cancel the disable, and every member and combo
                    // pair is listed in a single warning.
                    var foodlist = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    if (foodlist != null && foodlist.Count > 0)
                    {
                        var errMsg = string.Empty;
                        foreach (var item in foodlist)
                        {
                            errMsg += string.Format("食品【{0}】【{1}】被套餐食品【{2}】【{3}】使用\n", item["foodnumber"], item["foodname"], item["refnumber"], item["refname"]);
                        }
                        errMsg += "请先处理以上套餐，再禁用";
                        this.View.ShowWarnningMessage(errMsg);
                        e.Cancel = true;
                        return;
                    }
                    break;
                case "tbEnabe"://反禁用
                    // The mirror check for re-enabling. Here def is the combo on the FOODID side
                    // and d is a member on the FOGNO side whose FFORBIDSTATUS is 'B', so a combo
                    // cannot be re-enabled while it holds such a member.
                    ListSelectedRowCollection nrows = this.ListView.SelectedRowsInfo;
                    if (nrows.Count <= 0)
                        return;
                    // Rows with FFoodType "3" are checked. If the selection has none of that type,
                    // every selected row is checked instead.
                    var combinefood = nrows.Where(x => x.DataRow["FFoodType"].ToString() == "3");
                    var enableSql = string.Format(@"select def.FOODID, def.FNUMBER foodnumber, l.FNAME foodname, d.FNUMBER refnumber, defl.FNAME refname from POS_FOODDEF def 
inner join POS_FOODDEF_L l on def.FOODID = l.FOODID
inner join POS_FoodCombine fc on def.FOODID = fc.FOODID 
inner join POS_FOODDEF d on fc.FOGNO = d.foodid
inner join POS_FOODDEF_L defl on d.FOODID = defl.foodid
where d.FFORBIDSTATUS='B'
and def.FOODID IN ({0})", string.Join(",", combinefood.Count() == 0 ? nrows.Select(x => x.DataRow["FOODID"]) : combinefood.Select(x => x.DataRow["FOODID"])));
                    var disabledFoodList = DBUtils.ExecuteDynamicObject(this.Context, enableSql);
                    if (disabledFoodList != null && disabledFoodList.Count > 0)
                    {
                        var errMsg = string.Empty;
                        foreach (var item in disabledFoodList)
                        {
                            errMsg += string.Format("食品套餐【{0}】【{1}】中食品【{2}】【{3}】是禁用状态\n", item["foodnumber"], item["foodname"], item["refnumber"], item["refname"]);
                        }
                        errMsg += "请先处理以上食品，再反禁用";
                        this.View.ShowWarnningMessage(errMsg);
                        e.Cancel = true;
                        return;
                    }
                    break;
                case "tbSplitBtnSyncToO2O"://发布食品
                    // Both O2O buttons need the custom bar item permission. They then set
                    // _syncType before SyncFoodInfoToO2O, which takes its query, payload shape and
                    // stored status from that value.
                    if (!DECommon.CustomBarItemHasPermission(this, e))
                    {
                        this.View.ShowMessage("您没有“食品”的“同步O2O”权限！");
                        return;
                    }

                    _syncType = 1;
                    this.SyncFoodInfoToO2O();
                    break;
                case "tbSyncToO2O"://下架食品
                    if (!DECommon.CustomBarItemHasPermission(this, e))
                    {
                        this.View.ShowMessage("您没有“食品”的“同步O2O”权限！");
                        return;
                    }

                    // Mode 0 sends the sync through GetFoodInfoForUnuse and PostO2OUnuseFood, and
                    // UpdateSyncO2OStatus then stores 2.
                    _syncType = 0;
                    this.SyncFoodInfoToO2O();
                    break;
                case "tbPrintBarCode":
                    // The toolbar reaches only the preview path of PrintBarCode.
                    this.PrintBarCode("preview");
                    break;
                case "tbSplitNew":
                case "tbNew":
                    // _isRootNot is false only after TreeNodeClick has selected a kind or group
                    // node under the kind grouping. New records are refused until the root node is
                    // chosen again or the tree reloads.
                    if (this._isRootNot == false)
                    {
                        View.ShowWarnningMessage("请先选择【全部】食品类别分组，再做新增！");
                        e.Cancel = true;
                    }
                    break;
                case "tbSendCustomerPlatform":
                    this.SyncToPosOnline();
                    break;

                case "tbSendPicturePlatform":
                    this.SyncPictureToPosOnline();
                    break;

                case "tbSendTakeOut":
                    this.SyncToTakeOut();
                    break;

                // 同步工具栏食品信息中的食品单位，经营类型，套餐等信息
                case "tbRefresh":
                    // The group links and hidden paths are rebuilt first. Then, unless the
                    // OptBDManualApprove option reads true, foods in status 'D' with FFORBIDSTATUS
                    // 'A', such as those set by SetUnAudit on import, are moved to 'C'.
                    SyncPosFoodGroupField();
                    if (!IxbeNo.DE.TALNOVEL.ServiceHelper.SysOptionServiceHelper.GetSysOptionValue<bool>(this.Context, "OptBDManualApprove", 1))
                        SetAudit();
                    break;

                case "tbBulkEdit":
                    if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
                    {
                        foreach (var row in ListView.SelectedRowsInfo)
                        {
                            // Each selected food is keyed by id and mapped to its kind. OnLoad
                            // then rebuilds the group field after the bulk edit has refreshed the
                            // list. If an id is already in the dictionary because of an earlier
                            // click that OnLoad has not yet handled, its entry is overwritten.
                            dicBatchUpdateFoodKind[Convert.ToInt32(row.PrimaryKeyValue)] = Convert.ToInt32(row.DataRow["FKindNo_Id"]);
                        }
                    }
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Under the kind grouping the tree is built in code, so the group toolbar's add,
            // modify and delete buttons are hidden after each bind. TreeLoadData shows them again
            // for any other grouping.
            if (this.Model.CurrGroupId == this.Model.BillBusinessInfo.GetElement("FKindNo").Id)
            {
                View.GetBarItem("FGroupToolbar", "tbAddNewGroup").Visible = false;
                View.GetBarItem("FGroupToolbar", "tbModify").Visible = false;
                View.GetBarItem("FGroupToolbar", "tbDelete").Visible = false;
            }
        }

        public override void TreeLoadData(TreeLoadDataArgs e)
        {
            // The custom tree replaces the platform's tree on the first load and whenever the
            // grouping is FKindNo, and e.Cancel stops the default tree load. Any other grouping
            // keeps the platform tree and its editing buttons.
            if (_firstLoad ||
                this.Model.CurrGroupId == this.Model.BillBusinessInfo.GetElement("FKindNo").Id)
            {
                TreeView tree = View.GetControl<TreeView>("FGroupTreeView");
                TreeNode node = this.BuildTreeNode(this.Context);
                tree.SetRootNode(node);
                tree.SetExpanded(true);
                e.Cancel = true;

                View.GetBarItem("FGroupToolbar", "tbAddNewGroup").Visible = false;
                View.GetBarItem("FGroupToolbar", "tbModify").Visible = false;
                View.GetBarItem("FGroupToolbar", "tbDelete").Visible = false;
            }
            else
            {
                View.GetBarItem("FGroupToolbar", "tbAddNewGroup").Visible = true;
                View.GetBarItem("FGroupToolbar", "tbModify").Visible = true;
                View.GetBarItem("FGroupToolbar", "tbDelete").Visible = true;
            }
            _firstLoad = false;
            // Every tree load resets this flag, so New is allowed again until a node is clicked.
            this._isRootNot = true;
        }

        /// <summary>
        /// True when no kind or group node is selected, which covers the root node and every
        /// grouping other than FKindNo. The New buttons in BarItemClick read it.
        /// </summary>
        private bool _isRootNot = true;
        /// <summary>
        /// 根据选中的分组过滤信息
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            // Starting from true means every early return below leaves New allowed.
            _isRootNot = true;
            // Other groupings keep the platform's own group filtering untouched.
            if (this.Model.CurrGroupId != this.Model.BillBusinessInfo.GetElement("FKindNo").Id)
            {
                return;
            }

            TreeViewFilterParameter parameter = (this.Model as ITreeListModel).TreeViewFilterParameter as TreeViewFilterParameter;
            // The previous node's filter is cleared first, so clicking the root node (id "0")
            // returns with no filter and shows every food.
            parameter.FilterString = string.Empty;
            parameter.IgnoreSelectedGroupIds = false;


            string filterString = string.Empty;
            if (e.NodeId == "0")
                return;
            _isRootNot = false;
            // Quotes are doubled because the node id is pasted into a LIKE string literal.
            string nodeId = e.NodeId.Replace("'", "''");
            // Kind node ids are the bare kind number, and group node ids have the form
            // ".kind.group" from BuildTreeNode. Example: kind K01 gives FPOSGROUPHIDEFIELD LIKE
            // '.K01%', which matches both ".K01" and ".K01.G05;". Group ".K01.G05" gives LIKE
            // '%.K01.G05;%', which finds that entry anywhere in the path.
            if (!e.NodeId.Contains("."))
            {
                filterString = string.Format(" FPOSGROUPHIDEFIELD LIKE '.{0}%'", nodeId);
            }
            else
            {
                filterString = string.Format(" FPOSGROUPHIDEFIELD LIKE '%{0};%' ", nodeId);
            }
            parameter.FilterString = filterString;
            parameter.IgnoreSelectedGroupIds = true;
        }

        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);

            // The event name is compared in upper case. Its JSON carries a Data string that holds
            // a second JSON document, which is why it is parsed twice. A Selected value of true
            // ends the handler.
            if (e.EventName.ToUpper() == "SELECTPRINTER")//打印条码
            {
                JSONObject jsonResult = JSONObject.Parse(e.EventArgs);
                if (jsonResult != null)
                {
                    string data = jsonResult.GetValue<string>("Data", "{}");
                    if (data != "{}")
                    {
                        JSONObject jsonMessage = JSONObject.Parse(data);
                        if (jsonMessage != null)
                        {
                            if (jsonMessage.GetValue<bool>("Selected", false) == true)
                            {
                                return;
                            }

                            string message = jsonMessage.GetValue<string>("Message", "");
                        }
                    }
                }
            }
        }


        #region 方法
        /// <summary>
        /// 生成分组树形结构
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private TreeNode BuildTreeNode(Context ctx)
        {
            TreeNode rootNode = new TreeNode();




            // The root id "0" is the value TreeNodeClick treats as no filter, and it is also the
            // parent marker used for kinds below.
            rootNode.id = "0";
            rootNode.parentid = "0";
            rootNode.text = "全部";

            // The first half of the UNION lists kinds with status 'C' and FFORBIDSTATUS 'A' in the
            // current organisation, with parent '0'. The second half lists groups with the same
            // statuses, with their kind's number as parent. Names come from the user's locale, so
            // a kind or group with no name row in that locale is left out.
            string strSql = string.Format(@"SELECT FK.FID, FK.FNUMBER, FKL.FNAME, '0' PARENTID FROM POS_FOODKIND FK
INNER JOIN POS_FOODKIND_L FKL ON FK.FID = FKL.FID AND FKL.FLOCALEID = {0}
WHERE FK.FDOCUMENTSTATUS = 'C' AND FK.FFORBIDSTATUS = 'A' AND FK.FUSEORGID = {1}
UNION ALL
SELECT FG.FID, FG.FNUMBER, FGL.FNAME, FK.FNUMBER PARENTID FROM POS_FOODGROUP FG
INNER JOIN  POS_FOODKIND FK ON FK.FID = FG.KINDNO
INNER JOIN POS_FOODGROUP_L FGL ON FG.FID = FGL.FID AND FGL.FLOCALEID = {0}
WHERE FG.FDOCUMENTSTATUS = 'C' AND FG.FFORBIDSTATUS = 'A' AND FG.FUSEORGID = {1} ORDER BY FK.FNUMBER",
 ctx.UserLocale.LCID,
 ctx.CurrentOrganizationInfo.ID);

            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, strSql);
            // With no kinds or groups, the tree is only the root.
            if (objs == null || objs.Count == 0)
            {
                return rootNode;
            }

            Dictionary<string, TreeNode> nodes = new Dictionary<string, TreeNode>();
            foreach (DynamicObject obj in objs)
            {
                string id = obj["FNUMBER"].ToString();
                string parentId = obj["PARENTID"].ToString();
                // Group ids carry their kind as a prefix, which keeps them unique across kinds and
                // matches the hidden path format. Example: kind row K01 gives id "K01" and text
                // "K01(name)", and group G05 under it gives id ".K01.G05" with parent "K01".
                if (parentId != "0")
                    id = string.Format(".{0}.{1}", parentId, id);
                TreeNode node = new TreeNode();
                node.id = id;
                node.text = obj["FNUMBER"].ToString() + "(" + obj["FNAME"].ToString() + ")";
                node.parentid = parentId;
                // Dictionary.Add throws on a repeated id, so kind numbers, and kind and group
                // number pairs, must be unique within the organisation.
                nodes.Add(id, node);
            }

            // Kinds go under the root. A group goes under its kind only if that kind was returned,
            // so groups whose kind was filtered out are dropped.
            foreach (KeyValuePair<string, TreeNode> item in nodes)
            {
                TreeNode node = item.Value;
                if (node.parentid == "0")
                {
                    rootNode.children.Add(node);
                }
                else if (nodes.Keys.Contains(node.parentid))
                {
                    nodes[node.parentid].children.Add(node);
                }
            }
            return rootNode;
        }

        /// <summary>
        /// 判断食品类别是否审核
        /// </summary>
        /// <param name="useorgid"></param>
        /// <param name="kindno"></param>
        /// <returns></returns>
        protected bool GetIsAudit(int useorgid, int kindno)
        {
            bool result = false;
            // Counts kind rows for this org and id whose status is not 'C'. The method returns
            // true when that count is above zero, and false when the kind row is in 'C' or does
            // not exist.
            string strSql = string.Format(@" SELECT COUNT(FID) FROM POS_FOODKIND WHERE FDocumentStatus<>'C' AND FUSEORGID={0} AND fid={1}", useorgid, kindno);
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(this.Context, strSql);
            if (objs.Count > 0)
            {
                int unauditedCount = Convert.ToInt32(objs[0][0]);
                if (unauditedCount > 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 从crm平台平台获取商户
        /// </summary>
        private CompanyInfoList GetCompanyFromCRM()
        {
            CompanyInfoList result = new CompanyInfoList();
            // Any exception is folded into the returned object as error "server_error" with the
            // exception message, so callers test the error field rather than catching.
            try
            {
                SyncO2OManager syncManager = new SyncO2OManager(View.Context);
                result = syncManager.GetCompanyList();
            }
            catch (Exception ex)
            {
                result.error = "server_error";
                result.error_description = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// 同步商户
        /// </summary>
        private void SyncPostToCompany(List<FoodInfo> syncingFoods)
        {
            // 同步的时候附加商户资料
            var settings = GetCompanyFromCRM();
            // A server error only shows a message. Control then reaches the else branch below,
            // which posts without offering a company choice.
            if (settings.error.ToUpperInvariant() == "SERVER_ERROR")
            {
                var displayedMsg = string.Format(ResManager.LoadKDString("获取商户信息失败！详细错误：{0}", "002016072914375", SubSystemType.INV), settings.error_description);
                View.ShowErrMessage(displayedMsg);
            }

            //data_info.name
            if (settings.error.ToUpperInvariant() == "OK" && settings.data_info.Count > 0)
            {
                // When the CRM call returns "OK" with at least one company, a modal picker opens
                // with the company list. Posting happens in its callback and only when the picker
                // returns data, so closing it without a result posts nothing. With no companies,
                // or after an error, posting starts at once with whatever _selectedCompanyList
                // already holds.
                DynamicFormShowParameter showPara = new DynamicFormShowParameter();
                showPara.FormId = "JALMEREN_TALNOVEL_CRMCompany";
                //弹出窗的显示类型
                showPara.OpenStyle.ShowType = ShowType.Modal;
                showPara.SyncCallBackAction = false;
                showPara.CustomComplexParams.Add("data_info", settings.data_info);
                View.ShowForm(showPara, result =>
                {
                    if (result.ReturnData != null)
                    {
                        // The picker's result replaces the shared company list that PostFoodInfo
                        // loops over.
                        this._selectedCompanyList = result.ReturnData as List<CompanyInfo>;
                        PostFoodInfo(this.View.Context, syncingFoods);
                    }
                });
            }
            else
            {
                PostFoodInfo(this.View.Context, syncingFoods);
            }

        }

        /// <summary>
        /// 同步至O2O
        /// </summary>
        private void SyncFoodInfoToO2O()
        {
            string operation = GetSyncOperationName();
            //判断是否选择了食品资料
            string msg = string.Empty;
            int[] selectFoodIds = null;
            int selectFoodCount = 0;
            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                selectFoodIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                selectFoodCount = selectFoodIds.Count();
            }

            if (selectFoodCount == 0)
            {
                msg = string.Format(ResManager.LoadKDString("请选择需{0}的食品资料！", "002016072914370", SubSystemType.INV), operation);
                View.ShowWarnningMessage(msg);
                return;
            }

            //所有满足同步食品
            List<FoodInfo> syncingFoods = new List<FoodInfo>();
            if (selectFoodIds != null && selectFoodIds.Count() > 0)
            {
                // Publishing reads only foods with status 'C' and FFORBIDSTATUS 'A', with prices
                // and combo detail. Unpublishing reads foods with status 'C' and only their org
                // and ids. Both queries also add the master of any selected copy, so the count can
                // be larger or smaller than the selection.
                if (IsSyncO2O())
                    syncingFoods = GetFoodInfo(this.View.Context, selectFoodIds);
                else
                    syncingFoods = GetFoodInfoForUnuse(this.View.Context, selectFoodIds);
            }

            int syncingFoodCount = syncingFoods.Count();

            if (syncingFoodCount == 0)
            {
                msg = string.Format(ResManager.LoadKDString("你选择的食品数量为【{0}】，可以{1}的食品数量为【0】", "002016072914371", SubSystemType.INV),
               selectFoodCount, operation);
                this.View.ShowWarnningMessage(msg);
                return;
            }
            else
            {
                // The format puts the count at {1} and the operation at {2}. Example: 5 selected
                // and 3 eligible shows 5 and 3 with the operation name between them. Only a Yes
                // answer goes on to SyncPostToCompany.
                msg = string.Format(ResManager.LoadKDString("你选择的食品数量为【{0}】，可以{2}的食品数量为【{1}】", "002016072914372", SubSystemType.INV),
                  selectFoodCount, syncingFoodCount, operation);
                this.View.ShowWarnningMessage(msg, "", MessageBoxOptions.YesNo, (r) =>
                {
                    if (r == MessageBoxResult.Yes)
                    {
                        SyncPostToCompany(syncingFoods);
                    }
                });
            }
        }

        /// <summary>
        /// 发布O2O
        /// </summary>
        private void PostFoodInfo(Context context, List<FoodInfo> foodInfos)
        {
            SyncResult result = null;
            string operation = GetSyncOperationName();
            SyncContract sync = new SyncContract();
            // Publishing wraps the foods in a Food object under data_Type "GoodsInfo", while
            // unpublishing sends them directly as goods with isAvailable set to "2".
            if (IsSyncO2O())
            {
                sync.data_Type = "GoodsInfo";
                sync.data_Name = "菜品";

                Food food = new Food();
                food.dataDetails = foodInfos;

                sync.data_info = food;
            }
            else
            {
                // isAvailable = 2：下架
                sync.isAvailable = "2";
                sync.goods = foodInfos;
            }

            try
            {
                SyncO2OManager syncManager = new SyncO2OManager(this.View.Context);
                // With companies chosen, each one is posted to in turn and its result text is
                // added to one message. A single success is enough to update the sync flag for all
                // foods and refresh the list, even if other companies failed.
                if (_selectedCompanyList.Count > 0)
                {
                    //获取数据
                    bool isSccess = false;
                    string msg = "";

                    foreach (var item in _selectedCompanyList)
                    {
                        if (IsSyncO2O())
                            result = syncManager.Post(sync, item.FAppID, item.FAppSecret);
                        else
                            result = syncManager.PostO2OUnuseFood(sync, item.FAppID, item.FAppSecret);

                        if (result.status == "ok")
                        {
                            isSccess = true;
                            msg += string.Format(ResManager.LoadKDString("{0}成功！", "002016072914374", SubSystemType.INV), operation);

                        }
                        else
                        {
                            msg += string.Format(ResManager.LoadKDString("{0}信息失败！详细错误：{1}", "002016072914375", SubSystemType.INV), operation, result.description);

                        }
                    }

                    if (isSccess == true)
                    {
                        //更新食品是否同步O2O。不重新获取数据。
                        UpdateSyncO2OStatus(foodInfos);

                        this.View.Refresh();
                    }

                    this.View.ShowMessage(msg);
                }
                else
                {
                    // Without chosen companies, one post goes out with an empty app id and secret.
                    if (IsSyncO2O())
                        result = syncManager.Post(sync, "", "");
                    else
                        result = syncManager.PostO2OUnuseFood(sync, "", "");

                    if (result.status == "ok")
                    {
                        //更新食品是否同步O2O。不重新获取数据。
                        UpdateSyncO2OStatus(foodInfos);

                        this.View.Refresh();
                        string msg = string.Format(ResManager.LoadKDString("{0}成功！", "002016072914374", SubSystemType.INV), operation);
                        this.View.ShowMessage(msg);
                    }
                    else
                    {
                        string msg = string.Format(ResManager.LoadKDString("{0}信息失败！详细错误：{1}", "002016072914375", SubSystemType.INV), operation, result.description);
                        this.View.ShowErrMessage(msg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the posts or from UpdateSyncO2OStatus end as a warning showing
                // the exception text.
                this.View.ShowWarnningMessage(ex.Message);
            }
        }

        /// <summary>
        /// 获取公共表单中的食品信息
        /// </summary>
        private List<FoodInfo> GetFoodInfo(Context context, int[] selectFoodIds)
        {
            List<FoodInfo> collection = new List<FoodInfo>();
            List<SqlParam> paramList = null;
            StringBuilder sb = new StringBuilder();
            // FIsUseVipPrice comes from the org's OptIsUseVipPrice option and is 0 when that
            // option row is missing. IsDisc is 1 when CANDISC or ISDISCALL is 1.
            sb.AppendLine(@"SELECT  f.FUSEORGID  FOrgId ,
        f.FOODID FOrderNumber ,
        f.FPRICE ,
        f.FVipPrice ,
        U.FNAME AS FUnit ,
        fk.FNUMBER FGoodsCategoryNumber ,
        l.FREMARK AS FGoodInfo ,
        f.FPRICE FCostPrice ,
        f.FPRICE FGuidePrice ,
        f.FNumber ,
        l.FName ,
        f.FOODTYPE ,
        f.FCombineGroupSet ,
        f.FCombineGroupSum ,
        f.FCombineGroupQty ,
        CASE WHEN f.FFORBIDSTATUS = 'A' THEN 0
             ELSE 1
        END AS FDelete,
        ISNULL(f.BARDCODE, '') BARDCODE,
        ISNULL(f.FMATERIALBARCODE, '') FMATERIALBARCODE, 
        FLEASTSCHEDULED, 
        F.FO2OORDERBY, 
        ISNULL(OPT.STRVALUE, 0) AS FIsUseVipPrice, 
        CASE WHEN CANDISC=1 OR ISDISCALL=1 THEN 1 ELSE 0 END IsDisc 
FROM    POS_FOODDEF f");
            // Foods with no name in the user's locale are dropped by this inner join, while the
            // unit name is optional through the left join.
            sb.AppendFormat(" INNER JOIN POS_FOODDEF_L l ON l.FOODID = f.FOODID AND l.FLOCALEID = {0}", context.UserLocale.LCID);
            sb.AppendLine(@"INNER JOIN POS_FOODKIND fk ON fk.FID = f.KINDNO
LEFT JOIN SYS_OPTION OPT ON OPT.FUSEORGID = f.FUSEORGID AND OPT.FNUMBER = 'OptIsUseVipPrice'
LEFT JOIN T_BD_UNIT_l U ON F.FUnit = U.FUNITID AND U.FLOCALEID = " + context.UserLocale.LCID);
            sb.AppendLine(" WHERE  f.FDOCUMENTSTATUS = 'C' AND f.FFORBIDSTATUS = 'A' ");
            if (selectFoodIds != null && selectFoodIds.Count() > 0)
            {
                // A food is kept when its id is in the selected list, or when it is the FMASTERID
                // of a selected food whose FOODID differs from its master. Example: selecting copy
                // 205 with master 200 returns both 200 and 205.
                sb.AppendLine(@" and EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FOODID, ',',1)) B INNER JOIN POS_FOODDEF BF ON B.FID = BF.FOODID
WHERE B.FID=f.FOODID OR (BF.FOODID<>BF.FMASTERID AND F.FOODID=BF.FMASTERID)) ");

                paramList = new List<SqlParam>() { new SqlParam("@FOODID", KDDbType.udt_inttable, selectFoodIds) };
            }

            sb.AppendLine(" order by f.FOODID asc ");
            // Rows arrive in FOODID order. Each combo food (FOODTYPE 3) runs three more queries
            // for its detail.
            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(context, sb.ToString(), paramList))
            {
                while (dataReader.Read())
                {
                    FoodInfo info = new FoodInfo();
                    // A use org of "1" is sent as an empty shop number, and any other org id is
                    // sent as it is.
                    info.ShopNumber = dataReader["FOrgId"].ToString() == "1" ? "" : dataReader["FOrgId"].ToString();  // FOrgId
                    info.FOrderNumber = Convert.ToInt32(dataReader["FOrderNumber"]); //
                    info.FPrice = Convert.ToDecimal(dataReader["FPrice"]);  // FPrice
                    info.FVipPrice = Convert.ToDecimal(dataReader["FVipPrice"]);  // FVipPrice
                    info.FUnit = dataReader["FUnit"].ToString();  //     FUnit
                    info.FGoodsCategoryNumber = dataReader["FGoodsCategoryNumber"].ToString();  //     FGoodsCategoryNumber
                    info.FGoodInfo = dataReader["FGoodInfo"].ToString();  //     FGoodInfo
                    info.FCostPrice = Convert.ToDecimal(dataReader["FCostPrice"]);  // FCostPrice
                    info.FGuidePrice = Convert.ToDecimal(dataReader["FGuidePrice"]);   // FGuidePrice
                    info.FNumber = dataReader["FNumber"].ToString();  //     FNumber
                    info.FName = dataReader["FName"].ToString();  //     FName
                    info.FDelete = Convert.ToInt32(dataReader["FDelete"]);  // FDelete
                    info.FBardCode = dataReader["BARDCODE"].ToString();
                    info.FMaterialBarCode = dataReader["FMATERIALBARCODE"].ToString();
                    info.O2OOrderBy = Convert.ToInt32(dataReader["FO2OORDERBY"]);
                    info.LeastScheduled = Convert.ToDecimal(dataReader["FLEASTSCHEDULED"]);
                    info.FIsUseVipPrice = Convert.ToInt32(dataReader["FIsUseVipPrice"]);
                    info.IsDisc = Convert.ToInt32(dataReader["IsDisc"]);
                    info.FCombineGroupSet = dataReader["FCombineGroupSet"] == null ? "" : dataReader["FCombineGroupSet"].ToString();


                    // 对于套餐食品需要用到
                    info.FCombineGroupSum = Convert.ToInt32(dataReader["FCombineGroupSum"]); //套餐分组总数
                    info.FCombineGroupQty = Convert.ToInt32(dataReader["FCombineGroupQty"]); //套餐食品总数

                    // 如果是套餐食品
                    if (Convert.ToInt32(dataReader["FOODTYPE"]) == 3)
                    {
                        GetFoodCombine(info);
                        GetFoodCombineGroup(info);
                        GetFoodCombineGroupFood(info);

                    }

                    collection.Add(info);
                }
            }

            return collection;

        }

        /// <summary>
        /// 获取食品套餐明细分组
        /// </summary>
        /// <param name="foodinfo"></param>
        private void GetFoodCombineGroup(FoodInfo foodinfo)
        {
            // Loads one entry per combo group row of this combo, keyed by FEntryID.
            // GetFoodCombineGroupFood uses that key to tie each member food to its group. The
            // locale inner join drops groups with no name in the user's locale.
            string sql = string.Format(@"SELECT A.FEntryID, B.Fnumber, L.FNAME, A.FCombineChoose,A.FCombineChooseQty,A.FCombineChooseSum FROM POS_CombineGroup A
INNER JOIN T_DE_CombineGroup B ON A.FCOMBINEGROUPID = B.FID
INNER JOIN T_DE_CombineGroup_L L ON B.FID = L.FID AND L.FLOCALEID ={0}
 WHERE A.FOODID={1} ", Context.UserLocale.LCID, foodinfo.FOrderNumber);
            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(Context, sql))
            {
                while (dataReader.Read())
                {
                    FoodCombineGroup combinegroup = new FoodCombineGroup();
                    combinegroup.FGroupEntryID = Convert.ToInt32(dataReader["FEntryID"]); //分录内码
                    combinegroup.FCombineGroupNumber = dataReader["Fnumber"].ToString(); //组代码
                    combinegroup.FCombineGroupName = dataReader["FNAME"].ToString();//组名称
                    combinegroup.FCombineChoose = dataReader["FCombineChoose"].ToString(); //是否必选
                    combinegroup.FCombineChooseQty = Convert.ToInt32(dataReader["FCombineChooseQty"]);//可选食品个数
                    combinegroup.FCombineChooseSum = Convert.ToInt32(dataReader["FCombineChooseSum"]); //选项数量

                    foodinfo.FoodCombineGroups.Add(combinegroup);
                }
            }

        }

        /// <summary>
        /// 获取食品套餐明细分组食品
        /// </summary>
        /// <param name="foodinfo"></param>
        private void GetFoodCombineGroupFood(FoodInfo foodinfo)
        {
            // Member foods are read across all group rows of the combo, each tagged with its
            // group's FEntryID. Price and VIP price come from the member's own food record, and
            // FGroupFoodAmt comes from the group row.
            string sql = string.Format(@"SELECT AB.FEntryID,B.FNUMBER, L.FNAME, UL.FNAME AS UnitName, B.FPRICE, B.FVIPPRICE, A.FGroupFoodQty, A.FGroupFoodAmt FROM POS_CombineGroupFood A
inner join POS_CombineGroup AB ON A.FEntryID=AB.FEntryID
INNER JOIN POS_FOODDEF B ON A.FGROUPFOOD = B.FOODID
INNER JOIN POS_FOODDEF_L L ON B.FOODID = L.FOODID AND L.FLOCALEID ={0}
LEFT JOIN T_BD_UNIT_L UL ON B.FUnit = UL.FUNITID AND UL.FLOCALEID = {0}
 WHERE AB.FOODID={1} ", Context.UserLocale.LCID, foodinfo.FOrderNumber);
            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(Context, sql))
            {
                while (dataReader.Read())
                {
                    FoodCombineGroupFood combinegroupfood = new FoodCombineGroupFood();
                    combinegroupfood.FGroupEntryID = Convert.ToInt32(dataReader["FEntryID"]); //套餐食品分组ID
                    combinegroupfood.FNumber = dataReader["FNUMBER"].ToString(); //食品编码
                    combinegroupfood.FName = dataReader["FNAME"].ToString(); //食品名称
                    combinegroupfood.FUnit = dataReader["UnitName"].ToString(); //辅助单位
                    combinegroupfood.FPrice = Convert.ToDecimal(dataReader["FPRICE"].ToString());//标准售价
                    combinegroupfood.FVipPrice = Convert.ToDecimal(dataReader["FVIPPRICE"].ToString());//会员价
                    combinegroupfood.FQty = Convert.ToDecimal(dataReader["FGroupFoodQty"].ToString());//数量
                    combinegroupfood.FGROUPFOODAMT = Convert.ToDecimal(dataReader["FGroupFoodAmt"].ToString());//套餐价格

                    foodinfo.FoodCombineGroupFoods.Add(combinegroupfood);
                }
            }

        }

        /// <summary>
        /// 获取食品套餐明细
        /// </summary>
        /// <param name="foodinfo"></param>
        private void GetFoodCombine(FoodInfo foodinfo)
        {
            // The ORDER BY puts each mutex group's rows together, with the FISDEFAULTFOOD row
            // first, and the loop below depends on that order.
            string sql = string.Format(@"SELECT B.FNUMBER, L.FNAME, UL.FNAME AS UnitName, B.FPRICE, B.FVIPPRICE, A.SELECTQTY, A.MUTEXGROUP FROM POS_FOODCOMBINE A
INNER JOIN POS_FOODDEF B ON A.FOGNO = B.FOODID
INNER JOIN POS_FOODDEF_L L ON B.FOODID = L.FOODID AND L.FLOCALEID ={0}
LEFT JOIN T_BD_UNIT_L UL ON B.FUnit = UL.FUNITID AND UL.FLOCALEID = {0}
 WHERE A.FOODID={1}
 ORDER BY A.MUTEXGROUP ASC, FISDEFAULTFOOD DESC", Context.UserLocale.LCID, foodinfo.FOrderNumber);
            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(Context, sql))
            {
                // Holds the mutex group of the last combo line. It starts at 0, so the first row
                // always opens a new line.
                int MutexGroup = 0;//套餐互斥组
                FoodCombine foodCombine = new FoodCombine();
                while (dataReader.Read())
                {

                    int nowMutexGroup = Convert.ToInt32(dataReader["MUTEXGROUP"].ToString());

                    // Rows in mutex group 0 each become their own combo line. In a non-zero group,
                    // the first row becomes the line and later rows become its replacements.
                    // Example: rows (0, A), (0, B), (2, C default), (2, D), (3, E) give lines A,
                    // B, C with replacement D, and E.
                    if (nowMutexGroup != 0 && nowMutexGroup == MutexGroup)
                    {
                        //如果套餐互斥组大于0 并且等于当前互斥组的情况下则视为替换食品

                        FoodCombReplace combineReplace = new FoodCombReplace();
                        combineReplace.FNumber = dataReader["FNUMBER"].ToString();
                        combineReplace.FName = dataReader["FNAME"].ToString();
                        combineReplace.FUnit = dataReader["UnitName"].ToString();
                        combineReplace.FPrice = Convert.ToDecimal(dataReader["FPRICE"].ToString());
                        foodCombine.CombReplace.Add(combineReplace);

                    }
                    else
                    {
                        foodCombine = new FoodCombine();
                        foodCombine.FNumber = dataReader["FNUMBER"].ToString();
                        foodCombine.FName = dataReader["FNAME"].ToString();
                        foodCombine.FUnit = dataReader["UnitName"].ToString();
                        foodCombine.FPrice = Convert.ToDecimal(dataReader["FPRICE"].ToString());
                        foodCombine.FVipPrice = Convert.ToDecimal(dataReader["FVIPPRICE"].ToString());
                        foodCombine.FCanSelectNum = Convert.ToDouble(dataReader["SELECTQTY"].ToString());
                        foodinfo.FoodCombines.Add(foodCombine);
                        MutexGroup = nowMutexGroup;
                    }
                }
            }
        }

        /// <summary>
        /// 获取产品数据
        /// </summary>
        private List<FoodInfo> GetFoodInfoForUnuse(Context context, int[] selectFoodIds)
        {
            List<FoodInfo> collection = new List<FoodInfo>();
            List<SqlParam> paramList = null;
            StringBuilder sb = new StringBuilder();
            // Unlike GetFoodInfo there is no FFORBIDSTATUS filter, so disabled foods can be
            // unpublished. The same master and copy rule widens the selection.
            sb.AppendLine(@"SELECT  org.FNUMBER orgnumber ,
        org.FORGID ,
        f.FNumber ,
        f.FOODID
FROM    POS_FOODDEF f
        INNER JOIN T_ORG_ORGANIZATIONS org ON f.FUSEORGID = org.FORGID
WHERE   f.FDOCUMENTSTATUS = 'C'");
            if (selectFoodIds != null && selectFoodIds.Count() > 0)
            {
                sb.AppendLine(@" and EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FOODID, ',',1)) B INNER JOIN POS_FOODDEF BF ON B.FID = BF.FOODID
WHERE B.FID=f.FOODID OR (BF.FOODID<>BF.FMASTERID AND F.FOODID=BF.FMASTERID)) ");
                paramList = new List<SqlParam>() { new SqlParam("@FOODID", KDDbType.udt_inttable, selectFoodIds) };
            }

            sb.AppendLine(" order by f.FOODID asc ");

            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(context, sb.ToString(), paramList))
            {
                while (dataReader.Read())
                {
                    FoodInfo info = new FoodInfo();
                    // Org id "1" becomes an empty shopID, as in GetFoodInfo. FOrderNumber and
                    // goodsID both hold FOODID, and UpdateSyncO2OStatus keys on FOrderNumber.
                    info.shopID = dataReader["FORGID"].ToString() == "1" ? "" : dataReader["FORGID"].ToString();  // FORGID
                    info.FOrderNumber = Convert.ToInt32(dataReader["FOODID"]);//FOODID
                    info.shopNum = dataReader["orgnumber"].ToString();  //     orgnumber
                    info.goodsID = Convert.ToInt32(dataReader["FOODID"]);  // FOODID
                    info.goodsNum = dataReader["FNumber"].ToString(); //     FNumber

                    collection.Add(info);
                }
            }

            return collection;
        }

        /// <summary>
        /// 更新是否同步O2O值
        /// </summary>
        /// <param name="syncFoods">同步的食品</param>
        private void UpdateSyncO2OStatus(List<FoodInfo> syncFoods)
        {
            // FHASSENDO2O becomes 1 after publishing and 2 after unpublishing. The list is not
            // empty on the only path here, because SyncFoodInfoToO2O stops when no foods qualify.
            string sql = string.Format(@"UPDATE Pos_FoodDEF SET FHASSENDO2O = {0} WHERE foodid IN ({1})", (_syncType == 1) ? 1 : 2, string.Join(",", syncFoods.Select(x => x.FOrderNumber)));
            DBServiceHelper.Execute(Context, sql);
        }

        /// <summary>
        /// 更新是否同步商户平台值
        /// </summary>
        /// <param name="foodIdList">同步的食品</param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> foodIdList, int status)
        {
            // Called only from SyncToPosOnline, with status 1, after none of its steps reported
            // failure.
            string sql = string.Format(@"UPDATE Pos_FoodDEF SET FHasSendPlatform = {0} WHERE foodid IN ({1})", status, string.Join(",", foodIdList));
            DBServiceHelper.Execute(Context, sql);
        }

        /// <summary>
        /// 同步POS食品刷新工具栏信息
        /// </summary>
        private void SyncPosFoodGroupField()
        {
            var lcid = this.Context.UserLocale.LCID;
            var dbService = ServiceFactory.GetService<IDBService>(this.Context);
            // 使用事务来保证数据库同步操作，后面一系列的更新过程要统一
            using (var scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                // All statements share one ambient transaction and Complete is the last step. An
                // exception therefore leaves every link insert, delete and text update so far
                // uncommitted.
                try
                {
                    // Collects the ids of foods whose links changed in either pass, and the cursor
                    // below rebuilds the hidden path only for these. An id may appear twice, which
                    // the IN list tolerates.
                    var noExists = new List<string>();
                    // 同步工具栏食品信息中的食品单位，经营类型，套餐等信息
                    var sql = @"/*dialect*/ 
SELECT FG.FOODID, FG.FID FROM POS_FOODGROUPFOOD FG
INNER JOIN POS_FOODGROUP G ON FG.FID = G.FID AND G.FDOCUMENTSTATUS = 'C' AND G.FFORBIDSTATUS = 'A'
WHERE NOT EXISTS( SELECT * FROM POS_FOODDEF_POSGROUP PG WHERE PG.FoodID = FG.FOODID AND PG.FPOSFOODGROUP = FG.FID)";
                    // Pass one: memberships in groups with status 'C' and FFORBIDSTATUS 'A' that
                    // have no matching row in POS_FOODDEF_POSGROUP.
                    var noExistProductMenu = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    foreach (var foodInfo in noExistProductMenu)
                    {
                        var foodId = foodInfo["FOODID"].ToString();
                        noExists.Add(foodId);
                        // Each missing link takes one new key from the POS_FOODDEF_POSGROUP
                        // sequence.
                        var pkId = dbService.GetSequenceInt64(this.Context, "POS_FOODDEF_POSGROUP", 1).First();
                        // The IF guards only the INSERT. The UPDATE that empties the hidden path
                        // runs for each of these foods either way, and the cursor refills it
                        // later.
                        sql = string.Format(@"/*dialect*/ 
IF NOT EXISTS (SELECT 1 FROM POS_FOODDEF_POSGROUP WHERE FOODID = {1} AND FPOSFOODGROUP = {2})
INSERT INTO POS_FOODDEF_POSGROUP( FPKID, FOODID, FPOSFOODGROUP )
VALUES({0}, {1}, {2})
	UPDATE POS_FOODDEF SET FPOSGROUPHIDEFIELD = '' WHERE FOODID = {1}", pkId, foodId, foodInfo["FID"]);
                        DBUtils.Execute(this.Context, sql);
                    }

                    // Pass two: links with no matching membership in an active group, because the
                    // membership is gone or the group's status has changed.
                    sql = @"SELECT PG.FPKID, PG.FOODID, FK.FNUMBER, FG.FNUMBER GROUPID FROM POS_FOODDEF_POSGROUP PG 
INNER JOIN POS_FOODGROUP FG ON PG.FPOSFOODGROUP = FG.FID
INNER JOIN POS_FOODKIND FK ON FG.KINDNO = FK.FID
WHERE NOT EXISTS (SELECT * FROM POS_FOODGROUPFOOD FGF 
INNER JOIN POS_FOODGROUP FG1 ON FGF.FID = FG1.FID AND FG1.FDOCUMENTSTATUS = 'C' AND FG1.FFORBIDSTATUS = 'A' 
WHERE PG.FoodID = FGF.FOODID AND PG.FPOSFOODGROUP = FGF.FID)";

                    var oldExistProductMenu = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    foreach (var productMenu in oldExistProductMenu)
                    {
                        var foodId = productMenu["FOODID"].ToString();
                        noExists.Add(foodId);
                        // The segment to strip is built as ".kind.group;" from the group's kind.
                        // Example: kind K01 and group G05 remove ".K01.G05;" from
                        // ".K01.G05;.K01.G07;", leaving ".K01.G07;".
                        var groupHideField = string.Format(".{0}.{1};", productMenu["FNUMBER"], productMenu["GROUPID"]);
                        sql = string.Format("/*dialect*/ UPDATE POS_FOODDEF SET FPOSGROUPHIDEFIELD = REPLACE(FPOSGROUPHIDEFIELD, @GROUPFIELD, '') WHERE FOODID = {0}\r\n" +
                            "                DELETE POS_FOODDEF_POSGROUP WHERE FPKID = {1}", foodId, productMenu["FPKID"]);
                        DBUtils.Execute(this.Context, sql, new List<SqlParam> { new SqlParam("@GROUPFIELD", KDDbType.String, groupHideField) });
                    }

                    if (noExists.Count > 0)
                    {
                        // The cursor walks the collected foods with their own kind number and
                        // builds the path from their remaining links. Example: a K01 food linked
                        // to G05 and G07 gets ".K01.G05;.K01.G07;", and a food with no links gets
                        // ".K01" with no trailing semicolon. The column is rewritten after each
                        // group, and @Field is reset between foods.
                        sql = string.Format(@"/*dialect*/ DECLARE Cur_Food CURSOR SCROLL FOR
SELECT FOODID, FK.FNUMBER KINDNO FROM POS_FOODDEF FOOD
INNER JOIN POS_FOODKIND FK ON FOOD.KINDNO = FK.FID WHERE FOOD.FOODID IN ({0})
OPEN Cur_Food
DECLARE @FOODID INT, @KINDNO VARCHAR(20), @Field varchar(200), @Root varchar(20), @GROUP VARCHAR(20)
SET @Field = ''
SET @Root = ''
FETCH FIRST FROM Cur_Food INTO @FOODID, @KINDNO
WHILE @@FETCH_STATUS = 0
BEGIN
	SET @Root = '.' + CONVERT(VARCHAR(20), @KINDNO)
	IF EXISTS (SELECT 1 FROM POS_FOODDEF_POSGROUP WHERE FOODID = @FOODID)
	BEGIN
		DECLARE Cur_FoodGroup CURSOR SCROLL FOR
		SELECT FG.FNUMBER FROM POS_FOODDEF_POSGROUP PG INNER JOIN POS_FOODGROUP FG ON PG.FPOSFOODGROUP = FG.FID WHERE FOODID = @FOODID
		OPEN Cur_FoodGroup
		FETCH FIRST FROM Cur_FoodGroup INTO @GROUP
		WHILE @@FETCH_STATUS = 0
		BEGIN
			SET @Field = @Field + @Root + '.' + CONVERT(VARCHAR(20), @GROUP) + ';'
			UPDATE POS_FOODDEF SET FPOSGROUPHIDEFIELD = @Field WHERE FOODID = @FOODID
			FETCH NEXT FROM Cur_FoodGroup INTO @GROUP
		END
		CLOSE Cur_FoodGroup
		DEALLOCATE Cur_FoodGroup
	END
	ELSE
	BEGIN
		UPDATE POS_FOODDEF SET FPOSGROUPHIDEFIELD = @Root WHERE FOODID = @FOODID
	END
	SET @Field = ''
	SET @Root = ''
	FETCH NEXT FROM Cur_Food INTO @FOODID, @KINDNO
END
CLOSE Cur_Food
DEALLOCATE Cur_Food", string.Join(",", noExists));
                        DBUtils.Execute(this.Context, sql);
                    }
                    // The group text of every food is cleared and then rebuilt from all current
                    // links whose membership still exists.
                    sql = "/*dialect*/ UPDATE POS_FOODDEF SET FPOSGROUPTEXT = ''";
                    DBUtils.Execute(this.Context, sql);
                    sql = string.Format(@"SELECT FGF.FOODID, FGL.FNAME FROM POS_FOODGROUP FG
INNER JOIN POS_FOODGROUP_L FGL ON FG.FID = FGL.FID AND FGL.FLOCALEID = {0}
INNER JOIN POS_FOODGROUPFOOD FGF ON FG.FID = FGF.FID
INNER JOIN POS_FOODDEF_POSGROUP PG ON FGF.FOODID = PG.FoodID AND FGF.FID = PG.FPOSFOODGROUP
INNER JOIN POS_FOODDEF FOOD ON FOOD.FOODID = FGF.FOODID", lcid);
                    var groups = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    foreach (var group in groups)
                    {
                        // Each group name is appended with a trailing ';', so groups A and B give
                        // "A;B;". The order follows the query, which has no ORDER BY.
                        sql = string.Format(@"/*dialect*/ UPDATE POS_FOODDEF SET FPOSGROUPTEXT = FPOSGROUPTEXT + @FNAME + ';' WHERE FOODID = {0}", group["FOODID"]);
                        DBUtils.Execute(this.Context, sql, new List<SqlParam> { new SqlParam("@FNAME", KDDbType.String, Convert.ToString(group["FNAME"])) });
                    }
                    scope.Complete();
                }
                catch (Exception ex)
                {
                    // 记录日志，这边不弹出异常，而且让打开页面的时候自动更新
                    Logger.Error(this.GetType().ToString(), "食品列表更新食品子类字段异常", ex);
                    // Errors are only logged, and the stored paths and texts keep their old
                    // values.
                    scope.Dispose();
                }
            }
        }

        /// <summary>
        /// 食品列表在批量修改食品【所属子类】后更新【食品所属选项分组字段】
        /// </summary>
        private void UpdateFoodGroupFieldAfterBatch()
        {
            // Every food whose FMASTERID is one of the recorded ids is read, so organisation
            // copies of an edited food are rewritten too. The new path uses the number of the kind
            // that KINDNO now points at.
            string sql = string.Format(@"SELECT foodid, KINDNO, fk.FNUMBER, FPOSGROUPHIDEFIELD FROM pos_fooddef def
INNER JOIN POS_FOODKIND fk ON def.KINDNO = fk.FID WHERE def.FMASTERID in ({0})", string.Join(",", dicBatchUpdateFoodKind.Keys));

            var sqlList = new List<SqlObject>();
            // 批量修改字段只有一个KindNo，通过编码替换第一个节点即可
            var foodInfo = DBUtils.ExecuteEnumerable(this.Context, sql, CommandType.Text).Select(x => new
            {
                foodId = x.GetInt32(0),
                kindNo = x.GetInt32(1),
                code = x.GetString(2),
                field = x.GetString(3)
            }).ToList();
            foodInfo.ForEach(x =>
            {
                // The pattern matches a dot, a run of letters or digits, and one optional trailing
                // dot. Every match begins with a dot, so the callback always returns ".{code}.".
                // This rewrites the kind segment of each ".kind.group;" entry and leaves the group
                // part as it is. Example: field ".K01.G05;.K01.G07;" with kind number K02 becomes
                // ".K02.G05;.K02.G07;". The value substituted is the kind's number, not its
                // internal id from KINDNO.
                var regex = new System.Text.RegularExpressions.Regex(@"\.[a-zA-Z0-9]+\.?", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                var result = regex.Replace(x.field, (match) =>
                {
                    var value = match.Value;
                    if (value.LastIndexOf(".") > -1)
                        return string.Format(".{0}.", x.code);
                    return string.Format(".{0}", x.code);
                });

                var updatesql = string.Format("update pos_fooddef set FPOSGROUPHIDEFIELD = @FIELD where foodid = {0}", x.foodId);
                sqlList.Add(new SqlObject(updatesql, new SqlParam("@FIELD", KDDbType.String, result)));
            });

            // The updates, each passing the new path as a parameter, go out as one batch. Nothing
            // is sent when no food matched.
            if (sqlList.Any())
                DBUtils.ExecuteBatch(this.Context, sqlList);
        }

        /// <summary>
        /// 打印条码
        /// </summary>
        /// <param name="printType">print：打印，preview：预览</param>
        private void PrintBarCode(string printType)
        {
            string barCodeModel = string.Empty;
            barCodeModel = Convert.ToString(this.View.Model.GetValue("FBarCodeModel"));

            #region 方案①
            List<string> selectedIds = new List<string>();
            List<string> selectedPkIds = new List<string>();

            BarCodePrintOperation barCodeOpr = new BarCodePrintOperation();
            if (printType == "print")
            {
                string barCodeTemplate = "";
                if (string.IsNullOrWhiteSpace(barCodeTemplate))
                {
                    return;
                }

                selectedIds = new List<string>();
                selectedPkIds = new List<string>();

                barCodeOpr.BarCodePrintDoAction(this.View, null, selectedIds, selectedPkIds, printType, barCodeTemplate);
            }
            else
            {
                selectedIds = new List<string>();
                selectedPkIds = new List<string>();

                foreach (var item in this.ListView.SelectedRowsInfo)
                {
                    // selectedPkIds and selectedIds are parallel lists: each selected row adds the
                    // same form key to one and its FOODID to the other, so both grow by one per
                    // row.
                    selectedPkIds.Add("DE_TALNOVEL_FoodBarCodePrint");
                    selectedIds.Add(item.DataRow["FOODID"].ToString());
                }

                barCodeOpr.BarCodePrintDoAction(this.View, null, selectedIds, selectedPkIds, printType, "");
            }
            #endregion
        }
        #endregion
        #region private method

        private void SetUnAudit(DataSet ds)
        {
            List<long> selectFoodIds = new List<long>();

            // Only the first column of the first table is read. Values that are null or do not
            // parse as a long are skipped, and repeated ids are kept once. Example: values 12,
            // "x", 12, 15 update foods 12 and 15. An empty table changes nothing.
            if (ds.Tables.Count > 0 && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                DataTable dt = ds.Tables[0];

                long foodId = 0;
                foreach (DataRow dataRow in dt.Rows)
                {
                    foodId = 0;

                    if (dataRow[0] != null && long.TryParse(dataRow[0].ToString(), out foodId))
                    {
                        if (!selectFoodIds.Contains(foodId))
                        {
                            selectFoodIds.Add(foodId);
                        }
                    }
                }

                if (selectFoodIds.Count > 0)
                {
                    string sql = string.Format(@"UPDATE POS_FOODDEF SET FDOCUMENTSTATUS = 'D' WHERE FOODID IN ({0})", string.Join(",", selectFoodIds));
                    DBUtils.Execute(Context, sql);
                }
            }
        }

        private void SetAudit()
        {
            // Moves every food in status 'D' with FFORBIDSTATUS 'A' to 'C', not only the selected
            // rows. Foods with any other FFORBIDSTATUS stay in 'D'.
            string Command = "UPDATE POS_FOODDEF SET FDOCUMENTSTATUS = 'C' WHERE FFORBIDSTATUS = 'A' AND FDOCUMENTSTATUS = 'D'";
            Kingdee.BOS.App.Data.DBUtils.Execute(Context, Command);
        }

        /// <summary>
        /// 更新套餐主选项默认食品的情况
        /// </summary>
        private void SetFoodCombineDefault()
        {
            // 初始化的时候防止出现异常情况
            string command = "UPDATE POS_FOODCOMBINE SET FOLDDEFAULT = FISDEFAULTFOOD WHERE FISDEFAULTFOOD<>FOLDDEFAULT";
            // FOLDDEFAULT is copied from FISDEFAULTFOOD wherever the two differ, so both flags
            // agree before the check below.
            DBUtils.Execute(Context, command);

            // 对于有一些取消总公司默认勾选的，需要单独重置
            command = @"SELECT  COUNT(FC.FENTRYID) CNT
                    FROM    POS_FOODCOMBINE fc
                    GROUP BY fc.FOODID ,
                            MUTEXGROUP
                    HAVING  SUM(CONVERT(INT, FISDEFAULTFOOD)) <> 1";
            // The query returns one row per combo and mutex group whose default flags do not sum
            // to exactly 1. ExecuteScalar reads the entry count of the first such row, which is at
            // least 1 when any such group exists, and falls back to 0 when none does.
            var cnt = DBUtils.ExecuteScalar<int>(Context, command, 0);
            if (cnt > 0)
            {
                // The repair covers only groups with no default at all, among foods whose
                // FUSEORGID is above 1. In each such group, the entry with the highest FENTRYID
                // gets both flags set. Groups with more than one default pass the check above but
                // are not changed here. Example: combo 100, mutex group 2, entries 11, 12 and 13
                // with no default make 13 the default.
                command = @"/*dialect*/ UPDATE  T
SET     FISDEFAULTFOOD = 1 ,
        FOLDDEFAULT = 1
  FROM POS_FOODCOMBINE T
                INNER JOIN POS_FOODDEF FD ON FD.FOODID = T.FOODID
                                             AND FD.FUSEORGID > 1
WHERE   FENTRYID IN (SELECT  MAX(FENTRYID) FENTRYID
        FROM    POS_FOODCOMBINE FC
                INNER JOIN POS_FOODDEF FD ON FD.FOODID = FC.FOODID
                                             AND FD.FUSEORGID > 1
        GROUP BY FC.MUTEXGROUP ,
                FC.FOODID
        HAVING  SUM(CONVERT(INT, FISDEFAULTFOOD)) = 0)";
                DBUtils.Execute(Context, command);
            }
        }
        #endregion

        #region search json

        #region 操作枚举

        /// <summary>
        /// 同步类型
        /// </summary>
        /// <returns></returns>
        private string GetSyncOperationName()
        {
            if (IsSyncO2O())
                return "发布";
            else
                return "下架";
        }

        /// <summary>
        /// 是否发布
        /// </summary>
        /// <returns></returns>
        private bool IsSyncO2O()
        {
            // Any value other than 1 counts as unpublish.
            return _syncType == 1;
        }

        #endregion

        /// <summary>
        /// sync to pos online standard
        /// </summary>
        private void SyncToPosOnline()
        {
            // 取勾选的行数
            int[] selectFoodIds = null;
            int count = 0;
            string msg = string.Empty;

            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                selectFoodIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = selectFoodIds.Count();
            }

            if (count == 0)
            {
                msg = "请选择需发布到商户平台的食品！";
                View.ShowWarnningMessage(msg);
                return;
            }

            var sb = new StringBuilder();

            try
            {
                // 获取参数
                PlatformAccessParamInfo platformParam = CommonServiceHelper.GetPlatformAccessParameter(this.Context);

                string tokenError = string.Empty;
                // The portal token is fetched once and reused for every step. An empty token stops
                // the run with the error text the helper returned.
                var token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformParam, ref tokenError);
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(tokenError);
                    return;
                }

                sb.Append("食品发布：");
                // Steps run in a fixed order (foods, tastes, combo detail, food printers, printer
                // servers), and each adds its outcome to sb. The food step must succeed. For the
                // later steps, 0 means nothing to send, 1 means success, and -1 stops the run and
                // shows everything collected so far as an error. Any other value adds nothing and
                // the run continues.
                if (YunDianTongPosOnlineServiceHelper.PostFoodToPosOnLine(this.Context, selectFoodIds, token, platformParam, ref tokenError))
                {
                    sb.AppendLine("已发布成功!" + tokenError);
                }
                else
                {
                    sb.AppendLine("发布失败！" + tokenError);
                    this.View.ShowErrMessage(sb.ToString());
                    return;
                }

                sb.Append("食品口味发布：");
                int postFoodFee = YunDianTongPosOnlineServiceHelper.PostFoodFeelToPosOnLine(this.Context, selectFoodIds, token, platformParam, ref tokenError);
                switch (postFoodFee)
                {
                    case 0:
                        sb.AppendLine("无口味发布");
                        break;
                    case -1:
                        sb.AppendLine("发布失败！" + tokenError);
                        this.View.ShowErrMessage(sb.ToString());
                        return;
                    case 1:
                        sb.AppendLine("发布成功" + tokenError);
                        break;
                }

                sb.Append("套餐明细发布：");
                postFoodFee = YunDianTongPosOnlineServiceHelper.PostFoodCombineToPosOnLine(this.Context, selectFoodIds, token, platformParam, ref tokenError);
                switch (postFoodFee)
                {
                    case 0:
                        sb.AppendLine("无套餐明细发布");
                        break;
                    case -1:
                        sb.AppendLine("发布失败！" + tokenError);
                        this.View.ShowErrMessage(sb.ToString());
                        return;
                    case 1:
                        sb.AppendLine("发布成功" + tokenError);
                        break;
                }

                sb.Append("食品印机发布：");
                postFoodFee = YunDianTongPosOnlineServiceHelper.PostFoodPrintToPosOnLine(this.Context, selectFoodIds, token, platformParam, ref tokenError);
                switch (postFoodFee)
                {
                    case 0:
                        sb.AppendLine("无食品印机发布");
                        break;
                    case -1:
                        sb.AppendLine("发布失败！" + tokenError);
                        this.View.ShowErrMessage(sb.ToString());
                        return;
                    case 1:
                        sb.AppendLine("发布成功" + tokenError);
                        break;
                }

                sb.Append("印机信息发布：");
                postFoodFee = YunDianTongPosOnlineServiceHelper.PostPrintServerToPosOnLine(this.Context, selectFoodIds, token, platformParam, "1", ref tokenError);
                switch (postFoodFee)
                {
                    case 0:
                        sb.AppendLine("无印机信息发布");
                        break;
                    case -1:
                        sb.AppendLine("发布失败！" + tokenError);
                        this.View.ShowErrMessage(sb.ToString());
                        return;
                    case 1:
                        sb.AppendLine("发布成功" + tokenError);
                        break;
                }

                // Reached only when no step reported failure, and sets FHasSendPlatform to 1 for
                // every selected id.
                UpdateSyncPlatformStatus(selectFoodIds.ToList(), 1);

                this.View.ShowMessage(sb.ToString());
            }
            catch (Exception ex)
            {
                // The partial log in sb comes before the exception text, which shows how far the
                // run got.
                this.View.ShowErrMessage("发布异常！" + sb.ToString() + ex.Message);
            }
        }

        private void SyncPictureToPosOnline()
        {
            // 取勾选的行数
            int[] selectFoodIds = null;
            int count = 0;
            string msg = string.Empty;

            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                selectFoodIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                count = selectFoodIds.Count();
            }

            if (count == 0)
            {
                msg = "请选择需发布图片到商户平台的食品！";
                View.ShowWarnningMessage(msg);
                return;
            }

            var sb = new StringBuilder();

            try
            {
                // 获取参数
                PlatformAccessParamInfo platformParam = CommonServiceHelper.GetPlatformAccessParameter(this.Context);

                string tokenError = string.Empty;
                // Uses the same token handshake as SyncToPosOnline, followed by a single upload
                // call. Success shows a fixed message.
                var token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformParam, ref tokenError);
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(tokenError);
                    return;
                }

                if (YunDianTongPosOnlineServiceHelper.UpLoadFoodPictureToPosOnLine(this.Context, selectFoodIds, token, platformParam, ref tokenError))
                {
                }
                else
                {
                    this.View.ShowErrMessage("食品图片发布失败:" + tokenError);
                    return;
                }

                this.View.ShowMessage("食品图片发布成功");
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("发布异常！" + ex.Message);
            }
        }

        private void SyncToTakeOut()
        {
            // Works on the current organisation rather than on the list selection.
            var orgId = this.Context.CurrentOrganizationInfo.ID;

            try
            {
                var crmParam = CommonServiceHelper.GetCRMAccessParameter(this.Context);

                // 获取参数
                PlatformAccessParamInfo platformParam = CommonServiceHelper.GetPlatformAccessParameter(this.Context);

                string tokenError = string.Empty;
                var token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformParam, ref tokenError);
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(tokenError);
                    return;
                }

                // The helper's text in tokenError is added to both the success message and the
                // failure message.
                if (YunDianTongPosOnlineServiceHelper.SyncTakeoutFood(this.Context, orgId, token, platformParam, ref tokenError))
                {
                    this.View.ShowMessage("发布成功！" + tokenError);
                }
                else
                {
                    this.View.ShowErrMessage("发布失败！" + tokenError);
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("发布异常！" + ex.Message);
            }
        }

        #endregion
    }
}
