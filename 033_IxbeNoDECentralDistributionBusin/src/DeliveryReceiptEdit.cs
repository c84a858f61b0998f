/*
 * A store-receipt bill form plug-in that fills in and reprices receipt lines and checks Web API
 * saves. OnInitialize, AfterCreateModelData and AfterBindData set up state: the import flag,
 * default currencies and exchange rate, the CDPriceSrc system parameter and the default
 * central-distribution price list. DataChanged then sends each field edit to repricing, supplier,
 * exchange-rate or currency helpers. CDPriceSrc is read in AfterBindData and is shared by
 * GetEntryPrice, GetEntryCost, GetRefCost and DataChanged, so any pricing before AfterBindData
 * uses the initial "C". OnBeforeWebApiOperation resolves an organization for each saved model and
 * asks ApiAuthenticationServiceHelper for permission, throwing when it is refused.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Business.Bill.Service.Tax;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Import;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.SCM;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Common.BusinessEntity.WebApi;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using IxbeNo.SCM.Business;
using Kingdee.BOS.Orm;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 门店收货单据维护界面插件
    /// </summary>
    [Description("门店收货单据维护界面插件")]
    public class DeliveryReceiptEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Lazy cache for IsUseTaxCombination: null until first read, then holds the system
        /// parameter's value for the life of this plug-in instance.
        /// </summary>
        private bool? isUseTaxCombination;
        /// <summary>
        /// True only when the view was opened for import. GetEntryPrice then reprices on a smaller
        /// set of fields and keeps prices that are already positive.
        /// </summary>
        private bool isImport = false;

        /// <summary>
        /// 中央分配价格来源(A-采购订单 B-调拨价格表 C-无单据价格 D-门店要货库存价)
        /// </summary>
        private string CDPriceSrc = "C";
        /// <summary>
        /// Runs for a new bill that was not copied. SetDefault fills the settlement currency,
        /// exchange type and rate, so a copied bill keeps its source's values.
        /// </summary>
        public override void AfterCreateModelData(EventArgs e)
        {
            /// 单据界面按照默认设置初始化
            if (View.OpenParameter.Status == OperationStatus.ADDNEW && View.OpenParameter.CreateFrom != CreateFrom.Copy)
            {
                SetDefault();
            }
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            // Convert.ToBoolean on a missing parameter gives false. Both the custom flag and an
            // IImportView view are needed, so a normal edit view passed the flag stays non-import.
            isImport = Convert.ToBoolean(this.View.OpenParameter.GetCustomParameter("ImportView")) && this.View is IImportView;
        }

        /// <summary>
        /// API接口参数检查
        /// </summary>
        /// <param name="e"></param>
        public override void OnBeforeWebApiOperation(AfterWebApiOperationArgs e)
        {
            base.OnBeforeWebApiOperation(e);
            // Only Web API calls are checked. Saves from the client UI skip all authorization
            // below.
            if (this.Context.ClientType == ClientType.WebApi)
            {
                // Single Save: the request body is deserialized as one DeliveryReceiptData model.
                // An empty request or a model that fails to parse returns without any check.
                if (e.WebContext.FormOperation.Operation.Equals(FormOperationEnum.Save.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    string msg = string.Empty;
                    if (e.WebContext.RequestDTO == null)
                    {
                        return;
                    }
                    //反序列化参数
                    WebApiSaveData<DeliveryReceiptData> para = JsonConvert.DeserializeObject<WebApiSaveData<DeliveryReceiptData>>(Convert.ToString(e.WebContext.RequestDTO));
                    if (para == null || para.Model == null)
                    {
                        return;
                    }
                    // When a sign is given and equals the uppercase hex MD5 of the model's
                    // CyMdshdSignSecret value, the method returns and the permission check below
                    // is skipped. A missing or mismatched sign falls through to that check.
                    if (!string.IsNullOrWhiteSpace(para.Model.CyMdshdSign))
                    {
                        //全局验签
                        var result = MD5(para.Model.CyMdshdSignSecret);
                        if (result == para.Model.CyMdshdSign)
                        {
                            return;
                        }
                    }
                    //"使用校验身份验证之后,通过DE.ECS.ServiceHelpers.GetOrgIdByBillId已经可以获取组织Id
                    int orgId = GetOrgId(this.Context, para.Model);
                    //api授权校验
                    if (!ApiAuthenticationServiceHelper.isPermitted(this.Context, "cloudOrderGoods", orgId, ref msg))
                    {
                        // msg is filled by isPermitted through ref, so the thrown KDException
                        // carries the helper's refusal text.
                        throw new KDException("", msg);
                    }
                }

                // BatchSave has no sign shortcut. Every model in the list is checked in order, and
                // the first refused one throws, so none of the batch passes this hook.
                if (e.WebContext.FormOperation.Operation.Equals(FormOperationEnum.BatchSave.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    string msg = string.Empty;
                    if (e.WebContext.RequestDTO == null)
                    {
                        return;
                    }
                    //反序列化参数
                    WebApiSaveData<List<DeliveryReceiptData>> para = JsonConvert.DeserializeObject<WebApiSaveData<List<DeliveryReceiptData>>>(Convert.ToString(e.WebContext.RequestDTO));
                    if (para == null || para.Model == null)
                    {
                        return;
                    }
                    // msg is shared across iterations by ref, so the exception shows whatever text
                    // the helper left on the refused model.
                    foreach (var model in para.Model)
                    {
                        //"使用校验身份验证之后,通过DE.ECS.ServiceHelpers.GetOrgIdByBillId已经可以获取组织Id
                        int orgId = GetOrgId(this.Context, model);
                        //api授权校验
                        if (!ApiAuthenticationServiceHelper.isPermitted(this.Context, "cloudOrderGoods", orgId, ref msg))
                        {
                            throw new KDException("", msg);
                        }
                    }
                }
            }
        }
 
        /// <summary>
        /// 基础资料过滤事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Only the material lookup is narrowed; other F7 fields keep the base filter.
            switch (e.FieldKey)
            {
                case "FMATERIALID":
                    // Appends the inventory-item condition, adding AND only when a filter already
                    // exists. Example: an empty filter becomes " FISINVENTORY = '1'", while
                    // "FUseOrgId=1" becomes "FUseOrgId=1 AND  FISINVENTORY = '1'".
                    e.ListFilterParameter.Filter += string.IsNullOrWhiteSpace(e.ListFilterParameter.Filter) ? " FISINVENTORY = '1'" : " AND  FISINVENTORY = '1'";
                    break;
            }
        }
        private int GetOrgId(Context context, DeliveryReceiptData model)
        {
            int orgId = 0;
            // An existing bill (FID > 0) is resolved by its id on the DE_SCMS_ALLOTRECEIPT form. A
            // new one falls back to the receiving org number. With neither, 0 is returned and
            // passed to isPermitted as the org.
            if (model.FID > 0)
            {
                orgId = ApiAuthenticationServiceHelper.GetOrgIdByBillId(this.Context, model.FID, "DE_SCMS_ALLOTRECEIPT");
            }
            else if (model.FStockOrgId != null && !string.IsNullOrWhiteSpace(model.FStockOrgId.FNumber))
            {
                orgId = ApiAuthenticationServiceHelper.GetOrgIdByNumber(this.Context, model.FStockOrgId.FNumber);
            }
            return orgId;
        }
        public override void AfterBindData(EventArgs e)
        {
            // The receiving org is required: without it the error is shown and neither CDPriceSrc
            // nor the default price list is set.
            DynamicObject stockOrg = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            if (stockOrg == null)
            {
                this.View.ShowErrMessage("收货组织不可为空！");
                return;
            }           
            long orgId = Convert.ToInt64(stockOrg["id"]);
            // The current CDPriceSrc ("C" at first) is passed as the default, so it stays "C" when
            // the org has no FRGCDPriceSrc parameter.
            CDPriceSrc = CommonServiceHelper.GetSystemParamValue<string>(this.Context, orgId, "DE_SCMS_SystemParameter", "FRGCDPriceSrc", CDPriceSrc);

            /// 单据界面按照默认设置初始化
            if (View.OpenParameter.Status == OperationStatus.ADDNEW && View.OpenParameter.CreateFrom.ToString().Trim() != "Push"
                && View.OpenParameter.CreateFrom != CreateFrom.Rule)
            {
                // A new bill not created by Push or a conversion Rule gets the delivery org's
                // price list. Pushed or rule-built bills keep the list they came with.
                SetDefaultPriceList();
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Runs before the switch for every field change, so quantity, stock, owner, lot and
            // aux-property edits reprice the row without a case below.
            GetEntryPrice(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FCDPRICELISTID":
                    //价格表会影响其他单价的取值逻辑
                    if (CDPriceSrc != "D")
                    {
                        // Under source "D" prices are kept and GetRefCost runs over them. Every
                        // other source zeroes all rows first, so the new list can supply fresh
                        // prices.
                        Clearprice(-1);
                    }
                    // -1 makes GetRefCost reprice every entry row, not just the current one.
                    GetRefCost(-1);
                    break;
                case "FMATERIALID":
                    //切换物料时，带出发货供应商
                    var material = this.View.Model.GetValue("FMaterialId", e.Row) as DynamicObject;
                    if(material != null)
                    {
                        // Only the changed row's supplier is refreshed. An emptied material leaves
                        // the old supplier in place.
                        SetSupplierByDeliveryOrgId(Convert.ToInt16(e.Row));
                    }
                    break;
                case "FDELIVERYORGID"://发货组织
                    // The price list is chosen again first, then every row's supplier is refreshed
                    // from the new delivery org.
                    SetDefaultPriceList();
                    //发货组织为空时，不用重新设值供应商
                    SetSupplierByDeliveryOrgId(-1);
                    break;
                case "FLOCALCURRID"://本位币
                case "FEXCHANGETYPEID":  //汇率类类型
                case "FSETTLECURRID":
                case "FDATE":
                    // Any of the currencies, the exchange type or the bill date changing
                    // recomputes FExchangeRate.
                    SetExchangeRate();
                    break;
                case "FSETTLEORGID":
                    // A new settlement org re-runs the full currency default, which ends with
                    // SetExchangeRate.
                    SetDefault();
                    break;
            }

        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string MD5(string s)
        {
            // Hex digit table; each nibble value 0–15 indexes its uppercase character.
            char[] constant = new char[]
                            {
                                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
                                'A', 'B', 'C', 'D', 'E', 'F'
                            };
            MD5 md = new MD5CryptoServiceProvider();
            // ASCII encoding turns any non-ASCII character into '?', so such input is hashed as
            // '?' bytes.
            byte[] data = Encoding.ASCII.GetBytes(s);
            byte[] md5Data = md.ComputeHash(data);
            int length = md5Data.Length;
            char[] result = new char[length * 2];
            int k = 0;
            for (int i = 0; i < length; i++)
            {
                byte b = md5Data[i];
                // High nibble first, then low. Example: byte 0x3C gives '3' then 'C', and 16
                // digest bytes give a 32-character string.
                result[k++] = constant[b >> 4 & 0X0F];
                result[k++] = constant[b & 0X0F];
            }
            return new string(result);
        }

        //设置配送信息
        private void SetDistributionData()
        {

            // Both the delivery org and receiving org are required. If either is missing, all
            // seven distribution fields are cleared rather than left stale.
            DynamicObject deliveryOrgId = this.View.Model.GetValue("FDeliveryOrgId") as DynamicObject;
            DynamicObject stockOrg = this.View.Model.GetValue("FStockOrgId") as DynamicObject;
            if (deliveryOrgId == null || stockOrg == null)
            {
                SetDistributionDataNull();
                return;
            }
            // The delivery org acts as the distribution org and the receiving org as the shop when
            // the route is looked up.
            int distributionOrgId = Convert.ToInt32(deliveryOrgId["Id"]);
            int shopId = Convert.ToInt32(stockOrg["Id"]);
            string queryRouteSql = string.Format(@"SELECT a.fid FROM t_SCMS_DistributeRouteEntity a
                      LEFT JOIN t_SCMS_DistributeRoute b ON a.FID=b.FID
                      WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND b.FDistributeOrgId={0} AND a.FSHOPID={1}",
                      distributionOrgId, shopId);
            // Only routes that are not forbidden (FFORBIDSTATUS 'A') and are audited
            // (FDOCUMENTSTATUS 'C') are matched, and the first match is used.
            DynamicObjectCollection dataRoute = DBUtils.ExecuteDynamicObject(this.Context, queryRouteSql);
            if (dataRoute.Count() == 0)
            {
                SetDistributionDataNull();
                return;
            }
            // No ORDER BY is given, so when several routes match, the row taken as [0] is whatever
            // the database returns first.
            int distributionRouteId = Convert.ToInt32(dataRoute[0]["fid"]);
            string queryVehicleSql = string.Format(@"SELECT a.FDistributerouteid,FPlateNumber,FDriver,FDriverPhoneNumber,FHamal,FHamalPhoneNumber,FVehicleScale FROM  t_SCMS_VehicleManageEntity a
                      LEFT JOIN t_SCMS_VehicleManage b ON a.FID=b.FID
                   WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND b.FDistributeOrgId={0} AND a.FDISTRIBUTEROUTEID={1} AND ('{2}' BETWEEN b.FVALIDDATE AND b.FINVALIDDATE)",
                distributionOrgId, distributionRouteId, DateTime.Today.ToShortDateString());
            // A vehicle record must belong to the same distribution org and route, be active and
            // audited, and have today's date between its valid and invalid dates.
            DynamicObjectCollection dataVehicle = DBUtils.ExecuteDynamicObject(this.Context, queryVehicleSql);
            if (dataVehicle.Count() == 0)
            {
                SetDistributionDataNull();
                return;
            }
            // All seven fields come from the first vehicle row, so route, plate, driver, porter
            // and scale always describe the same record.
            this.View.Model.SetValue("FDistributeRouteId", dataVehicle[0]["FDistributerouteid"]);
            this.View.Model.SetValue("FPlateNumber", dataVehicle[0]["FPlateNumber"]);
            this.View.Model.SetValue("FDriver", dataVehicle[0]["FDriver"]);
            this.View.Model.SetValue("FDriverPhoneNumber", dataVehicle[0]["FDriverPhoneNumber"]);
            this.View.Model.SetValue("FHamal", dataVehicle[0]["FHamal"]);
            this.View.Model.SetValue("FHamalPhoneNumber", dataVehicle[0]["FHamalPhoneNumber"]);
            this.View.Model.SetValue("FVehicleScale", dataVehicle[0]["FVehicleScale"]);

        }

        //设置配送信息为空
        private void SetDistributionDataNull()
        {
            // Clears the same seven fields SetDistributionData fills, so the two stay in step.
            this.View.Model.SetValue("FDistributeRouteId", null);
            this.View.Model.SetValue("FPlateNumber", null);
            this.View.Model.SetValue("FDriver", null);
            this.View.Model.SetValue("FDriverPhoneNumber", null);
            this.View.Model.SetValue("FHamal", null);
            this.View.Model.SetValue("FHamalPhoneNumber", null);
            this.View.Model.SetValue("FVehicleScale", null);
        }

        /// <summary>
        /// 设置默认汇率信息
        /// </summary>
        private void SetDefault()
        {
            // Maps the shared currency helper onto this bill's settlement org, exchange type,
            // local and settle currency fields.
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs("1", "FSettleOrgId",
          "FExchangeTypeId", "FLocalCurrId", "FSettleCurrId", "", "");
            // Fills the currency fields before the rate is computed, because SetExchangeRate
            // returns early while any of them is empty.
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);
            SetExchangeRate();
        }

        /// <summary>
        /// 设置汇率
        /// </summary>
        private void SetExchangeRate()
        {
            // All three of local currency, exchange type and settle currency must be set;
            // otherwise the current rate is left as it is.
            DynamicObject localCurr = (DynamicObject)this.View.Model.GetValue("FLocalCurrId");
            DynamicObject exchangeType = (DynamicObject)this.View.Model.GetValue("FExchangeTypeId");
            DynamicObject settleCurr = (DynamicObject)this.View.Model.GetValue("FSettleCurrId");
            //未录完整信息，毋须计算
            if (localCurr == null || exchangeType == null || settleCurr == null)
            {
                return;
            }
            int locCurrId = Convert.ToInt32(localCurr["Id"]);
            int excTypeId = Convert.ToInt32(exchangeType["Id"]);
            int setlCurrId = Convert.ToInt32(settleCurr["Id"]);
            //获取单据日期
            DateTime bizDate = this.View.Model.GetValue("FDate") == null ? DateTime.MinValue : ((DateTime)this.View.Model.GetValue("FDate"));
            // Same currency or no bill date gives rate 1. Example: local id 7 and settle id 7 give
            // 1 with no lookup.
            if (locCurrId == setlCurrId || bizDate == DateTime.MinValue)
            {
                this.View.Model.SetValue("FExchangeRate", 1);
            }
            else
            {
                // Settle currency converts to local on the bill date, used as both range ends. Key
                // is the rate and Value the number of decimals.
                KeyValuePair<decimal, int> result = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, setlCurrId, locCurrId, excTypeId, bizDate, bizDate);
                View.Model.SetValue("FExchangeRate", result.Key);
                // Editor scale on row 0 is set to the returned decimal count, so the rate shows at
                // the currency pair's precision.
                View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(result.Value);
            }
        }
        private bool IsUseTaxCombination()
        {
            
            // The parameter is read only once per instance. When it is null the cached value stays
            // false.
            if (!isUseTaxCombination.HasValue)
            {
                isUseTaxCombination = false;
                Object paramValue = SystemParameterServiceHelper.GetParamter(Context, -1, -1, "TM_SystemParameter", "ENABLEDTAXMIX");
                if (paramValue != null)
                {
                    isUseTaxCombination = Convert.ToBoolean(paramValue);
                }
            }
            return (bool)isUseTaxCombination;
        }

        /// <summary>
        /// Asks the tax rule service for the row's default tax rate. The update service call makes
        /// fields that derive from FEntryTaxRate recompute. With no default, the rate is left as
        /// is.
        /// </summary>
        private void SetDefaultTaxRate(int row)
        {
            TaxRuleConditionParam taxRuleConParam = PrepareTaxRuleConditionParam(Kingdee.BOS.Business.Bill.Service.Tax.TaxType.Tax, "FMaterialId", row);
            Kingdee.BOS.Business.Bill.Service.Tax.TaxService clac = new Kingdee.BOS.Business.Bill.Service.Tax.TaxService();
            TaxRuleResult result = clac.GetTaxRuleResult(taxRuleConParam, this.View.Context);

            DynamicObject defaultValue = result.DefaultValue;
            if (defaultValue != null)
            {
                this.Model.SetValue("FEntryTaxRate", Convert.ToDecimal(defaultValue["TaxRate"]), row);
                this.View.InvokeFieldUpdateService("FEntryTaxRate", row);
            }          
        }

        /// <summary>
        /// Stores the rule result's DefaultMixId in FTaxCombination with no null check, so an empty
        /// result is written through.
        /// </summary>
        private void SetDefaultTaxCombination(int row)
        {
            TaxRuleConditionParam taxRuleParam = PrepareTaxRuleConditionParam(Kingdee.BOS.Business.Bill.Service.Tax.TaxType.TaxCombination, "FMaterialId", row);
            Kingdee.BOS.Business.Bill.Service.Tax.TaxService txRule = new Kingdee.BOS.Business.Bill.Service.Tax.TaxService();
            TaxRuleResult result = txRule.GetTaxRuleResult(taxRuleParam, this.View.Context);

            this.Model.SetValue("FTaxCombination", result.DefaultMixId, row);
        }

        /// <summary>
        /// Builds the tax rule query from the bill's main org, form id, bill type, supplier and the
        /// row's material, always with PartnerType Supplier.
        /// </summary>
        private TaxRuleConditionParam PrepareTaxRuleConditionParam(Kingdee.BOS.Business.Bill.Service.Tax.TaxType type, String materialKey, int row)
        {
            TaxRuleConditionParam conParam = new TaxRuleConditionParam();
            // The first field that is an OrgField with IsMainOrg 1 supplies the main business org.
            // Without such a field MainBusinessOrg keeps its default.
            OrgField orgField = View.BillBusinessInfo.GetFieldList()
                .Where(p => p is OrgField && (p as OrgField).IsMainOrg == 1)
                .Select(p => p as OrgField).FirstOrDefault();
            if (orgField != null)
            {
                Object orgObj = this.Model.GetValue(orgField.Key);
                if (orgObj != null)
                {
                    DynamicObject org = orgObj as DynamicObject;
                    // A non-null value that is not a DynamicObject gives -1 for MainBusinessOrg.
                    conParam.MainBusinessOrg = org == null ? -1 : int.Parse(org["Id"].ToString());
                }
            }
            conParam.TaxType = type;
            conParam.Bill = View.BillBusinessInfo.GetForm().Id;
            Object objBillType = this.Model.GetValue("FBillTypeID");
            conParam.BillType = objBillType == null ? null : objBillType.ToString();      
            conParam.PartnerType = Kingdee.BOS.Business.Bill.Service.Tax.PartnerType.Supplier;
            Object objSupplier = this.Model.GetValue("FSupplierId");
            if (objSupplier != null)
            {
                DynamicObject supplier = (DynamicObject)objSupplier;
                conParam.SupplierOrCustomer = supplier["Id"].ToString();
                // Takes the supplier tax category from the first SupplierFinance row, so the
                // supplier is expected to have at least one.
                conParam.TaxCategoryForSupplierOrCustomer = ((DynamicObjectCollection)supplier["SupplierFinance"])[0]["FTaxType_Id"].ToString();
            }
            DynamicObject material = (DynamicObject)this.Model.GetValue(materialKey, row);
            if (material != null)
            {
                conParam.Material = material["Id"].ToString();
                // Likewise reads the material tax category from the first MaterialBase row.
                conParam.TaxCategoryForMaterial = ((DynamicObjectCollection)material["MaterialBase"])[0]["TaxType_Id"].ToString();
            }             
            return conParam;
        }

        /// <summary>
        /// 设置中央分配的默认价格单
        /// </summary>
        private void SetDefaultPriceList()
        {
            
            // Both orgs must be set; otherwise FCDPriceListId keeps its current value.
            if (this.View.Model.GetValue("FStockOrgId") != null && this.View.Model.GetValue("FDeliveryOrgId")!= null)
            {
                long CDPriceListId;
                // An empty FDATE converts to DateTime.MinValue, and that date is passed to the
                // price list lookup.
                DateTime date = Convert.ToDateTime(this.View.Model.GetValue("FDATE"));
                long deliveryOrgId = Convert.ToInt64(((DynamicObject)this.View.Model.GetValue("FDeliveryOrgId"))["Id"]);
                long stockOrgId = Convert.ToInt64((((DynamicObject)this.View.Model.GetValue("FStockOrgId"))["Id"]));
                /// 首次获取发货组织中有效的【中央分配价格单】
                CDPriceListId = PriceServiceHelper.GetPriceList(this.Context, deliveryOrgId, stockOrgId, date, 1).FirstOrDefault();
                // When no price list is found FirstOrDefault yields 0, which is written to the
                // field. This change is handled in DataChanged under FCDPRICELISTID, which
                // reprices the rows.
                this.View.Model.SetValue("FCDPriceListId", CDPriceListId);
            }
        }

        /// <summary>
        /// 设置发货供应商
        /// </summary>
        private void SetSupplierByDeliveryOrgId(int row = -1)
        {
            // Both receiving and delivery orgs are needed; otherwise no supplier is written. The
            // helper maps the delivery org to a supplier for this store.
            var stockOrg = (DynamicObject)this.View.Model.GetValue("FStockOrgId");
            if(stockOrg != null)
            {
                long storeOrgId = Convert.ToInt64(stockOrg["id"]);
                var deliveryOrg = (DynamicObject)this.View.Model.GetValue("FDeliveryOrgId");
                if (deliveryOrg!=null)
                {
                    long scmOrgId = Convert.ToInt64(deliveryOrg["id"]);
                    long supplierId = DEConvertServiceHelper.GetSupplierByOrgId(this.Context, scmOrgId, storeOrgId);
                    // A given row sets only that row; -1 writes the same supplier to every FEntity
                    // row.
                    if (row != -1)
                    {
                        this.View.Model.SetValue("FDetailSupplierId", supplierId, row);
                    }
                    else
                    {
                        int rowIndex = this.Model.GetEntryRowCount("FEntity"); ;
                        for (int i = 0; i < rowIndex; i++)
                        {
                            this.View.Model.SetValue("FDetailSupplierId", supplierId, i);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reprices for a single DataChanged event, choosing a call sequence by CDPriceSrc. An
        /// unknown source value leaves prices untouched.
        /// </summary>
        private void GetEntryCost(DataChangedEventArgs e)
        {
            // Source "A" calls first without a price list key, writing FEntryTaxRate, then with
            // FCDPriceListId, writing FTaxRate.
            if (CDPriceSrc == "A")//查找最近的采购价格
            {
                #region 获取最近采购价
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,",
                "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId",
                "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FTAX", "FEntryTaxRate", true, null);
                // This call adds FAUXPROPID to its trigger list, unlike the first call.
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAUXPROPID,FBASEUNITQTY,",
                "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId",
                "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FTAX", "FTaxRate", true, null);
                #endregion

            }
            else if (CDPriceSrc == "B")//调拨价格
            {
                #region 调拨价格
                // Source "B" runs the same two calls as "A" but in reverse order, so the price
                // list call comes first.
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FAUXPROPID,FBASEUNITQTY,",
            "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId",
            "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FTAX", "FTaxRate", true, null);

                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,",
                "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId",
                "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FTAX", "FEntryTaxRate", true, null);
                #endregion
            }
            else if (CDPriceSrc == "C")
            {
                // Source "C" uses only the price list call, and its trigger list holds base
                // quantity, lot and aux property but not stock or owner, matching the fields
                // GetEntryPrice keeps for "C".
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FBASEUNITQTY,FLOT,FAUXPROPID,",
                "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID", "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId",
                "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FTAX", "FTaxRate", true, null);
            }
            else if (CDPriceSrc == "D")//门店要货库存价
            {
                #region 获取门店要货库存价   
                // Source "D" makes only the call without a price list, writing FEntryTaxRate.
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FBASEUNITQTY,",
            "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID", "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId",
            "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FTAX", "FEntryTaxRate", true, null);
                #endregion

            }
        }
        /// <summary>
        /// Whole-bill counterpart of GetEntryCost, with the same order of calls per source. It
        /// passes rowIndex instead of an event, where -1 reprices all rows.
        /// </summary>
        private void GetRefCost(int rowIndex = -1)
        {
            if (CDPriceSrc == "A")//查找最近的采购价格
            {
                #region 获取最近采购价
                // Source "A": the no-price-list call first, then the price list call, as in
                // GetEntryCost.
                StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID",
                "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE",
            "FPRICEUNITID", "FTAX", "FEntryTaxRate", true, rowIndex, null);
                StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID",
                "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE",
                "FPRICEUNITID", "FTAX", "FTaxRate", true, rowIndex, null);

                #endregion
            }
            else if (CDPriceSrc == "B")//调拨价格
            {
                #region 调拨价格
                StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID",
            "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId",
            "FBASEUNITQTY", "FREALQTY", "FPRICE", "FPRICEUNITID", "FTAX", "FTaxRate", true, rowIndex, null);

                StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID",
                "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE",
                "FPRICEUNITID", "FTAX", "FEntryTaxRate", true, rowIndex, null);
                #endregion
            }
            else if (CDPriceSrc == "C")
            {
                // Source "C": only the price list call.
                StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID",
                "FCDPriceListId", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE",
                "FPRICEUNITID", "FTAX", "FTaxRate", true, rowIndex, null);
            }
            else if (CDPriceSrc == "D")//门店要货库存价
            {
                #region 获取门店要货库存价   
                // Source "D": only the no-price-list call, which is why DataChanged skips clearing
                // prices for "D" before calling here.
                StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FEntity", "InStockEntry", "FMATERIALID",
                "", "FDATE", "FOWNERID", "FSTOCKID", "FLot", "FAuxPropId", "FBASEUNITQTY", "FREALQTY", "FPRICE",
            "FPRICEUNITID", "FTAX", "FEntryTaxRate", true, rowIndex, null);
                #endregion

            }
        }

        /// <summary>
        /// 取采购价、源单、中央分配价格
        /// </summary>
        /// <param name="e"></param>
        private void GetEntryPrice(DataChangedEventArgs e)
        {
            ///源单编号不为空
            if(this.Model.GetValue("FSRCBillNo", e.Row) !=null && !this.Model.GetValue("FSRCBillNo", e.Row).ToString().Trim().IsNullOrEmptyOrWhiteSpace())
            {
                // Rows with a source bill number keep the price they were given and are never
                // repriced here.
                return;
            }
            // Fields that, with a positive base quantity, trigger repricing. Source "C" drops
            // stock and owner, leaving lot and aux property.
            var refFields = new List<string>() { "FSTOCKID", "FOWNERID", "FLOT", "FAUXPROPID" };
            if (CDPriceSrc == "C")
            {
                refFields.Remove("FSTOCKID");
                refFields.Remove("FOWNERID");
            }
            if (isImport)
            {
                // Import keeps only the first field. Non-"C" sources give [FSTOCKID] and "C" gives
                // [FLOT], though the next test excludes "C" anyway.
                refFields.RemoveRange(1, refFields.Count - 1);
                // On import, only a stock change with base quantity above 0 under source A, B or D
                // can reprice.
                if (refFields.Contains(e.Field.Key.ToUpper()) && CDPriceSrc != "C" && Convert.ToDecimal(this.View.Model.GetValue("FBASEUNITQTY", e.Row)) > 0)
                {
                    //只有在为手工录入成本时，才会调用价格服务获得值
                    var entity = this.Model.DataObject["InStockEntry"] as DynamicObjectCollection;
                    // A row whose imported Price is positive is left as imported; a zero or
                    // negative price is cleared and looked up.
                    bool bHasPrice = Convert.ToDecimal(entity[e.Row]["Price"]) > 0;//分录中是否有价格
                    if (bHasPrice)
                        return;
                    Clearprice(e.Row);
                    GetEntryCost(e);
                }
            }
            else
            {
                // Interactive editing reprices when base quantity is set above 0, or a trigger
                // field changes while quantity is already above 0. Example: quantity 5 and the lot
                // changes, so the row is cleared and repriced; quantity 0 leaves it unchanged.
                if ((e.Field.Key.ToUpper() == "FBASEUNITQTY" && Convert.ToDecimal(e.NewValue) > 0) //修改上面的要贷数量，要带出单价
                    ||
                    (refFields.Contains(e.Field.Key.ToUpper()) && Convert.ToDecimal(this.View.Model.GetValue("FBASEUNITQTY", e.Row)) > 0)) //出库日期等修改了，要带出单价
                {
                    // The price is zeroed before the lookup, so a lookup that finds nothing leaves
                    // 0 instead of the old price.
                    Clearprice(e.Row);
                    GetEntryCost(e);
                }
            }
        }

        /// <summary>
        /// 清空价格
        /// </summary>
        private void Clearprice(int row = -1)
        {
            // The FTax flag picks which price is zeroed: tax-inclusive FTAXPRICE when set,
            // otherwise FPRICE.
            bool tax = Convert.ToBoolean(this.View.Model.GetValue("FTax"));
            // -1 clears every FEntity row; any other value clears only that row.
            if (row == -1)
            {
                int rowIndex = this.Model.GetEntryRowCount("FEntity");
                if (!tax)
                {
                    for (int i = 0; i < rowIndex; i++)
                    {
                        this.View.Model.SetValue("FPRICE", 0, i);
                        this.View.UpdateView("FPRICE", i);
                        // Runs each cleared price through the field update service, so amounts
                        // derived from it are recalculated to match the zero.
                        this.View.InvokeFieldUpdateService("FPRICE", i);
                    }
                }
                else
                {
                    for (int i = 0; i < rowIndex; i++)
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
                    this.View.Model.SetValue("FPRICE", 0, row);
                    this.View.UpdateView("FPRICE", row);
                    this.View.InvokeFieldUpdateService("FPRICE", row);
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
