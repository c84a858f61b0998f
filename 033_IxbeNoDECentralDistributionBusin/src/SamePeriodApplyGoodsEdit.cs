/*
 * Drives a two-step wizard that finds historical "same period" documents for the chosen
 * application organisations and opens them as lists in a tab panel. Step one collects
 * organisations, an apply date, a same-period option and optional material groups. On Next,
 * FilterStringSet turns these into strings held in fields, and TreeDataBind runs getBillData to
 * count matching store requisitions, purchase orders and purchase requisitions into a tree.
 * Double-clicking a tree node opens that form's list through AddListForm, which passes the same
 * strings on as custom parameters. The current page id of each form is kept so open lists can be
 * found, closed and reopened, and IsChanged decides whether entering step two rebuilds everything.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Business.PlugIn;
using Kingdee.BOS.Business.PlugIn.Args;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper; 
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    ///  要货同期申请
    /// </summary>
    public class SamePeriodApplyGoodsEdit : AbstractMDIWizardFormPlugIn
    {
        /// <summary>
        /// 第一步引导wizardId
        /// </summary>
        private const string ONEWIZAID = "FWizard0";
        /// <summary>
        /// 第二步引导wizardId
        /// </summary>
        private const string TWOWIZAID = "FWizard1";
        /// <summary>
        /// 门店要货申请表单
        /// </summary>
        private const string DE_SCMS_ApplyGools = "DE_SCMS_ApplyGools";
        /// <summary>
        /// 采购申请 采购订单 门店要货汇总 内容的panel
        /// </summary>
        private const string FApplyGoodsPanel = "FFApplyGoodsTab";

        //是否已下推
        private bool IsPushed = false;
        /// <summary>
        /// 界面是否发生了改变
        /// </summary>
        private bool IsChanged = true;

        /// <summary>
        /// Filter values built by FilterStringSet: a comma-joined list of organisation ids, the
        /// apply date text, and either a short date or the marker "LastDate". getBillData and
        /// ShowBillListPage read them, so FilterStringSet must run first.
        /// </summary>
        private string ApplyOrgsString = "";
        private string ApplyDateString = "";
        private string SamePeriodDateString = "";

        /// <summary>
        /// Page ids of the currently open store requisition, purchase order and purchase
        /// requisition lists. An empty string means no list of that kind is known to be open, and
        /// CloseViewByPageId resets them.
        /// </summary>
        private string curOpenYHPageId = "";
        private string curOpenDDPageId = "";
        private string curOpenSQPageId = "";

        //物料分类SQL条件
        public string sqlWhereMaterialGroupLastDate = string.Empty;

        /// <summary>
        /// 点击下一步
        /// </summary>
        /// <param name="e"></param>
        public override void WizardStepChanging(WizardStepChangingEventArgs e)
        {
            // Nothing is done when there is no previous step.
            if (e.OldWizardStep == null) return;
            switch (e.OldWizardStep.Key)
            {
                case ONEWIZAID://点击第一步 的开始操作
                    // Only moving forward from step one rebuilds; going back from step one changes
                    // no state here.
                    if (e.UpDownEnum == (Int32)SetpButtonEnum.Next)
                    {
                        //判断下一步 是否有权限
                        bool has = ValidatePermission("DE_CD_SamePeriodApplyGoods", "5530a94c64fd8e");
                        if (has)
                        {
                            // The filter strings are refreshed on every Next, even when IsChanged
                            // is false, so a later double-click opens lists with the latest
                            // values.
                            FilterStringSet();

                            // Lists and tree are rebuilt only when a watched field changed, so
                            // returning to step two without edits keeps the open lists. Clearing
                            // FIsPushed makes the finish button ask again before closing.
                            if (IsChanged)
                            {
                                CloseViewIfExist("All");
                                TreeDataBind();

                                base.View.Model.SetValue("FIsPushed", "");
                            }
                        }
                        else
                        {
                            e.Cancel = true;
                            base.View.ShowMessage("该用户没有历史同期生成权限。");
                        }
                    }
                    break;
                case TWOWIZAID:
                    //上步清除IsChanged开始状态
                    if (e.UpDownEnum == (Int32)SetpButtonEnum.Pre)
                    {
                        // Going back without edits must not force a rebuild, and DataChanged sets
                        // the flag again when a watched field changes. Since the flag starts true,
                        // the first Next always rebuilds.
                        IsChanged = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 树状列表双击
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeDoubleClick(TreeNodeArgs e)
        {
            // Node "0" is the root built by TreeDataBind, and leaf ids are form ids. If that
            // form's list is already open, nothing happens.
            base.TreeNodeDoubleClick(e);
            //单据为空，根节点 直接返回
            if (e.NodeId == "0") return;
            //判断是否已经显示
            if (!IsViewExist(e.NodeId))
            {
                ShowBillListPage(e.NodeId);
            }
        }

        /// <summary>
        /// 按钮 过滤操作
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            if (e.Key.ToUpperInvariant() == "FFINISH")
            {
                if (View.Model.GetValue("FIsPushed") != null)
                {
                    // FIsPushed equal to "1" means documents were pushed. When the field is null,
                    // the previous value of IsPushed is kept.
                    IsPushed = View.Model.GetValue("FIsPushed").ToString() == "1" ? true : false;
                }
                if (!IsPushed)
                {
                    // The finish is cancelled and the user is asked; only the Yes answer closes
                    // the wizard.
                    e.Cancel = true;
                    this.View.ShowMessage("没有下推生成单据，是否确认关闭?", MessageBoxOptions.YesNo, (result) =>
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            View.Close();
                        }

                    }, "", Kingdee.BOS.Core.DynamicForm.MessageBoxType.Advise);
                }
            }
        }
        
        /// <summary>
        /// 权限判定
        /// </summary>
        /// <param name="fromId"></param>
        /// <param name="fItemId"></param>
        /// <returns></returns>
        protected bool ValidatePermission(string fromId, string fItemId)
        {
            // The service is closed after the check, and only the Passed flag of the result is
            // returned.
            Kingdee.BOS.Contracts.IPermissionService permissionService = Kingdee.BOS.Contracts.ServiceFactory.GetPermissionService(Context);
            PermissionAuthResult result = permissionService.FuncPermissionAuth(this.Context, new BusinessObject { Id = fromId }, fItemId);
            Kingdee.BOS.Contracts.ServiceFactory.CloseService(permissionService);
            return result.Passed;
        }

        /// <summary>
        /// 界面值改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            //判断值是否发生了改变
            string[] fieldNames = new string[5] { "FMULAPPLYORGID", "FAPPLYDATE", "FRADIOGROUP", "FANYDATE", "FMATERIALGROUP" };
            // Only these five keys mark the selection as changed; any other field leaves IsChanged
            // as it is.
            if (fieldNames.Contains(e.Field.Key.ToUpperInvariant()) && e.NewValue != e.OldValue)
            {
                IsChanged = true;
            }

            // With false locking the field, as the default in AfterBindData shows, options 1 to 4
            // keep FAnyDate locked and only option 5 opens it for input. An unlisted value leaves
            // the lock unchanged.
            if (e.Field.Key.ToUpperInvariant() == "FRADIOGROUP")//单据头的选择同期日期
            {
                if (e.NewValue.ToString() == "1") //上次下单日期
                {
                    View.LockField("FAnyDate", false);
                }
                else if (e.NewValue.ToString() == "2") //上周同期
                {
                    View.LockField("FAnyDate", false);
                }
                else if (e.NewValue.ToString() == "3") //上月同期
                {
                    View.LockField("FAnyDate", false);
                }
                else if (e.NewValue.ToString() == "4") //去年同期
                {
                    View.LockField("FAnyDate", false);
                }
                else if (e.NewValue.ToString() == "5") //任意日期
                {
                    View.LockField("FAnyDate", true);
                }
            }
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            //申请日期不能选择当前日期之前的日期
            if (e.Key.ToUpperInvariant() == "FAPPLYDATE")
            {
                DateTime dtNowDate = System.DateTime.Now;//获取当前日期
                // An apply date before today is refused, while today or later is kept. Only the
                // date part is compared, so the time of day does not matter.
                if (DateTime.Compare(dtNowDate.Date, Convert.ToDateTime(e.Value).Date) > 0)
                {
                    e.Cancel = true;
                }
            }
            //任意日期只能选择 当前日期之前的日期
            if (e.Key.ToUpperInvariant() == "FANYDATE")//任意日期
            {
                DateTime dtNowDate = System.DateTime.Now;//获取当前日期
                // This is the reverse rule: any date after today is refused, while today or
                // earlier is kept.
                if (DateTime.Compare(dtNowDate.Date, Convert.ToDateTime(e.Value).Date) < 0)
                {
                    e.Cancel = true;
                }
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //默认填充界面组织          
            object[] OrgList = new object[] { Context.CurrentOrganizationInfo.ID };
            // The current organisation is set as the single default application organisation.
            base.View.Model.SetValue("FMulApplyOrgID", OrgList);
            base.View.UpdateView("FMulApplyOrgID");
            //默认锁定任意日期
            View.LockField("FAnyDate", false);

            //根据参数是否执行时间计划控制
            ICommonService commonServiceDE = ServiceFactory.GetLocalService<ICommonService>();
            string sParam = commonServiceDE.GetSystemProfile(this.Context, this.Context.CurrentOrganizationInfo.ID,
                "JALMEREN_PSLX_SystemParameter", "F_JALMEREN_LswlCb", false).ToString();
            // The order-time check runs only when the system parameter reads "true", case ignored;
            // otherwise Next stays as bound.
            if (StringUtils.EqualsIgnoreCase(sParam, "true"))
            {
                // True from CheckMddhTimeControl means no scheduling row exists for today, so Next
                // is disabled and an error is shown.
                if (CheckMddhTimeControl())
                {
                    View.ShowErrMessage("未到订货时间，不可订货!");
                    View.GetControl("FNext").Enabled = false;
                }
                else
                {
                    View.GetControl("FNext").Enabled = true;
                }
            }
        }
        /// <summary>
        /// 检查 采购执行计划里 订货是否 处于开启状态
        /// </summary>
        private bool CheckMddhTimeControl()
        {
            bool result = false;
            // Counts rows in T_CD_OrderScheduling for the current organisation on the user's
            // current date, given as a short date string. A count of 0 yields true, and any row
            // yields false.
            string sqlData = string.Format("select count(*) from T_CD_OrderScheduling where forgid={0} and fdate='{1}'"
                , Context.CurrentOrganizationInfo.ID, TimeServiceHelper.GetUserDateTime(this.Context).ToShortDateString());
            int iResult = DBUtils.ExecuteScalar<int>(this.Context, sqlData, 0);
            if (iResult == 0) result = true;
            return result;
        }

        /// <summary>
        /// 创建List界面，并判断是否已经打开的界面
        /// </summary>
        /// <param name="formId">FormId</param>
        /// <param name="targetKey">目标控件标识</param>   
        /// <param name="hiddenMnus">系统菜单的隐藏列表，可多传</param>
        /// <param name="callback">返回界面</param>           
        protected void AddListForm(string formId, string targetKey,
            string hiddenMnus = "", string ApplyOrgs = "", string ApplyDate = "", string SamePeriodDate = "",
            string IsFromSamePeriod = "1", string showMenu = "1", string hiddenCols = "FCreateOrgId_FName,FUseOrgId_FName,FDOCUMENTSTATUS,FFORBIDSTATUS,FRECEIVEORGID",
            string isCustomeMDIApp = "1", bool isIsolationOrg = true, Action<FormResult> callback = null)
        {
            //判断是否已经打开过界面，关闭之前打开的界面,打开新界面    
            CloseViewIfExist(formId);

            // Any list of the same form is closed first, so each form has at most one list in the
            // panel at a time.
            ListShowParameter listShowParameter = new ListShowParameter();
            listShowParameter.FormId = formId;
            listShowParameter.OpenStyle.TagetKey = targetKey;
            listShowParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
            listShowParameter.IsShowQuickFilter = false;
            listShowParameter.IsIsolationOrg = isIsolationOrg;
            listShowParameter.ListType = 1;
            // Excludes materials that have a T_DEBD_MaterialDining row with status 'B'. The alias
            // t1 is used here, while the purchase order branch uses t3 in its own filter.
            listShowParameter.ListFilterParameter.Filter = @"NOT EXISTS (SELECT 1 FROM T_DEBD_MaterialDining TD WHERE TD.FMATERIALID = t1.FMATERIALID AND TD.FRACKSTATUS = 'B')";
            //存储打开的PageId
            if (formId == DE_SCMS_ApplyGools)
            {
                // Each open gets a fresh page id, stored both in the matching field and in
                // dictPageIds, so IsViewExist and CloseViewIfExist can find it later. Any other
                // formId relies on an entry already in dictPageIds.
                curOpenYHPageId = Guid.NewGuid().ToString();
                dictPageIds[formId] = curOpenYHPageId;
            }
            else if (formId == "PUR_PurchaseOrder")
            {
                curOpenDDPageId = Guid.NewGuid().ToString();
                dictPageIds[formId] = curOpenDDPageId;
                listShowParameter.ListFilterParameter.Filter = @"NOT EXISTS (SELECT 1 FROM T_DEBD_MaterialDining TD WHERE TD.FMATERIALID = t3.FMATERIALID AND TD.FRACKSTATUS = 'B')";
            }
            else if (formId == "PUR_Requisition")
            {
                curOpenSQPageId = Guid.NewGuid().ToString();
                dictPageIds[formId] = curOpenSQPageId;
            }
            listShowParameter.PageId = dictPageIds[formId];
            // The list receives its settings as custom parameters. ApplyOrgs, ApplyDate,
            // SamePeriodDate and SqlWhereMaterialGroup carry the strings built by FilterStringSet
            // and getBillData.
            listShowParameter.CustomParams.Add("ShowMenu", showMenu); //1显示系统菜单， 0不显示系统菜单
            listShowParameter.CustomParams.Add("HiddenMnus", hiddenMnus);  //通知单和申请确认队列不能通过此方法隐藏菜单，容易造成异常
            listShowParameter.CustomParams.Add("HiddenCols", hiddenCols);
            listShowParameter.CustomParams.Add("IsCustomeMDIApp", isCustomeMDIApp);
            listShowParameter.CustomParams.Add("ApplyOrgs", ApplyOrgs);
            listShowParameter.CustomParams.Add("ApplyDate", ApplyDate);
            listShowParameter.CustomParams.Add("SamePeriodDate", SamePeriodDate);
            // The organisations come from the ApplyOrgsString field, not from the ApplyOrgs
            // argument; ShowBillListPage passes the same value to both.
            listShowParameter.MutilListUseOrgId = ApplyOrgsString;
            listShowParameter.CustomParams.Add("IsFromSamePeriod", IsFromSamePeriod);
            //物料分类SQL条件
            listShowParameter.CustomParams.Add("SqlWhereMaterialGroup", sqlWhereMaterialGroupLastDate);
            View.ShowForm(listShowParameter, (result) =>
            {
                // When the list closes, the caller's callback runs first. Then, for an
                // MDIFormReturnData result, its page id is removed from dictOrigFilterString.
                if (callback != null)
                    callback(result);

                //关闭的界面，删去ListSql
                if (result.ReturnData is MDIFormReturnData)
                {
                    string pageId = (result.ReturnData as MDIFormReturnData).PageId;
                    dictOrigFilterString.Remove(pageId);
                }
            });
        }

        /// <summary>
        /// Opens the list of FormId in the FFApplyGoodsTab panel with these toolbar items hidden
        /// and the current filter strings.
        /// </summary>
        private void ShowBillListPage(string FormId)
        {
            //显示List做操作
            AddListForm(FormId, FApplyGoodsPanel,
                "tbFilter,tbSNew,tbDelete,tbSplitSubmit,tbSplitApprove,tbBusinessPush,tbSplitRelaQuery,tbSplitBussinessOpt,tbPara,tbOptionLists,tbClose,tbSplitOpertion,tbSplitBussinessQuery,tbPublish,tbQueryAliPrice,tbHeadReserveLinkQuery"
                , ApplyOrgsString, ApplyDateString, SamePeriodDateString
            );
        }

        private void TreeDataBind()
        {
            // A root "全部" with id "0" holds one leaf per form from BuildTree, and the tree is
            // shown expanded.
            TreeView tree = View.GetControl<TreeView>("FGroupTreeView");

            // 全部的节点,根节点
            TreeNode rootNode = new TreeNode { id = "0", text = "全部", cls = "parentnode" };
            rootNode.children.AddRange(BuildTree());

            tree.SetRootNode(rootNode);
            tree.SetExpanded(true);
        }

        /// <summary>
        /// 生成树基础数据
        /// </summary>
        /// <returns></returns>
        private List<TreeNode> BuildTree()
        {
            // The query in getBillData is a union of three aggregate counts without GROUP BY, so
            // it returns exactly three rows.
            DynamicObjectCollection dyFormData = getBillData();
            List<TreeNode> items = new List<TreeNode>();
            if (dyFormData.Count() < 1)
            {
                return items;
            }
            foreach (DynamicObject dobject in dyFormData)
            {
                TreeNode item = new TreeNode();
                item.xtype = "leaf";
                item.id = dobject["FormId"].ToString(); //单据标识
                // Leaf text is the form name with its count, for example 采购订单(12) when 12 purchase
                // order rows matched.
                item.text = string.Format("{0}({1})", dobject["FormName"].ToString(), dobject["Counts"].ToString());
                item.children = new List<TreeNode>();
                items.Add(item);
            }
            return items;
        }

        private DynamicObjectCollection getBillData()
        {
            string sqlWhere = string.Empty;
            string FENTRYID = "A.FID";
            string sqlWhereMaterialGroup = string.Empty;
            // This field is reset on each call, so the list parameter SqlWhereMaterialGroup stays
            // empty unless material groups are selected now.
            sqlWhereMaterialGroupLastDate = string.Empty;
            DynamicObjectCollection dataObjectsMaterialGroup = this.View.Model.DataObject["materialgroup"] as DynamicObjectCollection;
            //如果物料分类集合不为空
            if (dataObjectsMaterialGroup.Count() > 0)
            {
                // With groups selected, entries must use a material of the application
                // organisation that is not forbidden and belongs to one of the distinct group ids,
                // e.g. "in (11,12)". The LastDate form adds the entry join itself, and its IN test
                // then compares entry ids rather than header ids.
                var tmpMaterialGroup = dataObjectsMaterialGroup.Select(s => Convert.ToInt64(s["materialgroup_id"])).Distinct().ToList();
                sqlWhereMaterialGroup = string.Format(" INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = B.FMATERIALID AND TBM.FUSEORGID = A.FAPPLICATIONORGID AND TBM.FFORBIDSTATUS = 'A' AND TBM.FMATERIALGROUP in ({0})", string.Join(",", tmpMaterialGroup));
                sqlWhereMaterialGroupLastDate = $" INNER JOIN T_SCMS_ApplyGoolsEntry B ON B.FID = A.FID {sqlWhereMaterialGroup}";
                FENTRYID = "B.FENTRYID";
            }
            // Without organisations or without a same-period date, sqlWhere stays empty and the
            // counts cover every row of the three tables.
            if (ApplyOrgsString != "" && SamePeriodDateString != "")
            {
                if (SamePeriodDateString == "LastDate")
                {
                    // For "LastDate", the latest application date among approved documents (status
                    // 'C') is found per organisation. Then every document dated that same day for
                    // the chosen organisations is selected by id, or every entry when groups are
                    // set.
                    sqlWhere = string.Format(
                    " where {1} IN (SELECT distinct {1} FROM T_SCMS_ApplyGools A\r\n" +
                    "                    INNER JOIN (SELECT  MAX(FAPPLICATIONDATE) AS LastDate,FAPPLICATIONORGID FROM T_SCMS_ApplyGools A {0} WHERE A.FDOCUMENTSTATUS='C' GROUP BY FAPPLICATIONORGID )T\r\n" +
                    "                    ON A.FAPPLICATIONORGID=T.FAPPLICATIONORGID AND DATEDIFF(DD,LastDate,A.FAPPLICATIONDATE)=0\r\n" +
                    "                    {0} where A.FAPPLICATIONORGID IN({2}) AND A.FDOCUMENTSTATUS='C' )",
                    sqlWhereMaterialGroupLastDate, FENTRYID, ApplyOrgsString);
                }
                else
                {
                    // For a fixed date, approved documents of the chosen organisations are taken
                    // from midnight up to 23:59:59 of that day. The bounds are ODBC timestamp
                    // literals built from the short date text.
                    sqlWhere = string.Format(" {0} where A.FDOCUMENTSTATUS='C' AND A.FAPPLICATIONORGID IN({1}) AND A.FAPPLICATIONDATE >={2} AND A.FAPPLICATIONDATE <{3} "
                        , sqlWhereMaterialGroup
                        , ApplyOrgsString, "{ts'" + SamePeriodDateString + " 00:00:00'}", "{ts'" + SamePeriodDateString + " 23:59:59'}");
                }

            }
            // Each count joins entries and their materials and keeps only materials with a
            // T_DEBD_MaterialDining row of status 'A'. The same sqlWhere is rewritten for the
            // other tables. For purchase orders, table and column names are swapped, which also
            // turns T_SCMS_ApplyGoolsEntry into t_PUR_POOrderEntry. For requisitions, the entry
            // table is replaced before the header table, because the reverse order would produce
            // "T_PUR_RequisitionEntry". Requisitions already named in a purchase order entry's
            // FSRCBILLNO are not counted.
            string sql = string.Format(@"SELECT 'DE_SCMS_ApplyGools' AS FormId,'门店要货申请单' AS FormName ,COUNT(0) AS Counts FROM  T_SCMS_ApplyGools A
                        INNER JOIN T_SCMS_ApplyGoolsEntry B
                        INNER JOIN T_BD_MATERIAL TBM0 ON TBM0.FMATERIALID = B.FMATERIALID
                        INNER JOIN T_DEBD_MaterialDining TBMD ON TBMD.FMATERIALID = TBM0.FMATERIALID AND TBMD.FRACKSTATUS = 'A'
                        ON A.FID = B.FID {0} 
                        union all
                        SELECT 'PUR_PurchaseOrder' AS FormId,'采购订单' AS FormName ,COUNT(0) AS Counts FROM t_PUR_POOrder A 
                        INNER JOIN t_PUR_POOrderEntry B 
                        INNER JOIN T_BD_MATERIAL TBM0 ON TBM0.FMATERIALID = B.FMATERIALID
                        INNER JOIN T_DEBD_MaterialDining TBMD ON TBMD.FMATERIALID = TBM0.FMATERIALID AND TBMD.FRACKSTATUS = 'A'
                        ON A.FID = B.FID {1}
                        union all
                        SELECT 'PUR_Requisition' AS FormId,'采购申请单' AS FormName ,COUNT(0) AS Counts FROM T_PUR_Requisition A 
                        INNER JOIN T_PUR_ReqEntry B 
                        INNER JOIN T_BD_MATERIAL TBM0 ON TBM0.FMATERIALID = B.FMATERIALID
                        INNER JOIN T_DEBD_MaterialDining TBMD ON TBMD.FMATERIALID = TBM0.FMATERIALID AND TBMD.FRACKSTATUS = 'A'
                        ON A.FID = B.FID and NOT EXISTS(SELECT FSRCBILLNO FROM t_PUR_POOrderEntry_R where FSRCBILLNO = A.FBILLNO) {2} "
                , sqlWhere
                , sqlWhere.Replace("T_SCMS_ApplyGools", "t_PUR_POOrder").Replace("FAPPLICATIONDATE", "FDATE").Replace("FAPPLICATIONORGID", "FPURCHASEORGID")
                , sqlWhere.Replace("T_SCMS_ApplyGoolsEntry", "T_PUR_ReqEntry").Replace("T_SCMS_ApplyGools", "T_PUR_Requisition"));

            // Runs the text SQL with no parameters and returns the rows with FormId, FormName and
            // Counts.
            return DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text);
        }

        private void FilterStringSet()
        {
            DynamicObjectCollection dyoApplyOrgId = (DynamicObjectCollection)this.View.Model.GetValue("FMulApplyOrgID");
            DateTime dtApplyDate = (DateTime)this.View.Model.GetValue("FApplyDate");
            //同期日期类型
            string sRadio = this.View.Model.GetValue("FRadioGroup").ToString();

            List<string> lisApplyOrgId = new List<string>();
            // Organisation ids are joined with commas, e.g. 100001 and 100002 give
            // "100001,100002", which is placed into SQL IN lists.
            lisApplyOrgId = dyoApplyOrgId.Select(o => o["FMulApplyOrgID_Id"].ToString()).ToList();
            ApplyOrgsString = string.Join(",", lisApplyOrgId.ToArray());

            // ApplyDateString uses the default DateTime text, while the same-period dates use the
            // short date format of the current culture.
            ApplyDateString = dtApplyDate.ToString();
            // Options map either to LastDate or to a date derived from the apply date. An unknown
            // option leaves the previous SamePeriodDateString in place.
            if (sRadio == "1")//上次下单日期
            {
                SamePeriodDateString = "LastDate";
            }
            else if (sRadio == "2")//上周同期
            {
                // Option 2 goes back 7 days. For option 3, AddMonths clamps to the month's last
                // day, so an apply date on the 31st after a 30-day month gives the 30th. For
                // option 4, AddYears maps 29 February to 28 February.
                SamePeriodDateString = dtApplyDate.AddDays(-7).ToShortDateString();
            }
            else if (sRadio == "3")//上月同期
            {
                SamePeriodDateString = dtApplyDate.AddMonths(-1).ToShortDateString();
            }
            else if (sRadio == "4")//去年同期
            {
                SamePeriodDateString = dtApplyDate.AddYears(-1).ToShortDateString();
            }
            else if (sRadio == "5")//任意日期
            {
                // Option 5 uses the free date, which BeforeUpdateValue keeps at today or earlier.
                DateTime dtAnydate = (DateTime)this.View.Model.GetValue("FAnyDate");
                SamePeriodDateString = dtAnydate.ToShortDateString();
            }
        }

        /// <summary>
        /// 如果传的FormId为“All” 则说明是全部的界面过滤，否则是 具体某一个界面的过滤
        /// </summary>
        /// <param name="FormId"></param>
        private void CloseViewIfExist(string FormId)
        {
            // Closes the list of one form or, for "All", of all three. A form id that matches none
            // of these closes nothing.
            if (FormId == DE_SCMS_ApplyGools)//要货界面
            {
                if (curOpenYHPageId != "")
                {
                    CloseViewByPageId(curOpenYHPageId);
                }
            }
            else if (FormId == "PUR_PurchaseOrder")//订单过滤
            {
                if (curOpenDDPageId != "")
                {
                    CloseViewByPageId(curOpenDDPageId);
                }
            }
            else if (FormId == "PUR_Requisition")//申请单过滤
            {
                if (curOpenSQPageId != "")
                {
                    CloseViewByPageId(curOpenSQPageId);
                }
            }
            else if (FormId == "All")//所有界面过滤
            {
                if (curOpenYHPageId != "")
                    CloseViewByPageId(curOpenYHPageId);
                if (curOpenDDPageId != "")
                    CloseViewByPageId(curOpenDDPageId);
                if (curOpenSQPageId != "")
                    CloseViewByPageId(curOpenSQPageId);
            }
        }

        private void CloseViewByPageId(string pageId)
        {
            // If the page is already gone, the stored id is not cleared. IsViewExist still treats
            // it as closed because GetView returns null.
            var lstPageView = View.GetView(pageId);
            if (lstPageView == null) return;
            lstPageView.Close();
            // The close is sent to the client through SendDynamicFormAction. Then the matching
            // stored page id is cleared, so later checks treat that form as not open.
            View.SendDynamicFormAction(lstPageView);
            //调用过之后，将Ids重置
            if (pageId == curOpenYHPageId) curOpenYHPageId = "";
            else if (pageId == curOpenDDPageId) curOpenDDPageId = "";
            else if (pageId == curOpenSQPageId) curOpenSQPageId = "";
        }

        private bool IsViewExist(string FormId)
        {
            bool IsExist = false;
            // A list counts as open only when its stored id is set and the view still exists; any
            // other form id yields false.
            if (FormId == DE_SCMS_ApplyGools)
            {
                if (curOpenYHPageId != "" && View.GetView(curOpenYHPageId) != null)
                    IsExist = true;
            }
            else if (FormId == "PUR_PurchaseOrder")
            {
                if (curOpenDDPageId != "" && View.GetView(curOpenDDPageId) != null)
                    IsExist = true;
            }
            else if (FormId == "PUR_Requisition")
            {
                if (curOpenSQPageId != "" && View.GetView(curOpenSQPageId) != null)
                    IsExist = true;
            }
            return IsExist;
        }
    }
}
