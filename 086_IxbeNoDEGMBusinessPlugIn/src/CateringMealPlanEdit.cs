/*
 * Drives the canteen meal-plan bill form. Binding a new bill seeds it from the organisation's
 * approved meal indicator: currency, cost index rows, income index rows and a default weight unit.
 * Changing the catering or reference date validates the date against the meal calendar, then
 * copies the reference day's approved meal plan and canteen business data into the five meal-time
 * entries. Editing a row's meal number, weight or people number derives the other two quantities
 * and then refreshes amounts, staple counts, the income actuals and the cost actual index,
 * recolouring rows that overrun. The handlers share state through orgId, mealIndex, mealPlan,
 * businessData, defaultUintId and the row copied before a delete. Saving rebuilds a per meal-time
 * and department summary; toolbar buttons generate estimate requisitions and food sales lists and
 * export the foods to Excel.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.ServiceHelper.Excel;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Business;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Core;
using IxbeNo.DE.GM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using CommonServiceHelper = IxbeNo.DE.ServiceHelper.CommonServiceHelper;
using ExcelOperation = Kingdee.BOS.ServiceHelper.Excel.ExcelOperation;
using SaveFileType = Kingdee.BOS.ServiceHelper.Excel.SaveFileType;

using System.Text;

namespace IxbeNo.DE.GM.Business.PlugIn
{
    /// <summary>
    /// 报餐单
    /// </summary>
    [Description("食堂网点报餐单表单插件")]
    public class CateringMealPlanEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 报餐指标
        /// </summary>
        DynamicObject mealIndex;
        /// <summary>
        /// 参考报餐单
        /// </summary>
        DynamicObject mealPlan;
        /// <summary>
        /// 组织
        /// </summary>
        long orgId;
        /// <summary>
        /// 分录行
        /// </summary>
        DynamicObject entityRow;
        /// <summary>
        /// 食堂营业
        /// </summary>
        DynamicObject businessData;
        /// <summary>
        /// 默认重量单位ID
        /// </summary>
        int defaultUintId = 0;

        /// <summary>
        /// Hands the open arguments to DECommon.VirifyTCDHTXFeature after the base handling, so
        /// that shared check runs before any of this plugin's binding or data handling takes place
        /// for the form.
        /// </summary>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            DECommon.VirifyTCDHTXFeature(e);
        }

        /// <summary>
        /// 绑定数据完成事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Without an organisation nothing below can run, because the indicator, default unit
            // and business data lookups are all keyed on orgId. orgId is then left at its previous
            // value, which is 0 on a first bind.
            if (View.Model.GetValue("FOrgID") == null)
            {
                return;
            }
            //获取组织
            orgId = Convert.ToInt64((View.Model.GetValue("FOrgID") as DynamicObject)["Id"]);
            // Only a new bill is seeded from the meal indicator. An existing bill keeps its saved
            // index and meal rows and only reloads businessData, which later summary rebuilds use
            // for their reference columns.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                //获取报餐指标
                mealIndex = GetMealIndex(this.Context, orgId);
                // With no approved, enabled indicator for the org, the new bill gets no currency,
                // index rows or default unit. This early return also skips enabling tab-change
                // events at the end of the method.
                if (mealIndex == null)
                {
                    return;
                }
                //币别                
                FillCurrency(mealIndex);
                //透支指标，费用指标
                FillCostIndexEntity(mealIndex);
                //报餐指标，收入指标
                FillIncomeIndexEntity(mealIndex);
                // Org defaults and an exchange-rate lookup are applied only when the indicator
                // supplied no local currency; otherwise the four currency values copied from the
                // indicator stay as they are.
                if (View.Model.GetValue("FLOCALCURRID") == null)
                {
                    //默认本位币、汇率类型
                    SetDefLocalCurrencyAndExchangeType();
                    //设置汇率
                    SetExchangeRate();
                }
                //获取默认的重量单位
                defaultUintId = GetDefaultUnitID(orgId);
                // Zero means the system parameter holds no default weight unit. Row 0 is set in
                // each of the five meal entries here, and rows added later get the unit in
                // AfterCreateNewEntryRow.
                if (defaultUintId != 0)
                {
                    View.Model.SetValue("FBreakFastWeightUnitID", defaultUintId, 0);
                    View.Model.SetValue("FLunchWeightUnitID", defaultUintId, 0);
                    View.Model.SetValue("FDinnerWeightUnitID", defaultUintId, 0);
                    View.Model.SetValue("FMidnightOneWeightUnitID", defaultUintId, 0);
                    View.Model.SetValue("FMidnightTwoWeightUnitID", defaultUintId, 0);
                }
            }
            else
            {
                // For an existing bill only the breakfast profit-rate caption is computed while
                // binding; captions of the other meal tabs are computed when TabItemSelectedChange
                // fires for them.
                SetTotalProfitRate("FBreakFast");
                //食堂营业
                object referDate = View.Model.GetValue("FReferDate");
                // With no saved reference date, the catering date minus seven days is used, the
                // same default CateringDateChanged applies; for example a catering date of the
                // 15th gives a reference date of the 8th.
                if (referDate == null && View.Model.GetValue("FCateringDate") != null)
                {
                    referDate = Convert.ToDateTime(View.Model.GetValue("FCateringDate")).AddDays(-7);
                }
                // When neither date is present businessData stays null, and FillSumMealEntity then
                // leaves the summary's reference amount and reference diners columns empty.
                if (referDate != null)
                {
                    businessData = GetBusinessData(Context, orgId, Convert.ToDateTime(referDate));
                }
            }
            // Tab-change events must be switched on for TabItemSelectedChange to run, which
            // refreshes the profit caption of the selected meal and rebuilds the summary tab.
            TabControl tabControl = View.GetControl<TabControl>("FTabMeal");
            tabControl.SetFireSelChanged(true);
        }
        /// <summary>
        /// 新增行后触发的事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            // defaultUintId is only assigned while binding a new bill, so rows added to an
            // existing bill, or when the org has no default parameter, receive no default weight
            // unit.
            if (defaultUintId != 0)
            {
                // The entity key is upper-cased before matching, so these case labels must stay in
                // upper case; each entry gets the weight-unit field with its own prefix on the new
                // row.
                switch (e.Entity.Key.ToUpper())
                {
                    case "FBREAKFASTMEALENTITY":
                        View.Model.SetValue("FBreakFastWeightUnitID", defaultUintId, e.Row);
                        break;
                    case "FLUNCHMEALENTITY":
                        View.Model.SetValue("FLunchWeightUnitID", defaultUintId, e.Row);
                        break;
                    case "FDINNERMEALENTITY":
                        View.Model.SetValue("FDinnerWeightUnitID", defaultUintId, e.Row);
                        break;
                    case "FMIDNIGHTONEMEALENTITY":
                        View.Model.SetValue("FMidnightOneWeightUnitID", defaultUintId, e.Row);
                        break;
                    case "FMIDNIGHTTWOMEALENTITY":
                        View.Model.SetValue("FMidnightTwoWeightUnitID", defaultUintId, e.Row);
                        break;
                }
            }
        }
        /// <summary>
        /// 分录工具条上的按钮
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            // Both new-row and insert-row need a catering date and at least one cost and one
            // income index row, because the quantity handlers look up the meal time's income row
            // and cost rows.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBNEWROW"://新增行
                case "TBINSERTROW"://插入行
                    if (View.Model.GetValue("FCateringDate") == null)
                    {
                        // Setting Cancel stops the row from being added; the warning only explains
                        // why.
                        e.Cancel = true;
                        View.ShowWarnningMessage("请先选择报餐日期！");
                    }
                    else if ((View.Model.DataObject["FEntity"] as DynamicObjectCollection).Count == 0 ||
                        (View.Model.DataObject["FIncomeEntity"] as DynamicObjectCollection).Count == 0)
                    {
                        e.Cancel = true;
                        View.ShowWarnningMessage("没有维护费用指标或收入指标！");
                    }
                    break;
            }
        }
        /// <summary>
        /// 切换分录页签的事件
        /// </summary>
        /// <param name="e"></param>
        public override void TabItemSelectedChange(TabItemSelectedChangeEventArgs e)
        {
            base.TabItemSelectedChange(e);
            // Breakfast is the fallback, so an unrecognised tab key still refreshes the breakfast
            // caption rather than failing.
            string entityType = "FBreakFast";
            switch (e.TabKey.ToUpperInvariant())
            {
                case "FTABBREAKFAST":
                    entityType = "FBreakFast";
                    break;
                case "FTABLUNCH":
                    entityType = "FLunch";
                    break;
                case "FTABDINNER":
                    entityType = "FDinner";
                    break;
                case "FTABMIDNIGHTONE":
                    entityType = "FMidnightOne";
                    break;
                case "FTABMIDNIGHTTWO":
                    entityType = "FMidnightTwo";
                    break;
                case "FTABMEALSUM":
                    entityType = "FSum";
                    // By operator precedence this reads ADDNEW or (EDIT and DataChanged): the
                    // summary is rebuilt for a new bill or an edited bill with unsaved changes;
                    // otherwise the stored summary rows are shown unchanged.
                    if (View.OpenParameter.Status == OperationStatus.ADDNEW ||
                        View.OpenParameter.Status == OperationStatus.EDIT &&
                        Model.DataChanged)
                    {
                        //重新计算
                        FillSumMealEntity(businessData);
                    }
                    break;
            }
            // For the summary tab the prefix FSum makes SetTotalProfitRate read FSumMealEntity
            // with its FSumEstimatedAmount and FSumCostAmount and write the FSumProfitRate
            // caption, the same names FillSumMealEntity fills.
            SetTotalProfitRate(entityType);
        }

        /// <summary>
        /// 分录按钮的单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            base.EntryButtonCellClick(e);
            // A negative row index means the click did not land on a data row, so there is nothing
            // to pick a food for.
            if (e.Row < 0)
            {
                return;
            }
            // These are the same preconditions as the entry toolbar: a catering date and both
            // index entries must exist before foods can be added through the picker.
            if (View.Model.GetValue("FCateringDate") == null)
            {
                e.Cancel = true;
                View.ShowWarnningMessage("请先选择报餐日期！");
                return;
            }
            else if ((View.Model.DataObject["FEntity"] as DynamicObjectCollection).Count == 0 ||
                (View.Model.DataObject["FIncomeEntity"] as DynamicObjectCollection).Count == 0)
            {
                e.Cancel = true;
                View.ShowWarnningMessage("没有维护费用指标或收入指标！");
                return;
            }
            else if (
               StringUtils.EqualsIgnoreCase(View.Model.GetValue("FDocumentStatus").ToString(), "B") ||
               StringUtils.EqualsIgnoreCase(View.Model.GetValue("FDocumentStatus").ToString(), "C")
               )
            {
                //审核中或已审核状态不能添加或修改
                e.Cancel = true;
                return;
            }
            // Each food-number button opens the picker for its own entry, passing the field prefix
            // used to build field names and the meal-times id that the income index rows are keyed
            // by.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBREAKFASTFOODNO"://食品选择
                    SelectFood(e.Row, "FBreakFast", "FBreakFastMealEntity", "5dae59baa39292");
                    break;
                case "FLUNCHFOODNO"://食品选择
                    SelectFood(e.Row, "FLunch", "FLunchMealEntity", "5dae5a0ea39294");
                    break;
                case "FDINNERFOODNO"://食品选择
                    SelectFood(e.Row, "FDinner", "FDinnerMealEntity", "5dae5a2aa39296");
                    break;
                case "FMIDNIGHTONEFOODNO"://食品选择
                    SelectFood(e.Row, "FMidnightOne", "FMidnightOneMealEntity", "5dae5a6ba39298");
                    break;
                case "FMIDNIGHTTWOFOODNO"://食品选择
                    SelectFood(e.Row, "FMidnightTwo", "FMidnightTwoMealEntity", "5dae5a84a3929a");
                    break;
            }
        }
        /// <summary>
        /// 删除行之前触发的事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDeleteRow(BeforeDeleteRowEventArgs e)
        {
            base.BeforeDeleteRow(e);
            // A copy of the row is kept because after deletion the row is gone from the model;
            // AfterDeleteRow reads its meal number and food BOM from this copy. The copy is taken
            // for every entry, but only the five meal entries use it.
            entityRow = ObjectUtils.CreateCopy((View.Model.DataObject[e.EntityKey] as DynamicObjectCollection)[e.Row]) as DynamicObject;
        }
        /// <summary>
        /// 删除行后触发的事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDeleteRow(AfterDeleteRowEventArgs e)
        {
            base.AfterDeleteRow(e);
            // No copy means no delete has been seen yet, so there is nothing to reverse.
            if (entityRow == null)
            {
                return;
            }
            int mealNumber = 0;
            // For a deleted meal row with a nonzero meal number, the income actuals are recomputed
            // from the rows that remain and the row's material cost is taken out of the cost
            // indices.
            switch (e.EntityKey.ToUpperInvariant())
            {
                case "FBREAKFASTMEALENTITY":
                    mealNumber = Convert.ToInt32(entityRow["FBREAKFASTMEALNUMBER"]);
                    // A zero meal number added nothing to income or cost, so there is nothing to
                    // undo.
                    if (mealNumber == 0)
                    {
                        return;
                    }
                    SetIncomeActualIndex("5dae59baa39292", "FBreakFast", e.EntityKey);
                    // Passing 0 as the new count and the row's meal number as the old count makes
                    // GetCostIndex return a new cost of 0, so each matching cost row drops by the
                    // old cost; e.g. 10 meals of a BOM using 0.2 units at price 5 removes 10.
                    SetCostActualIndexByMealNumber(Context, orgId, Convert.ToInt64(entityRow["FBreakFastFoodBOMID_Id"]), 0, mealNumber);
                    break;
                case "FLUNCHMEALENTITY":
                    mealNumber = Convert.ToInt32(entityRow["FLUNCHMEALNUMBER"]);
                    if (mealNumber == 0)
                    {
                        return;
                    }
                    SetIncomeActualIndex("5dae5a0ea39294", "FLunch", e.EntityKey);
                    SetCostActualIndexByMealNumber(Context, orgId, Convert.ToInt64(entityRow["FLunchFoodBOMID_Id"]), 0, mealNumber);
                    break;
                case "FDINNERMEALENTITY":
                    mealNumber = Convert.ToInt32(entityRow["FDINNERMEALNUMBER"]);
                    if (mealNumber == 0)
                    {
                        return;
                    }
                    SetIncomeActualIndex("5dae5a2aa39296", "FDinner", e.EntityKey);
                    SetCostActualIndexByMealNumber(Context, orgId, Convert.ToInt64(entityRow["FDinnerFoodBOMID_Id"]), 0, mealNumber);
                    break;
                case "FMIDNIGHTONEMEALENTITY":
                    mealNumber = Convert.ToInt32(entityRow["FMIDNIGHTONEMEALNUMBER"]);
                    if (mealNumber == 0)
                    {
                        return;
                    }
                    SetIncomeActualIndex("5dae5a6ba39298", "FMidnightOne", e.EntityKey);
                    SetCostActualIndexByMealNumber(Context, orgId, Convert.ToInt64(entityRow["FMidnightOneFoodBOMID_Id"]), 0, mealNumber);
                    break;
                case "FMIDNIGHTTWOMEALENTITY":
                    mealNumber = Convert.ToInt32(entityRow["FMIDNIGHTTWOMEALNUMBER"]);
                    if (mealNumber == 0)
                    {
                        return;
                    }
                    SetIncomeActualIndex("5dae5a84a3929a", "FMidnightTwo", e.EntityKey);
                    SetCostActualIndexByMealNumber(Context, orgId, Convert.ToInt64(entityRow["FMidnightTwoFoodBOMID_Id"]), 0, mealNumber);
                    break;
            }
        }
        /// <summary>
        /// 数据更改事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // These defaults are overwritten by GetEntityType from the field's entity key; they
            // only survive if the key is not one of the five meal entries.
            string entityType = "FBreakFast";
            string mealTimes = "5dae59baa39292";
            switch (e.Field.Key.ToUpperInvariant())
            {
                // Date changes are handled by their own confirmation dialogs and never reach the
                // quantity recalculation below.
                case "FCATERINGDATE"://报餐日期变化
                    CateringDateChanged(e.NewValue, e.OldValue);
                    return;
                case "FREFERDATE"://参考日期变化
                    ReferDateChanged(e.NewValue, e.OldValue);
                    return;
                // All three quantity groups share one guard: the row must have a food before
                // anything is recalculated. Any other field leaves through the default branch.
                case "FBREAKFASTMEALNUMBER":
                case "FLUNCHMEALNUMBER":
                case "FDINNERMEALNUMBER":
                case "FMIDNIGHTONEMEALNUMBER":
                case "FMIDNIGHTTWOMEALNUMBER":

                    GetEntityType(e.Field.EntityKey, ref mealTimes, ref entityType);
                    // Field names are built from the entity prefix, e.g. FLunch gives
                    // FLunchFoodID. The warning does not roll the typed value back.
                    if (this.Model.GetValue($"{entityType}FoodID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("请先选择食品！");
                        return;
                    }
                    break;
                case "FBREAKFASTWEIGHTQTY":
                case "FLUNCHWEIGHTQTY":
                case "FDINNERWEIGHTQTY":
                case "FMIDNIGHTONEWEIGHTQTY":
                case "FMIDNIGHTTWOWEIGHTQTY":
                    GetEntityType(e.Field.EntityKey, ref mealTimes, ref entityType);
                    if (this.Model.GetValue($"{entityType}FoodID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("请先选择食品！");
                        return;
                    }
                    break;
                case "FBREAKFASTPEOPLENUMBER":
                case "FLUNCHPEOPLENUMBER":
                case "FDINNERPEOPLENUMBER":
                case "FMIDNIGHTONEPEOPLENUMBER":
                case "FMIDNIGHTTWOPEOPLENUMBER":
                    GetEntityType(e.Field.EntityKey, ref mealTimes, ref entityType);
                    if (this.Model.GetValue(entityType + "FoodID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("请先选择食品！");
                        return;
                    }
                    break;
                // Fields outside the quantity groups need no recalculation here.
                default:
                    return;
            }
            // Second pass over the same key: both the row's weight unit and the food's unit must
            // be set, because every conversion below reads their Id from the reference objects.
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FBREAKFASTMEALNUMBER":
                case "FLUNCHMEALNUMBER":
                case "FDINNERMEALNUMBER":
                case "FMIDNIGHTONEMEALNUMBER":
                case "FMIDNIGHTTWOMEALNUMBER":
                    if (this.Model.GetValue($"{entityType}WeightUnitID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("请先选择单位！");
                        return;
                    }
                    if (this.Model.GetValue($"{entityType}UnitID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("食品重量单位为空，请检查对应的报餐指标！");
                        return;
                    }
                    // Order matters: MealNumberChanged writes the amounts, weight, people and
                    // income actuals first; the cost index then divides by the refreshed income
                    // total, and the caption last sums the updated amounts.
                    MealNumberChanged(e.Field.Key.ToUpperInvariant(), e.NewValue, e.Row);
                    // For a meal-number change the event's old and new values are already meal
                    // counts, so no conversion is needed before the cost delta is computed.
                    SetCostActualIndexByMealNumber(Context, orgId, GetFoodBOMID(entityType, e.Row),
                                                   Convert.ToInt32(e.NewValue), Convert.ToInt32(e.OldValue));
                    SetTotalProfitRate(entityType);
                    break;
                case "FBREAKFASTWEIGHTQTY":
                case "FLUNCHWEIGHTQTY":
                case "FDINNERWEIGHTQTY":
                case "FMIDNIGHTONEWEIGHTQTY":
                case "FMIDNIGHTTWOWEIGHTQTY":
                    if (this.Model.GetValue($"{entityType}WeightUnitID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("请先选择单位！");
                        return;
                    }
                    if (this.Model.GetValue($"{entityType}UnitID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("食品重量单位为空，请检查对应的报餐指标！");
                        return;
                    }
                    WeightQtyChanged(e.Field.Key.ToUpperInvariant(), e.NewValue, e.Row);
                    // The cost update needs the old weight, which it converts back into an old
                    // meal count; the new count is read from the row that WeightQtyChanged has
                    // just rewritten.
                    SetCostActualIndexByWeightQty(Context, orgId, entityType, GetFoodBOMID(entityType, e.Row),
                        e.OldValue, e.Row);
                    SetTotalProfitRate(entityType);
                    break;
                case "FBREAKFASTPEOPLENUMBER":
                case "FLUNCHPEOPLENUMBER":
                case "FDINNERPEOPLENUMBER":
                case "FMIDNIGHTONEPEOPLENUMBER":
                case "FMIDNIGHTTWOPEOPLENUMBER":
                    if (this.Model.GetValue($"{entityType}WeightUnitID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("请先选择单位！");
                        return;
                    }
                    if (this.Model.GetValue($"{entityType}UnitID", e.Row) == null)
                    {
                        View.ShowWarnningMessage("食品重量单位为空，请检查对应报餐指标！");
                        return;
                    }
                    PeopleNumberChanged(e.Field.Key.ToUpperInvariant(), e.NewValue, e.Row);
                    // As with weight, the old people number is converted into an old meal count
                    // inside the cost update, while the new count is read from the row.
                    SetCostActualIndexByPeopleNumber(Context, orgId, entityType, mealTimes, GetFoodBOMID(entityType, e.Row),
                                                     e.OldValue, e.Row);
                    SetTotalProfitRate(entityType);
                    break;

            }
        }

        /// <summary>
        /// 保存/暂存之前的事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // Operation codes are compared upper-cased; both DRAFT and SAVE clean the meal entries
            // and rebuild the summary before the operation runs.
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "DRAFT"://暂存
                case "SAVE"://保存
                    //删除空行
                    DeleteEmptyEntryRow("FBreakFast", "FBreakFastMealEntity");
                    // Rows without a food are removed from every meal entry before the summary
                    // rebuild, so the saved bill and its sums only contain rows that have a food.
                    DeleteEmptyEntryRow("FLunch", "FLunchMealEntity");
                    DeleteEmptyEntryRow("FDinner", "FDinnerMealEntity");
                    DeleteEmptyEntryRow("FMidnightOne", "FMidnightOneMealEntity");
                    DeleteEmptyEntryRow("FMidnightTwo", "FMidnightTwoMealEntity");
                    //更新报餐小计
                    FillSumMealEntity(businessData);
                    break;
            }
        }
        /// <summary>
        /// 按钮的单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Each toolbar handler checks the bill's status itself before acting.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBGENERATEESTIMATEGOODS"://生成预估要货单
                    GenerateEstimateGoods();
                    break;
                case "TBFOODSALESBILL"://自动生成[食品销售清单]
                    CreateFoodSalesBills();
                    break;
                case "TBEXPORTEXCEL":
                    ExportDataToExcel();
                    break;
            }
        }

        #region 核心方法
        /// <summary>
        /// 获取报餐指标数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private DynamicObject GetMealIndex(Context ctx, long orgId)
        {
            // Loads the meal-indicator bill of the org that is approved (C) and not forbidden (A);
            // when several match, the first one returned is used.
            IViewService viewService = ServiceFactory.GetViewService(ctx);
            OQLFilter filter = new OQLFilter();
            filter.Add(new OQLFilterHeadEntityItem() { EntityKey = "FBillHead", FilterString = string.Format(" FDocumentStatus='C' and FForbidStatus='A' and FUSEORGID = {0} ", orgId) });
            DynamicObject[] datas = viewService.Load(ctx, "JALMEREN_CateringMealIndicators", null, filter);//报餐指标
            // Null means no indicator, which AfterBindData treats as nothing to seed.
            if (datas == null || datas.Length == 0)
            {
                return null;
            }
            return datas[0];
        }
        /// <summary>
        ///  获取食堂营业数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private DynamicObject GetBusinessData(Context ctx, long orgId, DateTime date)
        {
            IViewService viewService = ServiceFactory.GetViewService(ctx);
            OQLFilter filter = new OQLFilter();
            // The date is matched by its short-date string; the first approved, non-cancelled
            // canteen business bill for that org and day is used.
            filter.Add(new OQLFilterHeadEntityItem() { EntityKey = "FBillHead", FilterString = string.Format(" FDocumentStatus='C' and FCancelStatus='A' and FOrgId = {0} and FDate='{1}' ", orgId, date.ToShortDateString()) });
            DynamicObject[] datas = viewService.Load(ctx, "JALMEREN_FshopBusinessData", null, filter);//食堂营业
            if (datas == null || datas.Length == 0)
            {
                return null;
            }
            return datas[0];
        }
        /// <summary>
        /// 币别设置
        /// </summary>
        /// <param name="index"></param>
        private void FillCurrency(DynamicObject index)
        {
            // Copies the four currency fields straight from the indicator header; AfterBindData
            // checks FLOCALCURRID afterwards to decide whether org defaults are still needed.
            View.Model.SetValue("FSettleCurrId", index["FSettleCurrId"]);
            View.Model.SetValue("FLOCALCURRID", index["FLOCALCURRID"]);
            View.Model.SetValue("FEXCHANGETYPEID", index["FEXCHANGETYPEID"]);
            View.Model.SetValue("FEXCHANGERATE", index["FEXCHANGERATE"]);
        }
        /// <summary>
        /// 透支指标
        /// </summary>
        /// <param name="index"></param>
        private void FillCostIndexEntity(DynamicObject index)
        {
            // Existing cost rows are deleted first so reseeding, which ClearData also triggers,
            // never duplicates them.
            View.Model.DeleteEntryData("FEntity");
            DynamicObjectCollection indexEntities = index["DE_CMIndicatorEntity"] as DynamicObjectCollection;
            // An indicator without cost rows leaves the entry empty, which afterwards blocks
            // adding food rows.
            if (indexEntities.Count == 0)
            {
                return;
            }
            Entity entity = View.Model.BusinessInfo.GetEntity("FEntity");
            DynamicObjectCollection rows = View.Model.GetEntityDataObject(entity);
            int seq = 0;
            foreach (var item in indexEntities)
            {
                DynamicObject row = new DynamicObject(entity.DynamicObjectType);
                // Seq is 1-based: the first copied row gets 1, the second 2.
                row["Seq"] = seq + 1;
                // Each reference field is set twice, as the _Id value and as the object itself, so
                // the row displays the item without a further lookup.
                row["FIndexType_Id"] = item["FIndicatorClass_Id"];
                row["FIndexType"] = item["FIndicatorClass"];
                row["FIndexItem_Id"] = item["FIdicatorProject_Id"];
                row["FIndexItem"] = item["FIdicatorProject"];
                // BusinessAmt becomes the standard index that SetEntityRowBackColor compares with
                // the actual index as a percentage.
                row["FStandardIndex"] = Convert.ToDecimal(item["BusinessAmt"]);
                // RatioControl switches the overrun colouring on for this row; OverstepControl is
                // the allowed overrun in percent.
                row["FCostIsControlRatio"] = item["RatioControl"];
                row["FCostOverControlValue"] = item["OverstepControl"];

                // Rows go straight into the model's collection rather than through
                // CreateNewEntryRow, so the UpdateView after the loop is what makes them visible.
                rows.Add(row);
                seq++;
            }
            View.UpdateView("FEntity");
        }
        /// <summary>
        /// 报餐指标
        /// </summary>
        /// <param name="index"></param>
        private void FillIncomeIndexEntity(DynamicObject index)
        {
            // Same pattern as the cost entry: the income rows are cleared first and rebuilt one
            // per indicator dining row.
            View.Model.DeleteEntryData("FIncomeEntity");
            DynamicObjectCollection indexEntities = index["DE_CMDiningEntity"] as DynamicObjectCollection;
            if (indexEntities.Count == 0)
            {
                return;
            }
            Entity entity = View.Model.BusinessInfo.GetEntity("FIncomeEntity");
            DynamicObjectCollection rows = View.Model.GetEntityDataObject(entity);
            int seq = 0;
            foreach (var item in indexEntities)
            {
                DynamicObject row = new DynamicObject(entity.DynamicObjectType);
                row["Seq"] = seq + 1;
                // The income index item is the meal-times id; every quantity handler finds its
                // income row by matching this value against the meal-times id of the edited entry.
                row["FIncomeIndexType_Id"] = item["FIncomeIndicators_Id"];
                row["FIncomeIndexType"] = item["FIncomeIndicators"];
                row["FIncomeIndexItem_Id"] = item["FMealTimes_Id"];
                row["FIncomeIndexItem"] = item["FMealTimes"];
                row["FStandardDiners"] = item["DinnerNumber"];
                row["FStandardAmount"] = item["EstimatedAmt"];
                row["FIncomeIsControlRatio"] = item["RatioControl"];
                row["FIncomeOverControlValue"] = item["OverstepControl"];
                // PerCapitaAmt and FMainPerCapitaAmt become the per-person usage for accumulating
                // and non-accumulating foods; GetUsePerPerson picks one of them by the row's
                // EdibleAccumulation flag.
                row["FUsePerPerson"] = item["PerCapitaAmt"];
                row["FStapleFoodPerCapita"] = item["FMainPerCapitaAmt"];
                // The income unit is the unit the per-person usage is expressed in; the handlers
                // convert the row's weight unit against it.
                row["FUnitID_Id"] = item["Funit_Id"];
                row["FUnitID"] = item["Funit"];
                rows.Add(row);
                seq++;
            }
            View.UpdateView("FIncomeEntity");
        }

        /// <summary>
        /// 保存校验
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <param name="mealCalendar"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckData(Context ctx, long orgId, DateTime date, ref string msg, ref DynamicObject mealCalendar)
        {
            // Returns false with a message for a date before today or a date missing from the meal
            // calendar; otherwise true with an optional advisory, and mealCalendar is filled when
            // the day is flagged for a hint.
            DateTime sysDate = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);
            // The system time is cut back to midnight by round-tripping its short date, so today's
            // date still passes; e.g. a system time of 09:00 accepts today.
            if (date < Convert.ToDateTime(sysDate.ToShortDateString()))
            {
                msg = $"当前报餐日期{date.ToShortDateString()}小于当天日期{sysDate.ToShortDateString()}，不能报餐，请修改报餐日期！";
                return false;
            }
            // The calendar must hold an approved, enabled entry marked as a meal day for this org
            // and date.
            if (!IsExistsCalendar(ctx, orgId, date))
            {
                msg = $"报餐日历中没有维护该报餐日期{date.ToShortDateString()}，不能报餐！";
                return false;
            }
            StringBuilder strMsg = new StringBuilder();
            // Same-day is detected by comparing the two short-date strings; it only adds an
            // advisory line, it does not block.
            if (StringUtils.EqualsIgnoreCase(date.ToShortDateString(), sysDate.ToShortDateString()))
            {
                strMsg.AppendLine($"当前报餐日期{date.ToShortDateString()}为当天日期，请确认！");
            }
            // IsHint fills mealCalendar only for hinted days; CateringDateChanged then takes the
            // per-meal diner counts from it.
            if (IsHint(ctx, orgId, date, ref mealCalendar))
            {
                strMsg.AppendLine($"当前报餐日期{date.ToShortDateString()}为{mealCalendar["FDateTypeName"].ToString()}，请知悉！");
            }
            // Both advisories may appear, one per line; an empty string means the caller has
            // nothing to show.
            msg = strMsg.ToString();
            return true;
        }

        /// <summary>
        /// 是否维护报餐日历
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private bool IsExistsCalendar(Context ctx, long orgId, DateTime date)
        {
            // Counts matching calendar rows; any positive count means the date is a meal day for
            // the org.
            string strQuery = $@"select count(*) from T_GM_MealCalendarEntry a inner join T_GM_MealCalendar b on a.FID=b.FID 
                         where b.FDocumentStatus='C' and b.FForbidStatus='A' and a.FIsMeal = '1' 
                         and b.FUseOrgId = {orgId} and a.FDate='{date.ToShortDateString()}'";
            int count = DBUtils.ExecuteScalar<int>(ctx, strQuery, default(int));
            return count > 0;
        }
        /// <summary>
        /// 是否需要提示
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private bool IsHint(Context ctx, long orgId, DateTime date, ref DynamicObject mealCalendar)
        {
            // Selects the day-type name from the assistant data together with the five per-meal
            // diner counts; only the first matching row is used.
            string strQuery = $@"select c.FDataValue as FDateTypeName,a.FBreakFastDiners,a.FLunchDiners,a.FDinnerDiners,a.FMidnightOneDiners,a.FMidnightTwoDiners
                         from T_GM_MealCalendarEntry a inner join T_GM_MealCalendar b on a.FID=b.FID 
                         inner join T_BAS_ASSISTANTDATAENTRY_L c on a.FDateType=c.FEntryID
                         where b.FDocumentStatus='C' and b.FForbidStatus='A' and a.FIsMeal = '1' and a.FIsHint = '1' 
                         and b.FUseOrgId = {orgId} and a.FDate='{date.ToShortDateString()}'";
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, strQuery);
            if (objs != null && objs.Count > 0)
            {
                mealCalendar = objs[0];
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取当前年的周数
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private int GetWeekOfYear(DateTime date)
        {
            GregorianCalendar gc = new GregorianCalendar();
            // Weeks start on Monday and week 1 is the week holding 1 January
            // (CalendarWeekRule.FirstDay); e.g. if 1 January is a Sunday, Monday 2 January starts
            // week 2.
            int weekInYear = gc.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
            return weekInYear;
        }

        /// <summary>
        /// 设置表头的值
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        private void SetValue(string fieldName, object fieldValue)
        {
            // The value is written inside the model's BeginIniti/EndIniti bracket and the field
            // repainted; the date handlers use this to restore or clear FCateringDate and
            // FReferDate without reopening their confirmation dialogs.
            View.Model.BeginIniti();
            View.Model.SetValue(fieldName, fieldValue);
            View.Model.EndIniti();
            View.UpdateView(fieldName);
        }
        /// <summary>
        /// 设置分录行的值
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="row"></param>
        private void SetEntityValue(string entityType, string fieldName, object fieldValue, int row)
        {
            // Same bracket for one entry cell: a derived quantity written here does not re-enter
            // DataChanged, so meal number, weight and people number do not keep recalculating each
            // other. The edited row is refocused after the repaint.
            this.Model.BeginIniti();
            this.Model.SetValue(fieldName, fieldValue, row);
            this.Model.EndIniti();
            this.View.UpdateView(entityType + "MealEntity");
            this.View.SetEntityFocusRow(entityType + "MealEntity", row);
        }
        /// <summary>
        /// 获取参考报餐单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private DynamicObject GetMealPlan(Context ctx, long orgId, DateTime date)
        {
            IViewService viewService = ServiceFactory.GetViewService(ctx);
            OQLFilter filter = new OQLFilter();
            // Loads the approved, non-cancelled meal plan of this org whose catering date equals
            // the reference date; the first match is used.
            filter.Add(new OQLFilterHeadEntityItem() { EntityKey = "FBillHead", FilterString = $" FDocumentStatus='C' and FCancelStatus='A' and FOrgId = {orgId} and FCateringDate = '{date}' " });
            DynamicObject[] datas = viewService.Load(ctx, "JALMEREN_CateringMealPlan", null, filter);//参考报餐单
            if (datas == null || datas.Length == 0)
            {
                return null;
            }
            return datas[0];
        }
        /// <summary>
        /// 填充参考指标
        /// </summary>
        /// <param name="mealPlan"></param>
        private void FillReferIndex(DynamicObject mealPlan)
        {
            // For each cost index row whose index item also appears in the reference plan, the
            // plan's actual index becomes both the reference and the actual index and its cost
            // amount is taken over; unmatched rows keep their seeded values.
            List<DynamicObject> dataList = (View.Model.DataObject["FEntity"] as DynamicObjectCollection).ToList();
            if (dataList.Count == 0)
            {
                return;
            }
            DynamicObjectCollection indexEntities = mealPlan["FEntity"] as DynamicObjectCollection;
            if (indexEntities.Count == 0)
            {
                return;
            }
            DynamicObject indexEntity;
            for (int i = 0; i < dataList.Count; i++)
            {
                // Index items are matched as strings ignoring case, and the first matching plan
                // row wins.
                indexEntity = indexEntities.Where(p => StringUtils.EqualsIgnoreCase(p["FIndexItem_Id"].ToString(), dataList[i]["FIndexItem_Id"].ToString())).FirstOrDefault();
                if (indexEntity != null)
                {
                    dataList[i]["FReferIndex"] = indexEntity["FActualIndex"];
                    dataList[i]["FActualIndex"] = indexEntity["FActualIndex"];
                    dataList[i]["FCostAmount"] = indexEntity["FCostAmount"];
                }
            }
            View.UpdateView("FEntity");
        }
        /// <summary>
        /// 填充报餐参考指标
        /// </summary>
        /// <param name="businessData"></param>
        private void FillIncomeReferIndex(Context ctx, long orgId, DynamicObject businessData)
        {
            // Without business data the income reference columns stay as they are.
            if (businessData == null)
            {
                return;
            }
            List<DynamicObject> dataList = (View.Model.DataObject["FIncomeEntity"] as DynamicObjectCollection).ToList();
            if (dataList.Count == 0)
            {
                return;
            }
            DynamicObjectCollection incomeEntities = businessData["FEntity"] as DynamicObjectCollection;
            if (incomeEntities.Count == 0)
            {
                return;
            }
            for (int i = 0; i < dataList.Count; i++)
            {
                // Business rows are summed per meal time across departments; e.g. two departments
                // with 80 and 40 meals for the income row's meal time give reference diners 120.
                if (incomeEntities.Where(p => StringUtils.EqualsIgnoreCase(p["FIncomeTimes_Id"].ToString(), dataList[i]["FIncomeIndexItem_Id"].ToString())).FirstOrDefault() != null)
                {
                    //有餐次
                    int referDiners = incomeEntities.Where(p => StringUtils.EqualsIgnoreCase(p["FIncomeTimes_Id"].ToString(), dataList[i]["FIncomeIndexItem_Id"].ToString())).Sum(p => Convert.ToInt32(p["FActualMealQty"]));
                    // A sum of zero leaves the existing reference value untouched instead of
                    // writing 0; the amount below follows the same rule.
                    if (referDiners > 0)
                    {
                        dataList[i]["FReferDiners"] = referDiners;
                    }
                    decimal referAmount = incomeEntities.Where(p => StringUtils.EqualsIgnoreCase(p["FIncomeTimes_Id"].ToString(), dataList[i]["FIncomeIndexItem_Id"].ToString())).Sum(p => Convert.ToDecimal(p["FActualShopAmt"]));
                    if (referAmount > 0)
                    {
                        dataList[i]["FReferAmount"] = referAmount;
                    }
                }
            }
            View.UpdateView("FIncomeEntity");
        }
        /// <summary>
        /// 填充报餐实际指标
        /// </summary>
        /// <param name="mealPlan"></param>
        private void FillIncomeActualIndex(DynamicObject mealPlan)
        {
            // Copies actual diners and actual amount per meal time from the reference plan's
            // income rows, so the income index starts from those figures; meal times the plan
            // lacks keep their seeded values.
            List<DynamicObject> dataList = (View.Model.DataObject["FIncomeEntity"] as DynamicObjectCollection).ToList();
            if (dataList.Count == 0)
            {
                return;
            }
            DynamicObjectCollection incomeEntities = mealPlan["FIncomeEntity"] as DynamicObjectCollection;
            if (incomeEntities.Count == 0)
            {
                return;
            }
            DynamicObject incomeEntity;
            for (int i = 0; i < dataList.Count; i++)
            {
                incomeEntity = incomeEntities.Where(p => StringUtils.EqualsIgnoreCase(p["FIncomeIndexItem_Id"].ToString(), dataList[i]["FIncomeIndexItem_Id"].ToString())).FirstOrDefault();
                if (incomeEntity != null)
                {
                    dataList[i]["FActualDiners"] = incomeEntity["FActualDiners"];
                    dataList[i]["FActualAmount"] = incomeEntity["FActualAmount"];
                }
            }
            View.UpdateView("FIncomeEntity");
        }
        /// <summary>
        /// 填充[报餐日期]的就餐人数
        /// </summary>
        /// <param name="mealCalendar"></param>
        private void FillIncomeDinersIndex(DynamicObject mealCalendar)
        {
            List<DynamicObject> dataList = (View.Model.DataObject["FIncomeEntity"] as DynamicObjectCollection).ToList();
            if (dataList.Count == 0)
            {
                return;
            }
            for (int i = 0; i < dataList.Count; i++)
            {
                // The income row's meal-times id picks the matching calendar diner column; a
                // calendar count of zero or less keeps the indicator's standard diners.
                switch (dataList[i]["FIncomeIndexItem_Id"].ToString())
                {
                    case "5dae59baa39292":
                        if (Convert.ToDecimal(mealCalendar["FBreakFastDiners"]) > new decimal(0))
                        {
                            dataList[i]["FStandardDiners"] = mealCalendar["FBreakFastDiners"];
                        }
                        break;
                    case "5dae5a0ea39294":
                        if (Convert.ToDecimal(mealCalendar["FLunchDiners"]) > new decimal(0))
                        {
                            dataList[i]["FStandardDiners"] = mealCalendar["FLunchDiners"];
                        }
                        break;
                    case "5dae5a2aa39296":
                        if (Convert.ToDecimal(mealCalendar["FDinnerDiners"]) > new decimal(0))
                        {
                            dataList[i]["FStandardDiners"] = mealCalendar["FDinnerDiners"];
                        }
                        break;
                    case "5dae5a6ba39298":
                        if (Convert.ToDecimal(mealCalendar["FMidnightOneDiners"]) > new decimal(0))
                        {
                            dataList[i]["FStandardDiners"] = mealCalendar["FMidnightOneDiners"];
                        }
                        break;
                    case "5dae5a84a3929a":
                        if (Convert.ToDecimal(mealCalendar["FMidnightTwoDiners"]) > new decimal(0))
                        {
                            dataList[i]["FStandardDiners"] = mealCalendar["FMidnightTwoDiners"];
                        }
                        break;
                }
            }
            View.UpdateView("FIncomeEntity");
        }
        /// <summary>
        /// 填充报餐参考单分录
        /// </summary>
        /// <param name="entityKey"></param>
        /// <param name="mealPlan"></param>
        private void FillMealEntity(string entityType, string entityKey, DynamicObject mealPlan)
        {
            // A null plan or an empty entry in the plan leaves this entry untouched; clearing only
            // happens when there are rows to copy.
            if (mealPlan == null)
            {
                return;
            }
            DynamicObjectCollection objs = mealPlan[entityKey] as DynamicObjectCollection;
            if (objs.Count == 0)
            {
                return;
            }
            Model.DeleteEntryData(entityKey);
            Entity entryEntity = View.Model.BusinessInfo.GetEntity(entityKey);
            DynamicObjectCollection collection = this.Model.GetEntityDataObject(entryEntity);
            //删除空行
            if (collection.Count == 1 && collection[0][entityType + "FoodID"] == null)
            {
                View.Model.DeleteEntryRow(entityKey, 0);
            }
            int index = 0;
            foreach (var item in objs)
            {
                var entryRow = new DynamicObject(entryEntity.DynamicObjectType);
                entryRow["Seq"] = index + 1;
                // Every field is copied by name with the entity prefix, e.g. FDinnerDeptID_Id; a
                // field added to the meal entries must also be added here or it will not be
                // carried over from the reference plan.
                entryRow[entityType + "DeptID_Id"] = item[entityType + "DeptID_Id"];
                entryRow[entityType + "DeptID"] = item[entityType + "DeptID"];
                entryRow[entityType + "FoodKindID_Id"] = item[entityType + "FoodKindID_Id"];
                entryRow[entityType + "FoodKindID"] = item[entityType + "FoodKindID"];
                entryRow[entityType + "FoodID_Id"] = item[entityType + "FoodID_Id"];
                entryRow[entityType + "FoodID"] = item[entityType + "FoodID"];
                entryRow[entityType + "FoodNo"] = item[entityType + "FoodNo"];
                entryRow[entityType + "MealNumber"] = item[entityType + "MealNumber"];
                entryRow[entityType + "WeightQty"] = item[entityType + "WeightQty"];
                entryRow[entityType + "WEIGHTUNITID_Id"] = item[entityType + "WEIGHTUNITID_Id"];
                entryRow[entityType + "WEIGHTUNITID"] = item[entityType + "WEIGHTUNITID"];
                entryRow[entityType + "UnitID_Id"] = item[entityType + "UnitID_Id"];
                entryRow[entityType + "UnitID"] = item[entityType + "UnitID"];
                // Amounts, prices and profit rate are copied as stored on the reference plan, not
                // recomputed from current prices.
                entryRow[entityType + "CostAmount"] = item[entityType + "CostAmount"];
                entryRow[entityType + "EstimatedAmount"] = item[entityType + "EstimatedAmount"];
                entryRow[entityType + "PeopleNumber"] = item[entityType + "PeopleNumber"];
                entryRow[entityType + "ProfitRate"] = item[entityType + "ProfitRate"];
                entryRow[entityType + "CostPrice"] = item[entityType + "CostPrice"];
                entryRow[entityType + "SalePrice"] = item[entityType + "SalePrice"];

                entryRow[entityType + "FoodWeight"] = item[entityType + "FoodWeight"];
                entryRow[entityType + "FoodBOMID_Id"] = item[entityType + "FoodBOMID_Id"];
                entryRow[entityType + "FoodBOMID"] = item[entityType + "FoodBOMID"];
                entryRow[entityType + "EDIBLEACCUMULATION"] = item[entityType + "EDIBLEACCUMULATION"];

                collection.Add(entryRow);
                index++;
            }
            View.UpdateView(entityKey);
        }
        /// <summary>
        /// 填充[报餐小计]分录
        /// </summary>
        /// <param name="businessData"></param>
        private void FillSumMealEntity(DynamicObject businessData)
        {
            // Clears and rebuilds the summary from the five meal entries: one row per meal time
            // and department with estimated and cost amounts, profit rate, diners, weight and
            // unit, plus reference amount and diners when businessData is available.
            Model.DeleteEntryData("FSumMealEntity");
            List<MealSum> list = new List<MealSum>();
            //早餐
            List<MealSum> list_breakfast = this.GetMealSumData("5dae59baa39292", "FBreakFast", "FBreakFastMealEntity");
            if (list_breakfast != null && list_breakfast.Count > 0)
            {
                list.AddRange(list_breakfast);
            }
            //午餐
            List<MealSum> list_lunch = this.GetMealSumData("5dae5a0ea39294", "FLunch", "FLunchMealEntity");
            if (list_lunch != null && list_lunch.Count > 0)
            {
                list.AddRange(list_lunch);
            }
            //晚餐
            List<MealSum> list_dinner = this.GetMealSumData("5dae5a2aa39296", "FDinner", "FDinnerMealEntity");
            if (list_dinner != null && list_dinner.Count > 0)
            {
                list.AddRange(list_dinner);
            }
            //夜宵一
            List<MealSum> list_midnightOne = this.GetMealSumData("5dae5a6ba39298", "FMidnightOne", "FMidnightOneMealEntity");
            if (list_midnightOne != null && list_midnightOne.Count > 0)
            {
                list.AddRange(list_midnightOne);
            }
            //夜宵二
            List<MealSum> list_midnightTwo = this.GetMealSumData("5dae5a84a3929a", "FMidnightTwo", "FMidnightTwoMealEntity");
            if (list_midnightTwo != null && list_midnightTwo.Count > 0)
            {
                list.AddRange(list_midnightTwo);
            }
            // With no food rows in any entry the summary stays empty and its caption keeps its
            // previous text.
            if (list.Count == 0)
            {
                return;
            }
            Entity entryEntity = View.Model.BusinessInfo.GetEntity("FSumMealEntity");
            DynamicObjectCollection objs = Model.GetEntityDataObject(entryEntity);
            int index = 0;
            decimal dTotalAmount = 0, dTotalCostAmount = 0;
            foreach (var item in list)
            {
                DynamicObject objEntry = new DynamicObject(entryEntity.DynamicObjectType);
                objEntry["Seq"] = index + 1;
                objEntry["FMealTimes_Id"] = item.FMealTimes;
                // The display objects are fetched by id through CommonServiceHelper, because
                // MealSum only carries ids.
                objEntry["FMealTimes"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FMealTimes", item.FMealTimes.ToString(), View.BusinessInfo);
                objEntry["FDeptID_Id"] = item.FDeptID;
                objEntry["FDeptID"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FDeptID", item.FDeptID.ToString(), View.BusinessInfo);
                objEntry["FSumEstimatedAmount"] = item.FAmount;
                objEntry["FSumCostAmount"] = item.FCostAmount;
                // Profit rate = (amount − cost) × 100 / amount, 0 when the amount is 0; e.g.
                // amount 200 and cost 150 give 25.
                objEntry["FSumProfitRate"] = item.FAmount == new decimal(0) ? new decimal(0) : ((item.FAmount - item.FCostAmount) * 100) / item.FAmount;
                objEntry["FSumDiners"] = item.FDiners;
                objEntry["FSumWeightQty"] = item.FWeightQty;
                objEntry["FSumUnitID_Id"] = item.FUnitID;
                objEntry["FSumUnitID"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FSumUnitID", item.FUnitID.ToString(), View.BusinessInfo);

                dTotalAmount = dTotalAmount + item.FAmount;
                dTotalCostAmount = dTotalCostAmount + item.FCostAmount;
                if (businessData != null)
                {
                    DynamicObjectCollection incomeEntities = businessData["FEntity"] as DynamicObjectCollection;
                    // Reference values need a business row with the same meal time and the same
                    // department; all such rows are summed, and only positive sums are written.
                    if (incomeEntities.Where(p => StringUtils.EqualsIgnoreCase(p["FIncomeTimes_Id"].ToString(), item.FMealTimes) && Convert.ToInt64(p["FDept_Id"]) == item.FDeptID).FirstOrDefault() != null)
                    {
                        //有餐次
                        decimal referAmount = incomeEntities.Where(p => StringUtils.EqualsIgnoreCase(p["FIncomeTimes_Id"].ToString(), item.FMealTimes) && Convert.ToInt64(p["FDept_Id"]) == item.FDeptID).Sum(p => Convert.ToDecimal(p["FActualShopAmt"]));
                        if (referAmount > 0)
                        {
                            objEntry["FSumReferAmount"] = referAmount;
                        }
                        decimal referDiners = (decimal)incomeEntities.Where(p => StringUtils.EqualsIgnoreCase(p["FIncomeTimes_Id"].ToString(), item.FMealTimes) && Convert.ToInt64(p["FDept_Id"]) == item.FDeptID).Sum(p => Convert.ToInt32(p["FActualMealQty"]));
                        if (referDiners > 0)
                        {
                            objEntry["FSumReferDiners"] = referDiners;
                        }
                    }
                }
                objs.Add(objEntry);
                index++;
            }
            View.UpdateView("FSumMealEntity");
            //更新毛利率控件
            decimal rate = dTotalAmount == new decimal(0) ? new decimal(0) : ((dTotalAmount - dTotalCostAmount) * 100) / dTotalAmount;
            // A rate of exactly 0 leaves the number out of the caption; any other rate shows with
            // two decimals.
            View.GetControl("FSumProfitRate").Text = $"毛利率({(rate == new decimal(0) ? "" : rate.ToString("F2"))}%)";
        }
        /// <summary>
        /// 获取报餐小计列表
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="entityKey"></param>
        /// <returns></returns>
        private List<MealSum> GetMealSumData(string mealTimes, string entityType, string entityKey)
        {
            // Returns null for an empty entry so FillSumMealEntity simply skips that meal time.
            DynamicObjectCollection objs = this.Model.DataObject[entityKey] as DynamicObjectCollection;
            if (objs.Count == 0)
            {
                return null;
            }
            // Rows without a food are ignored and the rest grouped by department. Amounts and
            // costs sum over every row, while diners and weight sum only accumulating rows; e.g.
            // an accumulating row of 50 people and 5 kg plus a non-accumulating row give 50 diners
            // and 5 kg. The unit is the group's first weight unit.
            List<MealSum> list = objs.Where(p => p[entityType + "FoodID"] != null).GroupBy(p => new { DeptId = p[entityType + "DeptID_Id"] })
                                     .Select(s => new MealSum
                                     {
                                         FMealTimes = mealTimes,
                                         FDeptID = Convert.ToInt64(s.Select(p => p[entityType + "DeptID_Id"]).FirstOrDefault()),
                                         FAmount = s.Sum(p => Convert.ToDecimal(p[entityType + "EstimatedAmount"])),
                                         FCostAmount = s.Sum(p => Convert.ToDecimal(p[entityType + "CostAmount"])),
                                         FDiners = s.Where(p => Convert.ToBoolean(p[entityType + "EdibleAccumulation"])).Sum(p => Convert.ToInt32(p[entityType + "PeopleNumber"])),
                                         FWeightQty = s.Where(p => Convert.ToBoolean(p[entityType + "EdibleAccumulation"])).Sum(p => Convert.ToDecimal(p[entityType + "WeightQty"])),
                                         FUnitID = Convert.ToInt64(s.Select(p => p[entityType + "WeightUnitID_Id"]).FirstOrDefault())
                                     }).ToList();
            return list;
        }

        /// <summary>
        /// 新增食品到分录
        /// </summary>
        /// <param name="row">当前分录行</param>
        /// <param name="entityType">分录类型</param>
        /// <param name="entityKey">分录KEY</param>
        /// <param name="listData">食品数据</param>
        private void AddMealData(int row, string entityType, string entityKey, List<DynamicObject> listData)
        {
            // Nothing returned from the picker leaves the clicked row untouched.
            if (listData == null || listData.Count == 0)
            {
                return;
            }
            Entity entryEntity = View.Model.BusinessInfo.GetEntity(entityKey);
            DynamicObjectCollection collection = this.View.Model.GetEntityDataObject(entryEntity);
            // The row whose button opened the picker is removed and the picked foods are appended
            // after the remaining rows, so count is taken after the delete.
            Model.DeleteEntryRow(entityKey, row);
            int count = collection.Count;//当前行数
            DynamicObject row_foodData;
            for (int i = 0; i < listData.Count; i++)
            {
                // A picked food already in the entry with the same department, food kind and food
                // is skipped rather than added twice.
                row_foodData = collection.Where(p => Convert.ToInt64(p[entityType + "DeptID_Id"]) == Convert.ToInt64((listData[i]["FDeptID"] as DynamicObject)["Id"])
                                           && Convert.ToInt64(p[entityType + "FoodKindID_Id"]) == Convert.ToInt64((listData[i]["FFoodKindID"] as DynamicObject)["Id"])
                                           && Convert.ToInt64(p[entityType + "FoodID_Id"]) == Convert.ToInt64((listData[i]["FFoodID"] as DynamicObject)["Id"])).FirstOrDefault();
                if (row_foodData == null)
                {
                    this.Model.CreateNewEntryRow(entityKey);
                    // Row indexes use i + count, with count lowered for each skipped duplicate,
                    // so they rely on CreateNewEntryRow appending at that position.
                    this.Model.SetValue("Seq", i + count + 1, i + count);
                    // None of these fields is a quantity field, so DataChanged returns for each of
                    // them without recalculating anything.
                    this.Model.SetValue(entityType + "DeptID", listData[i]["FDeptID"], i + count);
                    this.Model.SetValue(entityType + "FoodKindID", listData[i]["FFoodKindID"], i + count);
                    this.Model.SetValue(entityType + "FoodID", listData[i]["FFoodID"], i + count);
                    this.Model.SetValue(entityType + "FoodNo", (listData[i]["FFoodID"] as DynamicObject)["Number"], i + count);
                    this.Model.SetValue(entityType + "CostPrice", listData[i]["FFoodCostPrice"], i + count);
                    this.Model.SetValue(entityType + "SalePrice", listData[i]["FFoodSalePrice"], i + count);
                    this.Model.SetValue(entityType + "ProfitRate", listData[i]["FProfitRate"], i + count);
                    this.Model.SetValue(entityType + "UnitID", listData[i]["FUnitID"], i + count);

                    this.Model.SetValue(entityType + "FoodWeight", listData[i]["FFoodWeight"], i + count);
                    this.Model.SetValue(entityType + "FoodBOMID", listData[i]["FFoodBOMID"], i + count);
                    this.Model.SetValue(entityType + "EdibleAccumulation", listData[i]["FEdibleAccumulation"], i + count);
                    // A non-accumulating food gets as its meal number the people total of the
                    // accumulating rows already in the entry; e.g. rows of 30 and 20 people give
                    // 50. That write goes through DataChanged, which recalculates the row only
                    // when it already has a weight unit.
                    if (!Convert.ToBoolean(listData[i]["FEdibleAccumulation"]))
                    {
                        //计算同口味的人数
                        this.Model.SetValue(entityType + "MealNumber", collection.Where(p => Convert.ToBoolean(p[entityType + "EdibleAccumulation"])).Sum(p => Convert.ToInt32(p[entityType + "PeopleNumber"])), i + count);
                    }
                }
                else
                {
                    count--;
                }
            }
            this.View.UpdateView(entityKey);
        }
        /// <summary>
        /// 选择食品
        /// </summary>
        /// <param name="row">当前行</param>
        /// <param name="entityType"></param>
        /// <param name="entityKey"></param>
        ///  <param name="mealTimes"></param>
        private void SelectFood(int row, string entityType, string entityKey, string mealTimes)
        {
            // Opens the food picker modally, passing the org and meal-times id; its callback hands
            // the picked rows to AddMealData for the clicked row, and a null result or null return
            // data changes nothing.
            DynamicFormShowParameter para = new DynamicFormShowParameter();
            para.ParentPageId = this.View.PageId;
            para.OpenStyle.ShowType = ShowType.Modal;
            para.PageId = SequentialGuid.NewGuid().ToString();
            para.FormId = "JALMEREN_MealFoodSelect";
            para.CustomParams.Add("orgId", this.orgId.ToString());
            para.CustomParams.Add("mealTimes", mealTimes);
            this.View.ShowForm(para, new Action<FormResult>(delegate (FormResult formResult)
            {
                if (formResult != null && formResult.ReturnData != null)
                {
                    // ReturnData is cast directly, so the picker must return a List<DynamicObject>
                    // carrying the department, food kind, food, prices, unit, weight, BOM and
                    // accumulation fields that AddMealData reads.
                    List<DynamicObject> list = (List<DynamicObject>)formResult.ReturnData;
                    AddMealData(row, entityType, entityKey, list);
                }
            }));
        }
        /// <summary>
        /// 清空数据
        /// </summary>
        private void ClearData()
        {
            //重设费用指标，收入指标
            if (mealIndex != null)
            {
                //透支指标
                FillCostIndexEntity(mealIndex);
                //报餐指标
                FillIncomeIndexEntity(mealIndex);
            }
            // Index entries are reseeded only when mealIndex is loaded, which happens while
            // binding a new bill; on an existing bill they stay as they are while all five meal
            // entries and the summary are emptied.
            this.Model.DeleteEntryData("FBreakFastMealEntity");
            this.Model.DeleteEntryData("FLunchMealEntity");
            this.Model.DeleteEntryData("FDinnerMealEntity");
            this.Model.DeleteEntryData("FMidnightOneMealEntity");
            this.Model.DeleteEntryData("FMidnightTwoMealEntity");
            this.Model.DeleteEntryData("FSumMealEntity");
        }
        /// <summary>
        /// 报餐日期变化
        /// </summary>
        /// <param name="newValue"></param>
        /// <param name="oldValue"></param>
        private void CateringDateChanged(object newValue, object oldValue)
        {
            // The dialog answers asynchronously while the field already holds newValue, so a No
            // answer or a failed check writes oldValue back through SetValue.
            View.ShowMessage("报餐日期已经修改，将删除相关指标和报餐数据，是否继续？", MessageBoxOptions.YesNo, result =>
            {
                if (result == MessageBoxResult.Yes)
                {
                    string msg = string.Empty;
                    DynamicObject mealCalendar = null;
                    DateTime cateringDate = Convert.ToDateTime(newValue);
                    // A failed check restores the old date and returns before anything is cleared
                    // or loaded.
                    bool check = CheckData(Context, orgId, cateringDate, ref msg, ref mealCalendar);
                    if (!check)
                    {
                        View.ShowWarnningMessage(msg);
                        SetValue("FCateringDate", oldValue);
                        return;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            // The advisory is only shown; it does not stop the change.
                            View.ShowMessage(msg, MessageBoxType.Advise);
                        }
                    }
                    // Data is cleared only when a previous date existed, so choosing a first date
                    // keeps the seeded index rows.
                    if (oldValue != null)
                    {
                        //清空相关数据
                        ClearData();
                    }
                    // The catering week is derived with GetWeekOfYear, which counts from Monday
                    // with week 1 holding 1 January.
                    SetValue("FCateringWeek", GetWeekOfYear(cateringDate));
                    if (mealCalendar != null)
                    {
                        // Calendar diner counts replace the standard diners only on hinted days,
                        // since only IsHint fills mealCalendar.
                        FillIncomeDinersIndex(mealCalendar);
                    }
                    //参考日期是报餐日期-7
                    var referDate = cateringDate.AddDays(-7);
                    //报餐日期后，需要赋值食堂营业，参考日期后更改
                    businessData = GetBusinessData(Context, orgId, referDate);
                    // businessData is kept in the field because every later summary rebuild reads
                    // it for the reference columns.
                    FillIncomeReferIndex(Context, orgId, businessData);
                    //报餐日期后，需要赋值参考报餐单数据，参考日期后更改
                    mealPlan = GetMealPlan(Context, orgId, referDate);
                    // Without a reference plan the reference date and week are cleared and the
                    // copy is skipped; any earlier advisory text is prefixed to this warning,
                    // while businessData and its reference diners stay filled.
                    if (mealPlan == null)
                    {
                        msg += $@"参考日期为{referDate.ToShortDateString()}的报餐单不存在，请确认！";
                        View.ShowWarnningMessage(msg);
                        SetValue("FReferDate", null);
                        SetValue("FReferWeek", null);
                        return;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            View.ShowMessage(msg, MessageBoxType.Advise);
                        }
                    }
                    //默认上周同一天同餐次
                    SetValue("FReferDate", referDate);
                    SetValue("FReferWeek", GetWeekOfYear(referDate));
                    // Fill order is cost indices, income actuals, then the five meal entries
                    // copied from the plan, and finally the breakfast caption.
                    FillReferIndex(mealPlan);
                    FillIncomeActualIndex(mealPlan);
                    FillMealEntity("FBreakFast", "FBreakFastMealEntity", mealPlan);
                    FillMealEntity("FLunch", "FLunchMealEntity", mealPlan);
                    FillMealEntity("FDinner", "FDinnerMealEntity", mealPlan);
                    FillMealEntity("FMidnightOne", "FMidnightOneMealEntity", mealPlan);
                    FillMealEntity("FMidnightTwo", "FMidnightTwoMealEntity", mealPlan);
                    SetTotalProfitRate("FBreakFast");
                }
                else
                {
                    // On No only the catering date is restored; no other field is touched.
                    SetValue("FCateringDate", oldValue);
                }
            }, "", MessageBoxType.Advise);
        }
        /// <summary>
        /// 参考日期变化
        /// </summary>
        /// <param name="newValue"></param>
        /// <param name="oldValue"></param>
        private void ReferDateChanged(object newValue, object oldValue)
        {
            // Works like the catering-date dialog but without a calendar check or catering-week
            // update, reloading business data and the meal plan from the new reference date.
            View.ShowMessage("参考日期已经修改，将删除相关指标和报餐数据，是否继续？", MessageBoxOptions.YesNo, result =>
            {
                if (result == MessageBoxResult.Yes)
                {
                    // A first reference date, with oldValue null, skips clearing.
                    if (oldValue != null)
                    {
                        //清空相关数据
                        ClearData();
                    }
                    //报餐日期后，需要赋值食堂营业，参考日期后更改
                    businessData = GetBusinessData(Context, orgId, Convert.ToDateTime(newValue));
                    FillIncomeReferIndex(Context, orgId, businessData);
                    //报餐日期后，需要赋值参考报餐单数据，参考日期后更改
                    mealPlan = GetMealPlan(Context, orgId, Convert.ToDateTime(newValue));
                    // A missing plan clears the reference date and week, yet the business data
                    // just loaded and its reference diners remain.
                    if (mealPlan == null)
                    {
                        View.ShowWarnningMessage($"参考日期为{Convert.ToDateTime(newValue).ToShortDateString()}的报餐单不存在，请确认！");
                        SetValue("FReferDate", null);
                        SetValue("FReferWeek", null);
                        return;
                    }
                    // FReferDate already holds newValue, so only the reference week needs writing.
                    SetValue("FReferWeek", GetWeekOfYear(Convert.ToDateTime(newValue)));
                    FillReferIndex(mealPlan);
                    FillIncomeActualIndex(mealPlan);
                    FillMealEntity("FBreakFast", "FBreakFastMealEntity", mealPlan);
                    FillMealEntity("FLunch", "FLunchMealEntity", mealPlan);
                    FillMealEntity("FDinner", "FDinnerMealEntity", mealPlan);
                    FillMealEntity("FMidnightOne", "FMidnightOneMealEntity", mealPlan);
                    FillMealEntity("FMidnightTwo", "FMidnightTwoMealEntity", mealPlan);
                    SetTotalProfitRate("FBreakFast");
                }
                else
                {
                    // On No the previous reference date is written back.
                    SetValue("FReferDate", oldValue);
                }
            }, "", MessageBoxType.Advise);
        }
        /// <summary>
        /// 获取指标的取值
        /// </summary>
        /// <param name="entityKey"></param>
        /// <param name="rowKey"></param>
        /// <param name="keyValue"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private object GetIndexValue(string entityKey, string rowKey, string keyValue, string field)
        {
            DynamicObjectCollection entity = this.View.Model.DataObject[entityKey] as DynamicObjectCollection;
            // Returns field from the first row of the given entry whose rowKey equals keyValue
            // ignoring case; First() throws when no row matches, so callers need an income row for
            // each meal time they use.
            return entity.Where(p => StringUtils.EqualsIgnoreCase(p[rowKey].ToString(), keyValue)).Select(p => p[field]).First();
        }
        /// <summary>
        /// 设置成本和售价
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="mealNumber"></param>
        /// <param name="row"></param>
        private void SetCostAndSaleAmount(string entityType, object mealNumber, int row)
        {
            // Cost = cost price × meal number and estimated amount = sale price × meal number;
            // e.g. 40 meals at cost 3.5 and sale 6 give 140 and 240.
            decimal costPrice = Convert.ToDecimal(this.Model.GetValue(entityType + "CostPrice", row));
            this.Model.SetValue(entityType + "CostAmount", costPrice * Convert.ToDecimal(mealNumber), row);
            decimal salePrice = Convert.ToDecimal(this.Model.GetValue(entityType + "SalePrice", row));
            this.Model.SetValue(entityType + "EstimatedAmount", salePrice * Convert.ToDecimal(mealNumber), row);
        }
        /// <summary>
        /// 设置总毛利率
        /// </summary>
        /// <param name="entityType"></param>
        private void SetTotalProfitRate(string entityType)
        {
            // Entity key and caption control are both built from the prefix, e.g. FLunch reads
            // FLunchMealEntity and writes the FLunchProfitRate control; rate = (sum estimated −
            // sum cost) × 100 / sum estimated, or 0 when nothing is estimated.
            DynamicObjectCollection dataList = this.View.Model.DataObject[$"{entityType}MealEntity"] as DynamicObjectCollection;
            decimal dTotalAmount = dataList.Sum(p => Convert.ToDecimal(p[entityType + "EstimatedAmount"]));
            decimal dTotalCostAmount = dataList.Sum(p => Convert.ToDecimal(p[entityType + "CostAmount"]));
            decimal rate = dTotalAmount == new decimal(0) ? new decimal(0) : ((dTotalAmount - dTotalCostAmount) * 100) / dTotalAmount;
            //更新毛利率控件
            View.GetControl(entityType + "ProfitRate").Text = $"毛利率({(rate == new decimal(0) ? "" : rate.ToString("F2"))}%)";
        }
        /// <summary>
        /// 设置当用餐份量变化时的值
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="mealTimes"></param>
        /// <param name="mealNumber">份量</param>
        /// <param name="row"></param>
        private void SetValueOfMealNumberChanged(string entityType, string mealTimes, object mealNumber, int row)
        {
            //金额处理
            SetCostAndSaleAmount(entityType, mealNumber, row);
            // Amounts are set first; the weight then follows as food weight × conversion × meal
            // number.
            decimal foodWeight = Convert.ToDecimal(this.Model.GetValue($"{entityType}FoodWeight", row));
            long weightUnitId = Convert.ToInt64((this.Model.GetValue($"{entityType}WEIGHTUNITID", row) as DynamicObject)["Id"]);
            long unitId = Convert.ToInt64((this.Model.GetValue($"{entityType}UNITID", row) as DynamicObject)["Id"]);
            // The factor between the row's weight unit and the food's unit comes from
            // SPPickMtrlServiceHelper.GetConvertTimes; e.g. food weight 0.25, factor 1 and 40
            // meals give weight 10.
            decimal conversionRate = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, unitId);
            //设置预估重量
            this.SetEntityValue(entityType, entityType + "WeightQty", foodWeight * conversionRate * Convert.ToDecimal(mealNumber), row);
            // People number = weight ÷ (per-person usage × income-unit factor); e.g. weight 10,
            // usage 0.2 and factor 1 give 50. It is skipped when the usage is missing or not
            // positive.
            object obj_usePerPerson = GetUsePerPerson(entityType, mealTimes, row);
            if (obj_usePerPerson != null && Convert.ToDecimal(obj_usePerPerson) > new decimal(0))
            {
                long incomeUnitId = Convert.ToInt64((GetIndexValue("FIncomeEntity", "FIncomeIndexItem_Id", mealTimes, "FUnitID") as DynamicObject)["Id"]);
                decimal incomeConvertTimes = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, incomeUnitId);
                // Math.Round on a decimal rounds halves to even, so 12.5 becomes 12 and 13.5
                // becomes 14.
                this.SetEntityValue(entityType, entityType + "PeopleNumber", Math.Round(foodWeight * conversionRate * Convert.ToDecimal(mealNumber) / (Convert.ToDecimal(obj_usePerPerson) * incomeConvertTimes)), row);
            }
            //计算主食份量
            if (Convert.ToBoolean(this.Model.GetValue($"{entityType}EdibleAccumulation", row)))
            {
                // When the edited row is an accumulating food, every non-accumulating row's meal
                // number is reset to the new people total.
                SetStapleMealNumber(entityType, $"{entityType}MealEntity", row);
            }
            //收入实际指标
            SetIncomeActualIndex(mealTimes, entityType, $"{entityType}MealEntity");
        }
        /// <summary>
        /// 获取就餐类型和餐次
        /// </summary>
        /// <param name="entityKey"></param>
        /// <param name="mealTimes"></param>
        /// <param name="entityType"></param>
        private void GetEntityType(string entityKey, ref string mealTimes, ref string entityType)
        {
            // Maps an entry key to its field prefix and meal-times id; an unknown key leaves both
            // ref values unchanged, so the callers' defaults survive.
            switch (entityKey.ToUpperInvariant())
            {
                case "FBREAKFASTMEALENTITY":
                    entityType = "FBreakFast";
                    mealTimes = "5dae59baa39292";
                    break;
                case "FLUNCHMEALENTITY":
                    entityType = "FLunch";
                    mealTimes = "5dae5a0ea39294";
                    break;
                case "FDINNERMEALENTITY":
                    entityType = "FDinner";
                    mealTimes = "5dae5a2aa39296";
                    break;
                case "FMIDNIGHTONEMEALENTITY":
                    entityType = "FMidnightOne";
                    mealTimes = "5dae5a6ba39298";
                    break;
                case "FMIDNIGHTTWOMEALENTITY":
                    entityType = "FMidnightTwo";
                    mealTimes = "5dae5a84a3929a";
                    break;
            }
        }
        /// <summary>
        /// 用餐份量变化
        /// </summary>
        /// <param name="field"></param>
        /// <param name="newValue"></param>
        /// <param name="row"></param>
        private void MealNumberChanged(string field, object newValue, int row)
        {
            // field is the upper-cased field key; the meal-times id passed here must match the one
            // GetEntityType returns for the same prefix.
            switch (field)
            {
                case "FBREAKFASTMEALNUMBER":
                    SetValueOfMealNumberChanged("FBreakFast", "5dae59baa39292", newValue, row);
                    break;
                case "FLUNCHMEALNUMBER":
                    SetValueOfMealNumberChanged("FLunch", "5dae5a0ea39294", newValue, row);
                    break;
                case "FDINNERMEALNUMBER":
                    SetValueOfMealNumberChanged("FDinner", "5dae5a2aa39296", newValue, row);
                    break;
                case "FMIDNIGHTONEMEALNUMBER":
                    SetValueOfMealNumberChanged("FMidnightOne", "5dae5a6ba39298", newValue, row);
                    break;
                case "FMIDNIGHTTWOMEALNUMBER":
                    SetValueOfMealNumberChanged("FMidnightTwo", "5dae5a84a3929a", newValue, row);
                    break;
            }
        }
        /// <summary>
        /// 设置预估重量变化时的值
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="mealTimes"></param>
        /// <param name="weightQty"></param>
        /// <param name="row"></param>
        private void SetValueOfWeightQtyChanged(string entityType, string mealTimes, object weightQty, int row)
        {
            // Reverse direction: meal number = round(weight ÷ (food weight × factor)); e.g. weight
            // 10, food weight 0.25 and factor 1 give 40. A food without a weight keeps its meal
            // number and amounts.
            decimal foodWeight = Convert.ToDecimal(this.Model.GetValue($"{entityType}FoodWeight", row));
            long weightUnitId = Convert.ToInt64((this.Model.GetValue($"{entityType}WEIGHTUNITID", row) as DynamicObject)["Id"]);
            //计算正餐数量
            if (foodWeight > new decimal(0))
            {
                long unitId = Convert.ToInt64((this.Model.GetValue($"{entityType}UNITID", row) as DynamicObject)["Id"]);
                decimal conversionRate = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, unitId);
                // The meal count is written with SetEntityValue, so it does not trigger the
                // meal-number recalculation again.
                SetEntityValue(entityType, $"{entityType}MealNumber", Math.Round(Convert.ToDecimal(weightQty) / (foodWeight * conversionRate)), row);
                //金额设置
                SetCostAndSaleAmount(entityType, Math.Round(Convert.ToDecimal(weightQty) / (foodWeight * conversionRate)), row);
            }
            //计算就餐人数
            object obj_usePerPerson = GetUsePerPerson(entityType, mealTimes, row);
            // People are derived from the typed weight: round(weight ÷ (usage × income-unit
            // factor)).
            if (obj_usePerPerson != null && Convert.ToDecimal(obj_usePerPerson) > new decimal(0))
            {
                long incomeUnitId = Convert.ToInt64((GetIndexValue("FIncomeEntity", "FIncomeIndexItem_Id", mealTimes, "FUnitID") as DynamicObject)["Id"]);
                decimal incomeConvertTimes = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, incomeUnitId);
                SetEntityValue(entityType, entityType + "PeopleNumber", Math.Round(Convert.ToDecimal(weightQty) / (Convert.ToDecimal(obj_usePerPerson) * incomeConvertTimes)), row);
            }
            //计算主食份量
            if (Convert.ToBoolean(this.Model.GetValue($"{entityType}EdibleAccumulation", row)))
            {
                SetStapleMealNumber(entityType, $"{entityType}MealEntity", row);
            }

            //收入实际指标
            SetIncomeActualIndex(mealTimes, entityType, $"{entityType}MealEntity");
        }
        /// <summary>
        /// 预估重量变化
        /// </summary>
        /// <param name="field"></param>
        /// <param name="newValue"></param>
        /// <param name="row"></param>
        private void WeightQtyChanged(string field, object newValue, int row)
        {
            switch (field)
            {
                case "FBREAKFASTWEIGHTQTY":
                    SetValueOfWeightQtyChanged("FBreakFast", "5dae59baa39292", newValue, row);
                    break;
                case "FLUNCHWEIGHTQTY":
                    SetValueOfWeightQtyChanged("FLunch", "5dae5a0ea39294", newValue, row);
                    break;
                case "FDINNERWEIGHTQTY":
                    SetValueOfWeightQtyChanged("FDinner", "5dae5a2aa39296", newValue, row);
                    break;
                case "FMIDNIGHTONEWEIGHTQTY":
                    SetValueOfWeightQtyChanged("FMidnightOne", "5dae5a6ba39298", newValue, row);
                    break;
                case "FMIDNIGHTTWOWEIGHTQTY":
                    SetValueOfWeightQtyChanged("FMidnightTwo", "5dae5a84a3929a", newValue, row);
                    break;
            }
        }
        /// <summary>
        /// 修改就餐人数时
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="mealTimes"></param>
        /// <param name="peopleNumber"></param>
        /// <param name="row"></param>
        private void SetValueOfPeopleNumberChanged(string entityType, string mealTimes, object peopleNumber, int row)
        {
            // Weight = people × usage × income-unit factor, then meal number = round(weight ÷
            // (food weight × factor)); e.g. 50 people, usage 0.2, both factors 1 and food weight
            // 0.25 give weight 10 and 40 meals.
            object obj_usePerPerson = GetUsePerPerson(entityType, mealTimes, row);
            // A null usage leaves only the typed people number; weight, meals, staple counts and
            // income actuals are not refreshed.
            if (obj_usePerPerson == null)
            {
                return;
            }
            long weightUnitId = Convert.ToInt64((this.Model.GetValue(entityType + "WEIGHTUNITID", row) as DynamicObject)["Id"]);
            long incomeUnitId = Convert.ToInt64((GetIndexValue("FIncomeEntity", "FIncomeIndexItem_Id", mealTimes, "FUnitID") as DynamicObject)["Id"]);
            decimal incomeConvertTimes = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, incomeUnitId);
            //设置预估重量
            SetEntityValue(entityType, entityType + "WeightQty", Convert.ToDecimal(peopleNumber) * Convert.ToDecimal(obj_usePerPerson) * incomeConvertTimes, row);
            decimal foodWeight = Convert.ToDecimal(this.View.Model.GetValue(entityType + "FoodWeight", row));
            if (foodWeight > new decimal(0))
            {
                long unitId = Convert.ToInt64((this.Model.GetValue(entityType + "UNITID", row) as DynamicObject)["Id"]);
                decimal convertTimes = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, unitId);
                // The meal count uses the same rounding as the weight handler so the cost update
                // below rebuilds the old count consistently.
                SetEntityValue(entityType, entityType + "MealNumber", Math.Round(Convert.ToDecimal(peopleNumber) * Convert.ToDecimal(obj_usePerPerson) * incomeConvertTimes / (foodWeight * convertTimes)), row);
                //金额设置
                SetCostAndSaleAmount(entityType, Math.Round(Convert.ToDecimal(peopleNumber) * Convert.ToDecimal(obj_usePerPerson) * incomeConvertTimes / (foodWeight * convertTimes)), row);
            }
            //计算主食份量
            if (Convert.ToBoolean(this.Model.GetValue($"{entityType}EdibleAccumulation", row)))
            {
                SetStapleMealNumber(entityType, $"{entityType}MealEntity", row);
            }
            //收入实际指标
            SetIncomeActualIndex(mealTimes, entityType, $"{entityType}MealEntity");
        }
        /// <summary>
        /// 就餐人数变化
        /// </summary>
        /// <param name="field"></param>
        /// <param name="newValue"></param>
        /// <param name="row"></param>
        private void PeopleNumberChanged(string field, object newValue, int row)
        {
            switch (field)
            {
                case "FBREAKFASTPEOPLENUMBER":
                    SetValueOfPeopleNumberChanged("FBreakFast", "5dae59baa39292", newValue, row);
                    break;
                case "FLUNCHPEOPLENUMBER":
                    SetValueOfPeopleNumberChanged("FLunch", "5dae5a0ea39294", newValue, row);
                    break;
                case "FDINNERPEOPLENUMBER":
                    SetValueOfPeopleNumberChanged("FDinner", "5dae5a2aa39296", newValue, row);
                    break;
                case "FMIDNIGHTONEPEOPLENUMBER":
                    SetValueOfPeopleNumberChanged("FMidnightOne", "5dae5a6ba39298", newValue, row);
                    break;
                case "FMIDNIGHTTWOPEOPLENUMBER":
                    SetValueOfPeopleNumberChanged("FMidnightTwo", "5dae5a84a3929a", newValue, row);
                    break;
            }
        }
        /// <summary>
        /// 获取使用人均用量
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="mealTimes"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private object GetUsePerPerson(string entityType, string mealTimes, int row)
        {
            // Accumulating foods use the meal time's FUsePerPerson, others FStapleFoodPerCapita;
            // the result is null when the indicator left that value empty.
            bool edible = Convert.ToBoolean(this.Model.GetValue("" + entityType + "EdibleAccumulation", row));
            object obj_usePerPerson = null;
            if (edible)
            {
                obj_usePerPerson = GetIndexValue("FIncomeEntity", "FIncomeIndexItem_Id", mealTimes, "FUsePerPerson");
            }
            else
            {
                obj_usePerPerson = GetIndexValue("FIncomeEntity", "FIncomeIndexItem_Id", mealTimes, "FStapleFoodPerCapita");
            }
            return obj_usePerPerson;
        }
        /// <summary>
        /// 通过报餐份数设置成本指标实际情况
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="newMealNumber"></param>
        /// <param name="oldMealNumber"></param>
        private void SetCostActualIndexByMealNumber(Context ctx, long orgId, long bomId, int newMealNumber, int oldMealNumber)
        {
            // Adjusts each cost index row by the BOM material cost difference between the new and
            // old meal counts, then recomputes every row's actual index as cost ÷ total actual
            // income × 100 rounded to 2 places, and recolours the row.
            List<DynamicObject> dataList = (View.Model.DataObject["FEntity"] as DynamicObjectCollection).ToList();
            if (dataList.Count == 0)
            {
                return;
            }
            List<CostIndex> list = GetCostIndex(ctx, orgId, bomId, newMealNumber, oldMealNumber);
            // The total comes from the income entry's FActualAmount, so SetIncomeActualIndex must
            // already have run for this change.
            decimal totalAmount = GetTotalAmount();
            CostIndex cost;
            decimal oldAmount, newAmount, costAmount;

            for (int i = 0; i < dataList.Count; i++)
            {
                costAmount = Convert.ToDecimal(dataList[i]["FCostAmount"]);
                if (list.Count > 0)
                {
                    // Rows whose index item has no BOM material keep their cost but still get
                    // their actual index refreshed against the new income total.
                    cost = list.Where(p => StringUtils.EqualsIgnoreCase(p.FItem, dataList[i]["FIndexItem_Id"].ToString())).FirstOrDefault();
                    if (cost != null)
                    {
                        oldAmount = cost.FOldCostAmount;
                        newAmount = cost.FNewCostAmount;
                        // Delta update: e.g. cost 500 with old BOM cost 60 and new BOM cost 90
                        // gives 530.
                        costAmount = costAmount + newAmount - oldAmount;
                        this.Model.SetValue("FCostAmount", costAmount, i);
                    }
                }
                // Example: cost 530 against an income total of 2000 gives 26.5; a zero income
                // total gives 0.
                this.Model.SetValue("FActualIndex", totalAmount == new decimal(0) ? new decimal(0) : Math.Round(costAmount / totalAmount * 100, 2), i);
                SetEntityRowBackColor("FEntity", i);
            }
        }
        /// <summary>
        /// 通过预估重量设置成本指标
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="entityType"></param>
        /// <param name="bomId"></param>
        /// <param name="oldWeightQty"></param>
        /// <param name="row"></param>
        private void SetCostActualIndexByWeightQty(Context ctx, long orgId, string entityType, long bomId, object oldWeightQty, int row)
        {
            List<DynamicObject> dataList = (View.Model.DataObject["FEntity"] as DynamicObjectCollection).ToList();
            if (dataList.Count == 0)
            {
                return;
            }
            int oldMealNumber = 0;
            //新的正餐数量
            int newMealNumber = Convert.ToInt32(Model.GetValue(entityType + "MealNumber", row));
            decimal foodWeight = Convert.ToDecimal(this.Model.GetValue(entityType + "FoodWeight", row));
            if (foodWeight > new decimal(0))
            {
                long weightUnitId = Convert.ToInt64((this.Model.GetValue(entityType + "WEIGHTUNITID", row) as DynamicObject)["Id"]);
                long unitId = Convert.ToInt64((this.Model.GetValue(entityType + "UNITID", row) as DynamicObject)["Id"]);
                decimal conversionRate = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, unitId);
                // The old count is the old weight converted the same way as the new count; e.g.
                // old weight 8, food weight 0.25 and factor 1 give 32.
                oldMealNumber = Convert.ToInt32(Math.Round(Convert.ToDecimal(oldWeightQty) / (foodWeight * conversionRate)));
            }
            // The new count was read back from the row, which SetValueOfWeightQtyChanged has
            // already rewritten.
            List<CostIndex> list = GetCostIndex(ctx, orgId, bomId, newMealNumber, oldMealNumber);
            decimal totalAmount = GetTotalAmount();
            CostIndex cost;
            decimal oldAmount, newAmount, costAmount;
            for (int i = 0; i < dataList.Count; i++)
            {
                costAmount = Convert.ToDecimal(dataList[i]["FCostAmount"]);
                if (list.Count > 0)
                {
                    cost = list.Where(p => StringUtils.EqualsIgnoreCase(p.FItem, dataList[i]["FIndexItem_Id"].ToString())).FirstOrDefault();
                    if (cost != null)
                    {
                        oldAmount = cost.FOldCostAmount;
                        newAmount = cost.FNewCostAmount;
                        costAmount = costAmount + newAmount - oldAmount;
                        this.Model.SetValue("FCostAmount", costAmount, i);
                    }
                }
                this.Model.SetValue("FActualIndex", totalAmount == new decimal(0) ? new decimal(0) : Math.Round(costAmount / totalAmount * 100, 2), i);
                SetEntityRowBackColor("FEntity", i);
            }
        }
        /// <summary>
        ///  通过就餐人数设置成本指标
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="entityType"></param>
        /// <param name="mealTimes"></param>
        /// <param name="oldPeopleNumber"></param>
        /// <param name="row"></param>
        private void SetCostActualIndexByPeopleNumber(Context ctx, long orgId, string entityType, string mealTimes, long bomId, object oldPeopleNumber, int row)
        {
            List<DynamicObject> dataList = (View.Model.DataObject["FEntity"] as DynamicObjectCollection).ToList();
            if (dataList.Count == 0)
            {
                return;
            }
            int oldMealNumber = 0;
            //新的正餐数量
            int newMealNumber = Convert.ToInt32(Model.GetValue(entityType + "MealNumber", row));
            object obj_usePerPerson = GetUsePerPerson(entityType, mealTimes, row);
            // Returns without touching the cost indices when the usage is null, matching
            // SetValueOfPeopleNumberChanged.
            if (obj_usePerPerson == null)
            {
                return;
            }
            long weightUnitId = Convert.ToInt64((this.Model.GetValue(entityType + "WEIGHTUNITID", row) as DynamicObject)["Id"]);
            long incomeUnitId = Convert.ToInt64((GetIndexValue("FIncomeEntity", "FIncomeIndexItem_Id", mealTimes, "FUnitID") as DynamicObject)["Id"]);
            decimal incomeConvertTimes = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, incomeUnitId);
            decimal foodWeight = Convert.ToDecimal(this.Model.GetValue(entityType + "FoodWeight", row));
            if (foodWeight > new decimal(0))
            {
                long unitId = Convert.ToInt64((this.Model.GetValue(entityType + "UNITID", row) as DynamicObject)["Id"]);
                decimal convertTimes = SPPickMtrlServiceHelper.GetConvertTimes(Context, weightUnitId, unitId);
                // The old count is rebuilt from the old people number through the same weight
                // formula; e.g. 40 people × 0.2 ÷ 0.25 gives 32.
                oldMealNumber = Convert.ToInt32(Math.Round(Convert.ToDecimal(oldPeopleNumber) * Convert.ToDecimal(obj_usePerPerson) * incomeConvertTimes / (foodWeight * convertTimes)));
            }
            List<CostIndex> list = GetCostIndex(ctx, orgId, bomId, newMealNumber, oldMealNumber);
            decimal totalAmount = GetTotalAmount();
            CostIndex cost;
            decimal oldAmount, newAmount, costAmount;
            for (int i = 0; i < dataList.Count; i++)
            {
                costAmount = Convert.ToDecimal(dataList[i]["FCostAmount"]);
                if (list.Count > 0)
                {
                    cost = list.Where(p => StringUtils.EqualsIgnoreCase(p.FItem, dataList[i]["FIndexItem_Id"].ToString())).FirstOrDefault();
                    if (cost != null)
                    {
                        oldAmount = cost.FOldCostAmount;
                        newAmount = cost.FNewCostAmount;
                        costAmount = costAmount + newAmount - oldAmount;
                        this.Model.SetValue("FCostAmount", costAmount, i);
                    }
                }
                this.Model.SetValue("FActualIndex", totalAmount == new decimal(0) ? new decimal(0) : Math.Round(costAmount / totalAmount * 100, 2), i);
                SetEntityRowBackColor("FEntity", i);
            }
        }
        /// <summary>
        ///  获取bomId
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private long GetFoodBOMID(string entityType, int row)
        {
            // Returns the row's food BOM id, or 0 when the row has no BOM.
            DynamicObject obj_foodBOM = this.Model.GetValue(entityType + "FoodBOMID", row) as DynamicObject;
            if (obj_foodBOM != null)
            {
                return Convert.ToInt64(obj_foodBOM["Id"]);
            }
            return 0;
        }
        /// <summary>
        /// 设置收入实际指标
        /// </summary>
        /// <param name="mealTimes"></param>
        /// <param name="entityType"></param>
        /// <param name="entityKey"></param>
        private void SetIncomeActualIndex(string mealTimes, string entityType, string entityKey)
        {
            // Updates the income row of this meal time: actual diners = people total of
            // accumulating rows, actual amount = estimated total of all rows in the meal entry;
            // only the first matching income row is changed and recoloured.
            List<DynamicObject> incomeEntity = (View.Model.DataObject["FIncomeEntity"] as DynamicObjectCollection).ToList();
            if (incomeEntity.Count == 0)
            {
                return;
            }
            List<DynamicObject> mealEntity = (View.Model.DataObject[entityKey] as DynamicObjectCollection).ToList();
            for (int i = 0; i < incomeEntity.Count; i++)
            {
                if (StringUtils.EqualsIgnoreCase(incomeEntity[i]["FIncomeIndexItem_Id"].ToString(), mealTimes))
                {
                    // Example: rows estimated at 120 and 80 with 50 accumulating people give
                    // actual amount 200 and actual diners 50.
                    View.Model.SetValue("FActualDiners", mealEntity.Where(p => Convert.ToBoolean(p[entityType + "EdibleAccumulation"])).Sum(p => Convert.ToDecimal(p[entityType + "PeopleNumber"])), i);
                    View.Model.SetValue("FActualAmount", mealEntity.Sum(p => Convert.ToDecimal(p[entityType + "EstimatedAmount"])), i);
                    SetEntityRowBackColor("FIncomeEntity", i);
                    break;
                }
            }
        }
        /// <summary>
        /// 获取总金额
        /// </summary>
        /// <returns></returns>
        private decimal GetTotalAmount()
        {
            DynamicObjectCollection incomeEntity = this.View.Model.DataObject["FIncomeEntity"] as DynamicObjectCollection;
            // Sums FActualAmount over every meal time; this is the denominator for every cost
            // actual index.
            decimal dTotalAmount = incomeEntity.Sum(p => Convert.ToDecimal(p["FActualAmount"]));
            return dTotalAmount;
        }

        /// <summary>
        /// 获取成本指标
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="foodBomId"></param>
        /// <param name="newMealNumber"></param>
        /// <param name="oldMealNumber"></param>
        private List<CostIndex> GetCostIndex(Context ctx, long orgId, long foodBomId, int newMealNumber, int oldMealNumber)
        {
            // Reads the approved, enabled BOM's material lines with each material's index item,
            // prices each through CateringMealServiceHelper.GetPrice and accumulates per index
            // item count × price × quantity for both counts; e.g. 0.1 at 20 and 0.05 at 40 of one
            // item with counts 30 and 20 give new 120 and old 80.
            List<CostIndex> list = new List<CostIndex>();
            string strQuery =
                $@"select c.FIdicatorProject,a.FMaterialID,a.FUnitID,a.FQty from T_TALNOVEL_MaterialList a inner join POS_FoodMaterialDef b on a.FID=b.FID 
                inner join T_BD_Material c on a.FMaterialID=c.FMaterialID 
                where b.FDocumentStatus = 'C' and b.FForbidStatus = 'A' and a.FID={foodBomId}";
            DynamicObjectCollection materials = DBUtils.ExecuteDynamicObject(ctx, strQuery);
            // No material lines give an empty list, and the callers then only refresh the actual
            // indices.
            if (materials != null && materials.Count > 0)
            {
                decimal price;
                CostIndex c;
                foreach (var item in materials)
                {
                    price = CateringMealServiceHelper.GetPrice(ctx, orgId, Convert.ToInt64(item["FMaterialID"]), Convert.ToInt64(item["FUnitID"]));
                    // Index items are merged ignoring case, so several materials of the same item
                    // add into one entry.
                    c = list.Where(p => StringUtils.EqualsIgnoreCase(p.FItem, item["FIdicatorProject"].ToString())).FirstOrDefault();
                    if (c != null)
                    {
                        c.FNewCostAmount = c.FNewCostAmount + newMealNumber * price * Convert.ToDecimal(item["FQty"]);
                        c.FOldCostAmount = c.FOldCostAmount + oldMealNumber * price * Convert.ToDecimal(item["FQty"]);
                    }
                    else
                    {
                        c = new CostIndex();
                        c.FItem = item["FIdicatorProject"].ToString();
                        c.FNewCostAmount = newMealNumber * price * Convert.ToDecimal(item["FQty"]);
                        c.FOldCostAmount = oldMealNumber * price * Convert.ToDecimal(item["FQty"]);
                        list.Add(c);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 设置分录行颜色
        /// </summary>
        /// <param name="entityKey"></param>
        /// <param name="row"></param>
        private void SetEntityRowBackColor(string entityKey, int row)
        {
            // Paints one row red (#FF0000) when it overruns its standard by more than the control
            // percentage, and light grey otherwise; rows without ratio control get no colour call.
            EntryEntity entity = this.View.BusinessInfo.GetEntryEntity(entityKey);
            DynamicObjectCollection entityData = this.Model.GetEntityDataObject(entity);
            if (entityData.Count == 0)
            {
                return;
            }
            List<KeyValuePair<int, string>> pairs = new List<KeyValuePair<int, string>>();
            if (StringUtils.EqualsIgnoreCase(entityKey, "FEntity"))
            {
                //透支指标
                bool edible = Convert.ToBoolean(entityData[row]["FCostIsControlRatio"]);
                // The flag read is the row's ratio-control switch copied from the indicator.
                if (edible)
                {
                    decimal stdIndex = new decimal(0);
                    if (entityData[row]["FStandardIndex"] != null)
                    {
                        stdIndex = Convert.ToDecimal(entityData[row]["FStandardIndex"]) / 100;
                    }
                    decimal actIndex = new decimal(0);
                    if (entityData[row]["FActualIndex"] != null)
                    {
                        actIndex = Convert.ToDecimal(entityData[row]["FActualIndex"]) / 100;
                    }
                    decimal ctl = Convert.ToDecimal(entityData[row]["FCostOverControlValue"]) / 100;
                    // Relative overrun: e.g. standard 30, actual 36 and control 10 give (0.36 −
                    // 0.30) / 0.30 = 0.2 > 0.1, so red. A zero standard is never red.
                    if (stdIndex != new decimal(0) && (actIndex - stdIndex) / stdIndex > ctl)
                    {
                        pairs.Add(new KeyValuePair<int, string>(row, "#FF0000"));
                    }
                    else
                    {
                        pairs.Add(new KeyValuePair<int, string>(row, "#F5F5F5"));
                    }
                }
            }
            else
            {
                //报餐收入指标
                bool edible = Convert.ToBoolean(entityData[row]["FIncomeIsControlRatio"]);
                if (edible)
                {
                    // An income row turns red when either diners or amount overruns; e.g. 100
                    // standard diners, 115 actual and control 10 give 0.15 > 0.1.
                    int stdDiners = Convert.ToInt32(entityData[row]["FStandardDiners"].ToString());
                    int actDiners = Convert.ToInt32(entityData[row]["FActualDiners"].ToString());
                    decimal stdAmount = Convert.ToDecimal(entityData[row]["FStandardAmount"].ToString());
                    decimal actAmount = Convert.ToDecimal(entityData[row]["FActualAmount"].ToString());
                    decimal ctl = Convert.ToDecimal(entityData[row]["FIncomeOverControlValue"]) / 100;
                    // The diner difference is converted to decimal before dividing, so 15 / 100
                    // becomes 0.15 rather than integer 0.
                    if ((stdDiners != 0 && Convert.ToDecimal(actDiners - stdDiners) / stdDiners > ctl) ||
                        (stdAmount != new decimal(0) && (actAmount - stdAmount) / stdAmount > ctl))
                    {
                        pairs.Add(new KeyValuePair<int, string>(row, "#FF0000"));
                    }
                    else
                    {
                        pairs.Add(new KeyValuePair<int, string>(row, "#F5F5F5"));
                    }
                }
            }
            // Only rows with ratio control add a colour pair, so nothing is sent to the grid
            // otherwise.
            if (pairs.Count > 0)
            {
                this.View.GetControl<EntryGrid>(entity.Key).SetRowBackcolor(pairs);
            }
        }
        /// <summary>
        /// 设置颜色
        /// </summary>
        /// <param name="row"></param>
        /// <param name="entity"></param>
        /// <param name="color"></param>
        private void SetRowBackColor(int row, EntryEntity entity, string color)
        {
            List<KeyValuePair<int, string>> pairs = new List<KeyValuePair<int, string>>();
            pairs.Add(new KeyValuePair<int, string>(row, color));
            // Sets a single row's background colour in the grid of the given entry.
            this.View.GetControl<EntryGrid>(entity.Key).SetRowBackcolor(pairs);
        }
        /// <summary>
        /// 删除分录空行
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="entityKey"></param>
        private void DeleteEmptyEntryRow(string entityType, string entityKey)
        {
            DynamicObjectCollection entities = this.Model.DataObject[entityKey] as DynamicObjectCollection;
            // Walks backwards so each delete does not shift the rows still to be visited; e.g.
            // with rows 0 and 1 empty in a three-row entry, row 1 is deleted before row 0.
            for (int i = entities.Count - 1; i >= 0; i--)
            {
                if (entities[i][entityType + "FOODID"] == null)
                {
                    this.Model.DeleteEntryRow(entityKey, i);
                }
            }
        }
        /// <summary>
        /// 获取所有食品数据
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, List<FoodInfo>> GetAllFoodData()
        {
            Dictionary<string, List<FoodInfo>> dataList = new Dictionary<string, List<FoodInfo>>();
            //早餐
            List<FoodInfo> list_breakfast = this.GetFoodData("FBreakFast", "FBreakFastMealEntity", "5dae59baa39292");
            if (list_breakfast != null && list_breakfast.Count > 0)
            {
                // Keyed by meal-times id; meal times without food rows are left out, and a result
                // with no meal times at all becomes null.
                dataList.Add("5dae59baa39292", list_breakfast);
            }
            //午餐
            List<FoodInfo> list_lunch = this.GetFoodData("FLunch", "FLunchMealEntity", "5dae5a0ea39294");
            if (list_lunch != null && list_lunch.Count > 0)
            {
                dataList.Add("5dae5a0ea39294", list_lunch);
            }
            //晚餐
            List<FoodInfo> list_dinner = this.GetFoodData("FDinner", "FDinnerMealEntity", "5dae5a2aa39296");
            if (list_dinner != null && list_dinner.Count > 0)
            {
                dataList.Add("5dae5a2aa39296", list_dinner);
            }
            //夜宵一
            List<FoodInfo> list_midnightOne = this.GetFoodData("FMidnightOne", "FMidnightOneMealEntity", "5dae5a6ba39298");
            if (list_midnightOne != null && list_midnightOne.Count > 0)
            {
                dataList.Add("5dae5a6ba39298", list_midnightOne);
            }
            //夜宵二
            List<FoodInfo> list_midnightTwo = this.GetFoodData("FMidnightTwo", "FMidnightTwoMealEntity", "5dae5a84a3929a");
            if (list_midnightTwo != null && list_midnightTwo.Count > 0)
            {
                dataList.Add("5dae5a84a3929a", list_midnightTwo);
            }
            if (dataList.Count > 0)
            {
                return dataList;
            }
            return null;
        }
        /// <summary>
        /// 获取导出excel的数据
        /// </summary>
        /// <returns></returns>
        private List<ExportFoodData> GetAllExportFoodData()
        {
            // Unlike GetAllFoodData this always returns a list, possibly empty, and labels each
            // meal time with a display text, the fifth entry using 特殊餐次.
            List<ExportFoodData> list = new List<ExportFoodData>();
            //早餐
            List<ExportFoodData> list_breakfast = this.GetExportFoodData("FBreakFast", "FBreakFastMealEntity", "早餐");
            if (list_breakfast != null && list_breakfast.Count > 0)
            {
                list.AddRange(list_breakfast);
            }
            //午餐
            List<ExportFoodData> list_lunch = this.GetExportFoodData("FLunch", "FLunchMealEntity", "午餐");
            if (list_lunch != null && list_lunch.Count > 0)
            {
                list.AddRange(list_lunch);
            }
            //晚餐
            List<ExportFoodData> list_dinner = this.GetExportFoodData("FDinner", "FDinnerMealEntity", "晚餐");
            if (list_dinner != null && list_dinner.Count > 0)
            {
                list.AddRange(list_dinner);
            }
            //夜宵一
            List<ExportFoodData> list_midnightOne = this.GetExportFoodData("FMidnightOne", "FMidnightOneMealEntity", "夜宵");
            if (list_midnightOne != null && list_midnightOne.Count > 0)
            {
                list.AddRange(list_midnightOne);
            }
            //夜宵二
            List<ExportFoodData> list_midnightTwo = this.GetExportFoodData("FMidnightTwo", "FMidnightTwoMealEntity", "特殊餐次");
            if (list_midnightTwo != null && list_midnightTwo.Count > 0)
            {
                list.AddRange(list_midnightTwo);
            }
            return list;
        }
        /// <summary>
        /// 获取食品数据
        /// </summary>
        /// <param name="entityType"></param>
        private List<FoodInfo> GetFoodData(string entityType, string entityKey, string mealTimes)
        {
            List<DynamicObject> dataList = (View.Model.DataObject[entityKey] as DynamicObjectCollection).ToList();
            if (dataList.Count > 0)
            {
                // One FoodInfo per food row with the meal number as quantity; FBillNo is read for
                // every row, so the bill must already have a number.
                List<FoodInfo> list = dataList.Where(p => p[entityType + "FoodID"] != null).Select(p => new FoodInfo()
                {
                    FOrgID = orgId,
                    FDeptID = Convert.ToInt64(p[entityType + "DeptID_Id"]),
                    FFoodID = Convert.ToInt64(p[entityType + "FoodID_Id"]),
                    FQty = Convert.ToDecimal(p[entityType + "MealNumber"]),
                    FMealTimes = mealTimes,
                    FBillNo = this.Model.GetValue("FBillNo").ToString(),
                }).ToList();
                return list;
            }
            return null;
        }

        /// <summary>
        /// 获取食品数据
        /// </summary>
        /// <param name="entityType"></param>
        private List<ExportFoodData> GetExportFoodData(string entityType, string entityKey, string mealTimes)
        {
            List<DynamicObject> dataList = (View.Model.DataObject[entityKey] as DynamicObjectCollection).ToList();
            if (dataList.Count > 0)
            {
                // Names come from each row's reference objects, so department, food kind and food
                // must all be set on every row that has a food.
                List<ExportFoodData> list = dataList.Where(p => p[entityType + "FoodID"] != null).Select(p => new ExportFoodData()
                {
                    FDate = Convert.ToDateTime(this.Model.GetValue("FDate")),
                    FMealTimes = mealTimes,
                    FDeptName = ((p[entityType + "DeptID"] as DynamicObject)["Name"]).ToString(),
                    FFoodKindName = ((p[entityType + "FoodKindID"] as DynamicObject)["Name"]).ToString(),
                    FFoodNo = p[entityType + "FoodNo"].ToString(),
                    FFoodName = ((p[entityType + "FoodID"] as DynamicObject)["Name"]).ToString(),
                    FPrice = Convert.ToDecimal(p[entityType + "SalePrice"])
                }).ToList();
                return list;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// 自动生成[食品销售清单]
        /// </summary>
        private void CreateFoodSalesBills()
        {
            // Sales lists are created only for an approved (C), not cancelled (A) bill whose
            // FIsCreateFoodSalesBill flag is still off.
            if (!StringUtils.EqualsIgnoreCase(this.Model.GetValue("FDocumentStatus").ToString(), "C"))
            {
                View.ShowWarnningMessage("单据未审核，不能生成食品销售清单！");
                return;
            }
            if (!StringUtils.EqualsIgnoreCase(this.Model.GetValue("FCancelStatus").ToString(), "A"))
            {
                View.ShowWarnningMessage("单据已作废，不能生成食品销售清单！");
                return;
            }
            // The flag comes from the model, which is refreshed from the database after each
            // generation below.
            if (Convert.ToBoolean(this.Model.GetValue("FIsCreateFoodSalesBill")))
            {
                View.ShowWarnningMessage("单据已生成食品销售清单！");
                return;
            }
            // The service receives this bill's id and returns the numbers of the created sales
            // lists; each number becomes one success result, and an empty result becomes a single
            // failure.
            var list = FoodSalesBillServiceHelper.CreateFoodSalesBillFromGM(base.Context, new List<int>() { Convert.ToInt32(this.Model.DataObject["Id"]) });
            OperateResultCollection resust = new OperateResultCollection();
            OperateResult opResult;
            if (list.Count() > 0)
            {
                foreach (var item in list)
                {
                    opResult = new OperateResult();
                    opResult.Message = $"单据编码为{item}的食品销售清单生成成功！";
                    opResult.Name = "生成食品销售清单";
                    opResult.SuccessStatus = true;
                    opResult.PKValue = "Exists";
                    resust.Add(opResult);
                }
            }
            else
            {
                opResult = new OperateResult();
                opResult.Message = "生成数据失败，请核查报餐单数据是否正确！";
                opResult.Name = "生成食品销售清单";
                opResult.SuccessStatus = false;
                opResult.PKValue = "Exists";
                resust.Add(opResult);
            }
            // The bill is reloaded by its primary key and replaces the model's data object, so the
            // form shows the stored bill, including FIsCreateFoodSalesBill, which is then
            // repainted.
            string[] strArray = new string[]
           {
                this.View.Model.GetPKValue().ToString()
           };
            FormMetadata formMetadata = MetaDataServiceHelper.Load(base.Context, "JALMEREN_CateringMealPlan", true) as FormMetadata;
            DynamicObject[] objs = BusinessDataServiceHelper.Load(base.Context, strArray, formMetadata.BusinessInfo.GetDynamicObjectType());
            this.View.Model.DataObject = objs.FirstOrDefault<DynamicObject>();
            this.View.UpdateView("FIsCreateFoodSalesBill");
            this.View.ShowOperateResult(resust);
        }
        /// <summary>
        /// 生成物料预估要货单
        /// </summary>
        private void GenerateEstimateGoods()
        {
            // Requisitions need an approved, not cancelled bill; the generated flag is then read
            // straight from the table rather than from the model.
            if (!StringUtils.EqualsIgnoreCase(this.Model.GetValue("FDocumentStatus").ToString(), "C"))
            {
                View.ShowWarnningMessage("单据未审核，不能生成物料预估要货单！");
                return;
            }
            if (!StringUtils.EqualsIgnoreCase(this.Model.GetValue("FCancelStatus").ToString(), "A"))
            {
                View.ShowWarnningMessage("单据已作废，不能生成物料预估要货单！");
                return;
            }
            // A true result means the stored bill already has requisitions, so nothing is
            // generated again.
            if (IsGenerateEstimateGoods(Convert.ToInt64(this.Model.DataObject["Id"])))//已自动生成物料预估要货单
            {
                View.ShowWarnningMessage("单据已生成物料预估要货单，不能生成物料预估要货单！");
                return;
            }
            Dictionary<string, List<FoodInfo>> lists = GetAllFoodData();
            if (lists == null || lists.Count == 0)
            {
                View.ShowWarnningMessage("没有食品数据，不能生成物料预估要货单！");
                return;
            }
            OperateResultCollection resust = new OperateResultCollection();
            foreach (var item in lists)
            {
                // One service call per meal time, with the bill's org as supplying organisation, a
                // fresh batch GUID and the catering date.
                List<long> orgIDs = new List<long>() { orgId };//供货组织
                string batchNo = Guid.NewGuid().ToString();//生成批次
                DateTime date = Convert.ToDateTime(this.Model.GetValue("FCateringDate"));
                // Each call yields one success or failure result named after the meal time's
                // display text from GetMealTimesName.
                bool msg = UnitsApplyGoodsServiceHelper.GetMaterialGroupBy(this.View.Context, item.Value, orgIDs, null, batchNo, date, 1);
                if (msg)
                {
                    OperateResult opResult = new OperateResult();
                    opResult.Message = $"{GetMealTimesName(base.Context, item.Key)}生成物料预估要货单成功！";
                    opResult.Name = "生成物料预估要货单";
                    opResult.SuccessStatus = true;
                    opResult.PKValue = "Exists";
                    resust.Add(opResult);
                }
                else
                {
                    OperateResult opResult = new OperateResult();
                    opResult.Message = $"{GetMealTimesName(base.Context, item.Key)}生成物料预估要货单失败，请检查报餐单该餐次数据是否正确！";
                    opResult.Name = "生成物料预估要货单";
                    opResult.SuccessStatus = false;
                    opResult.PKValue = "Exists";
                    resust.Add(opResult);
                }
            }
            // The food list was not empty, so there is one result per meal time and the reload and
            // repaint always run here.
            if (resust.Count > 0)
            {
                string[] strArray = new string[]
                {
                this.View.Model.GetPKValue().ToString()
                };
                FormMetadata formMetadata = MetaDataServiceHelper.Load(base.Context, "JALMEREN_CateringMealPlan", true) as FormMetadata;
                DynamicObject[] objs = BusinessDataServiceHelper.Load(base.Context, strArray, formMetadata.BusinessInfo.GetDynamicObjectType());
                this.View.Model.DataObject = objs.FirstOrDefault<DynamicObject>();
                this.View.UpdateView("FIsGenerateEstimateGoods");
                this.View.ShowOperateResult(resust);
            }

        }
        /// <summary>
        /// 是否已经生成预估要货单据
        /// </summary>
        /// <returns></returns>
        private bool IsGenerateEstimateGoods(long Id)
        {
            string strQuery = $"select FIsGenerateEstimateGoods from T_GM_CateringMealPlan where FID = {Id}";
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(Context, strQuery);
            // True only when the stored flag reads "1"; a missing row counts as not generated.
            return objs != null && objs.Count > 0 && (objs[0]["FIsGenerateEstimateGoods"]).ToString() == "1";
        }
        /// <summary>
        /// 默认本位币、汇率类型
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            // Delegates to SCMCommon with the field keys for organisation, exchange type, local
            // currency and settlement currency.
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs("1", "FUseOrgId", "FEXCHANGETYPEID", "FLOCALCURRID", "FSettleCurrId");
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);
        }
        /// <summary>
        /// 设置汇率
        /// </summary>
        private void SetExchangeRate()
        {
            DynamicObject objLocalCurrency = (DynamicObject) this.Model.GetValue("FLOCALCURRID");
            DynamicObject objExchangeType = (DynamicObject) this.Model.GetValue("FEXCHANGETYPEID");
            DynamicObject objSettleCurrency = (DynamicObject) this.Model.GetValue("FSettleCurrId");
            // All three of local currency, exchange type and settlement currency are needed;
            // otherwise the rate is left unchanged.
            if (objLocalCurrency == null || objExchangeType == null || objSettleCurrency == null)
            {
                return;
            }
            int localCurrencyId = Convert.ToInt32(objLocalCurrency["Id"]);
            int exchangeTypeId = Convert.ToInt32(objExchangeType["Id"]);
            int settleCurrencyId = Convert.ToInt32(objSettleCurrency["Id"]);
            DateTime createDate = this.Model.GetValue("FCreateDate") == null ? DateTime.MinValue : (DateTime) this.Model.GetValue("FCreateDate");
            
            // The same currency on both sides, or no create date, gives a rate of 1 without any
            // lookup.
            if (localCurrencyId == settleCurrencyId || createDate == DateTime.MinValue)
            {
                this.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // The service returns the rate as Key and its decimal places as Value; the rate
            // editor's scale is then set to that precision.
            KeyValuePair<decimal, int>  pair = CommonServiceHelper.GetExchangeRateAndDecimal(Context, settleCurrencyId, localCurrencyId, exchangeTypeId, createDate, createDate);
            this.Model.SetValue("FExchangeRate", pair.Key);
            //重新设置汇率的精度
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(pair.Value);
        }
        /// <summary>
        /// 获取餐次名称
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="mealTimes"></param>
        /// <returns></returns>
        private string GetMealTimesName(Context ctx, string mealTimes)
        {
            string strQuery = "select FDATAVALUE from T_BAS_ASSISTANTDATAENTRY_L where FENTRYID=@EntryId";
            // Looks up the display text of a meal-times id in the assistant data text table,
            // returning an empty string when none is found.
            return DBUtils.ExecuteScalar<string>(ctx, strQuery, "", new SqlParam("@EntryId", KDDbType.String, mealTimes));
        }
        /// <summary>
        /// 设置主食份量
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="entityKey"></param>
        /// <param name="row"></param>
        private void SetStapleMealNumber(string entityType, string entityKey, int row)
        {
            List<DynamicObject> entityData = (View.Model.DataObject[entityKey] as DynamicObjectCollection).ToList();
            if (entityData.Count == 0)
            {
                return;
            }
            // Every non-accumulating row gets the accumulating rows' people total as its meal
            // number; e.g. 30 and 20 people set each staple row to 50.
            decimal mealNumber = entityData
                                 .Where(p => Convert.ToBoolean(p[entityType + "EdibleAccumulation"]))
                                 .Sum(p => Convert.ToDecimal(p[entityType + "PeopleNumber"]));
            for (int i = 0; i < entityData.Count; i++)
            {
                // These writes go through DataChanged, so each staple row with units set
                // recalculates its own amounts, weight and cost; because staple rows are not
                // accumulating, this does not recurse back here.
                if (!Convert.ToBoolean(entityData[i][entityType + "EdibleAccumulation"]))
                {
                    this.Model.SetValue(entityType + "MealNumber", mealNumber, i);
                }
            }
            // Focus returns to the edited row after the staple rows were written.
            this.View.SetEntityFocusRow(entityKey, row);
        }
        /// <summary>
        /// 获取默认的重量单位
        /// </summary>
        /// <returns></returns>
        private int GetDefaultUnitID(long orgId)
        {
            // Reads FUnitID from the org's group-meal system parameter; 0 when it is unset, which
            // turns off unit defaulting for new rows.
            DynamicObject obj_unit = SystemParameterServiceHelper.GetParamter(this.Context,
                orgId, 0, "JALMEREN_GroupMealSystemParameter", "FUnitID", 0) as DynamicObject;
            if (obj_unit == null)
            {
                return 0;
            }
            return Convert.ToInt32(obj_unit["Id"]);
        }
        /// <summary>
        /// 导出食品数据到execl
        /// </summary>
        private void ExportDataToExcel()
        {
            // A blank status or Z is treated as not saved, as the warning states, and the export
            // stops.
            if (string.IsNullOrWhiteSpace(this.Model.GetValue("FDocumentStatus").ToString()) || this.Model.GetValue("FDocumentStatus").ToString() == "Z")
            {
                View.ShowWarnningMessage("数据未保存，不能导出！");
                return;
            }
            List<ExportFoodData> list = GetAllExportFoodData();
            if (list.Count == 0)
            {
                View.ShowWarnningMessage("没有食品数据，不能导出！");
                return;
            }
            DataSet exportSet = new DataSet();
            // One sheet named after the organisation; the first row holds the Chinese column
            // captions as a header, since the DataTable columns themselves use field keys.
            DataTable foodTable = exportSet.Tables.Add($"{(this.View.Model.GetValue("FOrgID") as DynamicObject)["Name"].ToString()}");
            foodTable.Columns.Add("FDate");
            foodTable.Columns.Add("FMealTimes");
            foodTable.Columns.Add("FDeptName");
            foodTable.Columns.Add("FFoodKindName");
            foodTable.Columns.Add("FFoodNo");
            foodTable.Columns.Add("FFoodName");
            foodTable.Columns.Add("FPrice");
            foodTable.BeginInit();
            // Header and data rows are all strings apart from the price.
            var row = foodTable.NewRow();
            row["FDate"] = "日期";
            row["FMealTimes"] = "餐次";
            row["FDeptName"] = "档口部门";
            row["FFoodKindName"] = "食品分类";
            row["FFoodNo"] = "食品编码";
            row["FFoodName"] = "食品名称";
            row["FPrice"] = "食品价格";
            foodTable.Rows.Add(row);
            foreach (var item in list)
            {
                row = foodTable.NewRow();
                row["FDate"] = item.FDate.ToShortDateString();
                row["FMealTimes"] = item.FMealTimes;
                row["FDeptName"] = item.FDeptName;
                row["FFoodKindName"] = item.FFoodKindName;
                row["FFoodNo"] = item.FFoodNo;
                row["FFoodName"] = item.FFoodName;
                row["FPrice"] = item.FPrice;
                foodTable.Rows.Add(row);
            }
            foodTable.EndInit();
            // The file name is the form name plus a timestamp to hundredths of a second; slashes
            // are stripped and PathUtils makes the rest a valid file name.
            string name = $@"{this.Model.BusinessInfo.GetForm().Name}_{DateTime.Now.ToString("yyyyMMddHHmmssff")}";
            string[] separators = new string[] { "/", @"\" };
            foreach (var str in separators)
            {
                name = name.Replace(str, "");
            }
            name = PathUtils.GetValidFileName(name);
            // The physical path is where the .xls file is written on the server; the server path
            // is the address the download form receives.
            string physicalPath = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, name) + ".xls";
            string serverPath = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, name) + ".xls";
            // BeginExport, ExportToFile and EndExport must run in this order to produce and save
            // the workbook.
            ExcelOperation excelOperation = new ExcelOperation(View);
            excelOperation.BeginExport();
            excelOperation.ExportToFile(exportSet, null);
            excelOperation.EndExport(physicalPath, SaveFileType.XLS);
            DynamicFormShowParameter param = new DynamicFormShowParameter();

            // The file download form opens in the container with the server path, from which the
            // client fetches the file.
            param.FormId = "BOS_FileDownLoad";//客户端下载地址格式窗体
            param.OpenStyle.ShowType = ShowType.InContainer;
            param.CustomParams.Add("IsExportData", "true");
            param.CustomParams.Add("url", serverPath);//客户端下载地址
            this.View.ShowForm(param);
        }
    }
}
