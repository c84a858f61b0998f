/*
 * Runs the client-side logic of a return-bill form that serves two kinds of bill: the bill type
 * numbered PSTHD and every other return bill type. While the form opens, the CASEKey custom
 * parameter (own, or PSTHDLB on the parent) picks a fixed layout and a default bill type.
 * AfterBindData then reads the distribution organisation's price-source parameter into CDPriceSrc,
 * fills default operator, price lists, customer and settlement organisation, and swaps toolbar
 * buttons and titles. On PSTHD bills, DataChanged clears and refetches row prices through
 * StockRefPriceExt for source A to D, and reapplies additional-list rates from PriceServiceHelper.
 * The isCopyEntryRow and isImport flags hold back this recalculation while rows are copied or
 * imported, and price-list lookups are limited to lists found for the two organisations and the
 * bill date.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.BasedataController.Args;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Import;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 配送退货单（销售退货单）单据插件
    /// </summary>
    [System.ComponentModel.Description("配送退货单（销售退货单）单据插件")]
    public class DistributionInputStock : AbstractCYBillPlugIn
    {

        /// <summary>
        /// Price source code, "A" until AfterBindData overwrites it from the organisation's system
        /// parameter, where "A" is also the fallback. GetEntryCost and GetRefCost pick their
        /// StockRefPriceExt calls by it. With "C", stock and owner changes no longer trigger a
        /// price refetch. With "D", changing the price list keeps the existing prices.
        /// </summary>
        string CDPriceSrc = "A";
        /// <summary>
        /// Row indexes whose reference cost AfterDoOperation refreshes after a row-copy operation.
        /// The list is cleared afterwards, so each index is processed once per copy.
        /// </summary>
        ArrayList rowIndexs = new ArrayList();
        
        /// <summary>
        /// True from BeforeDoOperation until AfterDoOperation of a copy-row operation. While it is
        /// set, DataChanged skips all of its own handling, so copied rows keep the values they were
        /// copied with.
        /// </summary>
        bool isCopyEntryRow = false;

        /// <summary>
        /// Set only in AfterBindData when the bound bill is not of the PSTHD type.
        /// BeforeUpdateValue reads it to refuse switching such a bill to the fixed bill type id.
        /// </summary>
        bool iscanCD = false;

        /// <summary>
        /// True only when the ImportView custom parameter converts to true and the view is an
        /// IImportView. It is set in OnInitialize and suppresses most price recalculation.
        /// </summary>
        bool isImport = false;

        /// <summary>
        /// 预执行打开窗体（可在此获取或预置相关打开参数）
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            // Only forms opened from a parent page are considered here. A form opened directly
            // keeps its default layout.
            if (!String.IsNullOrWhiteSpace(e.OpenParameter.ParentPageId))
            {
                // A new bill opened from a list may be flagged either by its own CASEKey or by the
                // list's CASEKey (PSTHDLB). The cast expects a bill open parameter.
                if (e.OpenParameter.Status.ToString() == "ADDNEW" //单据新增
                    && ((BillOpenParameter)e.OpenParameter).CreateFrom == CreateFrom.FromList) //新增暂停能新增版面
                {
                    // A missing CASEKey becomes an empty string, so the comparisons below simply
                    // fail rather than throwing.
                    string parentCustomParameter = e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" :
                     e.OpenParameter.GetCustomParameter("CASEKey").ToString();
                    // Reads the CASEKey of the parent form's open parameter, which is where a list
                    // marks itself with PSTHDLB.
                    string parentFormCASEKey = this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("CASEKey") == null ? "" :
                        this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId).OpenParameter.GetCustomParameter("CASEKey").ToString();
                    if (parentCustomParameter == "PSTHD" || parentFormCASEKey == "PSTHDLB")
                    {
                        // The layout id and the form metadata are replaced together, because the
                        // form is built from the metadata loaded for that same layout.
                        e.OpenParameter.LayoutId = "4422d312-3972-45bd-80b5-28755533df2f";
                        e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, "4422d312-3972-45bd-80b5-28755533df2f"); //重新换版面后需重新加载窗体模型
                    }
                }
                else
                {
                    // Any other case with a parent page, such as editing or viewing, relies only
                    // on the form's own CASEKey.
                    string parentCustomParameter = e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" :
                      e.OpenParameter.GetCustomParameter("CASEKey").ToString();
                    if (parentCustomParameter == "PSTHD")
                    {
                        e.OpenParameter.LayoutId = "4422d312-3972-45bd-80b5-28755533df2f";
                        e.OpenParameter.FormMetaData = FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId, "4422d312-3972-45bd-80b5-28755533df2f"); //重新换版面后需重新加载窗体模型
                    }
                }
            }
            base.PreOpenForm(e);
        }

        /// <summary>
        /// 窗体初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            // Uses the same CASEKey rules as PreOpenForm, but sets the default bill type instead
            // of the layout. With a parent page, the parent's PSTHDLB marker also counts.
            if (!String.IsNullOrWhiteSpace(this.View.OpenParameter.ParentPageId))
            {
                string openCASE = this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" :
                   this.View.OpenParameter.GetCustomParameter("CASEKey").ToString();
                string parentFormCASEKey = ((IDynamicFormView)this.View).ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" :
                    ((IDynamicFormView)this.View).ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString();
                if (openCASE == "PSTHD" || parentFormCASEKey == "PSTHDLB")
                {
                    // Needs a bill type numbered PSTHD to exist, because its Id is read directly
                    // from the returned object.
                    DynamicObject og_basetype = this.GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0);
                    // The Id is taken with an "as string" cast, which gives null if the stored Id
                    // is not a string.
                    string bd_bastypeid = og_basetype["Id"] as string;
                    ((BillOpenParameter)e.Paramter).DefaultBillTypeId = bd_bastypeid;
                }
            }
            else
            {
                string openCASE = this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" :
                    this.View.OpenParameter.GetCustomParameter("CASEKey").ToString();
                if (openCASE == "PSTHD")
                {
                    DynamicObject og_basetype = this.GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0);
                    string bd_bastypeid = og_basetype["Id"] as string;
                    ((BillOpenParameter)e.Paramter).DefaultBillTypeId = bd_bastypeid;
                }
            }
            // Both conditions must hold. A true ImportView flag on a view that is not an import
            // view leaves isImport false.
            this.isImport = Convert.ToBoolean(this.View.OpenParameter.GetCustomParameter("ImportView")) && this.View is IImportView;
            base.OnInitialize(e);
        }



        //当编辑框的值已经改变，还未写入数据模型的事件（可作校验当前编辑的数据是否合法）
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            switch (e.Key)
            {
                case "FBillTypeID":
                    // The Cancel below keeps the previous bill type in the model. Returning also
                    // skips any later cases.
                    if (e.Value.ToString() ==  "4dab5950aad4424fbe8777d415d4e632"&&iscanCD)// 单据类型ID编写  否定会导致出错，全局变量iscanCD判断的意义：区分点击其他入口跳转到配送退货单的加载时和点击其他入口跳转过来的配送退货单
                    {
                        View.ShowErrMessage(ResManager.LoadKDString("不支持在销售退货单入口新增配送退货单据类型！",
                            "016061000001039", SubSystemType.SCM), "", MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Looks up the PSTHD bill type Id fresh from the database. The other methods repeat
            // this lookup each time they need it.
            string PSTHDid = GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0)["Id"].ToString().Trim();
            //配送退货单
            if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString() == PSTHDid)
            {
                // DataChanged and GetRefCost compare against this open-parameter value, not
                // against the model's bill type. Writing it here is what turns on their price
                // logic for PSTHD bills.
                this.View.OpenParameter.DefaultBillTypeId = PSTHDid;
                DynamicObject FStockOrgId = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
                // Without a distribution organisation, the method returns right after the message.
                // That skips the price source, the defaults, the toolbar changes and the
                // organisation defaults at the end.
                if (FStockOrgId == null)
                {
                    View.ShowErrMessage("配送组织不可为空！", "", MessageBoxType.Advise);
                    return;
                }
                long FStockOrgId_id = Convert.ToInt64(FStockOrgId["id"]);
                // Reads the price source from this organisation's system parameter. The current
                // value, "A" at first, is passed as the default to return.
                this.CDPriceSrc = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<string>(this.Context, FStockOrgId_id, "DE_SCMS_SystemParameter", "FRGCDPriceSrc", this.CDPriceSrc);
                // Operator and price-list defaults apply only to new bills. Existing bills keep
                // their stored values.
                if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    this.SetDefaultOper();
                    // Bills created by push or from another bill keep the price lists brought from
                    // their source. Only other new PSTHD bills get the default price list and
                    // additional list.
                    if (this.View.OpenParameter.CreateFrom.ToString().Trim() != "Push"
                        && this.View.OpenParameter.CreateFrom != CreateFrom.CreateBill //下推过来会用到
                        && ((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString() == GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0)["Id"].ToString().Trim())
                    {
                        SetDefaultPriceList();
                        SetDefaultAddtionList();
                    }
                }
                // A PSTHD bill cannot change its type. It shows the tbCDCallList button in place
                // of tbCallList, and the else branch does the opposite.
                this.View.GetFieldEditor("FBillTypeID", 0).Enabled = false;
                this.View.GetMainBarItem("tbCallList").Visible = false;
                this.View.GetMainBarItem("tbCDCallList").Visible = true;
            }
            else
            {
                // Marks this view as a non-PSTHD bill, so BeforeUpdateValue blocks a change to the
                // fixed bill type from here on.
                this.iscanCD = true;
                LocaleValue bizTitle, headTitle;
                // The title tells a new bill apart from an edited one. The header title is the
                // same in both cases.
                if (this.View.OpenParameter.Status.ToString() == "ADDNEW")
                {
                    bizTitle = new LocaleValue(ResManager.LoadKDString("销售退货单 - 新增", "016061000001019", SubSystemType.SCM));
                    headTitle = new LocaleValue(ResManager.LoadKDString("销售退货单", "016061000001020", SubSystemType.SCM));
                }
                else
                {
                    bizTitle = new LocaleValue(ResManager.LoadKDString("销售退货单 - 修改", "016061000001022", SubSystemType.SCM));
                    headTitle = new LocaleValue(ResManager.LoadKDString("销售退货单", "016061000001020", SubSystemType.SCM));
                }
                this.View.SetFormTitle(bizTitle);
                this.View.SetInnerTitle(headTitle);
                this.View.GetMainBarItem("tbCallList").Visible = true;
                this.View.GetMainBarItem("tbCDCallList").Visible = false;
            }
            // Runs for both bill types. Copied bills and bills created from another bill keep
            // their organisation-derived values, while new ones derive customer and settlement
            // organisation from the current organisations.
            if (this.View.OpenParameter.CreateFrom != CreateFrom.Copy
                && this.View.OpenParameter.CreateFrom != CreateFrom.CreateBill   // 不是下推
                && this.View.OpenParameter.Status == OperationStatus.ADDNEW )    // 是新增
            {
                // 根据库存组织设置客户
                SetCustmorByRecOrgId();

                // 根据收货组织设置销售组织
                SetRecSettleOrgIdByFRecOrgId();
            }
        }

        //当模型数据发生改变后触发的事件（这里注意：要是没有更改参数（相同的数据），也会触发此函数）
        //这个可以对当前数据进行处理，对于多编辑项可以同时修改其他编辑框里的内容
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Price handling applies only when the open parameter's default bill type is PSTHD and
            // no row copy is running. GetEntryPrice runs on every change, because it does its own
            // field filtering.
            if (!this.isCopyEntryRow && this.View.OpenParameter.DefaultBillTypeId == GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0)["Id"].ToString().Trim())
            {
                // Runs before the switch, so a change to a key field can refetch that row's cost
                // price before header-level defaults are applied.
                GetEntryPrice(e);
                switch (e.Field.Key.ToUpper())
                {
                    // A new distribution organisation gives a new default stocker for the current
                    // user.
                    case "FSTOCKORGID"://配送组织
                        SetDefaultOper();
                        break;
                    // Sets the customer first, then the default lists. Writing FCDPriceListId and
                    // FCDAddtionListId changes model data, so their own cases below run in turn.
                    case "FRECORGID"://收货组织
                        SetCustmorByRecOrgId();
                        SetDefaultPriceList();
                        SetDefaultAddtionList();
                        break;
                    case "FOWNERID"://货主
                        // The new owner is converted to a long, so an empty owner arrives as 0.
                        // Only the changed row is updated.
                        SetSupplierByOwnerId(Convert.ToInt64(e.NewValue), e.Row);
                        break;
                    case "FCDPRICELISTID"://配送价目表
                        // Imported bills keep their incoming prices when the price list changes.
                        if (this.isCopyEntryRow || this.isImport)
                        {
                            break;
                        }
                        // For price sources other than "D", every row's price is set to zero
                        // before GetRefCost refetches the prices for the whole bill (row index
                        // -1).
                        if (this.CDPriceSrc != "D")
                        {
                            this.Clearprice();
                        }
                        GetRefCost(); //刷新公式单价
                        break;
                    case "FCDADDTIONLISTID":
                        // A new additional list reapplies addition rates to all rows, except
                        // during import.
                        if (!this.isImport)
                        {
                            GetAddtion();
                        }
                        break;
                }
            }
            base.DataChanged(e);
        }


        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            // Only PSTHD bills record copy operations or pass their CASEKey on.
            if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString() == GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0)["Id"].ToString().Trim())
            {
                switch (e.Operation.FormOperation.Operation.ToUpper())
                {
                    case "COPYENTRYROW":
                    case "ASSOCIATEDCOPYENTRYROW":
                        // The flag is cleared again in AfterDoOperation. In between, DataChanged
                        // ignores the field changes that the copy produces.
                        this.isCopyEntryRow = true;
                        break;
                    case "NEW":
                    case "DRAW":
                        ((DynamicFormOpenParameter)this.View.OpenParameter).SetCustomParameter("CASEKey", "PSTHD");
                        break;
                }
            }
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // Not limited by bill type, so the copy flag is always reset after a copy operation
            // ends.
            switch (e.Operation.Operation.ToUpper())
            {
                case "COPYENTRYROW":
                case "ASSOCIATEDCOPYENTRYROW":
                    this.isCopyEntryRow = false;
                    // Refetches the reference cost once for each recorded row, then empties the
                    // list so it is not processed again on the next copy.
                    foreach (int i in this.rowIndexs)
                    {
                        this.GetRefCost(i);
                    }
                    this.rowIndexs.Clear();
                    break;
            }
        }

         public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            // After save, submit, approve or reject, the call-list button that belongs to the
            // other bill type stays hidden.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSAVE":     //保存
                case "TBSPLITSAVE":
                    if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0)["Id"].ToString().Trim())
                    {
                        this.View.GetMainBarItem("tbCallList").Visible = false;
                    }
                    else
                    {
                        // Non-PSTHD bills also get their titles reset after saving, because the
                        // bill is now an existing one.
                        this.View.GetMainBarItem("tbCDCallList").Visible = false;
                        LocaleValue bizTitle = new LocaleValue(ResManager.LoadKDString("销售退货单 - 修改", "016061000001019", SubSystemType.SCM));
                        LocaleValue headTitle = new LocaleValue(ResManager.LoadKDString("销售退货单", "016061000001020", SubSystemType.SCM));

                        this.View.SetFormTitle(bizTitle);
                        this.View.SetInnerTitle(headTitle);
                    }
                    break;
                case "TBSPLITSUBMIT":
                case "TBSUBMIT":
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                case "TBREJECT":
                    if (((DynamicObject)this.View.Model.GetValue("FBillTypeID"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0)["Id"].ToString().Trim())
                    {
                        this.View.GetMainBarItem("tbCallList").Visible = false;
                    }
                    else
                    {
                        this.View.GetMainBarItem("tbCDCallList").Visible = false;
                    }
                    break;
            }
        }

        //F7
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            // Both the price list and the additional list are chosen from lists found for the
            // distribution organisation, the receiving organisation and the bill date.
            switch (e.FieldKey.ToUpper())
            {
                case "FCDPRICELISTID"://配送价目表
                case "FCDADDTIONLISTID"://追加价目表

                    // 获取价目表基于收货组织和日期过滤
                    DynamicObject customer = this.Model.GetValue("FRecOrgId") as DynamicObject;
                    // The price list filters need the receiving organisation, so the lookup is
                    // cancelled without one. It is cancelled likewise without a stock organisation.
                    if (null == customer)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("请先选择收货组织！",
                            "160000030002104", SubSystemType.SCM), "", MessageBoxType.Advise);
                        e.Cancel = true;
                        break;
                    }
                    // The receiving organisation's Id is passed to the price service in the
                    // customer position.
                    long iCustmor_id = Convert.ToInt64(customer["Id"]);
                    DateTime date = Convert.ToDateTime(this.Model.GetValue("FDATE"));
                    if (null == (this.Model.GetValue("FStockOrgId") as DynamicObject))
                    {
                        this.View.ShowErrMessage("配送组织不可为空！", "", MessageBoxType.Advise);
                        e.Cancel = true;
                        break;
                    }

                    // Each kind of list has its own service call. The final argument 2 is also
                    // used in BeforeSetItemValueByNumber, while the default setters pass 1.
                    List<long> listPriceListIds = new List<long>();
                    if (e.FieldKey.ToUpper() == "FCDPRICELISTID")
                    {
                        listPriceListIds = PriceServiceHelper.GetPriceList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]), iCustmor_id, date, 2);
                    }
                    else
                    {
                        listPriceListIds = PriceServiceHelper.GetAddtionList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]), iCustmor_id, date, 2);
                    }
                    if (listPriceListIds.Count > 0)
                    {
                        // The found ids become an IN clause, for example ids 101 and 102 give "fid
                        // in (101,102)". This clause is ANDed onto any filter that is already
                        // present.
                        var whereParam = string.Format("fid in ({0})", string.Join(",", listPriceListIds));
                        e.ListFilterParameter.Filter = string.IsNullOrEmpty(e.ListFilterParameter.Filter) ? whereParam : e.ListFilterParameter.Filter + " AND " + whereParam;
                    }
                    else
                    {
                        // A filter that never matches, so the picker shows no lists instead of all
                        // of them.
                        e.ListFilterParameter.Filter = "1 = 0";
                    }

                    break;
            }

        }

        /// <summary>
        /// Applies the same organisation and date rules when a user types a list number instead of
        /// picking it.
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            switch (e.BaseDataFieldKey.ToUpper())
            {
                case "FCDPRICELISTID"://配送价目表
                case "FCDADDTIONLISTID"://追加价目表

                    // 获取价目表基于收货组织和日期过滤
                    DynamicObject customer = this.Model.GetValue("FRecOrgId") as DynamicObject;
                    if (null == customer)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("请先选择收货组织！",
                            "160000030002104", SubSystemType.SCM), "", MessageBoxType.Advise);
                        // Cancel stops the number lookup. The break leaves the switch without
                        // building a filter.
                        e.Cancel = true;
                        break;
                    }
                    long iCustmor_id = Convert.ToInt64(customer["Id"]);
                    DateTime datetime = Convert.ToDateTime(this.Model.GetValue("FDATE"));
                    if (null == (this.Model.GetValue("FStockOrgId") as DynamicObject))
                    {
                        this.View.ShowErrMessage("配送组织不可为空！", "", MessageBoxType.Advise);
                        e.Cancel = true;
                        break;
                    }
                    List<long> listPriceListIds = new List<long>();
                    if (e.BaseDataFieldKey.ToUpper() == "FCDPRICELISTID")
                    {
                        listPriceListIds = PriceServiceHelper.GetPriceList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]), iCustmor_id, datetime, 2);
                    }
                    else
                    {
                        listPriceListIds = PriceServiceHelper.GetAddtionList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]), iCustmor_id, datetime, 2);
                    }
                    // When no list is found, the filter is left as it was.
                    if (listPriceListIds.Count > 0)
                    {
                        var whereParam = string.Format("fid in ({0})", string.Join(",", listPriceListIds));
                        e.Filter = string.IsNullOrEmpty(e.Filter) ? whereParam : e.Filter + " AND " + whereParam;
                    }
                    break;
            }
        }


        /// <summary>
        /// 获取bsaeField的基本数据对象包含该“FNumber”的数据，用于赋值设置
        /// </summary>
        /// <param name="fieldKey">要赋值的基础资料属性</param>
        /// <param name="number">要赋值的值</param>
        /// <param name="row"></param>
        /// <returns></returns>
        private DynamicObject GetBaseDataByByNumber(string fieldKey, string number, int row)
        {
            // Resolves a base-data record by its number, using the field's own query and the
            // platform's number filter for the given row's entity.
            Field field = this.View.BusinessInfo.GetField(fieldKey);

            // Non-base-data fields give null. Callers that read ["Id"] directly rely on
            // FBillTypeID being a base-data field with a match.
            if (field is BaseDataField == false)
            {
                return null;
            }

            BaseDataField baseDataField = field as BaseDataField;
            DynamicObject entity = this.Model.GetEntityDataObject(baseDataField.Entity, row);
            // Keeps the field's normal query settings, but replaces its key filter with a filter
            // on the given number.
            QueryBuilderParemeter parameter = baseDataField.BuildQueryParemeter(this.Model, entity);
            parameter.FilterClauseWihtKey = baseDataField.Controller.BuildCoreFilterWithNumber(new BuildCoreFilterWithNumberArgs(this.Model, baseDataField, number, entity));
            DynamicObject[] objDataCol = BusinessDataServiceHelper.Load(this.Context, baseDataField.RefFormDynamicObjectType, parameter);

            // Returns the first matching record, or null when no record has that number.
            return objDataCol.FirstOrDefault<DynamicObject>();
        }

        /// <summary>
        /// 获取BillTypeField的动态对象
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="number"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private DynamicObject[] GetBillType(string fieldKey, string number, int row)
        {
            // Loads the return-bill types for the form SAL_RETURNSTOCK. It returns null when the
            // bill type field is missing or has no type info.
            BillTypeField billTypeField = this.View.BusinessInfo.GetField("FBillTypeID") as BillTypeField;

            if (billTypeField == null || billTypeField.BillTypeInfo.Count == 0)
            {
                return null;
            }
            BaseDataField baseDataField = billTypeField;
            ComboFieldEditor objEditor = this.View.GetControl<ComboFieldEditor>("FBillTypeID");

            DynamicObject entity = this.Model.GetEntityDataObject(baseDataField.Entity, row);
            QueryBuilderParemeter parameter = baseDataField.BuildQueryParemeter(this.Model, entity);
            parameter.FilterClauseWihtKey = "FBILLFORMID = 'SAL_RETURNSTOCK'";
            // Only the numbers "PSTHD" and "ALL" include the PSTHD type. Any other number excludes
            // it from the result.
            if (number != "PSTHD" && number != "ALL")
            {
                parameter.FilterClauseWihtKey += " AND FNUMBER <> 'PSTHD'";
            }
            DynamicObject[] objDataCol = BusinessDataServiceHelper.Load(this.Context, billTypeField.
                BillTypeInfo[0].DynamicObjectType, parameter);
            return objDataCol;
        }

        /// <summary>
        /// 设置字段值
        /// </summary>
        /// <param name="key">字段标识</param>
        /// <param name="row">行索引</param>
        /// <param name="value">值</param>
        private void SetFieldValue(string key, int row, object value)
        {
            // Keys that are not in the bill's business info are ignored without error, so callers
            // can write fields that a layout may lack.
            if (this.View.BillBusinessInfo.ContainsKey(key))
            {
                this.View.Model.SetValue(key, value, row);
            }

        }
        /// <summary>
        /// 设置默认操作员
        /// </summary>
        /// <returns></returns>
        private void SetDefaultOper()
        {
            // orgId stays 0 when no distribution organisation is set, so no stocker is written.
            long orgId = 0;
            DynamicObject dyorg = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            if (dyorg != null)
            {
                orgId =Convert.ToInt64(dyorg["Id"]);
            }
            if (orgId > 0)
            {
                // Finds the operator linked to the current user in this organisation, using the
                // operator type code "WHY".
                long operId = IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetUserOperatorId(this.View.Context, this.View.Context.UserId, orgId, "WHY");
                // The returned id is written even if it is 0.
                this.View.Model.SetValue("FStockerId", operId);
            }
        }

        /// <summary>
        /// 获取成本价
        /// </summary>
        /// <param name="e"></param>
        private void GetEntryCost(DataChangedEventArgs e)
        {
            //查找入库记录
            if (this.CDPriceSrc == "A")
            {
                // Source "A" makes two calls on the Entity entry: the first without a price list,
                // then one with FCDPriceListId. Each call lists its trigger fields as a
                // comma-wrapped string.
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,", "FSTOCKORGID",
                  "FEntity", "Entity", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot",
                  "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID",
                  "FIsIncludedTax", "FEntryTaxRate");
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAUXPROPID,FBASEUNITQTY,", "FSTOCKORGID",
                  "FEntity", "Entity", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY",
                  "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate");
            }
            else if (this.CDPriceSrc == "B")
            {
                // 获取公式价
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAUXPROPID,FBASEUNITQTY,", "FSTOCKORGID",
                  "FEntity", "Entity", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot",
                  "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate");
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,", "FSTOCKORGID",
                  "FEntity", "Entity", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY",
                  "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate");
            }
            else if (this.CDPriceSrc == "C")
            {
                // Source "C" reads from the sales-out entries with the price list. Its trigger
                // fields leave out stock and owner.
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FBASEUNITQTY,FLOT,FAUXPROPID,", "FSTOCKORGID",
               "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "FCDPriceListId",
               "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY",
               "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate");
            }
            else if (this.CDPriceSrc == "D")
            {
                // Source "D" reads from the sales-out entries without a price list. Any other
                // CDPriceSrc value fetches nothing.
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,", "FSTOCKORGID",
                   "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY",
                   "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate");
            }
        }

        /// <summary>
        /// 刷新引用成本价
        /// </summary>
        /// <param name="rowIndex"></param>
        private void GetRefCost(int rowIndex = -1)
        {
            // Refreshes prices only when the open parameter marks the bill as PSTHD. A rowIndex of
            // -1 passes to the helper to cover the whole bill, and any other value covers just
            // that row.
            if (this.View.OpenParameter.DefaultBillTypeId == GetBaseDataByByNumber("FBillTypeID", "PSTHD", 0)["Id"].ToString().Trim())
            {
                if (this.CDPriceSrc == "A")
                {
                    // Unlike GetEntryCost, every branch here names SAL_OUTSTOCKENTRY as the source
                    // entity and passes true to the helper. The call patterns for A to D otherwise
                    // match GetEntryCost.
                    StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID",
                        "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot",
                        "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID",
                        "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                    StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID",
                      "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY",
                      "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                }
                else if (this.CDPriceSrc == "B")
                {
                    // 获取公式价
                    StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID",
                        "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot",
                        "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                    StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID",
                       "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY",
                       "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                }
                else if (this.CDPriceSrc == "C")
                {
                    StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID",
                     "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "FCDPriceListId",
                     "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY",
                     "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                }
                else if (this.CDPriceSrc == "D")
                {
                    StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID",
                      "FEntity", "SAL_OUTSTOCKENTRY", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY",
                      "FREALQTY", "FPRICE", "FPRICEUNITID", "FIsIncludedTax", "FEntryTaxRate", true, rowIndex);
                }
            }
        }

        private void GetEntryPrice(DataChangedEventArgs e)
        {
            //如果是下推则不取成本价
            var val = this.Model.GetValue("FSrcBillNo", e.Row);
            // A row with a source bill number keeps its pushed price and is never recalculated
            // here.
            if (val != null && (!ObjectUtils.IsNullOrEmpty(val.ToString().Trim())))
            {
                return;
            }
            var stock_contrast_cost = new List<string>() { "FSTOCKID", "FOWNERID", "FSTOCKORGID", "FLOT", "FAUXPROPID" };
            // With source "C", stock and owner changes no longer trigger a refetch.
            if (this.CDPriceSrc == "C")
            {
                stock_contrast_cost.Remove("FSTOCKID");
                stock_contrast_cost.Remove("FOWNERID");
            }
            if (!this.isImport)
            {
                // && binds tighter than ||. A refetch happens when the base quantity is set above
                // zero, or when a listed key field changes on a row whose base quantity is already
                // above zero.
                if (e.Field.Key.ToUpper() == "FBASEUNITQTY" && Convert.ToDecimal(e.NewValue) > 0 || stock_contrast_cost.Contains(e.Field.Key.ToUpper())
                    && Convert.ToDecimal(this.View.Model.GetValue("FBASEUNITQTY", e.Row)) > 0)
                {
                    // The order matters: clear the price, fetch the cost price, then apply the
                    // additional-list rates for this row.
                    this.Clearprice(e.Row);
                    GetEntryCost(e);
                    GetAddtion(e.Row);
                }
            }
            else
            {
                // Keeps only the first list entry, FSTOCKID. For example, five entries shrink to
                // one, so during import only a stock change can trigger a refetch.
                stock_contrast_cost.RemoveRange(1, stock_contrast_cost.Count - 1);
                if (stock_contrast_cost.Contains(e.Field.Key.ToUpper())
                    && this.CDPriceSrc != "C"
                    && Convert.ToDecimal(this.View.Model.GetValue("FBASEUNITQTY", e.Row)) > 0)
                {
                    // Row data is read straight from the entry collection, indexed by the changed
                    // row.
                    DynamicObjectCollection entrys = this.Model.DataObject["SAL_RETURNSTOCKENTRY"] as DynamicObjectCollection;
                    // On import, a changed row whose Price is above zero is not recalculated, so
                    // imported prices are kept rather than overwritten by fetched cost prices.
                    if (Convert.ToDecimal(entrys[e.Row]["Price"]) > 0)
                    {
                        return;
                    }
                    this.Clearprice(e.Row);
                    GetEntryCost(e);
                    GetAddtion(e.Row);
                }
            }
        }

        /// <summary>
        /// 设置默认价目表
        /// </summary>
        private void SetDefaultPriceList()
        {
            // Both organisations are required. Otherwise the current price list is left unchanged.
            if (this.View.Model.GetValue("FStockOrgId") != null && this.View.Model.GetValue("FRecOrgId") != null)
            {
                DateTime datetime = Convert.ToDateTime(this.Model.GetValue("FDATE"));
                // Takes the first list found for the two organisations and the date. When no list
                // is found, FirstOrDefault gives 0, and 0 is written.
                long lPriceListId = PriceServiceHelper.GetPriceList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]),
                 Convert.ToInt64(((DynamicObject)this.Model.GetValue("FRecOrgId"))["Id"]), datetime, 1).FirstOrDefault();
                this.Model.SetValue("FCDPriceListId", lPriceListId);
            }
        }

        /// <summary>
        /// 设置默认追加价目表
        /// </summary>
        private void SetDefaultAddtionList()
        {
            if (this.View.Model.GetValue("FStockOrgId") != null && this.View.Model.GetValue("FRecOrgId") != null)
            {
                DateTime datetime = Convert.ToDateTime(this.Model.GetValue("FDATE"));
                // Follows the same rules as SetDefaultPriceList, but for the additional list.
                long lPriceListId = PriceServiceHelper.GetAddtionList(this.Context, Convert.ToInt64(((DynamicObject)this.Model.GetValue("FStockOrgId"))["Id"]),
                   Convert.ToInt64(((DynamicObject)this.Model.GetValue("FRecOrgId"))["Id"]), datetime, 1).FirstOrDefault();
                this.Model.SetValue("FCDAddtionListId", lPriceListId);
            }
        }

        /// <summary>
        /// 取追加价目表信息
        /// </summary>
        /// <param name="rowIndex">-1为整单刷新，大于-1为对应行刷新</param>
        private void GetAddtion(int rowIndex = -1)
        {
            int i = 0;
            AddtionArgs stArgs = new AddtionArgs();
            AddtionDetailArg stArgsDetail;

            // Expects a distribution organisation, because its id is read without a null check.
            DynamicObject org = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            stArgs.StockOrgID = (long)Convert.ToInt32(org["id"]);

            DynamicObjectCollection materialKc = this.View.Model.DataObject["SAL_RETURNSTOCKENTRY"] as DynamicObjectCollection;

            stArgs.BillDate = System.Convert.ToDateTime(this.View.Model.GetValue("FDate").ToString());   // 单据日期

            // Without an additional list, AddtionListId stays at its default and the service is
            // still called.
            DynamicObject oAddtionList = (DynamicObject)this.View.Model.GetValue("FCDAddtionListId");
            if (oAddtionList != null)
            {
                stArgs.AddtionListId = (long)Convert.ToInt32(oAddtionList["id"]);
            }

            // Row index -1 refreshes the whole bill in a single service call. Any other value
            // refreshes only that row.
            if (rowIndex == -1) //整单刷新
            {
                foreach (DynamicObject material in materialKc)
                {
                    // Seq is 1-based, so Seq 3 maps to model row 2.
                    i = Convert.ToInt32(material["Seq"]) - 1;
                    DynamicObject oMaterial = (DynamicObject)this.View.Model.GetValue("FMaterialId", i);
                    if (oMaterial == null) { continue; }
                    // Rows without a material, or with a base quantity of 0, are left out of the
                    // request and keep their current rates.
                    if (Convert.ToDecimal(material["BaseUnitQty"]) == 0) continue;  // 零数量不计算价格
                    stArgsDetail = new AddtionDetailArg();
                    stArgsDetail.MaterialId = Convert.ToInt64(material["MaterialId_id"]); //真实ID
                    stArgsDetail.MaterialMasterId = Convert.ToInt64(oMaterial["msterID"]);    // 主档ID
                    stArgsDetail.BaseQty = Convert.ToDecimal(material["BaseUnitQty"]);
                    stArgsDetail.Row = i;

                    // The lot number comes from the lot object if there is one, otherwise from the
                    // free-text lot, otherwise "0".
                    var lot = material["Lot"];
                    if (lot is DynamicObject && lot != null)
                    {
                        DynamicObject oLot = lot as DynamicObject;
                        stArgsDetail.LotNo = oLot["Number"].ToString();
                    }
                    else
                    {
                        stArgsDetail.LotNo = material["Lot_Text"] == null ? "0" : material["Lot_Text"].ToString();
                    }

                    // A row without auxiliary properties is sent with AuxPropId 0.
                    var auxProp = material["AuxPropId"];
                    if (auxProp == null)
                    {
                        stArgsDetail.AuxPropId = 0L;
                    }
                    else
                    {
                        DynamicObject auxPropDynamicObject = auxProp as DynamicObject;
                        stArgsDetail.AuxProp = auxPropDynamicObject;
                        stArgsDetail.AuxPropId = Convert.ToInt64(auxPropDynamicObject["Id"]);
                    }
                    stArgs.AddtionDetailArg.Add(stArgsDetail);
                }

                // Each result carries the row it belongs to, so rates are written back to the
                // right rows even though some rows were skipped.
                var result = PriceServiceHelper.GetAddtionListArray(this.View.Context, stArgs);
                foreach (var item in result)
                {
                    int row = item.Row;

                    SetFieldValue("FAddtionRate", row, item.AddtionRate);
                    // The discount rate is the negative of the addition rate, for example an
                    // addition rate of 5 gives a discount rate of -5.
                    SetFieldValue("FDiscountRate", row, (0 - item.AddtionRate));
                    SetFieldValue("FAddtionPrice", row, item.AddtionPrice);
                    // Runs the field's update service, so values that depend on the discount rate
                    // are recalculated.
                    this.View.InvokeFieldUpdateService("FDiscountRate", row);
                }

            }
            else      // 分录物料刷新
            {
                stArgsDetail = new AddtionDetailArg();
                // rowIndex must be a valid index into the entry collection. The material id is
                // read before the checks below.
                DynamicObject material = materialKc[rowIndex];


                stArgsDetail.MaterialId = Convert.ToInt64(material["MaterialId_id"]); //真实ID
                DynamicObject oMaterial = (DynamicObject)this.View.Model.GetValue("FMaterialId", rowIndex);
                // Gives up on this row when it has no material or a base quantity of 0, so nothing
                // is requested or written.
                if (oMaterial == null) { return; }
                if (Convert.ToDecimal(material["BaseUnitQty"]) == 0) return;  // 零数量不计算价格
                stArgsDetail.MaterialMasterId = Convert.ToInt64(oMaterial["msterID"]);    // 主档ID

                stArgsDetail.BaseQty = Convert.ToDecimal(material["BaseUnitQty"]);
                stArgsDetail.Row = rowIndex;

                var lot = material["Lot"];
                if (lot is DynamicObject && lot != null)
                {
                    DynamicObject oLot = lot as DynamicObject;
                    stArgsDetail.LotNo = oLot["Number"].ToString();
                }
                else
                {
                    stArgsDetail.LotNo = material["Lot_Text"] == null ? "0" : material["Lot_Text"].ToString();
                }

                var auxProp = material["AuxPropId"];
                if (auxProp == null)
                {
                    stArgsDetail.AuxPropId = 0L;
                }
                else
                {
                    DynamicObject auxPropDynamicObject = auxProp as DynamicObject;
                    stArgsDetail.AuxProp = auxPropDynamicObject;
                    stArgsDetail.AuxPropId = Convert.ToInt64(auxPropDynamicObject["Id"]);
                }

                stArgs.AddtionDetailArg.Add(stArgsDetail);

                // Sends a one-row request. The results are written back the same way as in the
                // whole-bill branch.
                var result = PriceServiceHelper.GetAddtionListArray(this.View.Context, stArgs);
                foreach (var item in result)
                {
                    int row = item.Row;
                    SetFieldValue("FAddtionRate", row, item.AddtionRate);
                    SetFieldValue("FDiscountRate", row, (0 - item.AddtionRate));
                    SetFieldValue("FAddtionPrice", row, item.AddtionPrice);
                    this.View.InvokeFieldUpdateService("FDiscountRate", row);
                }

            }

        }

        /// <summary>
        /// 设置并获取客户
        /// </summary>
        private void SetCustmorByRecOrgId()
        {
            // Both organisations are needed. If either is empty, the return customer is left as it
            // is.
            DynamicObject FStockOrgId = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            if (FStockOrgId != null)
            {
                long iOrg_id = Convert.ToInt64(FStockOrgId["id"]);
                DynamicObject CustmorId = (DynamicObject)this.View.Model.GetValue("FRecOrgId");
                if (CustmorId != null)
                {
                    long iCustmor_id = Convert.ToInt64(CustmorId["id"]);
                    // Maps the receiving organisation, for the distribution organisation, to a
                    // customer id, which is written to FRetcustId.
                    long result = DEConvertServiceHelper.GetCustmorByOrgId(this.Context, iCustmor_id, iOrg_id);

                    this.View.Model.SetValue("FRetcustId", result);
                }
            }
        }

        /// <summary>
        /// 设置并获取供应商
        /// </summary>
        /// <param name="lOwnerID"></param>
        /// <param name="row"></param>
        private void SetSupplierByOwnerId(long lOwnerID, int row)
        {
            // Without a distribution organisation, neither the supplier nor the owner organisation
            // of the row changes.
            DynamicObject FStockOrgId = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            if (FStockOrgId != null)
            {
                long iOrg_id = Convert.ToInt64(FStockOrgId["id"]);
                long SupplierId = DEConvertServiceHelper.GetSupplierByOrgId(this.Context, lOwnerID, iOrg_id);

                // The supplier is set on the row before the owner organisation is checked, so it
                // is written even when the method returns early below.
                this.View.Model.SetValue("FEOwnerSupplierId", SupplierId, row);

                OrgField orgField = this.View.BusinessInfo.GetField("FOwnerOrgId") as OrgField;
                if (orgField.OrgBizRel == null)
                {
                    return;
                }
                // Looks up the organisation related to the owner through the field's business
                // relation. A result of -1 means none was found, and the owner itself is used.
                long iowner_id = DEConvertServiceHelper.GetOrgBizRelation(this.Context, orgField.OrgBizRel, lOwnerID);
                if (iowner_id == -1)
                {
                    iowner_id = lOwnerID;
                }
                this.View.Model.SetValue("FOwnerOrgId", iowner_id, row);
            }
        }

        private void SetRecSettleOrgIdByFRecOrgId()
        {
            // Without a receiving organisation, the settlement organisation stays unchanged.
            var oRecOrgId = this.View.Model.GetValue("FRecOrgId");
            if (oRecOrgId == null)
            {
                return;
            }
            long recOrgId = Convert.ToInt64(((DynamicObject)oRecOrgId)["id"]);
            OrgField orgField = this.View.BusinessInfo.GetField("FRecSettleOrgId") as OrgField;
            if (orgField.OrgBizRel == null)
            {
                return;
            }
            // Follows the same rule as the owner organisation: the related organisation, or the
            // receiving organisation itself when the lookup returns -1.
            long iowner_id = DEConvertServiceHelper.GetOrgBizRelation(this.Context, orgField.OrgBizRel, recOrgId);
            if (iowner_id == -1)
            {
                iowner_id = recOrgId;
            }
            this.View.Model.SetValue("FRecSettleOrgId", iowner_id);
            
        }

        // 只能置0
        private void Clearprice(int row = -1)
        {
            // Whether the bill includes tax decides which price is cleared: FTAXPRICE when tax is
            // included, FPrice when it is not.
            var tax = Convert.ToBoolean(this.View.Model.GetValue("FIsIncludedTax"));
            // Row -1 clears every row of FEntity, and any other value clears just that row.
            if (row == -1)
            {
                var count = this.View.Model.GetEntryRowCount("FEntity");
                for (var i = 0; i < count; i++)
                {
                    if (!tax)
                    {
                        // Each cleared row gets its value set, its display refreshed, and its
                        // field update service run, so dependent amounts follow the zero price.
                        this.View.Model.SetValue("FPrice", 0, i);
                        this.View.UpdateView("FPrice", i);
                        this.View.InvokeFieldUpdateService("FPrice", i);  // 校验 主计量单位
                    }
                    else
                    {
                        this.View.Model.SetValue("FTAXPRICE", 0, i);
                        this.View.UpdateView("FTAXPRICE", i);
                        this.View.InvokeFieldUpdateService("FTAXPRICE", i);
                    }
                }
            }
            else
            {
                if (!tax)
                {
                    this.View.Model.SetValue("FPrice", 0, row);
                    this.View.UpdateView("FPrice", row);
                    this.View.InvokeFieldUpdateService("FPrice", row);
                }
                else
                {
                    this.View.Model.SetValue("FTAXPRICE", 0, row);
                    this.View.UpdateView("FTAXPRICE", row);
                    this.View.InvokeFieldUpdateService("FTAXPRICE", row);
                }
            }
        }

    }

}
