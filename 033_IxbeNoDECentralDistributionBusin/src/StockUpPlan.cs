/*
 * Backs a stock-up planning form that the user drives in three stages, in order. First, a lookup
 * list fills the summary grid from application orders, application summaries, production plans or
 * BOMs, and sets bOpenBom to record whether the later calculation expands BOMs. Next, the
 * calculation runs as a background task: it either expands BOMs or merges summary lines, converts
 * quantities to stock units, fetches stock on hand and safety stock, and writes net requirements
 * into the result grid. A polled progress bar reads _processRate during this stage. Finally,
 * checked result lines become draft purchase requisitions or other bills, with prices taken from
 * price lists.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.BD.Contracts;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Enu_BomExpandCalType = IxbeNo.Core.MFG.EnumConst.Enums.Enu_BomExpandCalType;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("备货计划功能")]
    public partial class StockUpPlan : AbstractDynamicFormPlugIn
    {
        #region 常用变量
        // 汇总数据单据体标识
        private const string SummaryData = "FSummaryData";
        // 计算结果单据体标识
        private const string AssortResult = "FAssortResult";

        /// <summary>
        /// 进度条控件标识
        /// </summary>
        private const string FProgressBar = "FProgressBar";

        /// <summary>
        /// 显示备货计划
        /// </summary>
        private bool bShowAssortResult = false;
        
        /// <summary>
        /// 是否展BOM
        /// </summary>
        private bool bOpenBom = false;
        /// <summary>
        /// 单据列表过滤返回结果
        /// </summary>
        private ListSelectedRowCollection listSelects = null;

        /// <summary>
        /// Caption shown with the progress bar. ShowAssortResult resets it, and each progress step
        /// rewrites it with the percentage, capped at 100 even when the rate itself has gone past
        /// 100.
        /// </summary>
        private string _processTips = string.Empty;
        /// <summary>
        /// Fixed progress increment, in percent. It is added before and after BOM expansion and at
        /// the start of merging summary lines; per-row steps then share out what remains up to 60.
        /// </summary>
        public int _interval = 5;
        /// <summary>
        /// 进度条控件
        /// </summary>
        private Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.ProgressBar _progressBar = null;
        // 申请组织旧值
        private object oldValue = null;


        /// <summary>
        /// Caches the BOM expansion mode per application organization id, read from that
        /// organization's engineering parameter. The system profile is then read only once per
        /// organization for as long as this form instance lives.
        /// </summary>
        private Dictionary<long, Enu_BomExpandCalType> orgBomExpandCalTypeDics = new Dictionary<long, Enu_BomExpandCalType>();
        #endregion

        #region 进度条定义
        /// <summary>
        /// Two-step finish marker for OnQueryProgressValue. A poll that sees _processRate at 100 or
        /// more reports 99 and sets it; the following poll reports 100 and clears it.
        /// </summary>
        private bool flag = false;
        /// <summary>
        /// Serializes progress polls, so each poll reads _processRate and does the flag handshake
        /// as one step.
        /// </summary>
        private object _lockObject = new object();
        /// <summary>
        /// 处理进度
        /// </summary>
        private int _processRate = 0;
        /// <summary>
        /// 是否完成计算
        /// </summary>
        private bool isCalculated = false;
        #endregion

        #region 生成采购申请单
        /// <summary>
        /// Purchase requisition metadata. GenerateReqs loads it on its first call and reuses it for
        /// every later bill built by this form instance.
        /// </summary>
        private FormMetadata _PurRequisitionListMeta;
        #endregion
        #region kdservice事件

        /// <summary>
        /// 初使化数据
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Hiding the result panel here means it appears only after an ASSORTCALCULATION run
            // calls ShowAssortCalaGrid(true).
            bShowAssortResult = false;
            // 隐藏备货计划
            ShowAssortCalaGrid(bShowAssortResult);
            // The progress bar reference is taken here and again in AfterBindData.
            // ShowAssortResult drives the bar only when this lookup found one.
            _progressBar =
                base.View.GetControl<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.ProgressBar>(FProgressBar);
            _processRate = 0;
            base.View.GetControl<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.EntryGrid>(AssortResult).SetFireDoubleClickEvent(true);
        }

        /// <summary>
        /// 界面加载后，为界面设置默认值
        /// </summary>
        public override void AfterCreateModelData(EventArgs e)
        {
            // Defaults the application organization to the user's current organization. Every
            // selection filter and calculation path reads this field's Id, so the form starts with
            // a usable value.
            this.Model.SetValue("FApplicationOrgId", this.Context.CurrentOrganizationInfo.ID);

            base.AfterCreateModelData(e);
        }

        /// <summary>
        /// 操作前校验单据
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeDoOperationEventArgs e)
        {
            // A missing organization ends the handling here for every operation code, because all
            // selection filters and calculations read the organization's Id.
            if (View.Model.GetValue("FApplicationOrgId") == null)
            {
                base.View.ShowErrMessage(ResManager.LoadKDString("请先选择库存组织", "160000000017483", SubSystemType.MFG));
                return;
            }
            // Dispatches on the upper-cased operation code. Codes not listed get no extra handling
            // from this plug-in.
            switch (e.Operation.FormOperation.Operation.ToUpperInvariant())
            {
                case "SELECTAPPLYGOODS"://基于申请订单生成备货计划
                    {
                        // Each selection branch opens a lookup list and returns at once; the
                        // summary grid is filled later, in the list's close callback.
                        GetApplyGoodsInfo();
                        break;
                    }
                case "SELECTAPPLYSUM"://基于申请汇总生成的备货计划
                    {
                        GetApplyGoodsSumInfo();
                        break;
                    }
                case "SELECTPRODUCT": //基于生产计划生成备货计划
                    {
                        GetProductInfo();
                        break;
                    }
                case "SELECTBOM":
                    {
                        GetBOMInfo();
                        break;
                    }
                case "ASSORTCALCULATION": // 备货计算
                    {
                        // 备货计算校验
                        if (this.Model.GetEntryRowCount(SummaryData) <= 0)
                        {
                            View.ShowErrMessage(ResManager.LoadKDString("请先进行选单", "160000000022241", SubSystemType.MFG));
                            return;
                        }
                        // Old results are removed so the grid holds only this run.
                        // ShowAssortCalaGrid then shows the panel, and ShowAssortResult queues the
                        // background calculation.
                        if (Model.GetEntryRowCount(AssortResult) > 0)
                        {
                            Model.DeleteEntryData(AssortResult);
                        }
                        ShowAssortCalaGrid(true);
                        ShowAssortResult();
                        break;
                    }
                case "GENERATEREQS":
                    {
                        if (Model.GetEntryRowCount(AssortResult) <= 0)
                        {
                            return;
                        }
                        EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity(AssortResult);
                        DynamicObjectCollection entryData = this.View.Model.GetEntityDataObject(entryEntity) as DynamicObjectCollection;
                        // Counts result rows with a positive net requirement. The count only
                        // decides whether the warning is shown.
                        decimal reqCount = entryData.Where(p => Convert.ToDecimal(p["ReqQty"]) > 0).Count();
                        if (reqCount == 0)
                        {
                            View.ShowErrMessage(ResManager.LoadKDString("不存在净需求大于零的有效明细，请确认！", "016061000003334", SubSystemType.MFG));
                        }
                        // The organization must be a loaded object with an Id above zero;
                        // otherwise generation stops with an error.
                        if (!(this.View.Model.GetValue("FApplicationOrgId") is DynamicObject) || Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]) <= 0)
                        {
                            View.ShowErrMessage(ResManager.LoadKDString("请先选择申请组织", "016061000003333", SubSystemType.MFG));
                            return;
                        }
                        StringBuilder tipMessage = new StringBuilder();
                        long applyOrgID = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
                        // bOpenBom comes from the last selection. BOM and production plan
                        // selections take this branch; application order and summary selections
                        // take the production-plan branch below.
                        if (this.bOpenBom)//根据bom状态，决定保存申请单还是采购申请单
                        {
                            string createBillType = GetCreateBillType(this.Context);
                            // If the organization's FStockUpCreate system parameter is present and
                            // is not the text FALSE, it overrides the default from
                            // GetCreateBillType. For example, a parameter value of 1 sends the
                            // lines to AddApplyGoodsBill whatever the default says.
                            string fsCreateBillType = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemProfile(this.Context, applyOrgID,
                                                                    "DE_SCMS_SystemParameter",
                                                                   "FStockUpCreate", false).ToString();
                            if (!ObjectUtils.IsNullOrEmpty(fsCreateBillType) && fsCreateBillType.ToUpper() != "FALSE")
                            {
                                createBillType = fsCreateBillType;//优先取中央厨房系统参数生成方式
                            }
                            if (createBillType == "1")
                            {
                                this.AddApplyGoodsBill(this.Context, ref tipMessage);//生成申请单
                            }
                            else
                            {
                                this.AddPurchaseApplyBill(ref tipMessage);//生成采购申请单
                            }

                        }
                        else
                        {
                            // Purchase requisitions follow only when AddProductPlanBill reports
                            // success. They are built with auto set, so GenerateReqs keeps only
                            // lines whose material class is 1.
                            if (this.AddProductPlanBill(this.Context, ref tipMessage))
                            {
                                this.AddPurchaseApplyBill(ref tipMessage, true);//生成采购申请单
                            };
                        }
                       
                        // Messages from every generation step collect in one builder and are shown
                        // together in a single notification.
                        if (tipMessage.Length > 0)
                        {
                            View.ShowNotificationMessage(tipMessage.ToString());
                        }
                        
                        break;
                    }
            }

        }

        /// <summary>
        /// Initializes the height.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            // Hides the progress bar after binding when the layout contains it, so it stays hidden
            // until ShowAssortResult shows it for a run.
            if (base.View.LayoutInfo.GetAppearance(FProgressBar) != null)
            {
                _progressBar = base.View.GetControl<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.ProgressBar>(FProgressBar);
                _progressBar.Visible = false;
            }
            base.AfterBindData(e);
        }
        /// <summary>
        /// Gets the value of the progress.
        /// </summary>
        /// <param name="e">The <see cref="Kingdee.BOS.Core.DynamicForm.PlugIn.Args.QueryProgressValueEventArgs"/> instance containing the event data.</param>
        public override void OnQueryProgressValue(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.QueryProgressValueEventArgs e)
        {
            // A poll goes through three states. While _processRate is under 100, it reports that
            // rate with the current caption. The first poll at 100 or above hides the bar, reports
            // 99 and sets flag; the next poll reports 100 and clears flag. For example, rates of
            // 40, 100 and 100 produce the values 40, 99 and 100.
            lock (_lockObject)
            {
                //处理最后一个进度条不消失的问题
                //flag，第一次查询时是false，代表处理中，第三次查询时是true，查进度时是false，处理回循环处理
                if (flag == true)
                {
                    flag = false;
                    e.Value = 100;
                    e.Caption = _processTips;
                }
                else
                {
                    if (_processRate >= 100)
                    {
                        if (_progressBar != null)
                        {
                            _progressBar.Visible = false;
                        }
                        e.Value = 99;
                        flag = true;
                    }
                    else
                    {
                        e.Value = _processRate;
                        e.Caption = _processTips;
                    }
                }

                base.OnQueryProgressValue(e);
            }

        }

        /// <summary>
        /// 字段值更新前触发
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            // Only the application organization field is handled; changes to any other key pass
            // through untouched.
            switch (e.Key.ToUpper())
            {
                case "FAPPLICATIONORGID":
                    {
                        // The current organization is saved before the change, so that a No answer
                        // can put it back.
                        oldValue = this.View.Model.GetValue(e.Key);
                        // 选单已经计算，需提示先清空、再选单计算
                        if (this.View.Model.GetEntryRowCount(AssortResult) > 0)
                        {
                            // Results depend on the organization, so a change while results exist
                            // asks the user first. With an empty result grid, the change goes
                            // through without a prompt.
                            this.View.ShowWarnningMessage(ResManager.LoadKDString("如果改变申请组织，需重新选单计算，是否继续？", "004015000018383", SubSystemType.CENTRALDISTRIBUTION),
                                "", MessageBoxOptions.YesNo, new Action<MessageBoxResult>(result =>
                                {
                                    if (MessageBoxResult.Yes == result)
                                    {
                                        // Yes accepts the new organization and clears both grids,
                                        // so the user must select and calculate again.
                                        DeleteEntryData();
                                        return;
                                    }
                                    // No restores the saved organization. The restore sits between
                                    // BeginIniti and EndIniti, and the field is then redrawn with
                                    // UpdateView.
                                    e.Cancel = true;
                                    this.View.Model.BeginIniti();
                                    this.Model.SetValue(e.Key, oldValue);
                                    this.Model.EndIniti();
                                    this.View.UpdateView(e.Key);
                                }), MessageBoxType.Notice);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        #endregion
        #region 方法
        /// <summary>
        /// 显示申请汇总单
        /// </summary>
        private void GetApplyGoodsSumInfo()
        {
            // Opens the application summary list, filtered to audited, uncancelled, unclosed bills
            // whose distribution organization is the selected organization. Lines whose material
            // base has FERPCLSID 6 are excluded through a not-exists subquery.
            long applyOrgID = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            ListSelBillShowParameter listShowParameter = new ListSelBillShowParameter();
            listShowParameter.FormId = "DE_SCMH_ApplyGoodsSum";
            listShowParameter.ParentPageId = View.PageId;
            listShowParameter.ListFilterParameter.Filter = string.Format(" FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' AND FCLOSESTATUS = 'A' AND FDISTRIBUTIONORGID = {0} and not exists (select 1 from t_BD_MaterialBase tm where fmaterialid=tm.fmaterialid and tm.FERPCLSID = '6')", applyOrgID);//基于协同申请订单的申请汇总
            listShowParameter.IsLookUp = true;
            listShowParameter.IsShowFilter = false;
            listShowParameter.IsShowApproved = true;
            listShowParameter.IsShowUsed = true;
            // Permission organizations for the list come from a fixed permission item. The value 0
            // is added before the list is joined into the comma-separated use-organization string.
            List<long> listFormOrgId = PermissionServiceHelper.GetPermissionOrg(this.Context, new BusinessObject() { Id = "DE_SCMH_ApplyGoodsSum" }, "6e44119a58cb4a8e86f6c385e14a17ad");
            listFormOrgId.Add(0);
            listShowParameter.MutilListUseOrgId = string.Join(",", listFormOrgId);
            listShowParameter.IsIsolationOrg = true;
            List<long> lstIds = null;
            bool isSelectHead = false;
            View.ShowForm(listShowParameter, delegate (FormResult reusult)
            {
                // Runs when the lookup closes. If the first selected row carries an entry key,
                // every selection is read as an entry id; otherwise all are read as header ids.
                // isSelectHead tells ShowApplySumData which kind it receives.
                listSelects = reusult.ReturnData as ListSelectedRowCollection;
                if (listSelects != null && listSelects.Count > 0)
                {
                    // Summary-based selections turn off BOM expansion, so the calculation merges
                    // summary lines instead.
                    this.bOpenBom = false;
                    if (!ObjectUtils.IsNullOrEmpty(listSelects[0].EntryEntityKey))
                    {
                        isSelectHead = false;
                        lstIds = listSelects.Select(p => Convert.ToInt64(p.EntryPrimaryKeyValue)).ToList();
                    }
                    else
                    {
                        isSelectHead = true;
                        lstIds = listSelects.Select(p => Convert.ToInt64(p.PrimaryKeyValue)).ToList();
                    }
                    ShowApplySumData(lstIds, isSelectHead);
                }
            });

        }
        /// <summary>
        /// 显示申请单
        /// </summary>
        private void GetApplyGoodsInfo()
        {
            // Follows the same lookup pattern as the summary list, but over application orders
            // whose dispatch organization matches the selected organization. The later service
            // call also receives that organization.
            long applyOrgID = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            ListSelBillShowParameter listShowParameter = new ListSelBillShowParameter();
            listShowParameter.FormId = "DE_SCMS_ApplyGools";
            listShowParameter.ParentPageId = View.PageId;
            listShowParameter.ListFilterParameter.Filter = string.Format(" FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' AND FCLOSESTATUS = 'A' AND FDISPATCHORGIDDETAIL = {0} and not exists (select 1 from t_BD_MaterialBase tm where fmaterialid=tm.fmaterialid and tm.FERPCLSID = '6')", applyOrgID);//基于协同申请订单的备货计划
            listShowParameter.IsLookUp = true;
            listShowParameter.IsShowFilter = false;
            listShowParameter.IsShowApproved = true;
            listShowParameter.IsShowUsed = true;
            List<long> listFormOrgId = PermissionServiceHelper.GetPermissionOrg(this.Context, new BusinessObject() { Id = "DE_SCMS_ApplyGools" }, "6e44119a58cb4a8e86f6c385e14a17ad");
            listFormOrgId.Add(0);
            listShowParameter.MutilListUseOrgId = string.Join(",", listFormOrgId);
            listShowParameter.IsIsolationOrg = true;
            List<long> lstIds = null;
            bool isSelectHead = false;
            View.ShowForm(listShowParameter, delegate (FormResult reusult)
            {
                listSelects = reusult.ReturnData as ListSelectedRowCollection;
                if (listSelects != null && listSelects.Count > 0)
                {
                    this.bOpenBom = false;
                    if (!ObjectUtils.IsNullOrEmpty(listSelects[0].EntryEntityKey))
                    {
                        isSelectHead = false;
                        lstIds = listSelects.Select(p => Convert.ToInt64(p.EntryPrimaryKeyValue)).ToList();
                    }
                    else
                    {
                        isSelectHead = true;
                        lstIds = listSelects.Select(p => Convert.ToInt64(p.PrimaryKeyValue)).ToList();
                    }
                    ShowApplyGoodsData(lstIds, isSelectHead);
                }
            });
        }
        /// <summary>
        /// 展BOM
        /// </summary>
        private void GetBOMInfo()
        {
            // Lists audited, unforbidden BOMs used by the selected organization whose material is
            // also audited and unforbidden. The list is restricted to the BOM header entity, and
            // the AssortReq custom parameter is set to 1.
            long applyOrgID = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            ListSelBillShowParameter listShowParameter = new ListSelBillShowParameter();
            listShowParameter.FormId = "ENG_BOM";
            listShowParameter.ParentPageId = View.PageId;
            listShowParameter.ListFilterParameter.Filter = string.Format("FUseOrgId = {0} AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' and exists (select 1 from t_BD_Material tbm where fmaterialid=tbm.fmaterialid and tbm.FDOCUMENTSTATUS='C' and tbm.FFORBIDSTATUS='A') ", applyOrgID); //基于BOM生成备货计划
            listShowParameter.ListFilterParameter.SelectEntitys = new List<string>
            {
                "ENG_BOM"
            };
            
            listShowParameter.CustomParams["AssortReq"] = "1";
            listShowParameter.IsLookUp = true;
            listShowParameter.IsShowFilter = false;
            listShowParameter.IsShowApproved = true;
            listShowParameter.IsShowUsed = true;
            List<long> listFormOrgId = PermissionServiceHelper.GetPermissionOrg(this.Context, new BusinessObject() { Id = "DE_SCMS_ApplyGools" }, "6e44119a58cb4a8e86f6c385e14a17ad");
            listFormOrgId.Add(0);
            listShowParameter.MutilListUseOrgId = string.Join(",", listFormOrgId);
            listShowParameter.MutilListUseOrgId = string.Join(",", listFormOrgId);
            listShowParameter.IsIsolationOrg = true;
            List<long> lstIds = null;
            View.ShowForm(listShowParameter, delegate (FormResult reusult)
            {
                listSelects = reusult.ReturnData as ListSelectedRowCollection;
                if (listSelects != null && listSelects.Count > 0)
                {
                    // BOM selections are read as header ids and switch the calculation to BOM
                    // expansion.
                    this.bOpenBom = true;
                    lstIds = listSelects.Select(p => Convert.ToInt64(p.PrimaryKeyValue)).ToList();
                    ShowBOMData(lstIds);
                }
            });
        }
        /// <summary>
        /// 显示生产计划
        /// </summary>
        private void GetProductInfo()
        {
            // Lists audited, uncancelled production plans of the selected plan organization.
            long applyOrgID = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            ListSelBillShowParameter listShowParameter = new ListSelBillShowParameter();

            listShowParameter.FormId = "DE_CK_MachiningPlan";
            listShowParameter.ParentPageId = View.PageId;
            listShowParameter.ListFilterParameter.Filter = string.Format("FPLANORGID = {0} AND FDOCUMENTSTATUS = 'C' AND FCANCELSTATUS = 'A' ", applyOrgID); //基于生产计划(生单)的备货计划
            listShowParameter.IsLookUp = true;
            listShowParameter.IsShowFilter = false;
            listShowParameter.IsShowApproved = true;
            listShowParameter.IsShowUsed = true;
            List<long> listFormOrgId = PermissionServiceHelper.GetPermissionOrg(this.Context, new BusinessObject() { Id = "DE_CK_MachiningPlan" }, "6e44119a58cb4a8e86f6c385e14a17ad");
            listFormOrgId.Add(0);
            listShowParameter.MutilListUseOrgId = string.Join(",", listFormOrgId);
            listShowParameter.IsIsolationOrg = true;
            List<long> lstIds = null;
            bool isSelectHead = false;
            View.ShowForm(listShowParameter, delegate (FormResult reusult)
            {
                listSelects = reusult.ReturnData as ListSelectedRowCollection;
                if (listSelects != null && listSelects.Count > 0)
                {
                    // Production plans also set bOpenBom, so their rows are later expanded through
                    // the BOM written into each row's FBomId.
                    this.bOpenBom = true;
                    if (!ObjectUtils.IsNullOrEmpty(listSelects[0].EntryEntityKey))
                    {
                        isSelectHead = false;
                        lstIds = listSelects.Select(p => Convert.ToInt64(p.EntryPrimaryKeyValue)).ToList();
                    }
                    else
                    {
                        isSelectHead = true;
                        lstIds = listSelects.Select(p => Convert.ToInt64(p.PrimaryKeyValue)).ToList();
                    }
                    ShowProoductData(lstIds, isSelectHead);
                }

            });
        }

        /// <summary>
        /// 申请汇总
        /// </summary>
        /// <param name="lstids"></param>
        /// <param name="isSelectHead"></param>
        private void ShowApplySumData(List<long> lstids, bool isSelectHead)
        {
            // An empty id list leaves both grids unchanged. Otherwise, both grids are cleared
            // before the new summary rows are written.
            if (lstids.Count <= 0)
            {
                return;
            }
            DynamicObjectCollection objSummaryData = StockPlanServiceHelper.GetApplySumData(this.Context, lstids, isSelectHead);
            DeleteEntryData();
            int rowIndex = 0;
            // Writes one summary row per service row, in order. Quantity comes from FApproveQty
            // and delivery date from FApplicationDate. FOnlyDirect keeps the flag that
            // GetSumSourceData compares against 1 when direct items are to be skipped.
            foreach (DynamicObject curData in objSummaryData)
            {
                Entity entity = View.BusinessInfo.GetEntity(SummaryData);
                View.Model.CreateNewEntryRow(entity, rowIndex);
                View.Model.SetValue("FEntryId", Convert.ToInt64(curData["FENTRYID"]), rowIndex);
                View.Model.SetValue("FSaleOrgId", Convert.ToInt64(curData["FDistributionOrgId"]), rowIndex);
                View.Model.SetValue("FSalBillNo", Convert.ToString(curData["FBILLNO"]), rowIndex);
                View.Model.SetValue("FMaterialId", Convert.ToInt64(curData["FMATERIALID"]), rowIndex);
                View.Model.SetValue("FUnitId", Convert.ToInt64(curData["FUNITID"]), rowIndex);
                View.Model.SetValue("FQty", Convert.ToDecimal(curData["FApproveQty"]), rowIndex);
                View.Model.SetValue("FDeliveryDate", Convert.ToDateTime(curData["FApplicationDate"]), rowIndex);
                View.Model.SetValue("FBaseUnitId", Convert.ToInt64(curData["FBASEUNITID"]), rowIndex);
                View.Model.SetValue("FBaseQty", Convert.ToDecimal(curData["FBASEUNITQTY"]), rowIndex);
                View.Model.SetValue("FHeadAuxpropId", Convert.ToInt64(curData["FAUXPROPID"]), rowIndex);
                View.Model.SetValue("FOnlyDirect", curData["onlyDirect"].ToString(), rowIndex);
                rowIndex++;
            }
            View.UpdateView();
        }

        /// <summary>
        /// 申请单
        /// </summary>
        /// <param name="lstids"></param>
        /// <param name="isSelectHead"></param>
        private void ShowApplyGoodsData(List<long> lstids, bool isSelectHead)
        {
            if (lstids.Count <= 0)
            {
                return;
            }
            long orgId = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            // Unlike the summary query, the application order query also receives the selected
            // organization.
            DynamicObjectCollection objSummaryData = StockPlanServiceHelper.GetApplyGoodsData(this.Context, lstids, orgId, isSelectHead);
            DeleteEntryData();
            int rowIndex = 0;
            foreach (DynamicObject curData in objSummaryData)
            {
                Entity entity = View.BusinessInfo.GetEntity(SummaryData);
                View.Model.CreateNewEntryRow(entity, rowIndex);
                View.Model.SetValue("FEntryId", Convert.ToInt64(curData["FENTRYID"]), rowIndex);
                View.Model.SetValue("FSaleOrgId", Convert.ToInt64(curData["FApplicationOrgId"]), rowIndex);
                View.Model.SetValue("FSalBillNo", Convert.ToString(curData["FBILLNO"]), rowIndex);
                View.Model.SetValue("FMaterialId", Convert.ToInt64(curData["FMATERIALID"]), rowIndex);
                View.Model.SetValue("FUnitId", Convert.ToInt64(curData["FUNITID"]), rowIndex);
                View.Model.SetValue("FQty", Convert.ToDecimal(curData["FApproveQty"]), rowIndex);
                View.Model.SetValue("FDeliveryDate", Convert.ToDateTime(curData["FApplicationDate"]), rowIndex);
                View.Model.SetValue("FBaseUnitId", Convert.ToInt64(curData["FBASEUNITID"]), rowIndex);
                View.Model.SetValue("FBaseQty", Convert.ToDecimal(curData["FBASEUNITQTY"]), rowIndex);
                View.Model.SetValue("FHeadAuxpropId", Convert.ToInt64(curData["FAUXPROPID"]), rowIndex);
                View.Model.SetValue("FOnlyDirect", curData["onlyDirect"].ToString(), rowIndex);
                rowIndex++;
            }
            View.UpdateView();
        }
        /// <summary>
        /// bom
        /// </summary>
        /// <param name="lstIds"></param>
        private void ShowBOMData(List<long> lstIds)
        {
            // BOM rows carry only material, unit, BOM, base unit and auxiliary property. Quantity
            // and delivery date are not set here, although GetBomSourceData later reads BaseQty
            // and DeliveryDate from these rows.
            if (lstIds.Count <= 0)
            {
                return;
            }
            DynamicObjectCollection objSummaryData = StockPlanServiceHelper.GetBOMSummaryData(this.Context, lstIds);
            DeleteEntryData();
            int rowIndex = 0;
            foreach (DynamicObject curData in objSummaryData)
            {
                Entity entity = View.BusinessInfo.GetEntity(SummaryData);
                View.Model.CreateNewEntryRow(entity, rowIndex);
                View.Model.SetValue("FMaterialId", Convert.ToInt64(curData["FMATERIALID"]), rowIndex);
                View.Model.SetValue("FUnitId", Convert.ToInt64(curData["FUNITID"]), rowIndex);
                View.Model.SetValue("FBomId", Convert.ToInt64(curData["FID"]), rowIndex);
                View.Model.SetValue("FBaseUnitId", Convert.ToInt64(curData["FBASEUNITID"]), rowIndex);
                View.Model.SetValue("FHeadAuxpropId", Convert.ToInt64(curData["FAUXPROPID"]), rowIndex);
                rowIndex++;
            }

            View.UpdateView();
        }

        /// <summary>
        /// 生产计划
        /// </summary>
        /// <param name="lstids"></param>
        /// <param name="isSelectHead"></param>
        private void ShowProoductData(List<long> lstids, bool isSelectHead)
        {
            if (lstids.Count <= 0)
            {
                return;
            }
            // Production plan rows take quantity from FPlanQty and write the service row's FID
            // into FBomId, the field GetBomSourceData later uses as the BOM to expand.
            DynamicObjectCollection objSummaryData = StockPlanServiceHelper.GetProoductData(this.Context, lstids, isSelectHead);
            DeleteEntryData();
            int rowIndex = 0;
            foreach (DynamicObject curData in objSummaryData)
            {
                Entity entity = View.BusinessInfo.GetEntity(SummaryData);
                View.Model.CreateNewEntryRow(entity, rowIndex);

                View.Model.SetValue("FEntryId", Convert.ToInt64(curData["FENTRYID"]), rowIndex);
                View.Model.SetValue("FSaleOrgId", Convert.ToInt64(curData["FPLANORGID"]), rowIndex);
                View.Model.SetValue("FSalBillNo", Convert.ToString(curData["FBILLNO"]), rowIndex);
                View.Model.SetValue("FMaterialId", Convert.ToInt64(curData["FMATERIALID"]), rowIndex);
                View.Model.SetValue("FUnitId", Convert.ToInt64(curData["FUNITID"]), rowIndex);
                View.Model.SetValue("FQty", Convert.ToDecimal(curData["FPlanQty"]), rowIndex);
                View.Model.SetValue("FBaseUnitId", Convert.ToInt64(curData["FBASEUNITID"]), rowIndex);
                View.Model.SetValue("FBaseQty", Convert.ToDecimal(curData["FBASEQTY"]), rowIndex);
                View.Model.SetValue("FHeadAuxpropId", Convert.ToInt64(curData["FAUXPROPID"]), rowIndex);
                View.Model.SetValue("FBomId", Convert.ToInt64(curData["FID"]), rowIndex);
                rowIndex++;
            }
            View.UpdateView();
        }

        /// <summary>
        /// 显示备货计算子单据体
        /// </summary>
        /// <param name="isVisible"></param>
        private void ShowAssortCalaGrid(bool isVisible)
        {
            // The result grid sits in the second panel of the split container, so hiding that
            // panel hides the grid. The visibility is remembered in bShowAssortResult.
            View.GetControl<SplitContainer>("FSpliteContainer").HideSecondPanel(!isVisible);
            bShowAssortResult = isVisible;
        }

        /// <summary>
        /// 显示备货计划计算结果
        /// </summary>
        private void ShowAssortResult()
        {
            // isCalculated blocks a second run while one is queued or running. Only the completion
            // callback clears it.
            if (isCalculated)
            {
                return;
            }
            isCalculated = true;
            // Progress restarts at 0 for each run. ChangeProcess raises it from the worker thread,
            // and OnQueryProgressValue reads it.
            _processRate = 0;
            _processTips = ResManager.LoadKDString("正在计算，当前进度（0%）", "004015030006330", SubSystemType.CENTRALDISTRIBUTION);
            if (_progressBar != null)
            {
                _progressBar.Start(1);
                _progressBar.SetValue(0);
                _progressBar.Visible = true;
            }
            // 锁定按钮禁止操作
            SetButtonEnable(false);

            // The calculation runs as a background task. The second delegate runs when the task
            // ends; it resets isCalculated and re-enables the buttons. Because AssortCalculation
            // catches exceptions, this completion path also follows a failed calculation.
            MainWorker.QuequeTask(this.Context, () =>
            {
                //多线程里设置主线程后续执行的级联计算的Culture
                CultureInfoUtils.SetCurrentLanguage(Context);
                this.AssortCalculation();
            }, (result) =>
            {
                //多线程里设置主线程后续执行的级联计算的Culture
                CultureInfoUtils.SetCurrentLanguage(Context);
                isCalculated = false;
                //界面操作解锁
                SetButtonEnable(true);
            });
        }

        /// <summary>
        /// Enables or disables tbDraw, tbAssortReq and tbGenerateReqs together. They are disabled
        /// during a calculation and after a successful purchase requisition draft.
        /// </summary>
        private void SetButtonEnable(bool isCanUse)
        {
            View.GetMainBarItem("tbDraw").Enabled = isCanUse;
            View.GetMainBarItem("tbAssortReq").Enabled = isCanUse;
            View.GetMainBarItem("tbGenerateReqs").Enabled = isCanUse;
        }
        /// <summary>
        /// 计算
        /// </summary>
        private void AssortCalculation()
        {
            // BOM-based selections expand BOMs; all others merge summary lines. Both paths end in
            // UpdateSubEntity when they have rows to pass on.
            try
            {
                if (bOpenBom)
                {
                    this.BomExpandSetValue();
                }
                else
                {
                    this.GetSumSourceData();
                }
            }
            catch (Exception ex)
            {
                // Any exception adds 100 to the progress, which the progress poll treats as
                // finished, and the exception message is shown as an error.
                ChangeProcess(100);
                // 弹出提示信息
                View.ShowErrMessage(string.Format(ResManager.LoadKDString("计算过程中发生错误:{0}", "004015000017482", SubSystemType.CENTRALDISTRIBUTION), ex.Message));
            }
        }

        /// <summary>
        /// 展BOM
        /// </summary>
        private void BomExpandSetValue()
        {
            // The expansion mode starts as ImmediateParentLevelAndBatch and is replaced by the
            // cached or freshly read mode for the organization.
            Enu_BomExpandCalType bomExpandCalType = Enu_BomExpandCalType.ImmediateParentLevelAndBatch;
            long applyOrgID = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            if (orgBomExpandCalTypeDics.ContainsKey(applyOrgID))
            {
                bomExpandCalType = orgBomExpandCalTypeDics[applyOrgID];
            }
            else
            {
                // The ForwardRG engineering parameter, defaulting to 1, picks the mode. A value of
                // 1 keeps batch mode, any other integer selects ImmediateParentLevelAndUnnamed,
                // and a non-integer value keeps the batch default. The result is cached in every
                // case.
                string bomForwardRGCommType = Convert.ToString(IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetSystemProfile(this.Context, applyOrgID, "MFG_EngParameter", "ForwardRG", 1));
                int bomForwardRGCommIntType = 0;
                if (int.TryParse(bomForwardRGCommType, out bomForwardRGCommIntType))
                {
                    bomExpandCalType = bomForwardRGCommIntType == 1 ? Enu_BomExpandCalType.ImmediateParentLevelAndBatch : Enu_BomExpandCalType.ImmediateParentLevelAndUnnamed;
                }
                orgBomExpandCalTypeDics.Add(applyOrgID, bomExpandCalType);
            }
            // Expansion goes down at most 30 levels, uses today's system date as the validity
            // date, and converts unit quantities. It also gets a new expansion id, which
            // ClearBomExpandResult uses afterwards to remove the stored results.
            MemBomExpandOption param = new MemBomExpandOption
            {
                BomExpandCalType = bomExpandCalType,
                ExpandLevelTo = 30,
                ValidDate = new DateTime?(TimeServiceHelper.GetSystemDateTime(this.Context).Date),
                IsConvertUnitQty = true,
                BomExpandId = SequentialGuid.NewGuid().ToString()
            };

            // With no usable summary rows there is nothing to expand, so the bar is completed and
            // the method returns before expansion and clearing.
            List<DynamicObject> bomSource = GetBomSourceData();
            if (bomSource == null || bomSource.Count() < 1)
            {
                ChangeProcess(100);
                return;
            }
            // Progress moves by _interval before and after expansion, so a run that starts at 0
            // stands at 10 when the result rows are walked.
            ChangeProcess(_interval);
            // BOM展开
            DynamicObject dyBomExpand = MFGServiceHelperForSCM.ExpandBomForward(this.Context, bomSource, param);

            ChangeProcess(_interval);

            if (dyBomExpand != null)
            {
                DynamicObjectCollection resultEnt = dyBomExpand["BomExpandResult"] as DynamicObjectCollection;
                if (resultEnt != null && resultEnt.Count > 0)
                {
                    // Each result row gets an equal share of the progress up to 60, rounded up.
                    // For example, at 10 with 25 rows the step is ceil(50 / 25) = 2.
                    int value = (int)Math.Ceiling((double)(60 - _processRate) / resultEnt.Count);
                    List<DynamicObject> result = new List<DynamicObject>();
                    foreach (DynamicObject dyCurRow in resultEnt)
                    {
                        ChangeProcess(value);
                        // A row with a blank ParentEntryId is the top of an expansion and is not
                        // collected.
                        if (!string.IsNullOrWhiteSpace(dyCurRow["ParentEntryId"].ToString()))
                        {
                            string rowId = dyCurRow["RowId"].ToString();
                            // A row that another row names as its parent has children and is
                            // skipped. Only rows without children, the bottom components, go on to
                            // be merged.
                            DynamicObject dyBefRow = resultEnt.FirstOrDefault(p => rowId.Equals(p["ParentEntryId"].ToString()));
                            if (dyBefRow == null)
                            {
                                // Bottom components merge by material, source sequence number and
                                // auxiliary property, so one component reached through different
                                // parents of the same summary row becomes one row. For example,
                                // bottom rows of material 500 under source row 1 with BASEQTY 4
                                // and 6 merge into one row with BASEQTY 10.
                                DynamicObject dyValueRow = result.FirstOrDefault(p => Convert.ToInt64(p["MATERIALID_Id"]) == Convert.ToInt64(dyCurRow["MATERIALID_Id"])
                                                                            && Convert.ToInt32(p["SRCSEQNO"]) == Convert.ToInt32(dyCurRow["SRCSEQNO"])
                                                                            && Convert.ToInt32(p["AuxPropId_Id"]) == Convert.ToInt32(dyCurRow["AuxPropId_Id"]));
                                if (dyValueRow == null)
                                {
                                    // The first occurrence takes its accumulated disassembly rate
                                    // as its own rate; later matches add their accumulated rates
                                    // to it.
                                    dyCurRow["DISASSMBLERATE"] = dyCurRow["ACCUDISASSMBLERATE"];
                                    result.Add(dyCurRow);
                                    continue;
                                }

                                // On a merge, the deeper BOM level is kept. UpdateSubEntity later
                                // ignores rows whose level is 0.
                                if (Convert.ToInt32(dyValueRow["BOMLEVEL"]) < Convert.ToInt32(dyCurRow["BOMLEVEL"]))
                                {
                                    dyValueRow["BOMLEVEL"] = dyCurRow["BOMLEVEL"];
                                }

                                dyValueRow["QTY"] = Convert.ToDecimal(dyValueRow["QTY"]) + Convert.ToDecimal(dyCurRow["QTY"]);
                                dyValueRow["BASEQTY"] = Convert.ToDecimal(dyValueRow["BASEQTY"]) + Convert.ToDecimal(dyCurRow["BASEQTY"]);
                                dyValueRow["DISASSMBLERATE"] = Convert.ToDecimal(dyValueRow["DISASSMBLERATE"]) + Convert.ToDecimal(dyCurRow["ACCUDISASSMBLERATE"]);
                            }
                        }
                    }
                    if (result.Count > 0)
                    {
                        // Merged rows go on to stock-unit conversion, the stock lookup and the
                        // writing of the result grid.
                        UpdateSubEntity(result);
                    }
                }
            }
            // 清空BOM展开结果表数据
            MFGServiceHelperForSCM.ClearBomExpandResult(this.Context, param);
            ChangeProcess(100);
        }

        /// <summary>
        /// Turns merged rows into the result grid. Quantities are converted from each material's
        /// base unit to its stock unit and merged per material, and also per auxiliary property
        /// when FIsAuxProp is set. Stock on hand, safety stock and scrap then give each line's net
        /// requirement. Both calculation paths call it with progress at or near 60.
        /// </summary>
        private void UpdateSubEntity(List<DynamicObject> result)
        {
            // 修改子单据体数据,核心计算方法
            // 计算因子值，累加值到《备货计划》单据体
            DynamicObjectCollection dyCol;
            // The progress step is spread over the summary row count in both branches. For
            // example, with 60 reached and 8 summary rows, each step is ceil(40 / 8) = 5.
            dyCol = this.View.Model.DataObject["SummaryData"] as DynamicObjectCollection;
            // 计算进度步长
            int value = (int)Math.Ceiling((double)(100 - _processRate) / dyCol.Count);
            long lMaterialId = 0;
            decimal decUnitConvertRate = 0;
            decimal decQty = 0;
            long lBaseUnitId = 0;
            List<DynamicObject> retData = new List<DynamicObject>();
            // 判断是否按辅助属性汇总
            bool isAuxProp = Convert.ToBoolean(this.View.Model.GetValue("FIsAuxProp"));

            // 备货组织
            long applyOrgId = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            //需求git11252
            long matMasterId = 0;
            long lstockUnitId = 0;

            // Scrap is keyed by the retData row object itself. Scrap from every source row merged
            // into a line therefore adds up on that line, and the final loop finds it by the same
            // reference.
            Dictionary<DynamicObject, decimal> scrapQtyDic = new Dictionary<DynamicObject, decimal>();

            if (bOpenBom)
            {
                // FIsSpoilage decides whether scrap, built from each component's fixed scrap and
                // scrap rate, is added to the requirement.
                bool isSpoilage = Convert.ToBoolean(this.View.Model.GetValue("FIsSpoilage"));
                decimal fixScrapQty = 0;
                decimal scrapRate = 0;
                decimal scrapQty = 0;
                // Walks the summary rows in order and, for each one, the bottom components whose
                // SRCSEQNO equals that row's Seq, the link GetBomSourceData set up. A summary row
                // with no matching components adds nothing.
                for (var rowI = 0; rowI < dyCol.Count; rowI++)
                {
                    DynamicObject currow = dyCol[rowI];
                    ChangeProcess(value);
                    int seq = Convert.ToInt32(currow["Seq"]);

                    //是否展一阶
                    List<DynamicObject> rows = result.Where(p => Convert.ToInt32(p["SRCSEQNO"]) == seq && Convert.ToInt32(p["BOMLEVEL"]) != 0).ToList();
                    if (rows.Count <= 0) continue;

                    for (var rowK = 0; rowK < rows.Count; rowK++)
                    {
                        DynamicObject rowItem = rows[rowK];
                        // BASEQTY is in the material's base unit. The base and stock units come
                        // from the first MaterialBase and MaterialStock entries of the material
                        // object.
                        lMaterialId = Convert.ToInt64(rowItem["MATERIALID_Id"]);
                        decQty = Convert.ToDecimal(rowItem["BASEQTY"]);
                        DynamicObject dyMaterialForBaseUnitId = rowItem["MATERIALID"] as DynamicObject;
                        lstockUnitId = 0;
                        if (dyMaterialForBaseUnitId != null)
                        {
                            lBaseUnitId = Convert.ToInt64(((dyMaterialForBaseUnitId["MaterialBase"] as DynamicObjectCollection)[0])["BaseUnitId_Id"]);
                            lstockUnitId = Convert.ToInt64(((dyMaterialForBaseUnitId["MaterialStock"] as DynamicObjectCollection)[0])["STOREUNITID_Id"]);
                        }
                        //换算成库存基本单位
                        decUnitConvertRate = UnitConvertQty(this.Context, lMaterialId, lBaseUnitId, decQty, lstockUnitId);

                        if (isSpoilage)
                        {//计算损耗
                            fixScrapQty = Convert.ToDecimal(rowItem["BaseFixScrapQty"]);
                            scrapRate = Convert.ToDecimal(rowItem["ScrapRate"]);
                            // Scrap is the percentage of the converted quantity plus the fixed
                            // scrap, converted the same way. For example, 200 at a rate of 5 plus
                            // a fixed 3 gives 10 + 3 = 13. The values are summed per result line
                            // across all source rows.
                            scrapQty = decUnitConvertRate * scrapRate / 100 + UnitConvertQty(this.Context, lMaterialId, lBaseUnitId, fixScrapQty, lstockUnitId);
                        }

                        DynamicObject objDynObject = null;
                        // Components merge across summary rows by material, and also by auxiliary
                        // property when FIsAuxProp is checked.
                        if (isAuxProp)
                        {
                            objDynObject = retData.FirstOrDefault(p => Convert.ToInt64(p["MATERIALID_Id"]) == lMaterialId
                            && Convert.ToInt64(p["AuxpropId_Id"]) == Convert.ToInt64(rowItem["AuxpropId_Id"]));
                        }
                        else
                        {
                            objDynObject = retData.FirstOrDefault(p => Convert.ToInt64(p["MATERIALID_Id"]) == lMaterialId);
                        }

                        // A first occurrence becomes the line itself, with its QTY overwritten by
                        // the stock-unit quantity. Later occurrences add their converted quantity
                        // and pull NeedDate forward to the earlier date. For example, 20 needed on
                        // day 5 and 30 needed on day 3 give 50 needed on day 3.
                        if (objDynObject == null)
                        {
                            rowItem["QTY"] = decUnitConvertRate;
                            retData.Add(rowItem);
                        }
                        else
                        {
                            objDynObject["QTY"] = Convert.ToDecimal(objDynObject["QTY"]) + decUnitConvertRate;
                            if (Convert.ToDateTime(objDynObject["NeedDate"]) > Convert.ToDateTime(rowItem["NeedDate"]))
                            {
                                objDynObject["NeedDate"] = Convert.ToDateTime(rowItem["NeedDate"]);
                            }
                        }
                        if (isSpoilage)
                        {
                            // When the line was just created, objDynObject is null, and the row
                            // just added to retData serves as the scrap key.
                            DynamicObject scrapKey = objDynObject ?? rowItem;
                            if (!scrapQtyDic.ContainsKey(scrapKey))
                            {
                                scrapQtyDic.Add(scrapKey, scrapQty);
                            }
                            else
                            {
                                scrapQtyDic[scrapKey] += scrapQty;
                            }
                        }

                    }

                }
            }
            else
            {
                // This branch works on rows already merged by GetSumSourceData. Each new line is
                // stamped with the current system time as its delivery date.
                DateTime systemDate = TimeServiceHelper.GetSystemDateTime(this.Context);
                foreach (DynamicObject curRow in result)
                {
                    ChangeProcess(value);

                    // Performs the same base-to-stock conversion as the BOM branch, but merges on
                    // HeadAuxpropId, the property copied from the summary row.
                    lMaterialId = Convert.ToInt64(curRow["materialId_Id"]);
                    decQty = Convert.ToDecimal(curRow["BASEQTY"]);
                    DynamicObject objDynObject = null;
                    if (isAuxProp)
                    {
                        objDynObject = retData.FirstOrDefault(p => Convert.ToInt64(p["MATERIALID_Id"]) == lMaterialId
                        && Convert.ToInt64(p["HeadAuxpropId_Id"]) == Convert.ToInt64(curRow["HeadAuxpropId_Id"]));
                    }
                    else
                    {
                        objDynObject = retData.FirstOrDefault(p => Convert.ToInt64(p["MATERIALID_Id"]) == lMaterialId);
                    }
                    DynamicObject dyMaterialForBaseUnitId = curRow["MaterialId"] as DynamicObject;
                    lstockUnitId = 0;
                    if (dyMaterialForBaseUnitId != null)
                    {
                        lBaseUnitId = Convert.ToInt64(((dyMaterialForBaseUnitId["MaterialBase"] as DynamicObjectCollection)[0])["BaseUnitId_Id"]);
                        lstockUnitId = Convert.ToInt64(((dyMaterialForBaseUnitId["MaterialStock"] as DynamicObjectCollection)[0])["STOREUNITID_Id"]);
                    }
                    //换算成库存基本单位
                    decUnitConvertRate = UnitConvertQty(this.Context, lMaterialId, lBaseUnitId, decQty, lstockUnitId);
                    if (objDynObject == null)
                    {
                        curRow["QTY"] = decUnitConvertRate;
                        curRow["deliveryDate"] = systemDate;
                        retData.Add(curRow);
                    }
                    else
                    {
                        // A later row for the same key only adds quantity; the first row's
                        // delivery date is kept.
                        objDynObject["QTY"] =
                            Convert.ToDecimal(objDynObject["QTY"]) + decUnitConvertRate;
                    }

                }

            }

            // Stock is requested in base quantity for each line of retData. Row is set to the
            // line's position plus one so the answers can be matched back.
            GetInvStockArgs args = new GetInvStockArgs();
            GetInvStockBusinessServiceMeta service = new GetInvStockBusinessServiceMeta();
            service.ReturnQtyField = "2"; //BaseQty;
            args.service = service;
            // 计算数量
            List<long> matIds = new List<long>();
            for (int row = 0; row < retData.Count; row++)
            {
                DynamicObject currow = retData[row];
                lMaterialId = Convert.ToInt64(currow["MATERIALID_Id"]);
                //需求git11252 获取物料的物料大类和基本单位
                DynamicObject matObj = currow["MATERIALID"] as DynamicObject;
                matMasterId = 0;
                lBaseUnitId = 0;
                lstockUnitId = 0;
                // A line without material data is sent with master id, base unit and stock unit
                // all 0.
                if (matObj != null)
                {
                    matMasterId = Convert.ToInt64(matObj[FormConst.MASTER_ID]);
                    lBaseUnitId = Convert.ToInt64(((matObj["MaterialBase"] as DynamicObjectCollection)[0])["BaseUnitId_Id"]);
                    lstockUnitId = Convert.ToInt64(((matObj["MaterialStock"] as DynamicObjectCollection)[0])["STOREUNITID_Id"]);
                }

                GetInvStockDetailArg argDetail = new GetInvStockDetailArg();
                argDetail.Row = row + 1;
                argDetail.StockOrgId = applyOrgId;
                argDetail.MaterialId = lMaterialId; //应该是物料ID，但原有逻辑已用MasterID替代ID,请求将主数据MasterId替换成物料ID
                argDetail.MaterialMasterId = matMasterId;
                argDetail.UnitId = lstockUnitId;
                argDetail.BaseUnitId = lBaseUnitId;
                // The auxiliary property is sent only when lines are split by it, and it is read
                // from the field each branch merged on.
                if (isAuxProp)
                {
                    DynamicObject entryRow = retData[row];
                    if (bOpenBom)
                    {
                        argDetail.AuxPropId = Convert.ToInt64(entryRow["AuxpropId_Id"]);
                    }
                    else
                    {
                        argDetail.AuxPropId = Convert.ToInt64(entryRow["HeadAuxpropId_Id"]);
                    }
                }
                args.StockDetailArg.Add(argDetail);
                matIds.Add(lMaterialId);
            }
            // One call returns stock for all lines. Safety stock comes from a second call, keyed
            // by material id, for the application organization.
            List<GetInvStockResult> StockResult = StockServiceHelper.GetInvStock(this.View.Context, args);
            
            // 获取安全库存
            Dictionary<long, decimal> safetyStockDict = IxbeNo.SCM.ServiceHelper.PurchaseServiceHelper.GetSafeStock(View.Context, matIds, applyOrgId);
            // Any rows still in the result grid are removed before the grid is rewritten from
            // retData.
            if (View.Model.GetEntryRowCount(AssortResult) > 0)
            {
                View.Model.DeleteEntryData(AssortResult);
            }

            // FIsSafeStock decides whether on-hand stock and safety stock enter the requirement.
            // FIsZeroQty drops lines whose requirement is zero or below.
            bool isIncludeSafety = Convert.ToBoolean(View.Model.GetValue("FIsSafeStock"));

            decimal safeStock = 0;// 安全库存
            decimal handInventory = 0;// 可用余量
            decimal grossQty = 0; //净需求
            bool isZero = Convert.ToBoolean(View.Model.GetValue("FIsZeroQty"));
            decimal reqQty = 0;
            int resultRow = 0;

            #region 判断是否打标
            List<long> mateIds = retData.Select(p => Convert.ToInt64(p["MATERIALID_Id"])).ToList();
            // With FPassPutOff checked, materials returned by GetDownRackMaterial are left out of
            // the result.
            bool isPassPutOff = Convert.ToBoolean(View.Model.GetValue("FPassPutOff"));
            List<long> lstMateIds = new List<long>();
            lstMateIds = StockPlanServiceHelper.GetDownRackMaterial(this.Context, mateIds);
            #endregion

            for (int lrow = 0; lrow < retData.Count; lrow++)
            {
                DynamicObject entryRow = retData[lrow];
                DynamicObject matObj = entryRow["MATERIALID"] as DynamicObject;
                safeStock = 0;
                // This variable holds the material id here, not the master id; the safety stock
                // and take-down lookups are keyed by that id, and scrap by the line.
                matMasterId = Convert.ToInt64(entryRow["MATERIALID_Id"]);

                // A line whose material fails the class rule in validateMaterial writes no result
                // row.
                if (!this.validateMaterial(matObj)) continue;
                //物理组态界面打标物料的排除
                if (isPassPutOff && lstMateIds.Contains(matMasterId))
                    continue;

                //获取物料安全库存数量
                safetyStockDict.TryGetValue(matMasterId, out safeStock);
                // A material missing from the safety stock dictionary counts as 0, because
                // TryGetValue sets the out value to its default.
                grossQty = Convert.ToDecimal(entryRow["Qty"]);
                // Stock answers are matched by Row, which is position plus one. A line with no
                // answer counts as 0 on hand.
                GetInvStockResult currStockResult = StockResult.FirstOrDefault(p => p.Row == lrow + 1);
                handInventory = (currStockResult == null) ? 0 : currStockResult.StockQty;
                // Traced example: gross 100, on hand 30 and safety 10 with FIsSafeStock give 100 -
                // 30 + 10 = 80; without the flag the requirement stays at the gross 100. Scrap, if
                // any, is added next, so 80 with scrap 13 gives 93.
                reqQty = isIncludeSafety ? (grossQty - handInventory + safeStock) : grossQty;
               
                if (scrapQtyDic.ContainsKey(entryRow))
                {
                    reqQty += scrapQtyDic[entryRow];
                }

                // With FIsZeroQty set, a requirement of zero or less (for example, when stock
                // covers the need) writes no row. resultRow advances only for written rows, so the
                // grid has no gaps.
                if (isZero && reqQty <= 0)
                {
                    continue;
                }
                Entity entityAssortResult = View.BusinessInfo.GetEntity(AssortResult);
                View.Model.CreateNewEntryRow(entityAssortResult, resultRow);
                View.Model.SetValue("FAssortMaterialID", matMasterId, resultRow);
                // 备货物料属性
                if (matObj != null)
                {
                    //获取物料的库存单位
                    View.Model.SetValue("FAssortUnitID", Convert.ToInt64(((matObj["MaterialStock"] as DynamicObjectCollection)[0])["StoreUnitId_Id"]), resultRow);
                    // The stock unit and base unit come from the first MaterialStock and
                    // MaterialBase entries. GenerateReqs later treats FAssortUnitID as the unit of
                    // the requirement quantity.
                    lBaseUnitId = Convert.ToInt64(((matObj["MaterialBase"] as DynamicObjectCollection)[0])["BaseUnitId_Id"]);
                    View.Model.SetValue("FMaterialBaseUnitID", lBaseUnitId, resultRow);
                }
                View.Model.SetValue("FGrossQty", grossQty, resultRow);
                View.Model.SetValue("FHandInventory", handInventory, resultRow);
                View.Model.SetValue("FSafeStock", safeStock, resultRow);
                View.Model.SetValue("FReqQty", reqQty, resultRow);

                // Delivery date and auxiliary property come from the fields each branch used:
                // NeedDate and AuxpropId after BOM expansion, DeliveryDate and HeadAuxpropId
                // otherwise.
                if (bOpenBom)
                {
                    View.Model.SetValue("FAssortDeliveryDate", Convert.ToDateTime(entryRow["NeedDate"]), resultRow);
                    if (isAuxProp)
                    { 
                        View.Model.SetValue("FAuxpropId", Convert.ToInt64(entryRow["AuxpropId_Id"]), resultRow);
                    }

                }
                else
                {
                    View.Model.SetValue("FAssortDeliveryDate", Convert.ToDateTime(entryRow["DeliveryDate"]), resultRow);
                    if (isAuxProp)
                    { 
                        View.Model.SetValue("FAuxpropId", Convert.ToInt64(entryRow["HeadAuxpropId_Id"]), resultRow);
                    }
                }

                if (scrapQtyDic.ContainsKey(entryRow))
                {
                    View.Model.SetValue("FScrapQty", scrapQtyDic[entryRow], resultRow);
                }
                resultRow++;
            }
            // Only the result grid is refreshed on screen.
            View.UpdateView(AssortResult);
        }

        /// <summary>
        /// 单位换算
        /// </summary>
        /// <param name="sourceUnitId">原单位ID</param>
        /// <param name="sourceUnitQty">原单位数量</param>
        /// <param name="destUnitId">目的单位ID</param>
        /// <returns></returns>
        private decimal UnitConvertQty(Context ctx, long materialId, long sourceUnitId, decimal sourceUnitQty, long destUnitId)
        {
            // When the units match, the quantity comes back unchanged with no service call.
            // Otherwise, the rate for this material and unit pair is fetched on each call and
            // applied through ConvertQty.
            if (sourceUnitId == destUnitId)
            {
                return sourceUnitQty;
            }
            UnitConvert unitConvert = UnitConvertServiceHelper.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs { MaterialId = materialId, SourceUnitId = sourceUnitId, DestUnitId = destUnitId });
            return unitConvert.ConvertQty(sourceUnitQty, "");
        }

        /// <summary>
        /// BOM源数据
        /// </summary>
        /// <returns></returns>
        private List<DynamicObject> GetBomSourceData()
        {
            // Builds the input rows for forward BOM expansion from the summary grid. Rows lacking
            // a BOM or a material are skipped.
            DynamicObjectCollection dyCol = this.View.Model.DataObject["SummaryData"] as DynamicObjectCollection;
            List<DynamicObject> lstBomSource = new List<DynamicObject>();
            foreach (DynamicObject curRow in dyCol)
            {
                if (curRow["BomId"] == null || curRow["MaterialId"] == null)
                {
                    continue;
                }

                int seq = Convert.ToInt32(curRow["Seq"]);//增加展开的时候回写核心算法依据序号的关系
                long lMaterialId = Convert.ToInt64(curRow["MaterialId_Id"]);
                long lBomId = Convert.ToInt64(curRow["BomId_Id"]);
                long lUnitId = Convert.ToInt64(curRow["UnitId_Id"]);
                long headauxpropid = Convert.ToInt64(curRow["HeadAuxpropId_Id"]);
                decimal decApproveQty = Convert.ToDecimal(curRow["BaseQty"]);

                BomForwardSourceDynamicRow sCurRow = (BomForwardSourceDynamicRow)BomForwardSourceDynamicRow.CreateInstance();
                sCurRow.MaterialId_Id = lMaterialId;
                sCurRow.BomId_Id = lBomId;
                // Need quantity is the row's base quantity and need date is its delivery date.
                // SrcSeqNo carries the summary row's Seq into the expansion so UpdateSubEntity can
                // tie result rows back to it; the source bill ids stay at 0.
                sCurRow.NeedQty = decApproveQty;
                sCurRow.NeedDate = new DateTime?(Convert.ToDateTime(curRow["DeliveryDate"]));
                sCurRow.TimeUnit = (1).ToString();
                sCurRow.UnitId_Id = lUnitId;
                sCurRow.SrcInterId = 0;
                sCurRow.SrcEntryId = 0;
                sCurRow.SrcSeqNo = seq;
                sCurRow.AuxPropId = headauxpropid;
                lstBomSource.Add(sCurRow.DataEntity);
            }

            return lstBomSource;
        }

        /// <summary>
        /// 汇总计算
        /// </summary>
        private void GetSumSourceData()
        {
            // Merges summary lines for the non-BOM path. BeforeDoOperation has already checked
            // that the summary grid has rows, so the step division below works with a non-zero
            // count.
            DynamicObjectCollection dyCol = this.View.Model.DataObject["SummaryData"] as DynamicObjectCollection;
            ChangeProcess(_interval);
            // 计算进度步长
            int value = (int)Math.Ceiling((double)(60 - _processRate) / dyCol.Count);
            //是否排除组件物料(是否剔除直发)复选框是否选中
            bool deleteDirect = Convert.ToBoolean(this.View.Model.GetValue("FPassDirect"));
            List<DynamicObject> result = new List<DynamicObject>();
            foreach (DynamicObject curRow in dyCol)
            {
                // Rows with zero base quantity or no material are dropped. With FPassDirect
                // checked, rows whose OnlyDirect flag is 1 are dropped too.
                if ((Convert.ToDecimal(curRow["BaseQty"]) == 0) || curRow["MaterialId"] == null)
                {
                    continue;
                }
                string onlyDirect = curRow["OnlyDirect"].ToString();
                if (deleteDirect && onlyDirect == "1") continue;//如果选中且物料为直发物料则不显示

                // Each kept row is copied into a new object of the same type, with only the fields
                // needed later. UpdateSubEntity's writes to QTY and deliveryDate therefore land on
                // these copies and not on the grid's own rows.
                DynamicObject dyCurRow = new DynamicObject(curRow.DynamicObjectType);
                dyCurRow["Seq"] = curRow["Seq"];
                dyCurRow["materialId"] = curRow["materialId"];
                dyCurRow["materialId_Id"] = curRow["materialId_Id"];
                //应输出库存单位，转采购时使用库存信息
                dyCurRow["BASEUNITID_Id"] = curRow["BASEUNITID_Id"];
                dyCurRow["BaseQty"] = curRow["BaseQty"];
                dyCurRow["DeliveryDate"] = curRow["DeliveryDate"];
                dyCurRow["HeadAuxpropId_Id"] = curRow["HeadAuxpropId_Id"];
                ChangeProcess(value);

                // Copies merge by material and header auxiliary property, summing base quantity.
                // For example, two lines of material 700 with base quantities 3 and 5 become one
                // line of 8. UpdateSubEntity may merge further by material alone when FIsAuxProp
                // is off.
                DynamicObject objDynObject = result.FirstOrDefault(p => Convert.ToInt64(p["materialId_Id"]) == Convert.ToInt64(dyCurRow["materialId_Id"]) && Convert.ToInt64(p["HeadAuxpropId_Id"]) == Convert.ToInt64(dyCurRow["HeadAuxpropId_Id"]));
                if (objDynObject == null)
                {
                    result.Add(dyCurRow);
                }
                else
                {
                    objDynObject["BASEQTY"] = Convert.ToDecimal(objDynObject["BASEQTY"]) + Convert.ToDecimal(dyCurRow["BASEQTY"]);
                }
            }
            if (result.Count > 0)
            {
                UpdateSubEntity(result);
            }
            // The bar is completed whether or not any rows were merged.
            ChangeProcess(100);
        }

        /// <summary>
        /// 改变进度条
        /// </summary>
        /// <param name="rate"></param>
        private void ChangeProcess(decimal rate)
        {
            //进度改变
            _processRate += (int)Math.Round(rate);
            //改变提示
            _processTips = string.Format(ResManager.LoadKDString("当前完成（{0}%）", "004015000017481", SubSystemType.CENTRALDISTRIBUTION), (_processRate > 100 ? 100 : _processRate));
        }

        #region 生成需求-主逻辑 git11252 在采购申请单上添加按钮
        /// <summary>
        /// Builds one purchase requisition object, not yet saved, from the checked result rows, and
        /// reports through bHasData whether any entry was added. The returned list holds that
        /// single bill even when it has no entries.
        /// </summary>
        private List<DynamicObject> GenerateReqs(Context ctx, ref bool bHasData, bool auto = false)
        {
            List<DynamicObject> lstReturn = new List<DynamicObject>();// 返回列表值
            if (_PurRequisitionListMeta == null)
            {
                _PurRequisitionListMeta = MetaDataServiceHelper.GetFormMetaData(ctx, "PUR_Requisition");
            }
            // The bill object is created from the requisition metadata's type, so the header
            // fields and the ReqEntry collection exist before they are filled.
            DynamicObject billData = new DynamicObject(_PurRequisitionListMeta.BusinessInfo.GetDynamicObjectType());

            DynamicObjectCollection cols = billData["ReqEntry"] as DynamicObjectCollection;
            long applyOrgId = Convert.ToInt64((this.View.Model.GetValue("FApplicationOrgId") as DynamicObject)["Id"]);
            DateTime systemDate = TimeServiceHelper.GetSystemDateTime(this.Context);
            // 单据头
            billData["DocumentStatus"] = "Z";// 单据状态

            billData["FFormId"] = "PUR_Requisition";
            // 需求类型
            billData["RequestType"] = "Material";
            billData["ApplicationOrgId_Id"] = applyOrgId;
            // Currency and exchange type come from the organization's defaults and stay unset when
            // none are returned. The bill type id is fixed.
            JSONObject objDefaultValue = IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetDefCurrencyAndExchangeTypeByBizOrgID(ctx, applyOrgId);
            if (objDefaultValue != null)
            {
                billData["CurrencyId_Id"] = Convert.ToInt64(objDefaultValue["FCyForID"]);
                billData["ExchangeTypeId_Id"] = Convert.ToInt64(objDefaultValue["FRateType"]);
            }
            billData["BillTypeID_Id"] = "93591469feb54ca2b08eb635f8b79de3"; // 单据类型
            billData["ApplicationDate"] = systemDate;
            billData["CreateDate"] = systemDate;
            billData["ModifyDate"] = systemDate;
            billData["CreatorId_Id"] = ctx.UserId;
            billData["ModifierId_Id"] = ctx.UserId;
            billData["CloseStatus"] = "A";   // 关闭状态:未关闭
            billData["CancelStatus"] = "A";  // 作废状态:未作废
            billData["FISPRICEEXCLUDETAX"] = true; // 单价含税

            DynamicObjectCollection summaryData = this.View.Model.DataObject["AssortResult"] as DynamicObjectCollection;

            // 获取物料需求对应组织、需求组织取申请组织
            object[] purchaseOrgs = OrganizationServiceHelper.GetOrgByBizRelationship(ctx, applyOrgId, 104, true, false);
            // Relationship queries 104 and 112 give the candidate purchase and receiving
            // organizations for the line fields. The first result of each is used, falling back to
            // the application organization when a query returns none.
            object[] receiveOrgs = OrganizationServiceHelper.GetOrgByBizRelationship(ctx, applyOrgId, 112, true, false);
            int Seq = 1; // 序号

            // Entry Seq starts at 1 and grows only for lines actually added. GetPriceFromPriceList
            // relies on this when it maps price results back by Seq minus one.
            foreach (DynamicObject curRow in summaryData)
            {
                // A line is skipped unless it is checked, has a positive requirement, and has a
                // purchasable or subcontracted material. In auto mode, the material's ERPCLSID
                // must also be 1.
                bool chkItem = Convert.ToBoolean(curRow["ChkItem"]);
                if (!chkItem)
                {
                    continue;
                }

                decimal reqQty = Convert.ToDecimal(curRow["ReqQty"]);
                if (reqQty <= 0)
                {
                    continue;
                }

                DynamicObject matObj = curRow["AssortMaterialID"] as DynamicObject;
                DynamicObject materialBase = (matObj["MaterialBase"] as DynamicObjectCollection)[0];
                #region git11252 采购申请的生成
                if (!(Convert.ToBoolean(materialBase["IsPurchase"])|| Convert.ToBoolean(materialBase["IsSubContract"])))
                {
                    continue;
                }
                else if (auto && materialBase["ERPCLSID"].ToString() != "1")
                {
                    continue;
                }
                #endregion

                DynamicObject dySEntryRow = new DynamicObject(cols.DynamicCollectionItemPropertyType);
                dySEntryRow["MaterialId_Id"] = Convert.ToInt64(curRow["AssortMaterialID_Id"]);
                long unitId = Convert.ToInt64(curRow["AssortUnitID_Id"]);
                dySEntryRow["UnitID_Id"] = unitId;
                // The requirement fills the requested, approved and remaining quantity alike, in
                // the stock unit taken from FAssortUnitID.
                dySEntryRow["ReqQty"] = reqQty;//申请数量
                dySEntryRow["ApproveQty"] = reqQty;//批准数量
                dySEntryRow["RemainQty"] = reqQty; //剩余数量

                dySEntryRow["Seq"] = Seq; // 序号
                dySEntryRow["RequireOrgId_Id"] = applyOrgId; //需求组织

                dySEntryRow["PurchaseOrgId_Id"] = (purchaseOrgs != null && purchaseOrgs.Length > 0) ? Convert.ToInt64(purchaseOrgs[0]) : applyOrgId;//采购组织
                dySEntryRow["ReceiveOrgId_Id"] = (receiveOrgs != null && receiveOrgs.Length > 0) ? Convert.ToInt64(receiveOrgs[0]) : applyOrgId;  //收货组织

                //依据物料的物料属性确定采购信息——申请数量——》基本单位数量——》采购单位数量
                //需求git11252
                if (matObj != null)
                {
                    dySEntryRow["MaterialDesc"] = Convert.ToString(matObj["Name"]);//描述 业务字典取值，按前台显示
                    long baseUnitId = Convert.ToInt64(materialBase["BaseUnitId_Id"]);
                    dySEntryRow["BaseUnitId_Id"] = baseUnitId;//基本单位
                    long matId = Convert.ToInt64(matObj["Id"]);
                    // The requirement is converted from the line unit into the base unit, and that
                    // one base quantity fills all five base quantity fields. The pricing, sale,
                    // stock and auxiliary unit quantities are each converted from the same
                    // requirement.
                    decimal baseQty = UnitConvertQty(ctx, matId, unitId, reqQty, baseUnitId);
                    dySEntryRow["FBaseUnitQty"] = baseQty;//基本单位数量
                    dySEntryRow["BaseReqQty"] = baseQty;//基本已订数量
                    dySEntryRow["PRICEBASEQTY"] = baseQty;   //计价基本数量
                    dySEntryRow["ReqStockBaseQty"] = baseQty;//基本已入库数量
                    dySEntryRow["SalBaseQty"] = baseQty;//基本已发货数量
                    DynamicObject materialPurchase = (matObj["MaterialPurchase"] as DynamicObjectCollection)[0];
                    long purchasePriceUnitId = Convert.ToInt64(materialPurchase["PurchasePriceUnitId_Id"]);
                    dySEntryRow["PriceUnitId_Id"] = purchasePriceUnitId;
                    dySEntryRow["PriceUnitQty"] = UnitConvertQty(ctx, matId, unitId, reqQty, purchasePriceUnitId);//计价单位数量
                    DynamicObject materialsale = (matObj["MaterialSale"] as DynamicObjectCollection)[0];
                    long salUnitId = Convert.ToInt64(materialsale["SaleUnitId_Id"]);
                    dySEntryRow["SalUnitID_Id"] = salUnitId;//销售单位
                    dySEntryRow["SalQty"] = UnitConvertQty(ctx, matId, unitId, reqQty, salUnitId);//销售数量

                    DynamicObject materialStock = (matObj["MaterialStock"] as DynamicObjectCollection)[0];
                    long reqStockUnitId = Convert.ToInt64(materialStock["StoreUnitID_Id"]);
                    dySEntryRow["ReqStockUnitId_Id"] = reqStockUnitId;//请求库存单位
                    dySEntryRow["ReqStockQty"] = UnitConvertQty(ctx, matId, unitId, reqQty, reqStockUnitId);

                    // The auxiliary unit fields are set only when the material's stock data names
                    // a non-zero auxiliary unit.
                    long auxUnitId = Convert.ToInt64(materialStock["AuxUnitID_Id"]);
                    if (auxUnitId != 0)
                    {
                        dySEntryRow["AuxUnitID_Id"] = auxUnitId;//辅助单位ID
                        dySEntryRow["FExtAuxUnitID_Id"] = auxUnitId;//货源辅助单位ID
                        dySEntryRow["AuxQty"] = UnitConvertQty(ctx, matId, unitId, reqQty, auxUnitId);//辅助单位数量
                        dySEntryRow["FExtAuxQty"] = UnitConvertQty(ctx, matId, unitId, reqQty, auxUnitId);//货源辅助单位数量
                    }
                    // The default vendor is suggested only when the material's purchase
                    // organization matches the line's purchase organization.
                    DynamicObject defaultVendor = materialPurchase["DefaultVendor"] as DynamicObject;
                    if (defaultVendor != null && Convert.ToInt64(materialPurchase["PurchaseOrgId_Id"]) == Convert.ToInt64(dySEntryRow["PurchaseOrgId_Id"]))
                    {
                        long venderId = Convert.ToInt64(defaultVendor["Id"]);
                        dySEntryRow["SuggestSupplierId_Id"] = venderId;//建议供应商
                    }
                    //采购组（默认值：取物料采购信息上的采购组） purchaseGroupId
                    DynamicObject purchaseGroupId = materialPurchase["PurchaseGroupId"] as DynamicObject;
                    if (purchaseGroupId != null)
                    {
                        dySEntryRow["PurchaseGroupId_id"] = Convert.ToInt64(purchaseGroupId["Id"]);
                    }

                    //采购员 （默认值：取物料采购信息上的采购员）purchaserId
                    DynamicObject purchaserId = materialPurchase["PurchaserId"] as DynamicObject;
                    if (purchaserId != null)
                    {
                        dySEntryRow["PurchaserId_id"] = Convert.ToInt64(purchaserId["Id"]);
                    }

                }
                //其他
                dySEntryRow["ArrivalDate"] = Convert.ToDateTime(curRow["AssortDeliveryDate"]);//到货日期（默认值：需求日期）  建议采购日期
                // Arrival date and suggested purchase date both take the result line's delivery
                // date.
                dySEntryRow["SuggestPurDate"] = Convert.ToDateTime(curRow["AssortDeliveryDate"]);
                dySEntryRow["PlanConfirm"] = true;  //是否计划确认
                // Status fields start at their initial codes, stored as characters.
                dySEntryRow["MRPTerminateStatus"] = 'A'; //终止状态
                dySEntryRow["MRPCloseStatus"] = 'A';     //   关闭状态
                dySEntryRow["HasPublish"] = 'A';         //是否已公开
                dySEntryRow["RowPublishStatus"] = '0';   //公开状态

                //辅助属性
                dySEntryRow["AuxpropId_Id"] = Convert.ToInt64(curRow["AuxpropId_Id"]);

                cols.Add(dySEntryRow);
                Seq++;
            }

            // bHasData tells the caller whether the single bill has any entries;
            // AddPurchaseApplyBill stops when it has none.
            if (cols.Count > 0)
            {
                bHasData = true;
            }

            lstReturn.Add(billData);
            return lstReturn;
        }
        #endregion

        #region 采购价格设置 git11252 采购申请单上生成返填价目表
        /// <summary>
        /// Turns each requisition entry into a price request whose Row is the entry's Seq. Material
        /// and supplier ids are converted to master ids through the given maps; an id missing from
        /// its map leaves the master id at its default.
        /// </summary>
        private IxbeNo.Core.SCM.Args.PurPriceArgsPackage BuildPurPriceArgsPackage(
          DynamicObject billData, Dictionary<long, long> materialMasterIds, Dictionary<long, long> supplierMasterIds)
        {
            IxbeNo.Core.SCM.Args.PurPriceArgsPackage priceArgsPackage = new IxbeNo.Core.SCM.Args.PurPriceArgsPackage();

            DynamicObjectCollection cols = billData["ReqEntry"] as DynamicObjectCollection;

            foreach (DynamicObject entryRow in cols)
            {
                IxbeNo.Core.SCM.Args.PurPriceArgs priceAge = new IxbeNo.Core.SCM.Args.PurPriceArgs();
                priceAge.Row = Convert.ToInt32(entryRow["SEQ"]);
                priceAge.CurrentBill = "PUR_Requisition";
                priceAge.PurchaseOrgId = Convert.ToInt64(entryRow["PurchaseOrgId_id"]);//采购组织
                priceAge.CurrencyId = Convert.ToInt64(billData["CurrencyId_Id"]);
                priceAge.MaterialId = Convert.ToInt64(entryRow["MaterialId_id"]);
                if (materialMasterIds.ContainsKey(priceAge.MaterialId))
                {
                    priceAge.MaterialMasterId = materialMasterIds[priceAge.MaterialId];
                }
                priceAge.Date = Convert.ToDateTime(entryRow["SuggestPurDate"]);//建议采购日期
                priceAge.UnitId = Convert.ToInt64(entryRow["PriceUnitId_id"]);//计价单位
                priceAge.Qty = Convert.ToDecimal(entryRow["PriceUnitQty"]);//计价数量
                priceAge.RequireOrgId = Convert.ToInt64(entryRow["RequireOrgId_id"]);//需求单位

                long supplierId = Convert.ToInt64(entryRow["SuggestSupplierId_id"]);
                if (supplierMasterIds.ContainsKey(supplierId))
                {
                    priceAge.SupplierMasterId = supplierMasterIds[supplierId];
                }
                priceAge.AuxProp = entryRow["AuxPropId"] as DynamicObject;
                priceAge.AuxPropId = Convert.ToInt64(entryRow["AuxPropId_id"]);//如果辅助属性id>1则表示按辅助属性进行核价

                priceArgsPackage.PriceArgs.Add(priceAge);
            }

            return priceArgsPackage;
        }

        /// <summary>
        /// Fills prices from price lists for each requisition. Material and supplier ids from all
        /// bills are collected and made distinct first, so they are mapped to master ids in just
        /// two service calls.
        /// </summary>
        private void GetPriceFromPriceList(List<DynamicObject> lstPurRequisition)
        {
            if (lstPurRequisition == null || lstPurRequisition.Count <= 0)
            {
                return;
            }

            List<long> materialIds = new List<long>();
            List<long> supplierIds = new List<long>();

            DynamicObjectCollection cols;
            foreach (DynamicObject obj in lstPurRequisition)
            {
                cols = obj["ReqEntry"] as DynamicObjectCollection;
                materialIds.AddRange(cols.Select(q => Convert.ToInt64(q["MaterialId_id"])).Distinct().ToList());
                supplierIds.AddRange(cols.Select(q => Convert.ToInt64(q["SuggestSupplierId_id"])).Distinct().ToList());
            }
            materialIds = materialIds.Distinct().ToList();
            supplierIds = supplierIds.Distinct().ToList();
            // 把mastId转为materialId
            Dictionary<long, long> materialMasterIds = IxbeNo.SCM.ServiceHelper.PurchaseNewServiceHelper.GetMasterIds(this.Context, "MATERIAL", materialIds);
            Dictionary<long, long> supplierMasterIds = IxbeNo.SCM.ServiceHelper.PurchaseNewServiceHelper.GetMasterIds(this.Context, "SUPPLIER", supplierIds);
            foreach (DynamicObject curData in lstPurRequisition)
            {
                IxbeNo.Core.SCM.Args.PurPriceArgsPackage priceArgsPackage = BuildPurPriceArgsPackage(curData, materialMasterIds, supplierMasterIds);

                // Makes one price query per bill. A null or empty answer ends the loop, leaving
                // that bill and any later ones without prices.
                List<IxbeNo.Core.SCM.Args.PurPriceResult> priceResults = IxbeNo.SCM.ServiceHelper.PriceServiceHelper.GetNewPurchasePriceForBillConvert(this.Context, priceArgsPackage);

                decimal totalAmount = 0;
                if (priceResults == null || priceResults.Count == 0)
                {
                    break;
                }
                #region 将计算结果赋值到明细对应的行
                cols = curData["ReqEntry"] as DynamicObjectCollection;
                for (int i = 0; i < priceResults.Count; i++)
                {
                    IxbeNo.Core.SCM.Args.PurPriceResult item = priceResults[i];
                    int row = item.Row;
                    // Results are keyed by Row, which is the entry Seq, so Row 1 maps to index 0.
                    // A Row beyond the entry count is ignored.
                    int index = row - 1;
                    if (cols.Count > index)
                    {
                        DynamicObject curRow = cols[index];
                        curRow["EvaluatePrice"] = item.Price;
                        curRow["TAXPRICE"] = item.TaxPrice;
                        curRow["TAXRATE"] = item.TaxRate;
                        curRow["UpPrice"] = item.UpperPrice;
                        curRow["DownPrice"] = item.LowerPrice;
                        curRow["PriceListEntry_ID"] = item.PriceListId;
                        decimal qty = Convert.ToDecimal(curRow["PriceUnitQty"]);//计价数量
                        // Amount uses the price, and requested amount uses the tax-inclusive
                        // price, both multiplied by the pricing quantity. For example, 12 at 5.00
                        // and 5.65 gives 60.00 and 67.80. The bill total adds up the tax-inclusive
                        // amounts of all priced lines.
                        decimal amount = item.Price * qty;
                        decimal tAmount = item.TaxPrice * qty;
                        curRow["Amount"] = amount;//金额Amount
                        curRow["ReqAmount"] = tAmount; //申购金额ReqAmount

                        totalAmount += tAmount;//总金额
                    }
                }
                #endregion

                curData["TotalAmount"] = totalAmount;
            }
        }
        #endregion
        /// <summary>
        /// Decides whether a result line's material passes the form's class filter. FIsSumAll
        /// admits every material; otherwise FIsSumZZ admits ERPCLSID 2, marked self-made, and
        /// FIsSumPur admits ERPCLSID 1, marked purchased. With no box checked, no material passes.
        /// </summary>
        private bool validateMaterial(DynamicObject materialObj)
        {
            bool isValid = false;
            bool isSumZZ = Convert.ToBoolean(this.View.Model.GetValue("FIsSumZZ"));
            bool isSumPur = Convert.ToBoolean(this.View.Model.GetValue("FIsSumPur"));
            bool isSumAll = Convert.ToBoolean(this.View.Model.GetValue("FIsSumAll"));
            //需求 build1578.000005
            //如果选择的是按物料属性汇总，则有可能会去掉不需要的数据
            DynamicObject materialBase = (materialObj["MaterialBase"] as DynamicObjectCollection)[0];
            if (isSumAll //全部
                || (isSumZZ && ((materialBase["ERPCLSID"]).ToString() == "2"))//自制
                 || (isSumPur && ((materialBase["ERPCLSID"]).ToString() == "1"))//采购
                )
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Expresses the class rule of validateMaterial as a SQL condition. Both boxes give a
        /// parenthesized condition matching class 2 or class 1, FIsSumAll gives an empty string,
        /// and no box at all gives a condition on class -1.
        /// </summary>
        private string GetMaterialFilter()
        {
            bool isSumZZ = Convert.ToBoolean(this.View.Model.GetValue("FIsSumZZ"));
            bool isSumPur = Convert.ToBoolean(this.View.Model.GetValue("FIsSumPur"));
            bool isSumAll = Convert.ToBoolean(this.View.Model.GetValue("FIsSumAll"));
            string filter = "";
            if (isSumZZ)
            {
                filter = " FERPCLSID = '2' ";
            }
            if (isSumPur)
            {
                if (string.IsNullOrEmpty(filter))
                {
                    filter = "  FERPCLSID = '1' ";
                }
                else
                {
                    filter += " or FERPCLSID = '1' ";
                }
            }
            if (isSumAll)
            {
                filter = "";
            }
            else
            {
                if (string.IsNullOrEmpty(filter))
                {
                    filter = "FERPCLSID = '-1'";
                }
            }
            if (!string.IsNullOrEmpty(filter))
            {
                filter = "(" + filter + ")";
            }
            return filter;
        }

        #region 采购申请导转 git11252 修改导转采购申请后进行暂存
        /// <summary>
        /// 采购申请导转
        /// </summary>
        /// <param name="tipMessage"></param>
        /// <returns></returns>
        private bool AddPurchaseApplyBill(ref StringBuilder tipMessage, bool auto = false)
        {
            // Creates, prices, numbers and draft-saves the purchase requisition built by
            // GenerateReqs, appending the outcome to tipMessage. auto is passed through to limit
            // lines to material class 1.
            bool isSuccessful = false;


            bool bHasData = false;
            List<DynamicObject> lstBillData = this.GenerateReqs(this.Context, ref bHasData, auto);
            if (!bHasData || lstBillData == null || lstBillData.Count <= 0)
            {
                tipMessage.AppendLine("无可生成采购申请单的物料!");
                return isSuccessful;
            }
            #region 采购价格设置
            GetPriceFromPriceList(lstBillData);
            #endregion

            FormMetadata meta = MetaDataServiceHelper.GetFormMetaData(this.Context, "PUR_Requisition");
            //按billData集合数量值占用单号
            Dictionary<string, object> param = new Dictionary<string, object>
                    {
                        { "CodeTime", 0 },
                        { "UpdateMaxNum", 1 }
                    };
            // Bill numbers are reserved for all bills in one call and assigned by position, one
            // number per bill.
            List<BillNoInfo> btill = BusinessDataServiceHelper.GetBillNo(this.Context, meta.BusinessInfo, lstBillData.ToArray(), param, "");
            if (btill != null && btill.Count > 0)
            {
                for (int i = 0; i < lstBillData.Count; i++)
                {
                    lstBillData[i]["BillNo"] = btill[i].BillNo;
                }
            }
            // Bills are draft-saved rather than fully saved. On success, the three toolbar buttons
            // are disabled and the message lists the new numbers joined with 、; on failure, the
            // buttons are enabled and each validation message is listed.
            IOperationResult operationResult = BusinessDataServiceHelper.Draft(this.Context, meta.BusinessInfo, lstBillData.ToArray(), null, "");
            if (operationResult.IsSuccess)
            {
                SetButtonEnable(false);
                tipMessage.AppendLine(string.Format("生成采购申请单{0}成功!", string.Join("、", btill.Select(p => p.BillNo).ToList())));
                isSuccessful = true;
            }
            else
            {
                SetButtonEnable(true);
                tipMessage.AppendLine("生成采购申请单失败!");
                foreach (ValidationErrorInfo item in operationResult.ValidationErrors)
                {
                    tipMessage.AppendLine(item.Message);
                }
                isSuccessful = false;
            }
            return isSuccessful;
        }
        #endregion
        /// <summary>
        /// Returns the unit conversion for a material master id through the unit convert service,
        /// whereas UnitConvertQty looks it up by material id.
        /// </summary>
        public UnitConvert getUnitConvert(Context ctx, long lMsterId, long lsourceUnitId, long ldestUnitId)
        {
            IUnitConvertService ucs = IxbeNo.DE.App.ServiceHelper.GetUnitConvertService();
            return ucs.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs()
            {
                MasterId = lMsterId,
                SourceUnitId = lsourceUnitId,
                DestUnitId = ldestUnitId
            });
        }

        /// <summary>
        /// 创建视图对象
        /// </summary>
        /// <param name="cxt"></param>
        /// <param name="TargetFormId"></param>
        /// <returns></returns>
        private IBillView CreateView(Context cxt, string TargetFormId)
        {
            // Builds a bill view for the target form without opening a page. Metadata is loaded,
            // an import bill view is created by reflection from its type name, and the view is
            // initialized with parameters from CreateOpenParameter and the form's service
            // provider.
            FormMetadata meta = MetaDataServiceHelper.Load(cxt, TargetFormId, true) as FormMetadata;
            Form form = meta.BusinessInfo.GetForm();
            Type type = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            IDynamicFormViewService view = (IDynamicFormViewService)Activator.CreateInstance(type);
            BillOpenParameter openParam = CreateOpenParameter(cxt, meta);
            IResourceServiceProvider provider = form.GetFormServiceProvider(false);
            view.Initialize(openParam, provider);
            return view as IBillView;
        }

        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="cxt"></param>
        /// <param name="meta"></param>
        /// <returns></returns>
        private BillOpenParameter CreateOpenParameter(Context cxt, FormMetadata meta)
        {
            // Prepares parameters that open the form as a new bill with no primary key and a fresh
            // page id, and turns off the organization-change confirmation. It then creates the
            // form's plug-ins and runs PreOpenForm on each before returning.
            Form form = meta.BusinessInfo.GetForm();
            BillOpenParameter openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = cxt;
            openParam.ServiceName = form.FormServiceName;
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;
            openParam.Status = OperationStatus.ADDNEW;
            openParam.PkValue = null;
            openParam.CreateFrom = CreateFrom.Default;
            openParam.DefaultBillTypeId = "";
            openParam.DefaultBusinessFlowId = "";
            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);
            List<AbstractDynamicFormPlugIn> plugs = form.CreateFormPlugIns();
            openParam.SetCustomParameter(FormConst.PlugIns, plugs);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(cxt, openParam);
            foreach (var plugIn in plugs)
            {
                plugIn.PreOpenForm(args);
            }
            return openParam;
        }

        /// <summary>
        /// 暂存操作
        /// </summary>
        /// <param name="dyObj"></param>
        /// <param name="meta"></param>
        /// <param name="billName"></param>
        /// <param name="tipMessage"></param>
        /// <returns></returns>
        protected bool DraftOperation(DynamicObject dyObj, FormMetadata meta, string billFormId, string billName, ref StringBuilder tipMessage)
        {
            // Takes one number for billFormId from the numbering service, writes it into the bill,
            // and then draft-saves the bill.
            string billNo = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetBillNo(this.Context, billFormId, 1, null).First().BillNo;//获取编码
            dyObj["BillNo"] = billNo;//为计划单填充编码

            bool isSuccessful = false;
            OperateOption saveOption = OperateOption.Create();
            IOperationResult operationResult = BusinessDataServiceHelper.Draft(this.Context, meta.BusinessInfo, dyObj, saveOption, "Draft");
            // A null result is reported as an unknown failure. Messages are gathered only when the
            // result asks to show them, and true is returned only when it does and the draft
            // succeeded. On failure, each validation error is appended after the summary line.
            if (operationResult == null)//暂存调用有问题
            {
                tipMessage.AppendLine(string.Format("未知原因导致新增{0}暂存失败！", billName));
            }
            else if (operationResult.IsShowMessage)
            {
                StringBuilder tipInfo = new StringBuilder();
                foreach (OperateResult item in operationResult.OperateResult)
                {
                    tipInfo.AppendLine(item.Message);
                }
                if (operationResult.IsSuccess)
                {
                    tipMessage.AppendLine(tipInfo.ToString());
                    isSuccessful = true;
                }
                else
                {
                    tipMessage.AppendLine(string.Format("新增{0}暂存失败！{1}", billName, tipInfo.ToString()));
                    //插入详细错误信息
                    if (operationResult.ValidationErrors != null)
                    {
                        foreach (ValidationErrorInfo item in operationResult.ValidationErrors)
                        {
                            tipMessage.AppendLine(item.Message);
                        }
                    }
                }
            }
            return isSuccessful;
        }
        /// <summary>
        /// 保存操作
        /// </summary>
        /// <param name="dyObj"></param>
        /// <param name="meta"></param>
        /// <param name="tipMessage"></param>
        /// <param name="billName"></param>
        /// <returns></returns>
        protected bool SaveOperation(DynamicObject dyObj, FormMetadata meta, ref StringBuilder tipMessage, string billName)
        {
            // Handles the result the same way as DraftOperation, but runs a full Save and assigns
            // no bill number here.
            bool isSuccessful = false;
            OperateOption saveOption = OperateOption.Create();
            IOperationResult operationResult = BusinessDataServiceHelper.Save(this.Context, meta.BusinessInfo, dyObj, saveOption, "Save");
            if (operationResult == null)//保存调用有问题
            {
                tipMessage.AppendLine(string.Format("未知原因导致新增{0}保存失败！", billName));
            }
            else if (operationResult.IsShowMessage)
            {
                StringBuilder tipInfo = new StringBuilder();
                foreach (OperateResult item in operationResult.OperateResult)
                {
                    tipInfo.AppendLine(item.Message);
                }
                if (operationResult.IsSuccess)
                {
                    tipMessage.AppendLine(tipInfo.ToString());
                    isSuccessful = true;
                }
                else
                {
                    tipMessage.AppendLine(string.Format("新增{0}保存失败！{1}", billName, tipInfo.ToString()));
                    //插入详细错误信息
                    if (operationResult.ValidationErrors != null)
                    {
                        foreach (ValidationErrorInfo item in operationResult.ValidationErrors)
                        {
                            tipMessage.AppendLine(item.Message);
                        }
                    }
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// 清空是两张单据体中数据
        /// </summary>
        private void DeleteEntryData()
        {
            // Clears both grids. Every selection calls this before writing new summary rows, and
            // so does a confirmed organization change.
            if (this.View.Model.GetEntryRowCount(SummaryData) != 0)
            {
                //代码删除此单据体的所有分录数据
                this.View.Model.DeleteEntryData(SummaryData);
            }
            if (this.View.Model.GetEntryRowCount(AssortResult) != 0)
            {
                //代码删除此单据体的所有分录数据
                this.View.Model.DeleteEntryData(AssortResult);
            }
        }

        /// <summary>
        /// Returns true for any material id it is given.
        /// </summary>
        private bool MaterialVaild(long materialId)
        {
            bool isValid = true;
            return isValid;
        }
        #endregion
    }
}
