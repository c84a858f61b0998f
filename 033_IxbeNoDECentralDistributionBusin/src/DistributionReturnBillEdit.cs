/*
 * Fills defaults, filters lookups and prices the lines of a return bill that has a header and an
 * entry grid, by reacting to form lifecycle, data-change and lookup events. OnInitialize records
 * whether the view is an import view. AfterBindData loads the price source setting for the
 * receiving organization into CDPriceSrc and sets the default stocker and purchase price list.
 * DataChanged first runs GetEntryPrice, which clears a line price and recomputes it through
 * GetEntryCost, then routes the changed field to the supplier, currency, exchange-rate, operator
 * or price-list setters. BeforeF7Select and BeforeSetItemValueByNumber add SQL conditions built by
 * GetFieldFilter and GetStockFieldFilter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Import;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Business;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.FIN.App.Core;
using IxbeNo.SCM.Business;
using IxbeNo.SCM.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 门店退货单表单插件
    /// </summary>
    [Description("门店退货单单据插件")]
    public class DistributionReturnBillEdit : AbstractCYBillPlugIn
    {

        /// <summary>
        /// Price source code that selects the pricing branch in GetEntryCost, GetRefCost and
        /// GetEntryPrice: A latest purchase price, B standard price, C current price, D historic
        /// conversion. It holds "C" until AfterBindData replaces it with the organization's system
        /// parameter, so any DataChanged that runs earlier uses the current-price rules.
        /// </summary>
        String CDPriceSrc = "C";
        /// <summary>
        /// 是否执行导入逻辑
        /// </summary>
        private bool isImport = false;

        /// <summary>
        /// 添加新行时，赋默认值
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateModelData(EventArgs e)
        {
            // Defaults are applied only to a brand-new bill that is not being generated from
            // another bill, so values carried over from a source bill are not overwritten.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW && 
                View.OpenParameter.CreateFrom != CreateFrom.CreateBill)
            {
                // Fills currency, exchange type and exchange rate from the settlement
                // organization.
                SetDefault();
            }
        }

        /// <summary>
        /// Runs before the other events here, so isImport is already set when DataChanged and
        /// GetEntryPrice read it.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // 判断是否导入时插件初始化
            this.isImport = Convert.ToBoolean(View.OpenParameter.GetCustomParameter("ImportView")) && this.View is IImportView;
        }

        /// <summary>
        /// 界面数据绑定完成后事件 
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // 设置转换历史价格方案
            var stockObj = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            // Without a receiving organization the price source cannot be looked up, so the rest
            // of the method, including the new-bill defaults, is skipped after the error is shown.
            if (stockObj == null)
            {
                this.View.ShowErrMessage("收货组织不可为空！");
                return;
            }

            // The organization object is read with the lowercase key "id"; the other methods in
            // this class read "Id".
            var stockOrgId = Convert.ToInt64(stockObj["id"]);
            // The current CDPriceSrc ("C" at this point) is passed as the fallback value for the
            // parameter lookup.
            this.CDPriceSrc = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue(this.Context, stockOrgId, "DE_SCMS_SystemParameter", "FRGCDPriceSrc", this.CDPriceSrc);


            // Stocker and price-list defaults are set only while adding a new bill, not when an
            // existing bill is opened.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                SetDefaultOper();
                // A bill pushed from a source bill or copied from another bill keeps the price
                // list it came with.
                if (this.View.OpenParameter.CreateFrom != CreateFrom.CreateBill && this.View.OpenParameter.CreateFrom != CreateFrom.CopyBill)
                {
                    SetDefaultPriceList(); // 在下推、复制时不触发默认过程
                }
            }
        }

        /// <summary>
        /// GetEntryPrice runs for every changed field before the switch, so a price may already
        /// have been recomputed when a case below runs.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // NewValue和OldValue有时会为null。
            GetEntryPrice(e);
            // Field keys are upper-cased, so each case must be written in upper case to match.
            switch (e.Field.Key.ToUpper())
            {
                case "FCDPRICELISTID": // 门店采购价目表
                    // Under price source D the existing line prices are kept when the store price
                    // list changes; under every other source all line prices are zeroed before
                    // being fetched again.
                    if(CDPriceSrc != "D")
                    {
                        Clearprice();
                    }
                    // Called without a row index, so it uses the default rowIndex of -1.
                    GetRefCost();
                    break;
                case "FMATERIALID":
                    // A material change reloads the row's default BOM, then refreshes the supplier
                    // of that row only.
                    var materialInfo = this.Model.GetValue("FMATERIALID", e.Row) as DynamicObject;
                    this.Model.SetValue("FBOMID", IxbeNo.DE.Business.DECommon.GetBomDefaultValueByMaterial(this, "FBOMID", materialInfo, false), e.Row);
                    SetSupplierByDeliveryOrgId(Convert.ToInt16(e.Row));
                    break;
                case "FSTOCKORGID": // 发货组织
                    SetDefaultOper();
                    break;
                case "FPURCHASERID": // 采购员
                    // Fills the purchaser group from the chosen purchaser; "CGY" is the group type
                    // code passed to the helper.
                    IxbeNo.DE.Common.DECommon.SetGroupValue(this, "FPurchaserId", "FPURCHASERGROUPID", "CGY");
                    break;
                case "FSTOCKERID": // 仓管员
                    IxbeNo.DE.Common.DECommon.SetGroupValue(this, "FStockerId", "FSTOCKERGROUPID", "WHY");
                    break;
                case "FSUPPLIERID": // 供应商
                    SetSupplierDefault();
                    break;
                case "FPURCHASEORGID": // 采购组织
                    // A new purchase organization changes both the purchase price list and the
                    // supplier of every entry row, because both are looked up by the purchase and
                    // stock organization pair.
                    SetDefaultPriceList();
                    SetSupplierByDeliveryOrgId();
                    break;
                // 需要更新汇率的情况
                case "FLOCALCURRID": // 本位币
                case "FEXCHANGETYPEID": // 汇率类型
                case "FSETTLECURRID": // 结算币别
                case "FDATE": // 日期
                    // Any of these four fields feeds into the exchange rate, so each change
                    // recalculates it.
                    SetExchangeRate();
                    break;
                case "FSETTLEORGID": // 结算组织
                    // Reloads the default currencies for the new settlement organization, which
                    // also recalculates the exchange rate.
                    SetDefault();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// F7字段过滤
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Shared out variable filled by GetFieldFilter or GetStockFieldFilter, or built
            // directly for the supplier case.
            string filter;
            string businessType;
            switch (e.FieldKey.ToUpper())
            {
                case "FSTOCKSTATUSID": //库存状态
                    break;
                case "FDISCOUNTLISTID": //价目表
                case "FPRICELISTID": //价目表
                    // The helper returns true only when it produced a non-blank condition, so an
                    // existing filter is left untouched otherwise.
                    if (GetFieldFilter(e.FieldKey, out filter))
                    {
                        if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                            e.ListFilterParameter.Filter = filter;
                        else
                            e.ListFilterParameter.Filter += " AND " + filter;
                    }
                    break;
                // Restricts suppliers to the classification that matches the bill's business type.
                case "FSUPPLIERID": //供应商
                    // ToString throws if FBusinessType is null. The supplier
                    // filter depends on the business type, which must always be set.
                    businessType = this.View.Model.GetValue("FBusinessType").ToString();
                    filter = IxbeNo.Core.SCM.Common.GetSupplyClassifyFilter(businessType);
                    if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        // When the existing filter is empty, appending gives the same result as
                        // assigning the supplier condition.
                        e.ListFilterParameter.Filter += filter;
                    }
                    else
                    {
                        e.ListFilterParameter.Filter += (" AND " + filter);
                    }
                    break;
                case "FSTOCKID": //调出仓库
                    // The warehouse list depends on the stock status chosen on the same entry row,
                    // so the row index is passed on.
                    if (GetStockFieldFilter(e.FieldKey, out filter, e.Row))
                    {
                        if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                            e.ListFilterParameter.Filter = filter;
                        else
                            e.ListFilterParameter.Filter += " AND " + filter;
                    }
                    break;
                case "FSTOCKERID": //仓管员
                case "FPURCHASERID": //采购员
                    // Limits operators to the operator group already chosen in the header, when
                    // one is set.
                    if (GetFieldFilter(e.FieldKey, out filter))
                    {
                        if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                            e.ListFilterParameter.Filter = filter;
                        else
                            e.ListFilterParameter.Filter += " AND " + filter;
                    }
                    break;
                // Only materials flagged as inventory items are offered; the condition is prefixed
                // with AND only when a filter already exists.
                case "FMATERIALID": //物料
                    //只显示库存物料
                    e.ListFilterParameter.Filter += string.IsNullOrWhiteSpace(e.ListFilterParameter.Filter) ? " FISINVENTORY = '1'" : " AND  FISINVENTORY = '1'";
                    break;
            }
        }

        /// <summary>
        /// 编码带出基础资料信息过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            string filter; string businessType;
            // Mirrors the cases in BeforeF7Select so that typing a code applies the same
            // restrictions as picking from the lookup list; the material case is not repeated
            // here.
            switch (e.BaseDataFieldKey.ToUpper())
            {
                case "FSTOCKSTATUSID": //库存状态
                    break;
                case "FDISCOUNTLISTID": //价目表
                case "FPRICELISTID": //价目表
                    if (GetFieldFilter(e.BaseDataFieldKey, out filter))
                    {
                        if (string.IsNullOrEmpty(e.Filter))
                            e.Filter = filter;
                        else
                            e.Filter += " AND " + filter;
                    }
                    break;
                case "FSUPPLIERID": //供应商
                    // Like the lookup case above, this fails if FBusinessType is null.
                    businessType = this.View.Model.GetValue("FBusinessType").ToString();
                    filter = IxbeNo.Core.SCM.Common.GetSupplyClassifyFilter(businessType);
                    if (string.IsNullOrEmpty(e.Filter))
                    {
                        e.Filter += filter;
                    }
                    else
                    {
                        e.Filter += (" AND " + filter);
                    }
                    break;
                case "FSTOCKID": //调出仓库
                    if (GetStockFieldFilter(e.BaseDataFieldKey, out filter, e.Row))
                    {
                        if (string.IsNullOrEmpty(e.Filter))
                            e.Filter = filter;
                        else
                            e.Filter += " AND " + filter;
                    }
                    break;
                case "FSTOCKERID": //仓管员
                case "FPURCHASERID": //采购员
                    if (GetFieldFilter(e.BaseDataFieldKey, out filter))
                    {
                        if (string.IsNullOrEmpty(e.Filter))
                            e.Filter = filter;
                        else
                            e.Filter += " AND " + filter;
                    }
                    break;
            }
        }

        public override void AfterCreateNewData(EventArgs e)
        {
            //新增时设置业主信息
            SetFOwnerIDValue();
        }

        /// <summary>
        /// 设置供应商默认更新
        /// </summary>
        private void SetSupplierDefault()
        {
            // Copies the supplier's defaults into the header when a supplier with a number is
            // chosen; otherwise the else branch clears the dependent header fields.
            var supplierObj = this.View.Model.GetValue("FSUPPLIERID") as DynamicObject;
            // Both the object and its Number must be present before the supplier's sub-collections
            // are read.
            if (supplierObj != null && supplierObj["Number"] != null)
            {
                // 供应商采购信息、财务信息
                var supplierBusiness = supplierObj["SupplierBusiness"];
                // Only the first record of the purchasing and finance collections is used.
                var supplierBusinessFirst = ((DynamicObjectCollection)supplierBusiness).FirstOrDefault();
                var supplierFinance = supplierObj["SupplierFinance"];
                var supplierFinanceFirst = ((DynamicObjectCollection)supplierFinance).FirstOrDefault();

                // 供应商地点信息
                DynamicObjectCollection supplierLocation = supplierObj["SupplierLocation"] as DynamicObjectCollection;
                // Picks the first supplier location that is both marked as default supply and in
                // use; that location takes priority over the purchasing record for price list,
                // discount list, payment method and settlement currency.
                var defaultSupplyOrg = supplierLocation.Where(p => Convert.ToBoolean(p["IsDefaultSupply"]) && Convert.ToBoolean(p["IsUsed"])).FirstOrDefault();
                // 设置供应商地点
                if (defaultSupplyOrg != null)
                {
                    // Sets the supplier location by Id, or clears it when no default location is
                    // in use.
                    this.View.Model.SetValue("FACCEPTORID", defaultSupplyOrg["Id"]);
                }
                else
                {
                    this.View.Model.SetValue("FACCEPTORID", null);
                }

                // 设置价目表
                object priceListObj = null;
                if (supplierBusinessFirst != null)
                {
                    // With no default location the price list comes from the purchasing record;
                    // with one, from the location's default price list. If the purchasing record
                    // is missing, the price list stays null even when a location exists.
                    priceListObj = defaultSupplyOrg == null ? supplierBusinessFirst["PriceListID"] : defaultSupplyOrg["DefaultPriceListID"];
                }
                if (priceListObj == null)
                {
                    this.View.Model.SetValue("FPRICELISTID", null);
                }
                else
                {
                    // The price list value is a reference object, so only its Id is written to the
                    // field.
                    this.View.Model.SetValue("FPRICELISTID", ((DynamicObject)priceListObj)["Id"]);
                }

                // 设置价目表（折扣表）
                var disCountListObj = defaultSupplyOrg == null ? null : defaultSupplyOrg["DefaultDiscountListID"];
                // The discount list only ever comes from the default location; with none it is
                // cleared.
                this.View.Model.SetValue("FDISCOUNTLISTID", disCountListObj);

                // 设置付款方式
                object settleTypeObj = null;
                if (supplierBusinessFirst != null)
                {
                    // Same choice as for the price list: location payment method if a default
                    // location exists, else the purchasing record's settle type, and null when the
                    // purchasing record is missing.
                    settleTypeObj = (defaultSupplyOrg == null) ? supplierBusinessFirst["SettleTypeId"] : defaultSupplyOrg["LocSettleTypeId"];
                }
                this.View.Model.SetValue("FSETTLETYPEID", settleTypeObj);

                // 设置结算币别
                object settleCurrObj = defaultSupplyOrg == null ? supplierFinanceFirst["PayCurrencyId"] : defaultSupplyOrg["SettlementCurrId"];
                // The settlement currency is taken from the location when one is default, else
                // from the finance record's pay currency.
                if (settleCurrObj != null)
                {
                    this.View.Model.SetValue("FSettleCurrId", ((DynamicObject)settleCurrObj)["Id"]);
                }
                else
                {
                    this.View.Model.SetValue("FSettleCurrId", null);
                }

                // 设置结算方
                var settleInfo = supplierLocation.Where(p => Convert.ToBoolean(p["IsDefaultSettle"]) && Convert.ToBoolean(p["IsUsed"])).FirstOrDefault();
                // The settlement party is the first in-use location marked as default settle,
                // chosen independently of the default supply location.
                if (settleInfo == null) this.View.Model.SetValue("FSettleId", null);
                else this.View.Model.SetValue("FSettleId", settleInfo["Id"]);
                // 设置付款条件
                object payConditionObj = settleInfo == null ? supplierFinanceFirst["PayCondition"] : settleInfo["PayCondition"];
                // Payment terms follow the settlement party when one was found, otherwise the
                // finance record.
                if (payConditionObj == null)
                {
                    this.View.Model.SetValue("FPAYCONDITIONID", null);
                }
                else
                {
                    this.View.Model.SetValue("FPAYCONDITIONID", ((DynamicObject)payConditionObj)["Id"]);
                }

                // 收款方
                var chargeInfo = supplierLocation.Where(p => Convert.ToBoolean(p["IsDefaultPayee"]) && Convert.ToBoolean(p["IsUsed"])).FirstOrDefault();
                // The payee is the first in-use location marked as default payee, or cleared when
                // none qualifies.
                if (chargeInfo == null)
                    this.View.Model.SetValue("FChargeId", null);
                else
                    this.View.Model.SetValue("FChargeId", chargeInfo["Id"]);
            }
            else
            {
                // No supplier: location, settlement party, payee, price list and discount list are
                // cleared, while payment method, currency and payment terms keep their earlier
                // values.
                View.Model.SetValue("FACCEPTORID", null);
                View.Model.SetValue("FSettleId", null);
                View.Model.SetValue("FChargeId", null);
                View.Model.SetValue("FPriceListId", null);
                View.Model.SetValue("FDiscountListId", null);
            }
        }

        /// <summary>
        /// 通用过滤方法
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="filter"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool GetFieldFilter(String fieldKey, out string filter, int row = -1)
        {
            // The out parameter starts empty so every path that adds no condition makes the method
            // return false.
            filter = string.Empty;
            if (string.IsNullOrWhiteSpace(fieldKey))
            {
                return false;
            }
            // Keys are compared upper-cased, so callers may pass them in any case.
            switch (fieldKey.ToUpper())
            {
                case "FSTOCKSTATUSID": // 库存状态
                    string mrType = this.View.Model.GetValue("FMRTYPE").ToString();
                    string mrMode = this.View.Model.GetValue("FMRMODE").ToString();
                    string typeRange;
                    // Builds the allowed stock status types from the return type and mode: type A
                    // with mode A or B gives (1,5), type B with mode A or B gives (0,2), and any
                    // other combination gives the single value in the else branch.
                    if (mrType == "A" && (mrMode == "A" || mrMode == "B"))
                    {
                        typeRange = "(1,5)";
                    }
                    else if (mrType == "B" && (mrMode == "A" || mrMode == "B"))
                    {
                        typeRange = "(0,2)";
                    }
                    else
                    {
                        typeRange = "(9999999)";
                    }
                    // The chosen list is placed directly after IN in the condition text.
                    filter = string.Format(" t0.FType in {0} )", typeRange);
                    break;
                // 价目表（折扣表）、价目表
                case "FDISCOUNTLISTID":
                case "FPRICELISTID":
                    // Price and discount lists are limited to the bill's supplier and settlement
                    // currency; a missing supplier or currency becomes Id 0 in the condition.
                    var supplierObj = this.View.Model.GetValue("FSupplierId") as DynamicObject;
                    var supplierLocationObj = this.View.Model.GetValue("FACCEPTORID") as DynamicObject;
                    var settleCurrObj = this.View.Model.GetValue("FSettleCurrId") as DynamicObject;
                    var supplierId = supplierObj == null ? 0 : Convert.ToInt64(supplierObj["Id"]);
                    var supplierLocationId = supplierLocationObj == null ? 0 : Convert.ToInt64(supplierLocationObj["Id"]);
                    var settleCurrId = settleCurrObj == null ? 0 : Convert.ToInt64(settleCurrObj["Id"]);
                    // Example: supplier 100, currency 1 and no supplier location gives "FPriceType
                    // = 2 and FSupplierID=100 and FCurrencyID = 1 ".
                    filter = $"FPriceType = 2 and FSupplierID={supplierId.ToString()} and FCurrencyID = {settleCurrId.ToString()} ";
                    // The supplier location condition is added only when a location is set, so
                    // with none the lists of all the supplier's locations are offered.
                    if (supplierLocationId != 0)
                    {
                        filter = filter + $" and FSupplierLocId = {supplierLocationId.ToString()}";
                    }
                    break;
                case "FUNITID": // 单位
                    // Units are filtered only when the row has both a material and a base unit;
                    // otherwise the filter stays empty and false is returned.
                    var materialObj = this.View.Model.GetValue("FMaterialID", row) as DynamicObject;
                    if (materialObj != null)
                    {
                        var baseUnitObj = this.View.Model.GetValue("FBaseUnitId", row) as DynamicObject;
                        if (baseUnitObj != null)
                        {
                            // Reads the base unit's unit group and whether it is flagged as a base
                            // unit, to decide which group-wide conversions to add.
                            QueryBuilderParemeter queryBuilderParemeter = new QueryBuilderParemeter
                            {
                                FormId = "BD_UNIT",
                                SelectItems = SelectorItemInfo.CreateItems("FUNITGROUPID", "FISBASEUNIT"),
                                FilterClauseWihtKey = String.Format("FUNITID={0}", baseUnitObj["Id"])
                            };
                            // An empty result leaves baseUnitGroupId at -1 and adds no group-wide
                            // clause.
                            var unitcol = QueryServiceHelper.GetDynamicObjectCollection(this.Context, queryBuilderParemeter, null);

                            long baseUnitGroupId = -1;
                            String dstCovertText = String.Empty;
                            // Only the first row returned for the unit is used.
                            if (unitcol.Count > 0)
                            {
                                var baseUnitDr = unitcol[0];
                                long.TryParse((baseUnitDr["FUNITGROUPID"]).ToString(), out baseUnitGroupId);
                                // If the row's base unit is not itself a group base unit, the
                                // extra clause allows group base units that the row's unit
                                // converts to; otherwise it allows units that convert into it.
                                if (!Convert.ToBoolean((baseUnitDr["FISBASEUNIT"]).ToString()))
                                {
                                    // FCONVERTTYPE=0 restricts these group-wide conversions to one
                                    // conversion type.
                                    dstCovertText = String.Format(@" or (t0.FUNITGROUPID = {0} and t0.FISBASEUNIT = 1 and t0.FUNITID in (SELECT FDESTUNITID FROM t_bd_unitconvertrate WHERE FCURRENTUNITID={1} and FCONVERTTYPE=0)))",
                                        baseUnitGroupId, baseUnitObj["Id"]);
                                }
                                else
                                {
                                    // Here the row's unit is the base unit, so the clause matches
                                    // units whose conversion targets it.
                                    dstCovertText = String.Format(@" or (t0.FUNITGROUPID = {0} and t0.FUNITID in (SELECT FCURRENTUNITID FROM t_bd_unitconvertrate WHERE FDESTUNITID={1} and FCONVERTTYPE=0))",
                                             baseUnitGroupId, baseUnitObj["Id"]);
                                }

                            }
                            // The core condition allows units linked to the base unit by a
                            // material-specific conversion in either direction, followed by the
                            // optional group-wide clause.
                            filter = String.Format(@" t0.FUNITID in (select FCURRENTUNITID from T_BD_UNITCONVERTRATE where FDESTUNITID = {0} and FMATERIALID={1}) 
                                                or  t0.FUNITID in (select FDESTUNITID from T_BD_UNITCONVERTRATE where FCURRENTUNITID = {0} and FMATERIALID={1}) {2}",
                                                        baseUnitObj["Id"], materialObj["Id"], dstCovertText);
                        }
                    }
                    break;
                case "FSTOCKERID": // 仓管员
                    var groupStocker = this.View.Model.GetValue("FSTOCKERGROUPID") as DynamicObject;
                    var groupStockerId = groupStocker == null ? 0 : Convert.ToInt64(groupStocker["Id"]);
                    // A missing group or a group Id of 0 leaves the filter empty, so all stockers
                    // are offered.
                    if (groupStockerId != 0)
                    {
                        filter = " FOPERATORGROUPID = " + groupStockerId.ToString();
                    }
                    break;
                case "FPURCHASERID": // 采购员
                    var groupPurchaser = this.View.Model.GetValue("FPURCHASERGROUPID") as DynamicObject;
                    var groupPurchaserId = groupPurchaser == null ? 0 : Convert.ToInt64(groupPurchaser["Id"]);
                    if (groupPurchaserId != 0)
                    {
                        filter = " FOPERATORGROUPID = " + groupPurchaserId.ToString();
                    }
                    break;
                default:
                    break;
            }
            // True only when a condition was produced.
            return !string.IsNullOrWhiteSpace(filter);
        }

        /// <summary>
        /// 币别、汇率类型、付款方式、结算方式默认
        /// </summary>
        private void SetDefault()
        {
            // Maps the settlement organization, exchange type, local currency and settlement
            // currency fields for the shared default routine; the "1" is passed as the routine's
            // first argument.
            var o = new IxbeNo.Core.SCM.Args.GetLocalCurrencyArgs("1", "FSettleOrgId", "FExchangeTypeId", "FLocalCurrId", "FSettleCurrId");
            SCMCommon.SetDefCurrencyAndExchangeType(this,o);
            // Runs after the currencies are set because the rate depends on the local currency,
            // exchange type and settlement currency just filled.
            SetExchangeRate();
        }

        /// <summary>
        /// 设置默认汇率值
        /// </summary>
        private void SetExchangeRate()
        {
            // These fields are cast directly, so each must hold a DynamicObject or be empty.
            var localCurrency = (DynamicObject)this.View.Model.GetValue("FLocalCurrId");
            var exchangeType = (DynamicObject)this.View.Model.GetValue("FExchangeTypeId");
            var settleCurr = (DynamicObject)this.View.Model.GetValue("FSettleCurrId");
            // 如果有值为null则不继续处理
            if (localCurrency == null || exchangeType == null || settleCurr == null)
            {
                // Until all three values are known the rate field keeps its previous value.
                return;
            }
            // 获取对应的三个字段Id
            int localCurrencyId = Convert.ToInt32(localCurrency["Id"]);
            // Ids are converted to int here, while other methods in this class use long.
            int exchangeTypeId = Convert.ToInt32(exchangeType["Id"]);
            int settleCurrId = Convert.ToInt32(settleCurr["Id"]);
            // 获取单据日期
            DateTime date = this.View.Model.GetValue("FDate") == null ? DateTime.MinValue : (DateTime)this.View.Model.GetValue("FDate");

            // 当结算币别和本位币相同、又或者单据日期为空时，汇率默认为1，不去调取中间层服务
            if (localCurrencyId == settleCurrId || date == DateTime.MinValue)
            {
                // Example: local currency 1 and settlement currency 1 give a rate of 1 without a
                // service call; a missing bill date also gives 1.
                this.View.Model.SetValue("FExchangeRate", 1);
                return;
            }

            // 调用下面中间层服务传进去的币别顺序是 开始币，目标币
            KeyValuePair<decimal,int> exchangeRate = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, settleCurrId, localCurrencyId, exchangeTypeId, date, date);
            // The service returns the rate as the key and its decimal places as the value; the
            // rate is written first, then the rate field's editor scale is set from the value.
            this.View.Model.SetValue("FExchangeRate", exchangeRate.Key);
            // 更新汇率精度
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(exchangeRate.Value);
        }

        /// <summary>
        /// 设置业主信息
        /// </summary>
        private void SetFOwnerIDValue()
        {
            //业务类型，A-供应商送货  B-委外发料
            string businessType = this.View.Model.GetValue("FMRTYPE").ToString();
            //送货供应商
            if (businessType == "A")
            {

                // For type A the header owner is the supplier, copied as the supplier field's
                // current value, so an owner set before a supplier is chosen stays empty.
                this.View.Model.SetValue("FOWNERTYPEIDHEAD", "BD_Supplier");
                this.View.Model.SetValue("FOWNERIDHEAD", this.View.Model.GetValue("FSupplierID"));
                return;
            }
            //委外发料
            if (businessType == "B")
            {
                // For type B the header owner is the stock organization; any other type leaves the
                // owner fields unchanged.
                this.View.Model.SetValue("FOWNERTYPEIDHEAD", "BD_OwnerOrg");
                this.View.Model.SetValue("FOWNERIDHEAD", this.View.Model.GetValue("FStockOrgId"));
                return;
            }
        }

        /// <summary>
        /// 通用过滤方法（库存）
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="filter"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool GetStockFieldFilter(String fieldKey, out string filter, int row)
        {
            // Starts empty so an unmatched key or a stock status with no record yields false.
            filter = string.Empty;
            if (string.IsNullOrWhiteSpace(fieldKey))
            {
                return false;
            }
            // Upper-cases with the invariant culture, unlike GetFieldFilter.
            switch (fieldKey.ToUpperInvariant())
            {
                case "FSTOCKID": // 仓库
                    // An empty stock status on the row gives an empty number, so the query below
                    // matches only a status whose number is empty.
                    var stockstatus = string.Empty;
                    DynamicObject stockStatusObj = this.View.Model.GetValue("FSTOCKSTATUSID", row) as DynamicObject;
                    stockstatus = stockStatusObj == null ? string.Empty : Convert.ToString(stockStatusObj["Number"]);
                    // Only the status type is needed from the stock status record.
                    List<SelectorItemInfo> selectorsStockStatus = new List<SelectorItemInfo>();
                    selectorsStockStatus.Add(new SelectorItemInfo("FType"));
                    // Single quotes in the status number are doubled before it is put into the SQL
                    // text.
                    QueryBuilderParemeter queryBuilderParemeter = new QueryBuilderParemeter
                    {
                        FormId = "BD_StockStatus",
                        FilterClauseWihtKey = string.Format("FNumber='{0}'", stockstatus.Replace("'", "''")),
                        SelectItems = selectorsStockStatus
                    };
                    // The status type found here is what limits the warehouses.
                    var stockStatusCol = QueryServiceHelper.GetDynamicObjectCollection(this.Context, queryBuilderParemeter, null);

                    // No matching status leaves the filter empty, so no warehouse restriction is
                    // added.
                    if (((System.Collections.ObjectModel.Collection<DynamicObject>)stockStatusCol).Count > 0)
                    {
                        var stockStatusDr = ((System.Collections.ObjectModel.Collection<DynamicObject>)stockStatusCol)[0];
                        // Offers warehouses that are enabled (FFORBIDSTATUS 'A'), have document
                        // status 'C' and whose stock status type text contains the found type.
                        filter = string.Format(" FFORBIDSTATUS='A' AND FDOCUMENTSTATUS='C' AND FSTOCKSTATUSTYPE LIKE '%{0}%'", stockStatusDr["FType"]);
                    }
                    break;
            }
            return !string.IsNullOrWhiteSpace(filter);
        }

        /// <summary>
        /// 设置默认操作组，操作员或数据变化后
        /// </summary>
        private void SetDefaultOper()
        {
            // Without a stock organization, or with Id 0, the stocker field is left unchanged.
            long orgId = 0;
            DynamicObject objOrg = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            if (objOrg != null)
            {
                orgId = Convert.ToInt64(objOrg["Id"]);
            }
            if (orgId > 0)//组织不发生变化获取对应的操作组,仓管员
            {
                // Looks up the current user's operator in that organization with the "WHY" group
                // code and writes it as the stocker.
                long operId = IxbeNo.SCM.ServiceHelper.CommonServiceHelper.GetUserOperatorId(this.View.Context, this.View.Context.UserId, orgId, "WHY");
                this.View.Model.SetValue("FStockerId", operId);
            }
        }

        /// <summary>
        /// 设置价目表【采购】
        /// </summary>
        private void SetDefaultPriceList()
        {
            // Both organizations must be set before the price list can be looked up.
            if ((this.Model.GetValue("FStockOrgId") != null) && (this.Model.GetValue("FPurchaseOrgId") != null))
            {
                long PriceListId;
                // A missing date converts to DateTime.MinValue.
                DateTime date = Convert.ToDateTime(this.Model.GetValue("FDATE"));
                long purchaserOrgId = Convert.ToInt64((this.Model.GetValue("FPurchaseOrgId") as DynamicObject)["Id"]);
                long supplierOrgId = Convert.ToInt64((this.Model.GetValue("FStockOrgId") as DynamicObject)["Id"]);
                // 获取采购价目表
                PriceListId = IxbeNo.DE.ServiceHelper.PriceServiceHelper.GetPriceList(this.Context, purchaserOrgId, supplierOrgId, date, 1).FirstOrDefault();
                // The first price list id returned is used; an empty result writes 0.
                this.Model.SetValue("FCDPriceListId", PriceListId);
            }
        }

        /// <summary>
        /// 根据采购供应关系更新供应商
        /// </summary>
        private void SetSupplierByDeliveryOrgId(int row = -1)
        {
            // Direct casts: a non-object value in either organization field would throw here.
            DynamicObject stockOrgObj = (DynamicObject)this.Model.GetValue("FStockOrgId");
            DynamicObject purchaserOrgObj = (DynamicObject)this.Model.GetValue("FPurchaseOrgId");
            if (stockOrgObj != null && purchaserOrgObj != null)
            {
                long purchaserOrgId = Convert.ToInt64(purchaserOrgObj["id"]);
                long stockOrgId = Convert.ToInt64(stockOrgObj["id"]);
                //采购供应关系中维护：采购组织-收货组织-供应商；调拨供应关系中维护：调出组织-调入组织-供应商
                var supplierId = DEConvertServiceHelper.GetSupplierByOrgId(Context, purchaserOrgId, stockOrgId);
                // A supplier Id of 0 or less means no relation was found, and the existing row
                // suppliers are left unchanged.
                if (supplierId <= 0)
                    return;

                // A row index updates that row only; the default -1 updates every entry row.
                if (row != -1)
                {
                    this.Model.SetValue("FDetailSupplierId", supplierId, row);
                }
                else
                {
                    // Example: three entry rows give rows 0, 1 and 2 the same supplier.
                    int rowCount = this.Model.GetEntryRowCount("FEntity");
                    for (int i = 0; i < rowCount; i++)
                    {
                        this.Model.SetValue("FDetailSupplierId", supplierId, i);
                    }
                }
            }
        }


        #region 获取行价格
        /// <summary>
        /// 获取行价格
        /// </summary>
        /// <param name="e"></param>
        private void GetEntryCost(DataChangedEventArgs e)
        {
            // Price source A makes two pricing calls in a row: one with no price list key, the
            // entry tax rate field and no FAUXPROPID in its field list, then one with the store
            // price list, header tax rate and FAUXPROPID.
            if (CDPriceSrc == "A")// 最新进价
            {
                // The leading comma-delimited list names the field keys of this call; the first
                // list has no FAUXPROPID.
                StockRefPriceExt.SetCurrentInStockPrice(this, e,
                    ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,",
                    "FSTOCKORGID", 
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice",
                    "FPRICEUNITID" ,
                    "FTaxBox",
                    "FEntryTaxRate",
                    true,
                    null
                );
                // The second call of this branch includes FAUXPROPID and uses FCDPriceListId with
                // FTaxRate.
                StockRefPriceExt.SetCurrentInStockPrice(this, e,
                    ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAUXPROPID,FBASEUNITQTY,",
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "FCDPriceListId",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot" ,
                    "FAuxPropId",
                    "FBASEUNITQTY" ,
                    "FRMREALQTY",
                    "FUPrice" ,                   
                    "FPRICEUNITID",
                    "FTaxBox",
                    "FTaxRate",
                    true,
                    null
                );
            }
            else if (CDPriceSrc == "B")// 标准价
            {
                // Price source B makes the same two calls as A in the opposite order: price-list
                // call first, then the call with no price list and the entry tax rate.
                StockRefPriceExt.SetCurrentInStockPrice(this, e,
                    ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAUXPROPID,FBASEUNITQTY,",
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "FCDPriceListId",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEUNITQTY" ,
                    "FRMREALQTY",
                    "FUPrice" ,                  
                    "FPRICEUNITID",
                    "FTaxBox",
                    "FTaxRate",
                    true,
                    null
                );
                // Final call of branch B, without a price list key and with FEntryTaxRate.
                StockRefPriceExt.SetCurrentInStockPrice(this, e,
                    ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,",
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice",
                    "FPRICEUNITID",
                    "FTaxBox",
                    "FEntryTaxRate",
                    true,
                    null
                );
            }
            else if (CDPriceSrc == "C")// 现行价
            {
                // Price source C makes a single call whose field list holds only base quantity,
                // lot and auxiliary property, with no warehouse, owner or stock organization, and
                // uses the store price list.
                StockRefPriceExt.SetCurrentInStockPrice(this, e,
                    ",FBASEUNITQTY,FLOT,FAUXPROPID,",
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                     "FMATERIALID",
                    "FCDPriceListId",
                    "FDATE" ,
                    "FOWNERID",
                    "FSTOCKID", 
                    "FLot", 
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice",
                    "FPRICEUNITID",
                    "FTaxBox",
                    "FTaxRate",
                    true,
                    null
                );
            }
            else if (CDPriceSrc == "D")// 历史转换 仓库现价 
            {
                // Price source D makes a single call without a price list key and with the entry
                // tax rate; any other CDPriceSrc value leaves prices untouched.
                StockRefPriceExt.SetCurrentInStockPrice(this, e,
                    ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,",
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice",
                    "FPRICEUNITID",
                    "FTaxBox",
                    "FEntryTaxRate",
                    true,
                    null
                );
            }
        }

        /// <summary>
        /// 获取行价格(仓库、货主、批号、辅助属性等调用)
        /// </summary>
        /// <param name="rowIndex">行号</param>
        private void GetRefCost(int rowIndex = -1)
        {
            // Same branches and argument sets as GetEntryCost, but driven by a row index instead
            // of the change event and without the leading field-key list.
            if (CDPriceSrc == "A")// 最新进价
            {
                // First of the two branch-A calls: no price list key and the entry tax rate.
                StockRefPriceExt.SetCurrentInStockPrice(this, 
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice",
                    "FPRICEUNITID" ,
                    "FTaxBox",
                    "FEntryTaxRate",
                    true,
                    rowIndex,
                    null);
                    
                // Second branch-A call, with the store price list and the header tax rate.
                StockRefPriceExt.SetCurrentInStockPrice(this, 
                   "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "FCDPriceListId",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot" ,
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice" ,                 
                    "FPRICEUNITID",
                    "FTaxBox",
                    "FTaxRate",
                    true,
                    rowIndex,
                    null);
            }
            else if (CDPriceSrc == "B")// 标准进价
            {
                // Branch B again calls with the price list first, then without it.
                StockRefPriceExt.SetCurrentInStockPrice(this, 
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "FCDPriceListId",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice" ,
                    "FPRICEUNITID",
                    "FTaxBox",
                    "FTaxRate",
                    true,
                    rowIndex,
                    null);
                StockRefPriceExt.SetCurrentInStockPrice(this, 
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice",
                    "FPRICEUNITID" ,
                    "FTaxBox",
                    "FEntryTaxRate",
                    true,
                    rowIndex,
                    null);
            }
            else if (CDPriceSrc == "C")// 现行价
            {
                // Price source C uses only the store price list call.
                StockRefPriceExt.SetCurrentInStockPrice(this, 
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "FCDPriceListId",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot", 
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice",
                    "FPRICEUNITID",
                    "FTaxBox",
                    "FTaxRate",
                    true,
                    rowIndex,
                    null);
            }
            else if (CDPriceSrc == "D")// 历史转换 仓库现价
            {
                // Price source D uses only the call without a price list.
                StockRefPriceExt.SetCurrentInStockPrice(this,
                    "FSTOCKORGID",
                    "FEntity",
                    "SCMS_DRBETY",
                    "FMATERIALID",
                    "",
                    "FDATE",
                    "FOWNERID",
                    "FSTOCKID",
                    "FLot",
                    "FAuxPropId",
                    "FBASEUNITQTY",
                    "FRMREALQTY",
                    "FUPrice"
                    ,"FPRICEUNITID"
                    ,"FTaxBox",
                    "FEntryTaxRate",
                    true,
                    rowIndex,
                    null);

            }
        }

        /// <summary>
        /// 数量等字段变化时调用，重新获取单价
        /// </summary>
        private void GetEntryPrice(DataChangedEventArgs e)
        {
            // A row created from a source document keeps its carried price; a source number that
            // is blank after trimming does not count.
            var srcBillNo = this.Model.GetValue("FSRCBillNo", e.Row);
            if (srcBillNo != null && !ObjectUtils.IsNullOrEmpty(srcBillNo.ToString().Trim()))
            { //来源下推单据时也不触发默认过程
                return;
            }
            // Fields whose change re-prices a row, besides the base quantity handled below.
            List<string> fieldList = new string[] { "FSTOCKID", "FOWNERID", "FLOT", "FAUXPROPID" }.ToList();
            // Under price source C warehouse and owner do not affect the price, so only lot and
            // auxiliary property remain.
            if (CDPriceSrc == "C")//现行价不考虑仓库、货主
            {
                fieldList.Remove("FSTOCKID");
                fieldList.Remove("FOWNERID");
            }
            if (isImport)// 导入时
            {
                // Keeps only the first key: [FSTOCKID] for sources A, B and D, and [FLOT] for C; C
                // is then excluded by the next condition, so on import only a warehouse change
                // with a positive base quantity re-prices.
                fieldList.RemoveRange(1, fieldList.Count - 1);
                // A base quantity of 0 or below means there is nothing to price yet.
                if (fieldList.Contains(e.Field.Key.ToUpper()) && CDPriceSrc != "C" && Convert.ToDecimal(this.View.Model.GetValue("FBASEUNITQTY", e.Row)) > 0)
                {
                    // Reads the row's unit price straight from the entry collection in the bill
                    // data.
                    DynamicObjectCollection moveEntity = this.Model.DataObject["SCMS_DRBETY"] as DynamicObjectCollection;
                    // A changed line that already carries a unit price above zero is not
                    // re-priced during import, so imported prices are kept.
                    if (Convert.ToDecimal(moveEntity[e.Row]["FUPrice"]) > 0)
                    {
                        return;
                    }
                    // The row price is zeroed before the recalculation so a stale price does not
                    // remain when no new one is found.
                    Clearprice(e.Row);
                    GetEntryCost(e);
                }
            }
            else
            {
                // Outside import, a row is re-priced when its base quantity changes to a positive
                // value, or when a listed field changes while the row's base quantity is positive.
                if ((e.Field.Key.ToUpper() == "FBASEUNITQTY" && Convert.ToDecimal(e.NewValue) > 0) || (fieldList.Contains(e.Field.Key.ToUpper()) && Convert.ToDecimal(this.View.Model.GetValue("FBASEUNITQTY", e.Row)) > 0))
                {
                    Clearprice(e.Row);
                    GetEntryCost(e);
                }
            }
        }

        /// <summary>
        /// 清空单价
        /// </summary>
        /// <param name="row"></param>
        private void Clearprice(int row = -1)
        {
            // The tax-included flag chooses which price field is zeroed: the unit price when off,
            // the tax-included price when on.
            Boolean isFtaxBox = Convert.ToBoolean(this.View.Model.GetValue("FTaxBOX")); // 含税
            // The default -1 clears every entry row; any other value clears just that row.
            if (row == -1)
            {
                int entryCount = this.View.Model.GetEntryRowCount("FEntity");
                if (!isFtaxBox)
                {
                    for (int i = 0; i < entryCount; i++)
                    {
                        // After each zero the view is refreshed and the field's update service is
                        // invoked so values derived from the price are recalculated.
                        View.Model.SetValue("FUPrice", 0, i);
                        this.View.UpdateView("FUPrice", i);
                        this.View.InvokeFieldUpdateService("FUPrice", i);
                    }
                }
                else
                {
                    for (int i = 0; i < entryCount; i++)
                    {
                        View.Model.SetValue("FTAXPRICE", 0, i);
                        this.View.UpdateView("FTAXPRICE", i);
                        this.View.InvokeFieldUpdateService("FTAXPRICE", i);
                    }
                }
            }
            else
            {
                // Same single-field choice as above, applied only to the given row.
                if (!isFtaxBox)
                {
                    View.Model.SetValue("FUPrice", 0, row);
                    this.View.UpdateView("FUPrice", row);
                    this.View.InvokeFieldUpdateService("FUPrice", row);
                }
                else
                {
                    View.Model.SetValue("FTAXPRICE", 0, row);
                    this.View.UpdateView("FTAXPRICE", row);
                    this.View.InvokeFieldUpdateService("FTAXPRICE", row);

                }
            }
        }

        #endregion 


    }
}
