/*
 * Customizes the stock transfer bill form so that it can also serve as an inter-department
 * (department picking) transfer bill. When a new bill opens with CASEKey BMLTLD on the form, or
 * BMLTLD or BMLTLDLB reaching it through a parent page, the form swaps to another layout and uses
 * the bill type numbered BMLTLD as its default. Later hooks compare the bill's type id with that
 * bill type's id to pick the captions and to choose which of the tbCallList and tbCDCallList
 * toolbar items is visible. Each field change is passed to StockRefPriceExt for reference pricing,
 * except on a return row that already has both a consign price and a reference amount. During a
 * copy-row operation, pricing waits: DataChanged only records the rows that changed, and
 * AfterDoOperation prices them once the copy has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using IxbeNo.DE.Contracts;
using IxbeNo.BD.Contracts;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.BasedataController;
using Kingdee.BOS.Core.BasedataController.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Core;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.BD.ServiceHelper;
namespace IxbeNo.DE.CentralDistribution.Business.PlugIn;
/// <summary>
/// 部门领料单插件
/// </summary>
public class DeptPickMtrlEdit : AbstractCYBillPlugIn
{
    /// <summary>
    /// Row indexes that DataChanged records while a copy-row operation is running. AfterDoOperation
    /// prices each recorded row and then empties the list.
    /// </summary>
    private ArrayList rowIndexs = new ArrayList();
    /// <summary>
    /// True only between BeforeDoOperation and AfterDoOperation of a COPYENTRYROW or
    /// ASSOCIATEDCOPYENTRYROW operation. While it is set, DataChanged records rows instead of
    /// pricing them.
    /// </summary>
    private bool isCopyEntryRow = false;
    private static Dictionary<string, Dictionary<string, int>> dictTextField;
    /// <summary>
    /// Runs before the form is built, so the layout and its metadata can still be replaced here. It
    /// acts only on a new bill created the default way whose open parameter has a non-null parent
    /// page id. Because of that, the else branch below handles only a parent page id that is empty
    /// or whitespace.
    /// </summary>
    public override void PreOpenForm(PreOpenFormEventArgs e)
    {
        if ("ADDNEW".Equals(e.OpenParameter.Status.ToString()) &&
            ((BillOpenParameter)e.OpenParameter).CreateFrom == CreateFrom.Default
            && e.OpenParameter.ParentPageId != null)
        {
            // A parent page id on the open parameter means the form was opened from inside another page.
            // Without one, it was opened from an outside list, and only the form's own case key is
            // checked.
            if (!string.IsNullOrWhiteSpace(e.OpenParameter.ParentPageId))
            {
                // The form's own CASEKey of BMLTLD is enough. Otherwise the parent view is found
                // by its page id, and its CASEKey must be BMLTLDLB. A missing parameter is read as
                // an empty string and so matches neither value.
                if ((e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : e.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "BMLTLD" ||
                   (this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("CASEKey").ToString()) == "BMLTLDLB"
                    )
                {
                    // The same layout id is passed to the metadata cache, so the form metadata set
                    // here belongs to the layout just chosen. The else branch repeats this pair.
                    e.OpenParameter.LayoutId = "caeabdc3-7d7b-4ce3-8760-2205e293fbc1";
                    e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, "caeabdc3-7d7b-4ce3-8760-2205e293fbc1");
                }
            }
            else
            {
                //外部列表打开
                if ((e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : e.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "BMLTLD")
                {
                    e.OpenParameter.LayoutId = "caeabdc3-7d7b-4ce3-8760-2205e293fbc1";
                    e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, "caeabdc3-7d7b-4ce3-8760-2205e293fbc1");
                }
            }

        }
        // The base handler runs after the possible swap and receives the changed open parameter.
        base.PreOpenForm(e);

    }

    /// <summary>
    /// Sets the default bill type to the one numbered BMLTLD; the open status is not checked here.
    /// With a parent page, any of three triggers works: this form's CASEKey BMLTLD, the parent's
    /// CASEKey BMLTLDLB, or a parent form whose id is DE_SCMH_ApplyGoodsSum. Without a parent page,
    /// only the form's own BMLTLD CASEKey counts.
    /// </summary>
    public override void OnInitialize(InitializeEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(this.View.OpenParameter.ParentPageId))
        {
            //成本中心-部门领料-生成 || 部门间调拨单-取消
            if ((this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "BMLTLD" ||
                (this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "BMLTLDLB" ||
                this.View.ParentFormView.BillBusinessInfo.GetForm().Id == "DE_SCMH_ApplyGoodsSum")
            {
                //单据类型取值
                DynamicObject dybillType = GetBaseDataByByNumber("FBillTypeID", "BMLTLD", 0);
                // The lookup searches the FBillTypeID field by number on row 0. The record's Id is
                // the value DefaultBillTypeId holds, and AfterBindData compares against that same
                // Id.
                string billTypeID = dybillType["Id"] as string;
                ((BillOpenParameter)e.Paramter).DefaultBillTypeId = billTypeID;
            }
        }
        else
        {
            if ((this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "BMLTLD")
            {
                //单据类型取值
                DynamicObject dybillType = GetBaseDataByByNumber("FBillTypeID", "BMLTLD", 0);
                string billTypeID = dybillType["Id"] as string;
                ((BillOpenParameter)e.Paramter).DefaultBillTypeId = billTypeID;
            }
        }
        base.OnInitialize(e);

    }
    /// <summary>
    /// After data is bound, chooses between the inter-department and direct transfer presentation
    /// by comparing the open parameter's default bill type with the BMLTLD bill type's Id. The
    /// inter-department case disables the bill type and header owner type editors and shows
    /// tbCDCallList in place of tbCallList. The direct case does the reverse.
    /// </summary>
    public override void AfterBindData(EventArgs e)
    {
        base.AfterBindData(e);
        LocaleValue caption;
        LocaleValue innerTitle;
        // A form opened without a default bill type never matches, so it falls into the direct
        // transfer branch.
        if (this.View.OpenParameter.DefaultBillTypeId ==
            (GetBaseDataByByNumber("FBillTypeID", "BMLTLD", 0)["Id"]).ToString().Trim())
        {
            this.View.GetFieldEditor("FBillTypeID", 0).Enabled = false;
            this.View.GetControl("FOwnerTypeIdHead").Enabled = false;
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                // These captions are built from literal text in the user's locale. Whether a
                // caption reads as new or modify depends only on the open status.
                caption = new LocaleValue("部门间调拨单 - 新增", this.Context.UserLocale.LCID);
            }
            else
            {
                caption = new LocaleValue("部门间调拨单 - 修改", this.Context.UserLocale.LCID);
            }

            innerTitle = new LocaleValue("部门间调拨单", this.Context.UserLocale.LCID);
            View.GetMainBarItem("tbCallList").Visible = false;
            View.GetMainBarItem("tbCDCallList").Visible = true;
        }
        else
        {
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                caption = new LocaleValue("直接调拨单 - 新增", this.Context.UserLocale.LCID);
            }
            else
            {
                caption = new LocaleValue("直接调拨单 - 修改", this.Context.UserLocale.LCID);
            }

            innerTitle = new LocaleValue("直接调拨单", this.Context.UserLocale.LCID);
            View.GetMainBarItem("tbCallList").Visible = true;
            View.GetMainBarItem("tbCDCallList").Visible = false;
        }
        // setBillTitle sets titles from the bill type actually on the model. The two calls after
        // it then replace those titles with the captions chosen above, so the above captions are
        // what remains shown.
        setBillTitle((((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"]).ToString());
        this.View.SetFormTitle(caption);
        this.View.SetInnerTitle(innerTitle);
    }

    /// <summary>
    /// For a return transfer pushed with TransferTo, limits the target bills offered to those whose
    /// form id is STK_TransferDirect. Any other direction or operation keeps the full list from the
    /// base handler.
    /// </summary>
    public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
    {
        //用于解决部门间调拨单退库单从调拨单反写时取不到退库单的问题
        if (((this.View.Model.GetValue("FTransferDirect")).ToString()) == "RETURN" && e.ConvertOperation == FormOperationEnum.TransferTo)
        {
            // The convert targets are loaded fresh and then trimmed, so e.Bills ends up holding
            // only the filtered list.
            List<ConvertBillElement> elements = ConvertServiceHelper.GetConvertBills(this.Context, e.ConvertOperation, "STK_TransferDirect", true);
            //过滤数据
            List<ConvertBillElement> All = elements.Where(element => element.FormID.ToString() != "STK_TransferDirect").ToList();
            // Items are removed through a separately built list, because removing from elements
            // while enumerating it would throw.
            foreach (var T in All)
            {
                elements.Remove(T);
            }
            e.Bills = elements;

        }
        base.OnShowConvertOpForm(e);
    }

    /// <summary>
    /// Every field change on the form comes here, and e.Row tells which entry row the change
    /// belongs to.
    /// </summary>
    public override void DataChanged(DataChangedEventArgs e)
    {
        base.DataChanged(e);
        // A return row that already has a nonzero consign price and a nonzero reference amount is
        // left as it is, so an edit does not overwrite those values. Convert.ToDecimal turns null
        // into 0, so a missing value counts as zero and the row is priced.
        if (((this.View.Model.GetValue("FTransferDirect")).ToString()) == "RETURN"
            && Convert.ToDecimal(this.View.Model.GetValue("FConsignPrice", e.Row)) != 0
            && Convert.ToDecimal(this.View.Model.GetValue("FReferenceAmount", e.Row)) != 0
            )
        {
            return;
        }
        if (!isCopyEntryRow)
        {
            // Pricing is handed to the shared helper together with this event, a comma-delimited
            // list of entry field keys, and the keys of the organization, entry, material, date,
            // owner, stock, lot, quantity, price, unit and tax fields it works with.
            StockRefPriceExt.SetCurrentInStockPrice(this,
                e,
                ",FMATERIALID,FSRCSTOCKID,FOWNEROUTID,FSTOCKORGID,FLOT,FQTY,FBASEQTY,FUNITID,FBASEUNITID,",
                "FStockOutOrgId", "FBillEntry", "Entity", "FMATERIALID", "", "FDATE",
                "FOWNEROUTID",
                "FSRCSTOCKID",
                "FLot",
                "FAuxPropId",
                "FBASEQTY",
                "FQty",
                "FCONSIGNPRICE",
                "FUNITID",
                "FIsIncludedTax",
                "FEntryTaxRate");
        }
        else
        {
            // Each row is recorded once. Row 0 is never recorded, so the first entry row is not
            // priced after a copy.
            if (e.Row != 0 && !rowIndexs.Contains(e.Row))
                rowIndexs.Add(e.Row);
        }
    }

    /// <summary>
    /// 按钮事件，此处用于解决复制分录行功能
    /// </summary>
    /// <param name="e"></param>
    public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
    {
        base.BeforeDoOperation(e);
        // The operation code is upper-cased before matching, so the case of the configured code
        // does not matter.
        switch (e.Operation.FormOperation.Operation.ToUpper())
        {
            case "COPYENTRYROW":
            case "ASSOCIATEDCOPYENTRYROW":
                // Set before the copy runs, so the DataChanged events raised during the copy are
                // recorded rather than priced one at a time.
                isCopyEntryRow = true;
                break;
            // NEW marks this view's open parameter with CASEKey BMLTLD, the value that PreOpenForm
            // and OnInitialize check for.
            case "NEW":
                ((DynamicFormOpenParameter)this.View.OpenParameter).SetCustomParameter("CASEKey", "BMLTLD");
                break;
        }

    }

    /// <summary>
    /// Completes a copy-row operation: clears the flag, prices each recorded row, and applies the
    /// same return-row skip that DataChanged uses.
    /// </summary>
    public override void AfterDoOperation(AfterDoOperationEventArgs e)
    {
        base.AfterDoOperation(e);
        switch (e.Operation.Operation.ToUpper())
        {
            case "COPYENTRYROW":
            case "ASSOCIATEDCOPYENTRYROW":
                // Cleared before the loop, so a field change raised while rows are being priced
                // takes the normal DataChanged path. Otherwise it would be added to the list this
                // loop is going through.
                isCopyEntryRow = false;
                foreach (int rowIndex in rowIndexs)
                {
                    // Example: on a RETURN bill, a recorded row with consign price 5 and reference
                    // amount 0 fails the test and is priced. A row with 5 and 12 is skipped.
                    if (!(((this.View.Model.GetValue("FTransferDirect")).ToString()) == "RETURN"
                        && Convert.ToDecimal(this.View.Model.GetValue("FConsignPrice", rowIndex)) != 0
                        && Convert.ToDecimal(this.View.Model.GetValue("FReferenceAmount", rowIndex)) != 0)
                        )
                        GetRefCost(rowIndex);
                }
                // Emptied so that the next copy does not price rows recorded during this one.
                rowIndexs.Clear();
                break;
        }
    }
    #region 获取参考成本
    /// <summary>
    /// 获取参考成本
    /// </summary>
    private void GetRefCost(int rowIndex)
    {
        // Uses the helper's row-based call, with no change event, a false flag and an explicit row
        // index, so one row is priced outside DataChanged.
        StockRefPriceExt.SetCurrentInStockPrice(this,
                    "FStockOutOrgId", "FBillEntry", "Entity", "FMATERIALID", "", "FDATE",
                    "FOWNEROUTID",
                    "FSRCSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEQTY",
                    "FQty",
                    "FCONSIGNPRICE",
                    "FUNITID",
                    "FIsIncludedTax",
                    "FEntryTaxRate",
                    false,
                    rowIndex);
    }
    #endregion
    /// <summary>
    /// 多语言处理
    /// 1、部门间调拨单 -- 新增
    /// 2、部门间调拨单 -- 修改
    /// 1、直接调拨单 -- 新增
    /// 2、直接调拨单 -- 修改
    /// </summary>
    private void setBillTitle(string BillTypeID)
    {
        LocaleValue caption;
        LocaleValue innerTitle;
        // The open status is compared as a string. Any status other than ADDNEW gets the modify
        // captions.
        if ((((DynamicFormOpenParameter)View.OpenParameter).Status).ToString() == "ADDNEW")
        {
            // The id passed in is compared with the trimmed Id of the BMLTLD bill type. Any other
            // id, including another transfer bill type, gets the direct transfer captions.
            if (BillTypeID == ((this.GetBaseDataByByNumber("FBillTypeID", "BMLTLD", 0))["Id"]).ToString().Trim())
            {
                // Text here is loaded through ResManager under a resource key, unlike the literal
                // captions built in AfterBindData.
                caption = new LocaleValue(
                    ResManager.LoadKDString("部门间调拨单 - 新增", "016061000000955", SubSystemType.SCM));
                innerTitle = new LocaleValue(
                    ResManager.LoadKDString("部门间调拨单", "016061000000956", SubSystemType.SCM));
            }
            else
            {
                caption = new LocaleValue(
                    ResManager.LoadKDString("直接调拨单 - 新增", "016061000000957", SubSystemType.SCM));
                innerTitle = new LocaleValue(
                    ResManager.LoadKDString("直接调拨单", "016061000000958", SubSystemType.SCM));
            }
        }
        else
        {
            if (BillTypeID == ((this.GetBaseDataByByNumber("FBillTypeID", "BMLTLD", 0))["Id"]).ToString().Trim())
            {
                caption = new LocaleValue(
                    ResManager.LoadKDString("部门间调拨单 - 修改", "016061000001009", SubSystemType.SCM));
                innerTitle = new LocaleValue(
                    ResManager.LoadKDString("部门间调拨单", "016061000000956", SubSystemType.SCM));
            }
            else
            {
                caption = new LocaleValue(
                    ResManager.LoadKDString("直接调拨单 - 修改", "016061000001010", SubSystemType.SCM));
                innerTitle = new LocaleValue(
                    ResManager.LoadKDString("直接调拨单", "016061000000958", SubSystemType.SCM));
            }
        }
        this.View.SetFormTitle(caption);
        this.View.SetInnerTitle(innerTitle);
    }

    /// <summary>
    /// 更改状态
    /// </summary>
    /// <param name="e"></param>
    public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
    {
        // Resets toolbar visibility after the save, submit, approve and reject buttons. The choice
        // uses the bill type now on the model, not the open parameter's default that AfterBindData
        // reads.
        base.AfterBarItemClick(e);

        // Bar item keys are upper-cased, so the case of each key does not matter.
        switch (e.BarItemKey.ToUpper())
        {
            case "TBSAVE":
            case "TBSPLITSAVE":
                // After a save, an inter-department bill also gets the modify captions. Other bill
                // types keep their titles and only hide tbCDCallList.
                if (((((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"]).ToString().Trim()) ==
                    ((this.GetBaseDataByByNumber("FBillTypeID", "BMLTLD", 0))["Id"]).ToString().Trim())
                {
                    View.GetMainBarItem("tbCallList").Visible = false;
                    var localeValueCaption = new LocaleValue(
                        ResManager.LoadKDString("部门间调拨单 - 修改", "016061000000985", SubSystemType.SCM));
                    var localeValueInnerTitle = new LocaleValue(
                        ResManager.LoadKDString("部门间调拨单", "016061000000984", SubSystemType.SCM));
                    this.View.SetFormTitle(localeValueCaption);
                    this.View.SetInnerTitle(localeValueInnerTitle);
                    // Leaving the switch here means the line that hides tbCDCallList runs only for
                    // the other bill types.
                    break;
                }
                View.GetMainBarItem("tbCDCallList").Visible = false;
                break;
            case "TBSPLITSUBMIT":
            case "TBSUBMIT":
            case "TBSPLITAPPROVE":
            case "TBAPPROVE":
            case "TBREJECT":
                // Same choice as the save branch, but without changing any titles.
                if ((((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"]).ToString().Trim() ==
                    ((this.GetBaseDataByByNumber("FBillTypeID", "BMLTLD", 0))["Id"]).ToString().Trim())
                {
                    //单据类型
                    View.GetMainBarItem("tbCallList").Visible = false;
                    break;
                }
                View.GetMainBarItem("tbCDCallList").Visible = false;
                break;
        }
    }

    #region  根据给定的组件标识获取基础资料
    /// <summary>
    /// 根据给定的组件标识获取基础资料
    /// </summary>
    /// <param name="fieldKey">字段标识</param>
    /// <param name="number">基础资料编码</param>
    /// <param name="row">分录行索引</param>
    /// <returns>返回对应的基础资料动态对象</returns>
    private DynamicObject GetBaseDataByByNumber(string fieldKey, string number, int row)
    {
        // Only base-data fields can be searched by number. A field of any other type, or a null
        // field, fails the type test and the method returns null.
        Field field = this.View.BusinessInfo.GetField(fieldKey);
        // 基础资料字段类型
        if (!(field is BaseDataField))
        {
            return null;
        }
        BaseDataField bdField = field as BaseDataField;
        ComboFieldEditor billFieldEdit = this.View.GetControl<ComboFieldEditor>("FBillTypeID");
        // The query parameters are built from the model and this entity row, as the field's own
        // lookup would be. Row 0 is used for header fields such as FBillTypeID.
        DynamicObject dyRow = this.Model.GetEntityDataObject(bdField.Entity, row);
        // 构建核心基础资料查询参数对象
        QueryBuilderParemeter queryParam = bdField.BuildQueryParemeter(this.Model, dyRow);
        // 构建绝对编码过滤
        queryParam.FilterClauseWihtKey = bdField.Controller.BuildCoreFilterWithNumber(
            new BuildCoreFilterWithNumberArgs(this.Model, bdField, number, dyRow));
        // 调用核心基础资料加载，这和SQL语句访问数据库获取资料的道理一直
        DynamicObject[] dyAccounttableCode = BusinessDataServiceHelper.Load(this.Context, bdField.RefFormDynamicObjectType, queryParam); // DynamicObject类型的数据包
        // FirstOrDefault gives null when no record has the number. When several match, only the
        // first one loaded is returned.
        DynamicObject dyaccounttable = dyAccounttableCode.FirstOrDefault(); // 取加载结果中的第一条基础资料
        return dyaccounttable;
    }
    #endregion
    /// <summary>
    /// 设置字段名称
    /// </summary>
    private void SetFieldTitle(string BillTypeID)
    {
        //部门间调拨单
        if (BillTypeID.Trim() == "BMLTLD")
        {
            (this.View.GetFieldEditor("FStockOrgId", 0) as Control).SetCustomPropertyValue("Title", ResManager.LoadKDString("库存组织", "016061000000959", SubSystemType.SCM));
            (this.View.GetFieldEditor("FOwnerTypeIdHead", 0) as Control).SetCustomPropertyValue("Title", ResManager.LoadKDString("货主类型", "016061000000960", SubSystemType.SCM));
            (this.View.GetFieldEditor("FOwnerIdHead", 0) as Control).SetCustomPropertyValue("Title", ResManager.LoadKDString("货主", "016061000000961", SubSystemType.SCM));
            // This branch, chosen by comparing the trimmed argument with the number BMLTLD
            // (setBillTitle compares record Ids instead), applies picking wording. Header labels
            // are set through field editors, and entry column headers through the FBillEntry
            // grid's UpdateHeader.
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FQty", ResManager.LoadKDString("领料数量", "016061000000962", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FSrcStockId", ResManager.LoadKDString("领出仓库", "016061000000963", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FSrcStockLocId", ResManager.LoadKDString("领出仓位", "016061000000964", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FDestStockId", ResManager.LoadKDString("领入仓库", "016061000000965", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FDestStockLocId", ResManager.LoadKDString("领入仓位", "016061000000966", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FSrcStockStatusId", ResManager.LoadKDString("领出仓库状态", "016061000000967", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FDestStockStatusId", ResManager.LoadKDString("领入仓库状态", "016061000000968", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FSecQty", ResManager.LoadKDString("领料数量（辅助单位）", "016061000000969", SubSystemType.SCM)); ;
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FBaseQty", ResManager.LoadKDString("领料数量（基本单位）", "016061000000970", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FOwnerTypeId", ResManager.LoadKDString("领入货主类型", "016061000000971", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FOwnerId", ResManager.LoadKDString("领入货主", "016061000000972", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FOwnerTypeOutId", ResManager.LoadKDString("领出货主类型", "016061000000973", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FOwnerOutId", ResManager.LoadKDString("领出货主", "016061000000974", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FKeeperTypeId", ResManager.LoadKDString("领入保管者类型", "016061000000975", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FKeeperId", ResManager.LoadKDString("领入保管者", "016061000000976", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FKeeperTypeOutId", ResManager.LoadKDString("领出保管者类型", "016061000000977", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FKeeperOutId", ResManager.LoadKDString("领出保管者", "016061000000978", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FStockOutFlag", ResManager.LoadKDString("领出库存更新标志", "016061000000979", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FStockInFlag", ResManager.LoadKDString("领入库存更新标志", "016061000000980", SubSystemType.SCM));
            //发出
            View.GetControl("FPDQty").SetCustomPropertyValue("Title", ResManager.LoadKDString("领料数量", "016061000000962", SubSystemType.SCM));
            // The FPD-prefixed controls get matching labels through their Title property. Several
            // reuse the resource keys of the grid headers above, so both places show the same
            // text.
            View.GetControl("FPDSecQty").SetCustomPropertyValue("Title", ResManager.LoadKDString("领料数量（辅单位）", "016061000000981", SubSystemType.SCM));
            View.GetControl("FPDSrcStockId").SetCustomPropertyValue("Title", ResManager.LoadKDString("领出仓库", "016061000000963", SubSystemType.SCM));
            View.GetControl("FPDSrcStockLocId").SetCustomPropertyValue("Title", ResManager.LoadKDString("领出仓位", "016061000000964", SubSystemType.SCM));
            View.GetControl("FPDDestStockId").SetCustomPropertyValue("Title", ResManager.LoadKDString("领入仓库", "016061000000965", SubSystemType.SCM));
            View.GetControl("FPDDestStockLocId").SetCustomPropertyValue("Title", ResManager.LoadKDString("领入仓位", "016061000000966", SubSystemType.SCM));
            View.GetControl("FPDSrcStockStatusId").SetCustomPropertyValue("Title", ResManager.LoadKDString("领出库存状态", "016061000000982", SubSystemType.SCM));
            View.GetControl("FPDDestStockStatusId").SetCustomPropertyValue("Title", ResManager.LoadKDString("领入库存状态", "016061000000983", SubSystemType.SCM));
            View.GetControl("FPDKeeperTypeOutId").SetCustomPropertyValue("Title", ResManager.LoadKDString("领出保管者类型", "016061000000977", SubSystemType.SCM));
            View.GetControl("FPDKeeperOutID").SetCustomPropertyValue("Title", ResManager.LoadKDString("领出保管者", "016061000000978", SubSystemType.SCM));
            //接收
            View.GetControl("FPDKeeperTypeID").SetCustomPropertyValue("Title", ResManager.LoadKDString("领入保管者类型", "016061000000975", SubSystemType.SCM));
            View.GetControl("FPDKeeperID").SetCustomPropertyValue("Title", ResManager.LoadKDString("领入保管者", "016061000000976", SubSystemType.SCM));

        }
        else
        {
            (this.View.GetFieldEditor("FStockOrgId", 0) as Control).SetCustomPropertyValue("Title", ResManager.LoadKDString("调拨库存组织", "016061000000984", SubSystemType.SCM));
            (this.View.GetFieldEditor("FOwnerTypeIdHead", 0) as Control).SetCustomPropertyValue("Title", ResManager.LoadKDString("调拨货主类型", "016061000000985", SubSystemType.SCM));
            (this.View.GetFieldEditor("FOwnerIdHead", 0) as Control).SetCustomPropertyValue("Title", ResManager.LoadKDString("调拨货主", "016061000000986", SubSystemType.SCM));
            // Any other trimmed bill type number gets the transfer wording, for the same grid
            // columns and FPD controls as the branch above.
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FQty", ResManager.LoadKDString("调拨数量", "016061000000987", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FSrcStockId", ResManager.LoadKDString("调出仓库", "016061000000988", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FSrcStockLocId", ResManager.LoadKDString("调出仓位", "016061000000989", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FDestStockId", ResManager.LoadKDString("调入仓库", "016061000000990", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FDestStockLocId", ResManager.LoadKDString("调入仓位", "016061000000991", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FSrcStockStatusId", ResManager.LoadKDString("调出仓库状态", "016061000000992", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FDestStockStatusId", ResManager.LoadKDString("调入仓库状态", "016061000000993", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FSecQty", ResManager.LoadKDString("调拨数量（辅助单位）", "016061000000994", SubSystemType.SCM)); ;
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FBaseQty", ResManager.LoadKDString("调拨数量（基本单位）", "016061000000995", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FOwnerTypeId", ResManager.LoadKDString("调入货主类型", "016061000000996", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FOwnerId", ResManager.LoadKDString("调入货主", "016061000000997", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FOwnerTypeOutId", ResManager.LoadKDString("调出货主类型", "016061000000998", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FOwnerOutId", ResManager.LoadKDString("调出货主", "016061000000999", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FKeeperTypeId", ResManager.LoadKDString("调入保管者类型", "016061000001000", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FKeeperId", ResManager.LoadKDString("调入保管者", "016061000001001", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FKeeperTypeOutId", ResManager.LoadKDString("调出保管者类型", "016061000001002", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FKeeperOutId", ResManager.LoadKDString("调出保管者", "016061000001003", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FStockOutFlag", ResManager.LoadKDString("调出库存更新标志", "016061000001004", SubSystemType.SCM));
            View.GetControl<EntryGrid>("FBillEntry").UpdateHeader("FStockInFlag", ResManager.LoadKDString("调入库存更新标志", "016061000001005", SubSystemType.SCM));
            //发出
            View.GetControl("FPDQty").SetCustomPropertyValue("Title", ResManager.LoadKDString("调拨数量", "016061000000987", SubSystemType.SCM));
            View.GetControl("FPDSecQty").SetCustomPropertyValue("Title", ResManager.LoadKDString("调拨数量（辅单位）", "016061000001006", SubSystemType.SCM));
            View.GetControl("FPDSrcStockId").SetCustomPropertyValue("Title", ResManager.LoadKDString("调出仓库", "016061000000988", SubSystemType.SCM));
            View.GetControl("FPDSrcStockLocId").SetCustomPropertyValue("Title", ResManager.LoadKDString("调出仓位", "016061000000989", SubSystemType.SCM));
            View.GetControl("FPDDestStockId").SetCustomPropertyValue("Title", ResManager.LoadKDString("调入仓库", "016061000000990", SubSystemType.SCM));
            View.GetControl("FPDDestStockLocId").SetCustomPropertyValue("Title", ResManager.LoadKDString("调入仓位", "016061000000991", SubSystemType.SCM));
            View.GetControl("FPDSrcStockStatusId").SetCustomPropertyValue("Title", ResManager.LoadKDString("调出库存状态", "016061000001007", SubSystemType.SCM));
            View.GetControl("FPDDestStockStatusId").SetCustomPropertyValue("Title", ResManager.LoadKDString("调入库存状态", "016061000001008", SubSystemType.SCM));
            View.GetControl("FPDKeeperTypeOutId").SetCustomPropertyValue("Title", ResManager.LoadKDString("调出保管者类型", "016061000001002", SubSystemType.SCM));
            View.GetControl("FPDKeeperOutID").SetCustomPropertyValue("Title", ResManager.LoadKDString("调出保管者", "016061000001003", SubSystemType.SCM));
            //接收
            View.GetControl("FPDKeeperTypeID").SetCustomPropertyValue("Title", ResManager.LoadKDString("调入保管者类型", "016061000001000", SubSystemType.SCM));
            View.GetControl("FPDKeeperID").SetCustomPropertyValue("Title", ResManager.LoadKDString("调入保管者", "016061000001001", SubSystemType.SCM));
        }
    }

    /// <summary>
    /// 获取调拨单的单据类型
    /// </summary>
    /// <param name="fieldKey"></param>
    /// <param name="number"></param>
    /// <param name="row"></param>
    /// <returns></returns>
    private DynamicObject[] GetBillType(string fieldKey, string number, int row)
    {
        // Returns null when FBillTypeID is not a bill type field or has no bill type info. The
        // count check also guards the BillTypeInfo[0] read below.
        BillTypeField bdf = this.View.BusinessInfo.GetField("FBillTypeID") as BillTypeField;
        if (bdf == null || bdf.BillTypeInfo.Count == 0)
        {
            return null;
        }
        BaseDataField bdField = bdf;
        ComboFieldEditor billFieldEdit = this.View.GetControl<ComboFieldEditor>("FBillTypeID");
        DynamicObject dyRow = this.Model.GetEntityDataObject(bdField.Entity, row);
        // 构建核心基础资料查询参数对象
        QueryBuilderParemeter queryParam = bdField.BuildQueryParemeter(this.Model, dyRow);
        // This assignment replaces any filter the field built, restricting results to bill types
        // of the STK_TransferDirect form.
        queryParam.FilterClauseWihtKey = $"FBILLFORMID = 'STK_TransferDirect'";
        // Example: a number of BMLTLD or ALL keeps the filter unchanged and returns every transfer
        // bill type, BMLTLD included. Any other number adds a clause that drops the BMLTLD type.
        if (number != "BMLTLD" && number != "ALL")
        {
            queryParam.FilterClauseWihtKey += $" AND FNUMBER <> 'BMLTLD'";
        }
        // 调用核心基础资料加载，这和SQL语句访问数据库获取资料的道理一直
        DynamicObject[] dyAccounttableCode = BusinessDataServiceHelper.Load(this.Context, bdf.BillTypeInfo[0].DynamicObjectType,
            queryParam); // DynamicObject类型的数据包

        // The whole array is returned. It is empty when no bill type matches the filter.
        return dyAccounttableCode;
    }
}
