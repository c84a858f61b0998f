/*
 * Runs a multi-step ordering wizard that plans periodic goods orders for one or more organizations
 * (shops). On step one the user enters order, arrival and next-arrival dates and ticks sales days
 * in a calendar. The calendar is built by CreateDateTreeEntity and ticked by SelectWeek, or filled
 * from a filter popup through GetWhere. GetSelectDate must run first to fill the shared
 * BillShopDay list, which FirstStep then uses to build one estimate row per shop and one sub-row
 * per material with a consumption rate and suggested order quantity. Step two blocks advancing
 * while any shop lacks a positive order quantity. From step three the user generates out-stock or
 * requisition bills, whose ids in FIDList (with Type) let stepping back delete them.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.ServiceHelper.Stock;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("周期性要货")]
    public class CycleApplyGoodsEdit : Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm.AbstractWizardFormPlugIn
    {
        /// <summary>
        /// Keys of the three wizard steps, compared with e.OldWizardStep.Key in WizardStepChanging.
        /// </summary>
        private const string ONEWIZAID = "FWizard1";
        private const string TWOWIZAID = "FWizard2";
        private const string THREEWIZAID = "FWizard3";
        private const string FFINISH = "FFINISH";
        /// <summary>
        /// Ids of the bills created by the last generate button. A non-empty list blocks generating
        /// again, and it is cleared only when stepping back from step three deletes those bills.
        /// </summary>
        private List<long> FIDList = new List<long>();
        /// <summary>
        /// Set to "A" for out-stock bills and "B" for requisition bills when a generate button is
        /// pressed. It is sent with FIDList to the cancel service so the ids are paired with their
        /// bill kind.
        /// </summary>
        private string Type = "A";
        /// <summary>
        /// Shop id mapped to shop name for shops with no sub-row whose RealApplyQty is above zero.
        /// It is rebuilt by isAllShopHaveEstimateInfo and read by the step-two notice and by both
        /// generate buttons.
        /// </summary>
        private Dictionary<long, string> haveNoEstimateInfoShop = new Dictionary<long, string>();

        /// <summary>
        /// Narrows the organization lookup to organizations the user holds permission on. The IN
        /// clause is joined with AND when a filter already exists, so both conditions apply.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {

            base.BeforeF7Select(e);
            if (e.FieldKey.ToUpperInvariant() == "FORGANIZATION")
            {
                // Permission is checked against the parent view's form id, not against this
                // wizard's own form.
                List<long> orgIds = GetPermissionOrg(this.View.ParentFormView.BillBusinessInfo.GetForm().Id);
                if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    // Without this joiner the appended IN clause would run straight into the
                    // existing filter text.
                    e.ListFilterParameter.Filter += " AND ";
                }
                e.ListFilterParameter.Filter += String.Format(" FORGID IN ({0})", string.Join(",", orgIds));
            }

            return;
        }

        /// <summary>
        /// Dispatches the wizard's buttons by key. Keys are upper-cased first, so GetWhere can
        /// invoke this with mixed-case keys. Setting e.Cancel together with an error message stops
        /// the action.
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            switch (e.Key.ToUpperInvariant())
            {
                case "FREFRESHBUTTON":
                    #region 刷新日历
                    // All three dates must be present before the casts below, which would fail on
                    // a null value.
                    if (this.View.Model.GetValue("FEndDate") == null || this.View.Model.GetValue("FApplyGoodsDate") == null || this.View.Model.GetValue("FStartDate") == null)
                    {

                        this.View.ShowErrMessage("起始、截止、订货日期不能为空");
                        e.Cancel = true;
                        return;
                    }
                    DateTime StartDate = (DateTime)this.View.Model.GetValue("FStartDate");
                    DateTime EndDate;
                    // When FRADIOGROUP is "1" the calendar spans start to end date; for any other
                    // value it covers the start date alone and FEndDate is ignored.
                    if (this.View.Model.GetValue("FRADIOGROUP").ToString() == "1")
                        EndDate = (DateTime)this.View.Model.GetValue("FEndDate");
                    else
                        EndDate = StartDate;
                    DateTime ApplyGoodsDate = (DateTime)this.View.Model.GetValue("FApplyGoodsDate");
                    // Start must be strictly before the order date and not after the end date.
                    // Example: start day 3, end day 5, order day 4 passes; start day 4 with order
                    // day 4 fails.
                    if (StartDate > EndDate || StartDate >= ApplyGoodsDate)
                    {

                        this.View.ShowErrMessage("起始日期必须小于订货日期，且起始日期必须小于或等于截止日期");
                        e.Cancel = true;
                        return;
                    }
                    // Deletes and recreates every calendar row, so earlier checkbox ticks are
                    // gone. GetWhere presses the week button right after this one to tick them
                    // again.
                    CreateDateTreeEntity(StartDate, EndDate);
                    #endregion
                    break;
                case "FSELECTWEEKBUTTON":
                    #region 选择周
                    if (this.View.Model.GetValue("FSelectWeek") == null)
                    {
                        this.View.ShowErrMessage("选择的星期不能为空！");
                        e.Cancel = true;
                        return;
                    }
                    SelectWeek();
                    #endregion
                    break;
                case "FOUTSTOCKLINK":
                    #region 生成配送出库单
                    // Only one batch of bills may exist at a time. The list empties only after a
                    // successful delete on stepping back from step three.
                    if (FIDList.Count() > 0)
                    {
                        this.View.ShowErrMessage("已经生成相关单据，不可重复生成！");
                        e.Cancel = true;
                        return;
                    }
                    // Type is set before the permission check, so it already reflects this button
                    // even if creation is then refused.
                    Type = "A";
                    // Requires view permission on SAL_OUTSTOCK for a fixed permission item before
                    // any bill is created.
                    if (!SchemeServiceHelper.IsCanViewValid(this.Context, "SAL_OUTSTOCK", "fce8b1aca2144beeb3c6655eaf78bc34"))
                    {
                        this.View.ShowErrMessage("您没有权限执行生成配送出库单操作！请联系管理员。");
                        e.Cancel = true;
                        return;
                    }
                    // Reads the shop-level estimate rows. Their sub-rows, built by FirstStep and
                    // edited on step two, travel with each row to the service.
                    EntryEntity FEstimateEntity = this.View.BusinessInfo.GetEntryEntity("FEstimateEntity");
                    DynamicObjectCollection DataItems = this.View.Model.GetEntityDataObject(FEstimateEntity);
                    if (DataItems.Count() <= 0)
                    {
                        this.View.ShowErrMessage("没有可生成配送出库单的数据明细！");
                        e.Cancel = true;
                        return;
                    }
                    // Drops the rows of shops listed in haveNoEstimateInfoShop, matched by
                    // EstimateOrgId_id. The Where is lazy, so the filter runs when the service
                    // enumerates it.
                    var dyResult = DataItems.Where(s => !haveNoEstimateInfoShop.Keys.Contains(Convert.ToInt64(s["EstimateOrgId_id"])));
                    // The returned ids of the created bills replace FIDList. The same list drives
                    // the duplicate guard, the list filter below and a later cancel.
                    FIDList = UnitsApplyGoodsServiceHelper.addNewOutStockEntity(this.View.Context, dyResult);
                    if (FIDList.Count() == 0)
                    {
                        this.View.ShowErrMessage("没有成功的配送出库单生成！");
                        e.Cancel = true;
                        return;
                    }
                    Kingdee.BOS.Core.List.ListShowParameter listParameter = new Kingdee.BOS.Core.List.ListShowParameter();
                    listParameter.FormId = "SAL_OUTSTOCK";
                    listParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                    listParameter.PageId = Kingdee.BOS.Util.SequentialGuid.NewGuid().ToString();
                    // The list opens in a new main tab filtered to exactly the created ids. Org
                    // isolation is turned off for this list.
                    listParameter.ListFilterParameter.Filter = string.Format("Fid IN ({0})", string.Join(",", FIDList));
                    listParameter.IsIsolationOrg = false;
                    this.View.ShowForm(listParameter);
                    #endregion
                    break;
                case "FAPPLYLINK":
                    #region 生成门店申请单
                    // Same flow as the out-stock branch, but it creates shop requisition bills of
                    // form DE_SCMS_ApplyGools and records Type "B".
                    if (FIDList.Count() > 0)
                    {
                        this.View.ShowErrMessage("已经生成相关单据，不可重复生成！");
                        e.Cancel = true;
                        return;
                    }
                    Type = "B";
                    if (!SchemeServiceHelper.IsCanViewValid(this.Context, "DE_SCMS_ApplyGools", "fce8b1aca2144beeb3c6655eaf78bc34"))
                    {
                        this.View.ShowErrMessage("您没有权限执行生成门店要货申请单操作！请联系管理员。");
                        e.Cancel = true;
                        return;
                    }
                    EntryEntity DFEstimateEntity = this.View.BusinessInfo.GetEntryEntity("FEstimateEntity");
                    DynamicObjectCollection DataApplyItems = this.View.Model.GetEntityDataObject(DFEstimateEntity);
                    if (DataApplyItems.Count() <= 0)
                    {
                        this.View.ShowErrMessage("没有可生成门店要货申请单的数据明细！");
                        e.Cancel = true;
                        return;
                    }
                    var dynApplyResult = DataApplyItems.Where(s => !haveNoEstimateInfoShop.Keys.Contains(Convert.ToInt64(s["EstimateOrgId_id"])));
                    FIDList = UnitsApplyGoodsServiceHelper.addNewApplyEntity(this.View.Context, dynApplyResult);
                    if (FIDList.Count() == 0)
                    {
                        this.View.ShowErrMessage("没有成功的配送出库单生成！");
                        e.Cancel = true;
                        return;
                    }
                    Kingdee.BOS.Core.List.ListShowParameter listApplyParameter = new Kingdee.BOS.Core.List.ListShowParameter();
                    listApplyParameter.FormId = "DE_SCMS_ApplyGools";
                    listApplyParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                    listApplyParameter.PageId = Kingdee.BOS.Util.SequentialGuid.NewGuid().ToString();
                    listApplyParameter.ListFilterParameter.Filter = string.Format("Fid IN ({0})", string.Join(",", FIDList));
                    listApplyParameter.IsIsolationOrg = false;
                    this.View.ShowForm(listApplyParameter);
                    #endregion
                    break;
                case "FSCHEMESELECT":
                    #region 选择方案
                    // The popup's result is applied asynchronously in the showFilterForm callback,
                    // not before this method returns.
                    showFilterForm();
                    #endregion
                    break;

            }
        }

        /// <summary>
        /// Validates the step being left, and e.Cancel keeps the wizard where it is. Step one and
        /// step two are checked only when moving forward (UpDownEnum 1). Step three acts only when
        /// moving back (UpDownEnum 2).
        /// </summary>
        public override void WizardStepChanging(WizardStepChangingEventArgs e)
        {
            // The first transition has no old step, so there is nothing to validate.
            if (e.OldWizardStep == null) return;
            switch (e.OldWizardStep.Key)
            {
                case ONEWIZAID:
                    //下一步
                    if (e.UpDownEnum == 1)
                    {
                        object applyDate = this.View.Model.GetValue("FApplyGoodsDate");
                        object arriveDate = this.View.Model.GetValue("FArrivalGoodsDate");
                        object nextArriveDate = this.View.Model.GetValue("FNextArrivalGoodsDate");
                        // FOrganization is multi-select, so its value is the collection of chosen
                        // organization rows.
                        DynamicObjectCollection organization = this.View.Model.GetValue("FOrganization") as DynamicObjectCollection;
                        if (organization.Count() <= 0)
                        {
                            this.View.ShowErrMessage("请选择组织！");
                            e.Cancel = true;
                            return;
                        }
                        if (applyDate == null || arriveDate == null || nextArriveDate == null)
                        {
                            this.View.ShowErrMessage("请选择订货、到货、下次到货日期！");
                            e.Cancel = true;
                            return;
                        }
                        // Round-tripping through the short date text drops the time of day, so two
                        // values on the same day compare as equal.
                        DateTime date1 = Convert.ToDateTime(((DateTime)applyDate).ToShortDateString());
                        DateTime date2 = Convert.ToDateTime(((DateTime)arriveDate).ToShortDateString());
                        DateTime date3 = Convert.ToDateTime(((DateTime)nextArriveDate).ToShortDateString());
                        // Requires order ≤ arrival ≤ next arrival, with equal days allowed.
                        // Example: order day 1, arrival day 2, next arrival day 2 passes; arrival
                        // day 3 with next arrival day 2 fails.
                        if (date1 > date2 || date2 > date3)
                        {
                            this.View.ShowErrMessage("下次到货日期必须不小于到货日期,到货日期必须不小于订货日期！");
                            e.Cancel = true;
                            return;
                        }
                        // Besides validating, this fills BillShopDay, which FirstStep reads, so it
                        // must run before FirstStep.
                        if (GetSelectDate() == false)
                        {
                            this.View.ShowErrMessage("请选择销售日期！");
                            e.Cancel = true;
                            return;
                        }
                        // Receives the time-stripped dates and rebuilds the estimate entry and all
                        // its sub-entries from scratch.
                        FirstStep(date1, date2, date3);
                        // When FirstStep found no sales data it leaves the entry empty after its
                        // own notice, so the wizard stays on step one without a second message.
                        if (this.View.Model.GetEntryRowCount("FEstimateEntity") <= 0)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    break;
                case TWOWIZAID:
                    // The check runs only when moving forward because of short-circuit evaluation.
                    // It refills haveNoEstimateInfoShop, whose names the notice joins with commas.
                    if (e.UpDownEnum == 1 && !isAllShopHaveEstimateInfo())
                    {
                        this.View.ShowMessage(string.Format("组织{0}没有预估订货量不为零的预估明细数据，请确认！", string.Join(",", haveNoEstimateInfoShop.Values)), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    break;
                case THREEWIZAID:
                    //上一步时撤销删除
                    if (e.UpDownEnum == 2 && FIDList.Count() > 0)
                    {
                        // On success the ids are forgotten so a new batch can be generated. On
                        // failure FIDList is kept, which keeps blocking regeneration. The step
                        // change itself is not cancelled in either case.
                        if (CancelSecondStep())
                        {
                            FIDList.Clear();
                            this.View.ShowMessage("已删除原先生成的单据信息！", MessageBoxType.Notice);
                        }
                        else
                        {
                            this.View.ShowMessage("生成的单据存在已审核单据，无法删除！", MessageBoxType.Notice);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps the header totals in step with the food-detail rows when rows are deleted or
        /// copied. Deleting subtracts the selected rows' FHistorySaleAMT from FHistoryAvgAMT and
        /// copying adds it. FEstimateAMT is then recomputed as the new total times FCoefficient.
        /// </summary>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbDelEntry":
                    #region	删除配货单据明细
                    EntryEntity DFoodentry = this.View.BusinessInfo.GetEntryEntity("FFoodDetailEntity");
                    // Selected indexes are sorted ascending, so the first is the smallest. An
                    // empty selection or a negative first index means there is nothing to act on.
                    var delrows = this.View.GetControl<EntryGrid>(DFoodentry.Key).GetSelectedRows().OrderBy(i => i).ToList();
                    if (delrows.Count <= 0 || delrows.FirstOrDefault() < 0)
                        return;
                    var Datas = this.View.Model.GetEntityDataObject(DFoodentry);
                    decimal allAmount = Convert.ToDecimal(this.View.Model.GetValue("FHistoryAvgAMT"));
                    decimal bak = 0;
                    foreach (var item in delrows)
                    {
                        bak += Convert.ToDecimal(Datas[item]["FHistorySaleAMT"]);
                    }
                    // Example: total 1000, deleting rows worth 200 and 50 leaves 750, and with
                    // FCoefficient 1.2 FEstimateAMT becomes 900.
                    allAmount -= bak;
                    this.View.Model.SetValue("FHistoryAvgAMT", allAmount);
                    this.View.Model.SetValue("FEstimateAMT", allAmount * Convert.ToDecimal(this.View.Model.GetValue("FCoefficient")));
                    #endregion
                    break;
                case "tbCopyEntry":
                    #region 配货单据明细复制行
                    EntryEntity DopyFoodentry = this.View.BusinessInfo.GetEntryEntity("FFoodDetailEntity");
                    var copyrows = this.View.GetControl<EntryGrid>(DopyFoodentry.Key).GetSelectedRows().OrderBy(i => i).ToList();
                    if (copyrows.Count <= 0 || copyrows.FirstOrDefault() < 0)
                        return;
                    var CopyDatas = this.View.Model.GetEntityDataObject(DopyFoodentry);
                    decimal allAmount2 = Convert.ToDecimal(this.View.Model.GetValue("FHistoryAvgAMT"));
                    decimal bak2 = 0;
                    foreach (var item in copyrows)
                    {
                        bak2 += Convert.ToDecimal(CopyDatas[item]["FHistorySaleAMT"]);
                    }
                    // Example: total 1000, copying a row worth 200 gives 1200, because the copy
                    // adds that row's amount a second time.
                    allAmount2 += bak2;
                    this.View.Model.SetValue("FHistoryAvgAMT", allAmount2);
                    this.View.Model.SetValue("FEstimateAMT", allAmount2 * Convert.ToDecimal(this.View.Model.GetValue("FCoefficient")));
                    #endregion
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// After either rounding button, each detail row's estimated quantity is rounded half away
        /// from zero and repriced. FEstimateAMT becomes the sum of the new amounts, and
        /// FCoefficient becomes that sum over FHistoryAvgAMT.
        /// </summary>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbIntQTY"://取整
                case "tbIntergeQTY":
                    Entity Dentry = this.View.Model.BillBusinessInfo.GetEntity("FFoodDetailEntity");
                    var Datas = this.View.Model.GetEntityDataObject(Dentry);
                    decimal allAmount = 0m;
                    decimal coefficient = 0m;
                    // price is declared outside the loop and starts at 0. A row whose history and
                    // estimate quantities are both zero keeps the price of the row before it.
                    decimal price = new decimal(0);
                    foreach (DynamicObject dy in Datas)
                    {
                        if (Convert.ToDecimal(dy["FHistorySaleQTY"]) != 0)
                        {
                            // Unit price comes from history when possible. Example: amount 120
                            // over quantity 40 gives 3.
                            price = Convert.ToDecimal(dy["FHistorySaleAMT"]) / Convert.ToDecimal(dy["FHistorySaleQTY"]);
                        }
                        else if (Convert.ToDecimal(dy["FEstimateSaleQTY"]) != 0)
                        {
                            // Falls back to the row's own estimate ratio when no history quantity
                            // exists.
                            price = Convert.ToDecimal(dy["FEstimateSaleAMT"]) / Convert.ToDecimal(dy["FEstimateSaleQTY"]);

                        }

                        //取整四舍五入
                        dy["FEstimateSaleQTY"] = Math.Round(Convert.ToDecimal(dy["FEstimateSaleQTY"]), 0, MidpointRounding.AwayFromZero);

                        // Example: estimate 12.5 rounds to 13, and at price 3 the amount becomes
                        // 39.
                        dy["FEstimateSaleAMT"] = Convert.ToDecimal(dy["FEstimateSaleQTY"]) * price;
                        allAmount += Convert.ToDecimal(dy["FEstimateSaleAMT"]);
                    }
                    // A zero history total gives coefficient 1 instead of dividing by zero.
                    // Example: new total 1100 over history 1000 gives 1.1.
                    if (Convert.ToDecimal(this.View.Model.GetValue("FHistoryAvgAMT")) != 0)
                    {
                        coefficient = allAmount / Convert.ToDecimal(this.View.Model.GetValue("FHistoryAvgAMT"));
                    }
                    else
                        coefficient = 1;
                    this.View.Model.SetValue("FEstimateAMT", allAmount);
                    this.View.Model.SetValue("FCoefficient", coefficient);
                    // The rows were changed directly on their data objects, so the grid needs an
                    // explicit refresh.
                    this.View.UpdateView("FFoodDetailEntity");
                    break;
                default:
                    break;
            }
        }
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DateTime sysdt = TimeServiceHelper.GetSystemDateTime(this.Context);
            // Both the use organization and the organization selection start as the current
            // organization.
            this.View.Model.SetValue("FUseOrgId", this.View.Context.CurrentOrganizationInfo.ID);
            this.View.Model.SetValue("FOrganization", this.View.Context.CurrentOrganizationInfo.ID);

        }
        /// <summary>
        /// Rejects an order date earlier than today by the local clock. Cancelling keeps the
        /// field's previous value.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            //订货日期应大于当前日期
            string str = e.Key.ToUpper();
            if (str != null && str == "FAPPLYGOODSDATE" && e.Value != null)
            {
                // The new value is parsed from its text form. Its time of day is kept, so any time
                // today passes the comparison against Now.Date.
                DateTime applydate = DateTime.Parse(e.Value.ToString());
                if (applydate < System.DateTime.Now.Date)
                {
                    e.Cancel = true;
                    this.View.ShowErrMessage("订货日期需大于或等于当前日期！");
                    return;
                }
            }
            base.BeforeUpdateValue(e);
        }

        /// <summary>
        /// Recalculates a sub-row's quantities when its parameters change, and fills stock figures
        /// when a material is picked on a sub-row.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                //持续流护栏参数和安全库存变更时，应同步计算预估订货量
                case "FSAFEPARAM":
                case "FSAFESTOCKQTY":
                    {
                        // Turnover comes from the currently focused shop row, while the other
                        // inputs are read from the changed sub-row e.Row.
                        int rowIndex = this.Model.GetEntryCurrentRowIndex("FEstimateEntity");
                        decimal estimateAmount = Convert.ToDecimal(this.View.Model.GetValue("FEstimateAmount", rowIndex));//预估营业额
                        decimal safeParam = Convert.ToDecimal(this.View.Model.GetValue("FSafeParam", e.Row));//持续系数
                        decimal historyQty = Convert.ToDecimal(this.View.Model.GetValue("FHistoryQty", e.Row));//历史消耗量
                        decimal InWayQty = Convert.ToDecimal(this.View.Model.GetValue("FInWayQty", e.Row));//在途量
                        decimal safeStockQty = Convert.ToDecimal(this.View.Model.GetValue("FSafeStockQty", e.Row));//安全库存
                        decimal invStockQty = Convert.ToDecimal(this.View.Model.GetValue("FInvStockQty", e.Row));//门店可用库存
                        // Example: consumption 5 per ten thousand, turnover 20000 and factor 1
                        // give 5 × 20000 × 1 / 10000 = 10. The order quantity is then 10 + safety
                        // stock 2 − in transit 3 − available 4 = 5.
                        decimal estimateQty = historyQty * estimateAmount * safeParam / 10000; //预估需求量
                        decimal applyQty = estimateQty + safeStockQty - InWayQty - invStockQty;//预估订货量
                        DynamicObject DYEstimateMaterial = this.View.Model.GetValue("FMaterialId", e.Row) as DynamicObject;
                        // The quantity passes through setToMinPoQTY for the row's material and is
                        // then rounded up to a whole number, so 4.2 becomes 5.
                        applyQty = SchemeServiceHelper.setToMinPoQTY(this.Context, applyQty, DYEstimateMaterial);
                        applyQty = Math.Ceiling(applyQty);

                        // Writing these two fields does not re-enter this case, which handles only
                        // FSAFEPARAM and FSAFESTOCKQTY.
                        this.View.Model.SetValue("FEstimateQty", estimateQty, e.Row);
                        this.View.Model.SetValue("FRealApplyQty", applyQty, e.Row);
                        break;
                    }
                case "FMATERIALID":
                    // An empty new value leaves the row's stock figures untouched.
                    if (!ObjectUtils.IsNullOrEmpty(e.NewValue))
                    {
                        int rowId = this.View.Model.GetEntryCurrentRowIndex("FEstimateEntity");
                        // The organization and date for the lookups come from the currently
                        // focused shop row's FEstimateOrgId and FApplyDate.
                        long orgId = Convert.ToInt64((this.View.Model.GetValue("FEstimateOrgId", rowId) as DynamicObject)["Id"]);//组织
                        long materialId = Convert.ToInt64(e.NewValue);//物料
                        DateTime Date = Convert.ToDateTime(this.View.Model.GetValue("FApplyDate", rowId));
                        //取在途量
                        Dictionary<long, decimal> resultData = GetStockQtyServiceHelper.GetInwayQty(this.Context, orgId, Date, new List<long>() { materialId });
                        // A material missing from the returned map gets an in-transit quantity of
                        // 0.
                        decimal InWayQty = 0; if (resultData.ContainsKey(materialId)) { InWayQty = resultData[materialId]; }
                        //持续系数，默认取上一行
                        decimal safeParam = 1;
                        // The first sub-row defaults the factor to 1, and later rows copy the row
                        // above.
                        if (e.Row > 0)
                        {
                            safeParam = Convert.ToDecimal(this.View.Model.GetValue("FSafeParam", e.Row - 1));
                        }
                        //取可用库存
                        decimal invStockQty = GetStockQtyServiceHelper.GetStockQty(this.Context, orgId, materialId);
                        this.View.Model.SetValue("FSafeParam", safeParam, e.Row);
                        this.View.Model.SetValue("FInWayQty", InWayQty, e.Row);
                        this.View.Model.SetValue("FInvStockQty", invStockQty, e.Row);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The scheduling check applies only when the current organization's F_JALMEREN_ZqyhCb
        /// parameter reads "true". When it applies, Next is disabled unless today is scheduled, and
        /// enabled otherwise.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            ICommonService CmSvc = ServiceFactory.GetLocalService<ICommonService>();
            // The profile value is turned into text and compared with "true" ignoring case.
            string FZqyhcb = CmSvc.GetSystemProfile(Context, Context.CurrentOrganizationInfo.ID, "JALMEREN_PSLX_SystemParameter", "F_JALMEREN_ZqyhCb", false).ToString();
            if (!StringUtils.EqualsIgnoreCase(FZqyhcb, "true"))
            {
                return;
            }
            if (CheckMddhTimeControl())
            {
                this.View.ShowErrMessage("未到订货时间，不可订货!", "", MessageBoxType.Advise);
                this.View.GetControl("FNext").Enabled = false;
                return;
            }
            else
            {
                this.View.GetControl("FNext").Enabled = true;
            }

        }

        #region 校验功能
        /// <summary>
        /// Returns true when T_CD_OrderScheduling has no row for the current organization on the
        /// user's current date, meaning ordering is not scheduled today.
        /// </summary>
        private bool CheckMddhTimeControl()
        {
            bool notScheduled = false;
            // Only the count matters; a count of zero is the "not scheduled" case.
            string sql = "select count(*) from T_CD_OrderScheduling where forgid=@FORGID and fdate=@FDATE";
            SqlParam[] sqlParams = new SqlParam[]
            {
                new SqlParam("@FORGID", KDDbType.Int64, Context.CurrentOrganizationInfo.ID),
                new SqlParam("@FDATE", KDDbType.DateTime, TimeServiceHelper.GetUserDateTime(Context).Date)
            };
            int quantity = DBUtils.ExecuteScalar<int>(this.Context, sql, 0, sqlParams);
            if (quantity == 0)
            {
                notScheduled = true;
            }
            return notScheduled;
        }
        #endregion

        #region 生成日历
        /// <summary>
        /// Rebuilds FDateEntity with one row per day from StartTime to EndTime inclusive.
        /// FSHOPMONTH is written only on the first row of each month, so the month label appears
        /// once per group. Example: the last two days of one month plus the first two of the next
        /// give 4 rows, with labels on rows one and three.
        /// </summary>
        public void CreateDateTreeEntity(DateTime StartTime, DateTime EndTime)
        {
            // TimeSpan.Days counts whole days only. With equal times of day, start day 1 and end
            // day 3 give 2, and the loop makes 3 rows.
            TimeSpan days = EndTime - StartTime;
            string lastmonth = "";
            this.View.Model.DeleteEntryData("FDateEntity");
            // Ordered by DayOfWeek, where Sunday is 0. SelectWeek later matches rows by these same
            // names.
            string[] datemap = new string[] { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
            for (int i = 0; i <= days.Days; i++)
            {
                this.View.Model.CreateNewEntryRow("FDateEntity");
                // The 'y' format gives the culture's year-month text, used both as the label and
                // to detect a change of month.
                if (lastmonth != StartTime.GetDateTimeFormats('y')[0].ToString())
                {
                    this.View.Model.SetValue("FSHOPMONTH", StartTime.GetDateTimeFormats('y')[0].ToString(), i);
                    lastmonth = StartTime.GetDateTimeFormats('y')[0].ToString();
                }
                // The date is stored as culture-formatted text. GetSelectDate later copies that
                // text unchanged into BillShopDay.
                this.View.Model.SetValue("FSHOPDATE", StartTime.ToString(), i);
                this.View.Model.SetValue("FSHOPWEEKCN", datemap[(int)StartTime.DayOfWeek], i);
                StartTime = StartTime.AddDays(1);
            }
            this.View.UpdateView("FDateEntity");
        }

        #endregion

        #region 获取销售日期
        /// <summary>
        /// Rebuilds BillShopDay from the SHOPDATE text of every checked calendar row, and returns
        /// false when none is checked.
        /// </summary>
        public bool GetSelectDate()
        {
            BillShopDay.Clear();
            DynamicObjectCollection DataItems = this.View.Model.DataObject["DateEntity"] as DynamicObjectCollection;
            for (int i = 0; i < DataItems.Count; i++)
            {
                // The checkbox value is compared through its lower-case text "true".
                if (DataItems[i]["DateCheckBox"].ToString().ToLowerInvariant() == "true")
                {
                    BillShopDay.Add(DataItems[i]["SHOPDATE"].ToString());
                }
            }
            //没有销售日期，返回false
            if (BillShopDay.Count == 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 第一步逻辑
        /// <summary>
        /// Builds the step-two data. It creates one estimate row per shop returned by the turnover
        /// query, then one sub-row per material from GetEstimateMaterial with its consumption rate
        /// and order quantities. The unrounded rate is also recorded in T_DE_TENTHOUSANDQTY for
        /// each shop, material master and calendar range not yet stored.
        /// </summary>
        public void FirstStep(DateTime ApplyGoodsDate, DateTime ArrivalGoodsDate, DateTime NextArrivalGoodsDate)
        {
            #region 获取预估营业额
            DynamicObjectCollection organization = this.View.Model.DataObject["FOrganization"] as DynamicObjectCollection;
            DynamicObjectCollection MaterialGroup = this.View.Model.DataObject["materialgroup"] as DynamicObjectCollection;
            List<long> MaterialGroupIds = new List<long>();
            // With no material group chosen, MaterialGroupIds stays an empty list and is passed to
            // GetEstimateMaterial as is.
            if (!ObjectUtils.IsNullOrEmpty(MaterialGroup))
            {
                MaterialGroupIds = MaterialGroup.Select(s => Convert.ToInt64(s["materialgroup_id"])).Distinct().ToList();
            }
            // Totals are requested from the order date through the next arrival date, limited to
            // the checked days in BillShopDay.
            DynamicObjectCollection dyEstimateAmount = UnitsApplyGoodsServiceHelper.GetEstimateAmount(this.View.Context, ApplyGoodsDate, NextArrivalGoodsDate, BillShopDay, organization);
            #endregion
            #region 判断预估序时簿是否为空
            // An empty result clears the estimate entry, and WizardStepChanging then keeps the
            // user on step one.
            if (dyEstimateAmount.Count() <= 0)
            {
                this.View.Model.DeleteEntryData("FEstimateEntity");
                this.View.UpdateView("FEstimateEntity");
                this.View.ShowMessage("所选择组织对应时间内无可展开成本卡物料的销售数据！", MessageBoxType.Notice);
                return;
            }
            #endregion
            #region 保存条件
            // These header dates are reread with their time part, unlike the stripped parameters,
            // and stamped onto every shop row.
            DateTime fApplyGoodsDate = (DateTime)this.View.Model.GetValue("FApplyGoodsDate");
            DateTime fArrivalGoodsDate = (DateTime)this.View.Model.GetValue("FArrivalGoodsDate");
            this.View.Model.DeleteEntryData("FEstimateEntity");
            List<string> errorShopNameList = new List<string>();
            #endregion
            #region 主界面显示预估营业额
            int index = 0;
            //单据体一行显示一个门店ID，所有日期销售额总和，需求总量
            foreach (DynamicObject dy in dyEstimateAmount)
            {
                var stockShopName = (dy["FName"]).ToString();
                var usedTomalamt = Convert.ToDecimal(dy["usedTomalamt"]);//历史营业额
                var estimateTomalamt = Convert.ToDecimal(dy["estimateTomalamt"]);//预估营业额
                // A shop with non-positive historical or estimated turnover still gets a row, but
                // it is named in the closing notice and gets no material sub-rows.
                if (usedTomalamt <= 0 || estimateTomalamt <= 0)
                    errorShopNameList.Add(stockShopName);
                this.View.Model.CreateNewEntryRow("FEstimateEntity");
                // index matches the new row because the entry was emptied just before the loop.
                this.View.Model.SetValue("FEstimateOrgId", Convert.ToInt64(dy["FSHOPID"]), index);
                this.View.Model.SetValue("FApplyDate", fApplyGoodsDate, index);
                this.View.Model.SetValue("FOutDate", fArrivalGoodsDate, index);

                this.View.Model.SetValue("FHistoryAmount", usedTomalamt, index);//历史营业额
                this.View.Model.SetValue("FEstimateAmount", estimateTomalamt, index);//预估营业额
                index++;
            }
            this.View.UpdateView("FEstimateEntity");
            #endregion


            #region 准备数据
            // The calendar start and end from the header key the records written to
            // T_DE_TENTHOUSANDQTY.
            DateTime date1 = (DateTime)this.View.Model.GetValue("FStartDate");
            DateTime date2 = (DateTime)this.View.Model.GetValue("FEndDate");

            //主界面
            EntryEntity fEstimateEntity = this.View.BusinessInfo.GetEntryEntity("FEstimateEntity");
            var fEstimateEntityDos = this.View.Model.GetEntityDataObject(fEstimateEntity);

            //子界面的数据包
            SubEntryEntity fEstimateSubEntity = this.View.BusinessInfo.GetEntryEntity("FEstimateSubEntity") as SubEntryEntity;
            this.View.Model.DeleteEntryData("FEstimateSubEntity");
            List<SqlObject> insertSqlList = new List<SqlObject>();

            var svc = ServiceFactory.GetLocalService<ICommonService>();
            //各门店预估营业额
            List<long> shopList = dyEstimateAmount.Select(p => Convert.ToInt64(p["FSHOPID"])).ToList();
            // Period totals run from the order date to the next arrival date, and the second call
            // covers the order date alone. Both maps are keyed by shop id text, matching
            // EstimateOrgId_id.ToString() below.
            Dictionary<string, decimal> dicEstimateAmount = UnitsApplyGoodsServiceHelper.GetEstimateAmountInfo(this.View.Context, shopList, ApplyGoodsDate, NextArrivalGoodsDate);
            Dictionary<string, decimal> dicEstimateAmountCurrentDay = UnitsApplyGoodsServiceHelper.GetEstimateAmountInfo(this.View.Context, shopList, ApplyGoodsDate, ApplyGoodsDate);

            //遍历门店，开始写逻辑循环
            foreach (DynamicObject fDate in fEstimateEntityDos)
            {
                var fShopId = fDate["EstimateOrgId_id"].ToString();//门店ID

                var fhistoryAmount = Convert.ToDecimal(fDate["HistoryAmount"]);//历史营业额
                var festimateAmount = Convert.ToDecimal(fDate["EstimateAmount"]);//预估营业额

                // Rows flagged above are skipped here, which leaves their sub-entry empty.
                if (fhistoryAmount <= 0 || festimateAmount <= 0)
                    continue;

                //销售日期list    
                DynamicObjectCollection fDetailCol = UnitsApplyGoodsServiceHelper.GetEstimateMaterial(this.View.Context, BillShopDay, fShopId, ApplyGoodsDate, ArrivalGoodsDate, MaterialGroupIds); //查询BillShopDay期间的历史消耗清单
                decimal fhistoryAmount2 = dicEstimateAmount[fShopId];

                // Per-shop parameter FApplyGoodsShceme. When it reads "true", the order day's own
                // expected consumption feeds the stock estimate below.
                string applyGoodsScheme = svc.GetSystemProfile(this.View.Context, Convert.ToInt64(fShopId), "DE_CD_SystemParameter", "FApplyGoodsShceme", false).ToString();
                decimal fhistoryAmount3 = new decimal(0);
                if (StringUtils.EqualsIgnoreCase(applyGoodsScheme, "true"))
                {
                    fhistoryAmount3 = dicEstimateAmountCurrentDay[fShopId];
                }

                // Materials the service reports as new for this shop are handled apart.
                // notSaleOutList is fetched only when at least one such material exists.
                DynamicObjectCollection newMaterialObjs = UnitsApplyGoodsServiceHelper.GetNewMaterialInfo(this.View.Context, BillShopDay, fShopId);
                List<long> newMaterialIds = new List<long>();
                DynamicObjectCollection notSaleOutList = null;
                if (newMaterialObjs.Count() != 0)
                {
                    //对应的新添加物料
                    newMaterialIds = newMaterialObjs.Select(o => Convert.ToInt64(o["FMATERIALID"])).Distinct().ToList();

                    //对应的新添加物料对应的历史销售量
                    notSaleOutList = UnitsApplyGoodsServiceHelper.GetHistoryDayAmount(this.View.Context, BillShopDay, fShopId);
                }
                // This shop row's sub-entry collection. Rows are created into it by index and then
                // filled directly as data fields.
                DynamicObjectCollection entryCollection = fEstimateSubEntity.DynamicProperty.GetValue(fDate) as DynamicObjectCollection;
                int row = 0;//作为明细序号

                foreach (DynamicObject subFDetail in fDetailCol)
                {

                    long materialId = Convert.ToInt64(subFDetail["FMATERIALID"]);
                    DynamicObject fMaterialId = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FMaterialId", materialId.ToString(), this.View.BusinessInfo);
                    // The base unit is taken from the first MaterialBase row and the stock unit
                    // from the first MaterialStock row. Conversions are built in both directions
                    // between the two.
                    long FBaseUnitId = Convert.ToInt64((fMaterialId["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);
                    //库存单位
                    long Units = Convert.ToInt64((fMaterialId["MaterialStock"] as DynamicObjectCollection)[0]["StoreUnitId_id"]);
                    DynamicObject FBaseUnitId_TXT = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FBaseUnitId", FBaseUnitId.ToString(), this.View.BusinessInfo);
                    DynamicObject Units_TXT = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FUnitId", Units.ToString(), this.View.BusinessInfo);
                    long m_MsterId = Convert.ToInt64(fMaterialId["MsterId"]);
                    UnitConvert ConvertBaseToSale = UnitsApplyGoodsServiceHelper.getUnitConvert(this.Context, m_MsterId, FBaseUnitId, Units);
                    UnitConvert ConvertSaleToBase = UnitsApplyGoodsServiceHelper.getUnitConvert(this.Context, m_MsterId, Units, FBaseUnitId);
                    decimal baseqty = Convert.ToDecimal(subFDetail["baseqty"]);
                    decimal inwaybaseQty = Convert.ToDecimal(subFDetail["inwaybaseQty"]);
                    decimal realSafeStockQty = Convert.ToDecimal(subFDetail["FSAFESTOCK"]);
                    decimal stockbaseqty = Convert.ToDecimal(subFDetail["stockbaseqty"]);

                    decimal historyConsumeQty = 0;
                    //判断是不是新品
                    if (newMaterialIds.Contains(materialId))
                    {
                        List<string> listShopDay = newMaterialObjs.Where(o => Convert.ToInt64(o["FMATERIALID"]) == materialId).Select(o => o["haveInfoDay"].ToString()).ToList();
                        var tmpCurrentDay = notSaleOutList.Where(s => listShopDay.Contains(s["BUSINESSDATE"].ToString())).Sum(p => Convert.ToDecimal(p["AMT"]));

                        if (tmpCurrentDay > 0)
                        {
                            historyConsumeQty = baseqty * 10000 / tmpCurrentDay;
                        }
                    }
                    else
                    {
                        // Example: baseqty 40 with historical turnover 80000 gives 40 × 10000 /
                        // 80000 = 5.
                        historyConsumeQty = baseqty * 10000 / fhistoryAmount;//千元消耗量
                    }
                    //31450 历史消耗量 baseqty和工具换算后使用区别
                    decimal fhistoryQty = ConvertBaseToSale.ConvertQty(historyConsumeQty, "");
                    // Expected demand over the period is rate × period turnover / 10000. Example:
                    // 5 × 30000 / 10000 = 15.
                    decimal festimateQty = fhistoryQty * fhistoryAmount2 / 10000;

                    // The factor is the period turnover over the row's EstimateAmount, which is
                    // positive here because of the skip above, so it cannot divide by zero.
                    decimal fsafeParam = fhistoryAmount2 / festimateAmount;
                    //预估库存
                    decimal estimateStockQty = stockbaseqty;
                    // With the scheme on, the stock estimate is the larger of current stock and
                    // the order day's expected use. Example: stock 4, rate 5 and day turnover
                    // 10000 give 5, so 5 is used.
                    if (StringUtils.EqualsIgnoreCase(applyGoodsScheme, "true"))
                    {
                        //当天预估订货量
                        decimal currentDayEstimateQty = historyConsumeQty * fhistoryAmount3 / 10000;
                        if (currentDayEstimateQty > stockbaseqty)
                            estimateStockQty = currentDayEstimateQty;
                    }
                    // Order quantity = demand − (stock estimate + in transit, converted to stock
                    // unit) + safety stock. Example: 15 − (5 + 2) + 3 = 11.
                    decimal feApplyQty = festimateQty - ConvertBaseToSale.ConvertQty((estimateStockQty + inwaybaseQty), "") + realSafeStockQty;
                    //按物料设置:合理库存，最低订货量
                    feApplyQty = SchemeServiceHelper.setToMinPoQTY(this.Context, feApplyQty, fMaterialId);
                    // Rounded up in the stock unit, so 10.2 becomes 11, then converted back to the
                    // base unit for RealApplyBaseQty.
                    feApplyQty = Math.Ceiling(feApplyQty);
                    decimal applyQty = ConvertSaleToBase.ConvertQty(feApplyQty, "");
                    // The row is created before writing, so entryCollection[row] exists. row
                    // counts only this shop's materials.
                    this.Model.CreateNewEntryRow(fDate, fEstimateSubEntity, row);
                    entryCollection[row]["MaterialId_Id"] = materialId;
                    entryCollection[row]["MaterialId"] = fMaterialId;
                    entryCollection[row]["Unitid"] = Units_TXT;
                    entryCollection[row]["Unitid_ID"] = Units;
                    entryCollection[row]["BaseUnitid"] = FBaseUnitId_TXT;
                    entryCollection[row]["BaseUnitid_ID"] = FBaseUnitId;
                    entryCollection[row]["SafeParam"] = fsafeParam;//门店预估营业额/预估营业额
                    entryCollection[row]["HistoryQty"] = fhistoryQty;//获取的基本单位消耗量
                    entryCollection[row]["EstimateQty"] = festimateQty;//基本预估订货量
                    entryCollection[row]["InWayQty"] = ConvertBaseToSale.ConvertQty(inwaybaseQty, "");
                    entryCollection[row]["SafeStockQty"] = realSafeStockQty;
                    entryCollection[row]["InvStockQty"] = ConvertBaseToSale.ConvertQty(stockbaseqty, "");
                    entryCollection[row]["EstimateApplyQty"] = feApplyQty;
                    entryCollection[row]["RealApplyQty"] = feApplyQty;
                    entryCollection[row]["RealApplyBaseQty"] = applyQty;
                    row++;
                    //千元消耗量 记录四舍五入前的千元消耗量
                    string checkSql = "select count(1) from T_DE_TENTHOUSANDQTY where FUSEORGID = @FUSEORGID and FMASTERID = @FMASTERID and FSTARTDATE = @FSTARTDATE and FENDDATE = @FENDDATE ;";
                    // A record is queued only when none exists for this shop, material master,
                    // start and end, so rerunning with the same inputs keeps the first stored
                    // value.
                    SqlParam[] checkParams = new SqlParam[]
                    {
                        new SqlParam("@FUSEORGID", KDDbType.Int64, Convert.ToInt64(fShopId)),
                        new SqlParam("@FMASTERID", KDDbType.Int64, Convert.ToInt64(fMaterialId["MsterId"])),
                        new SqlParam("@FSTARTDATE", KDDbType.DateTime, date1),
                        new SqlParam("@FENDDATE", KDDbType.DateTime, date2)
                    };
                    int quantity = DBUtils.ExecuteScalar<int>(this.View.Context, checkSql, 0, checkParams);
                    if (quantity <= 0)
                    {
                        string insertSql = @" Insert into T_DE_TENTHOUSANDQTY (FUSEORGID,FMASTERID,TENTHOUSANDBASEQTY,FSTARTDATE,FENDDATE) VALUES(@FUSEORGID,@FMASTERID,@FQTY,@FSTARTDATE,@FENDDATE) ";
                        List<SqlParam> insertParams = new List<SqlParam>()
                        {
                            new SqlParam("@FUSEORGID", KDDbType.Int64, Convert.ToInt64(fShopId)),
                            new SqlParam("@FMASTERID", KDDbType.Int64, Convert.ToInt64(fMaterialId["MsterId"])),
                            new SqlParam("@FQTY", KDDbType.Decimal, fhistoryQty),
                            new SqlParam("@FSTARTDATE", KDDbType.DateTime, date1),
                            new SqlParam("@FENDDATE", KDDbType.DateTime, date2)
                        };
                        insertSqlList.Add(new SqlObject(insertSql, insertParams));
                    }
                }
            }
            // Inserts from all shops are collected and run as one batch after the loops.
            if (insertSqlList.Count > 0)
            {
                //执行
                DBUtils.ExecuteBatch(this.View.Context, insertSqlList);
            }
            // Sub-rows were written straight into the data objects, so the grid needs an explicit
            // refresh.
            this.View.UpdateView("FEstimateSubEntity");
            if (errorShopNameList.Count() > 0)
            {
                this.View.ShowMessage(string.Format("组织{0}对应时间内无历史销售数据或未设定预估营业额！", string.Join(",", errorShopNameList)), MessageBoxType.Notice);
            }
            #endregion
        }
        #endregion
        #region 工作日销售额设置按钮
        /// <summary>
        /// FSelectWeek holds comma-separated day numbers 1 to 7, with 1 for Monday and 7 for
        /// Sunday. Every calendar row is first unchecked, then checked if its weekday name matches
        /// a selected number. Example: "1,7" ticks every Monday and Sunday row.
        /// </summary>
        public void SelectWeek()
        {
            string[] selweek = this.View.Model.GetValue("FSelectWeek").ToString().Split(',');
            DynamicObjectCollection DataItems = this.View.Model.DataObject["DateEntity"] as DynamicObjectCollection;
            for (int i = 0; i < DataItems.Count; i++)
            {
                //每一行设置为否，组织好再设置页面上的值
                this.View.Model.SetValue("FDateCheckBox", false, i);
                for (int j = 0; j < selweek.Length; j++)
                {
                    // Maps each stored weekday name to its number, and the inner loop stops at the
                    // first match.
                    if (DataItems[i]["SHOPWEEKCN"].ToString() == "星期一" && selweek[j] == "1" || DataItems[i]["SHOPWEEKCN"].ToString() == "星期二" && selweek[j] == "2" || DataItems[i]["SHOPWEEKCN"].ToString() == "星期三" && selweek[j] == "3" || DataItems[i]["SHOPWEEKCN"].ToString() == "星期四" && selweek[j] == "4" || DataItems[i]["SHOPWEEKCN"].ToString() == "星期五" && selweek[j] == "5" || DataItems[i]["SHOPWEEKCN"].ToString() == "星期六" && selweek[j] == "6" || DataItems[i]["SHOPWEEKCN"].ToString() == "星期日" && selweek[j] == "7")
                    {
                        this.View.Model.SetValue("FDateCheckBox", true, i);
                        break;
                    }
                }

            }
        }
        #endregion

        #region 弹出新的窗体
        /// <summary>
        /// Opens the filter form JALMEREN_CycleApplyGoodsFilter modally as a child of this page.
        /// When it returns a FilterParameter, GetWhere copies its values onto this wizard.
        /// </summary>
        private void showFilterForm()
        {
            var parameter = new DynamicFormShowParameter();
            parameter.FormId = "JALMEREN_CycleApplyGoodsFilter";
            parameter.OpenStyle.ShowType = ShowType.Modal;
            parameter.PageId = SequentialGuid.NewGuid().ToString();
            parameter.ParentPageId = this.View.PageId;
            //弹窗界面的返回逻辑
            this.View.ShowForm(parameter, result =>
            {
                //回写主界面
                if (result.ReturnData != null)
                {
                    FilterParameter arg = result.ReturnData as FilterParameter;
                    GetWhere(arg);
                }
            });
        }
        #endregion

        #region 设置界面的取值
        /// <summary>
        /// Copies organizations, material groups, date mode, dates and weekday selection from the
        /// filter result. It then runs the refresh and week buttons through ButtonClick so the
        /// calendar is rebuilt and ticked.
        /// </summary>
        private void GetWhere(FilterParameter filter)
        {
            DynamicObject dy = filter.CustomFilter;
            String SearchWhere = "";
            SearchWhere = filter.FilterString.Trim();
            DateTime date1 = DateTime.MinValue;
            DateTime date2 = DateTime.MinValue;
            DateTime date3 = DateTime.MinValue;
            DateTime date4 = DateTime.MinValue;
            DateTime date5 = DateTime.MinValue;
            #region 添加门店
            // The organization ids arrive as comma-separated text and are split into a list for
            // the multi-select field.
            string organization = dy["FStockOrgId"].ToString();
            List<string> orglist = organization.Split(',').ToList<string>();
            this.View.Model.SetValue("FOrganization", orglist);

            DynamicObjectCollection FloorObjs = dy["FMaterialGroup"] as DynamicObjectCollection;
            List<long> MaterialGroup = FloorObjs.Select(s => Convert.ToInt64(s["FMaterialGroup_id"])).Distinct().ToList();
            this.View.Model.SetValue("FMaterialGroup", MaterialGroup);
            #endregion
            #region 获得日期
            // Mode 1 shows FEndDate for a range, and any other value hides it, matching the
            // single-day branch of the refresh button.
            int lx = Convert.ToInt16(dy["FRadioGroup"]);
            this.View.Model.SetValue("FRadioGroup", lx);
            if (lx == 1)
            {
                this.View.StyleManager.SetVisible("FEndDate", null, true);
            }
            else
            {
                this.View.StyleManager.SetVisible("FEndDate", null, false);
            }
            // After splitting on single quotes, the piece following one that names a field holds
            // that field's quoted date text. Only the first match per field is kept, because each
            // date must still be MinValue.
            List<string> p0 = SearchWhere.Split('\'').ToList<string>();//以单引号为间隔切割
            for (int i = 0; i < p0.Count; i++)
            {
                if (p0[i].Contains("FApplyDate") && date1 == DateTime.MinValue)
                {
                    date1 = Convert.ToDateTime(p0[i + 1]);
                }
                if (p0[i].Contains("FArrivalDate") && date2 == DateTime.MinValue)
                {
                    date2 = Convert.ToDateTime(p0[i + 1]);
                }
                if (p0[i].Contains("FNextArrivalDate") && date3 == DateTime.MinValue)
                {
                    date3 = Convert.ToDateTime(p0[i + 1]);
                }
                if (p0[i].Contains("FOriginDate") && date4 == DateTime.MinValue)
                {
                    date4 = Convert.ToDateTime(p0[i + 1]);
                }
                if (p0[i].Contains("FSpecifiedDate") && date5 == DateTime.MinValue)
                {
                    date5 = Convert.ToDateTime(p0[i + 1]);
                }
            }


            // Values in the custom filter object override those parsed from the filter string.
            // GetDataByKey yields empty text for a blank or missing value.
            if (GetDataByKey(dy, "FApplyGoodsDate").Trim() != string.Empty)
                date1 = Convert.ToDateTime(GetDataByKey(dy, "FApplyGoodsDate"));

            if (GetDataByKey(dy, "FArrivalGoodsDate").Trim() != string.Empty)
                date2 = Convert.ToDateTime(GetDataByKey(dy, "FArrivalGoodsDate"));

            if (GetDataByKey(dy, "FNextArrivalGoodsDate").Trim() != string.Empty)
                date3 = Convert.ToDateTime(GetDataByKey(dy, "FNextArrivalGoodsDate"));

            if (GetDataByKey(dy, "FStartDate").Trim() != string.Empty)
                date4 = Convert.ToDateTime(GetDataByKey(dy, "FStartDate"));

            if (GetDataByKey(dy, "FEndDate").Trim() != string.Empty)
                date5 = Convert.ToDateTime(GetDataByKey(dy, "FEndDate"));
            // DateTime.MinValue marks a date found by neither route, and such fields are left
            // unchanged.
            if (date1 != DateTime.MinValue)
                this.View.Model.SetValue("FApplyGoodsDate", date1);//订货日期

            if (date2 != DateTime.MinValue)
                this.View.Model.SetValue("FArrivalGoodsDate", date2);//送货日期

            if (date3 != DateTime.MinValue)
                this.View.Model.SetValue("FNextArrivalGoodsDate", date3);//下次到货日期

            if (date4 != DateTime.MinValue)
                this.View.Model.SetValue("FStartDate", date4);//开始日期

            if (date5 != DateTime.MinValue)
                this.View.Model.SetValue("FEndDate", date5);//结束日期
            string week = GetDataByKey(dy, "FSelectWeek").Trim() == string.Empty ? "" : GetDataByKey(dy, "FSelectWeek");
            #endregion
            #region 取值物料集合等

            this.View.Model.SetValue("FOrganization", orglist);
            this.View.Model.SetValue("FMaterialGroup", MaterialGroup);



            this.View.Model.SetValue("FSelectWeek", week);

            // If the refresh validation fails it only shows its error and returns, and the week
            // step below still runs on the existing calendar.
            ButtonClick(new ButtonClickEventArgs("FRefreshButton", ""));

            ButtonClick(new ButtonClickEventArgs("FSelectWeekButton", ""));

            this.View.UpdateView("FDateTreeEntity");
            #endregion
        }
        #endregion
        #region 撤销第二步
        /// <summary>
        /// Sends the created ids as comma-separated text plus Type to the service and returns its
        /// success flag. WizardStepChanging clears FIDList only on true.
        /// </summary>
        public bool CancelSecondStep()
        {
            return UnitsApplyGoodsServiceHelper.CancelGetMaterialEstimate(this.View.Context, string.Join(",", FIDList), Type);
        }
        #endregion
        #region 校验所有门店都有预估订货清单明细
        /// <summary>
        /// Rebuilds haveNoEstimateInfoShop with each shop row whose sub-entry has no row with
        /// RealApplyQty above zero. Returns false if any such shop exists.
        /// </summary>
        private bool isAllShopHaveEstimateInfo()
        {
            haveNoEstimateInfoShop.Clear();
            bool allHaveEstimate = true;
            EntryEntity fEstimateEntity = this.View.BusinessInfo.GetEntryEntity("FEstimateEntity");
            DynamicObjectCollection enEstimateEntityDos = this.View.Model.GetEntityDataObject(fEstimateEntity);
            foreach (DynamicObject date in enEstimateEntityDos)
            {
                DynamicObjectCollection dy = date["EstimateSubEntity"] as DynamicObjectCollection;
                // The Where is lazy and is evaluated by the Count check below.
                IEnumerable<DynamicObject> dyResult = dy.Where(s => Convert.ToDecimal(s["RealApplyQty"]) > 0);
                if (dy == null || dyResult.Count() == 0)
                {
                    haveNoEstimateInfoShop.Add(Convert.ToInt64(date["EstimateOrgId_id"]), ((date["EstimateOrgId"] as DynamicObject)["name"]).ToString());
                    allHaveEstimate = false;
                }
            }
            return allHaveEstimate;
        }
        #endregion
        #region 当前用户组织权限
        /// <summary>
        /// 获取当前用户组织权限
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        protected virtual List<long> GetPermissionOrg(string formId)
        {

            // The form is described by the given id with the parent form's permission flag and
            // subsystem. The service returns the organization ids allowed for a fixed permission
            // item.
            BusinessObject business = new BusinessObject()
            {
                Id = formId,
                PermissionControl = this.View.ParentFormView.BillBusinessInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.Model.SubSytemId
            };
            List<long> hasPermOrgIds = PermissionServiceHelper.GetPermissionOrg(this.Context, business, "6e44119a58cb4a8e86f6c385e14a17ad");

            return hasPermOrgIds;
        }
        #endregion
        #region 公共函数
        /// <summary>
        /// Returns the key's value as text. It returns an empty string when the object or value is
        /// null, when the text is blank, or when reading the key throws.
        /// </summary>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            string result = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    result = dy[key].ToString();
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
        #endregion
        #region	全局变量
        /// <summary>
        /// Checked sales days as SHOPDATE text, filled by GetSelectDate and read by FirstStep for
        /// its queries and its handling of new materials.
        /// </summary>
        List<string> BillShopDay = new List<string>();
        #endregion
    }
}
