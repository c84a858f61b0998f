/*
 * Prices materials for mobile order entry. GetDeliveryPrice reads a request, preallocates one
 * result slot per material, fills the slots by row number from the dispatch price service,
 * optionally against a default price list found from the stock and delivery organizations, and
 * emits one JSON row per material with its unit name. GetPurchasePrice returns zero prices unless
 * the form is listed in the purchase system parameter or the supplier has a price list; otherwise
 * it builds one PurPriceArgs per material and maps each result back through its row number.
 * GetDefaultPurchasePriceList returns only the supplier's price list id and tax flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.ServicesStub;
using Kingdee.BOS.App.Data;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper.Excel;
using IxbeNo.SCM.ServiceHelper;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Common;
using Newtonsoft.Json;
using IxbeNo.DE.Core.Args;


namespace IxbeNo.DE.SCM.App.Core
{
    public class PriceService
    {
        /// <summary>
        /// Placeholders are filled in order with material master id, stock organization, owner,
        /// stock and lot master id. The filter is built only when isCDPriceList is false; the call
        /// in GetDeliveryPrice passes true, so there it stays empty.
        /// </summary>
        private const string WHERECLAUSEFORMAT = " FMATERIALID={0} and FSTOCKORGID={1} and FOWNERID={2} and FSTOCKID={3} and FLOT={4}";

        #region "GetDeliveryPrice"

        /// <summary>
        /// 获取营销价格
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject GetDeliveryPrice(string parameter, Context ctx)
        {
            JSONArray priceList = new JSONArray();
            DeliveryPriceArg arg = KDObjectConverter.DeserializeObject<DeliveryPriceArg>(parameter);

            List<DeliveryPriceResult> dpResults = new List<DeliveryPriceResult>();
            foreach (MaterialInfo materialInfo in arg.Materials)
            {
                // Slot i starts with index i, so the output order matches the request order, and a
                // material that gets no price result is still reported with zero unit, price and
                // tax rate.
                dpResults.Add(new DeliveryPriceResult { index = dpResults.Count });
            }

            GetDeliveryPrice(ctx, arg, true, ref dpResults);

            foreach (DeliveryPriceResult dpResult in dpResults)
            {
                JSONObject priceInfoObj = new JSONObject();
                // The index maps the output back to the request. A slot with no price result keeps
                // its own position, so it reports its own material's MasterId.
                priceInfoObj.Put("FMasterId", arg.Materials[dpResult.index].MasterId);
                priceInfoObj.Put("FPriceUnitId", dpResult.PriceUnitId);
                // One data-service load runs per row; a zero unit id, left in slots that got no
                // price, yields an empty name when no unit has that id.
                priceInfoObj.Put("FPriceUnitName", GetUnitName(ctx, dpResult.PriceUnitId));
                priceInfoObj.Put("FPrice", dpResult.Price);
                priceInfoObj.Put("FTaxRate", dpResult.TaxRate);

                priceList.Add(priceInfoObj);
            }

            return MobileCommonService.WrapSuccess(priceList);
        }

        /// <summary>
        /// 获取营销价格
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        private void GetDeliveryPrice(Context ctx, DeliveryPriceArg arg, bool isCDPriceList, ref List<DeliveryPriceResult> dpResults)
        {
            long stockOrgId = arg.OrgId;
            long deliveryOrgId = arg.DeliveryOrgId;
            long defPriceListId = 0;
            // Convert.ToDateTime turns a null Date into DateTime.MinValue and throws on text it
            // cannot parse.
            PriceArgs priceArgs = new PriceArgs
            {
                StockOrgID = stockOrgId,
                BillDate = Convert.ToDateTime(arg.Date)
            };

            //生成“价目单“\"物料信息”的函数
            Func<long, long, long, int, string, decimal, PriceDetailArg> createPDArg = (orgID, mId, mMstId, rIdx, lNo, dQty) =>
            {
                return new PriceDetailArg
                {
                    StockOrgID = orgID,
                    MaterialId = mId,
                    MaterialMasterId = mMstId,
                    Row = rIdx,
                    LotNo = lNo,
                    Qty = dQty
                };
            };

            //供货组织需要取业务关系为(销售出库)，默认取第一个，查询工厂的供货组织
            if (isCDPriceList)
            {
                // When the caller gives no delivery organization, the first organization returned
                // by the business-relationship lookup for the stock organization is used; an empty
                // result leaves 0, which makes GetDefaultPriceList return 0.
                if (deliveryOrgId == 0)
                {
                    object[] des_array = Kingdee.BOS.ServiceHelper.OrganizationServiceHelper.GetOrgByBizRelationship(ctx, stockOrgId, 1999, true);
                    deliveryOrgId = des_array.Length > 0 ? Convert.ToInt64(des_array[0]) : 0;
                }

                defPriceListId = GetDefaultPriceList(ctx, stockOrgId, deliveryOrgId, arg.Date);
                GetIsIncludeTax(ctx, defPriceListId);
            }

            //“项目”参数缓存形式，存放元数据
            IMetaDataService metaSrv = ServiceFactory.GetService<IMetaDataService>(ctx);
            // The flex-item metadata is loaded once before the loop and its type is reused to
            // build an auxiliary-property object for each material.
            FormMetadata BD_FlexsItemDetailV = (FormMetadata)metaSrv.Load(ctx, "BD_FLEXSITEMDETAILV", true);

            //设置物料信息
            for (int i = 0; i < arg.Materials.Count; i++)
            {
                MaterialInfo mInfo = arg.Materials[i];
                
                int rowIndex = i;
                // Every row is priced for a quantity of 1, so the price read back is a per-unit
                // price.
                decimal qty = 1;

                decimal taxRate = 0;

                string lotMasterID = "0";
                //先根据批次卡，确定好批次、OwnerID、StockId、MasterId
                DynamicObject lotObj = GetLot(ctx, mInfo.LotNumber, mInfo.MasterId, stockOrgId);
                if (lotObj != null)
                {
                    string lotID = lotObj["FLOTID"].ToString();
                    lotMasterID = lotObj["FMASTERID"].ToString();
                }

                //根据“价目单”，生成“物料信息”
                //获取单价时，需要传入行号，否则传出来的结果值没有行号
                PriceDetailArg pdArg = createPDArg(stockOrgId, mInfo.MaterialId, mInfo.MasterId, rowIndex, mInfo.LotNumber, qty);
                pdArg.StockInventoryWhere = isCDPriceList ? string.Empty : string.Format(WHERECLAUSEFORMAT, mInfo.MasterId, stockOrgId, mInfo.OwnerId, mInfo.StockId, lotMasterID);
                pdArg.TaxRate = taxRate;
                pdArg.AuxPropId = 0L;

                // Only keys that exist as properties on the flex-detail type are copied, unknown
                // keys are dropped without error, and a null or empty dictionary leaves AuxProp
                // unset.
                if (mInfo.AuxProp != null && mInfo.AuxProp.Count > 0)
                {
                    DynamicObject extendObj = new DynamicObject(BD_FlexsItemDetailV.BusinessInfo.GetDynamicObjectType());
                    foreach (KeyValuePair<string, string> item in mInfo.AuxProp)
                    {
                        if (extendObj.DynamicObjectType.Properties.ContainsKey(item.Key))
                        {
                            extendObj[item.Key] = item.Value;
                        }
                    }
                    pdArg.AuxProp = extendObj;
                }

                // The same list id goes on the shared header every pass: the default list when
                // isCDPriceList is true, 0 otherwise.
                priceArgs.PriceListId = isCDPriceList ? defPriceListId : 0;

                priceArgs.PriceDetailArg.Add(pdArg);
            }

            //获取营销价目列表
            List<PriceResult> priceResults = IxbeNo.DE.ServiceHelper.PriceServiceHelper.GetDispatchPriceArray(ctx, priceArgs, isCDPriceList);
            if (priceResults.Count > 0)
            {
                foreach (PriceResult priceResult in priceResults)
                {
                    // Row is the index given to createPDArg, so it addresses the slot of the same
                    // material.
                    int rIndex = priceResult.Row;

                    dpResults[rIndex].index = rIndex;

                    // With the default-list path a result without a price unit is ignored and its
                    // slot keeps zeros; on the other path every result is copied.
                    if (priceResult.PriceUnit != 0 || !isCDPriceList)
                    {
                        decimal taxrate = priceResult.TaxRate;
                        // Math.Round here uses round-half-to-even, so a rate of 12.345 becomes
                        // 12.34 and 12.355 becomes 12.36.
                        taxrate = Math.Round(taxrate, 2);
                        dpResults[rIndex].TaxRate = taxrate;

                        decimal price = priceResult.TaxPrice;
                        // A zero tax price is not written, so a later zero result for the same row
                        // cannot erase a price already set.
                        if (price != 0)
                        {
                            dpResults[rIndex].Price = price;
                        }

                        dpResults[rIndex].PriceUnitId = priceResult.PriceUnit;
                    }
                }
            }
        }
        #endregion

        #region "GetPurchasePrice"

        /// <summary>
        /// 获取采购价格
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject GetPurchasePrice(string parameter, Context ctx)
        {
            JSONArray priceList = new JSONArray();
            PurPriceArg arg = KDObjectConverter.DeserializeObject<PurPriceArg>(parameter);
            // Contains is a plain substring test on the parameter text, and a null FormId makes it
            // throw.
            string sysPriceBills = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemParamValue<string>(ctx, arg.PurchaseOrgId, "PUR_SystemParameter", "FPriceBills", "PriceBills", string.Empty);
            bool priceBillsContain = sysPriceBills.Contains(arg.FormId);
            long cachedPriceListID = 0;

            // The supplier lookup runs only for a positive supplier id; otherwise no price list or
            // supplier master id is used.
            DynamicObject priceListObj = arg.SupplierId > 0 ? GetPurPriceList(ctx, arg.SupplierId, arg.PurchaseOrgId) : null;

            if (priceListObj != null)
            {
                cachedPriceListID = priceListObj.GetDynamicValue<long>("FPriceListId", 0);
            }

            // With neither condition met, every material gets a fixed default row: tax included,
            // zero price, unit id 0, empty unit name and zero tax rate.
            if (!priceBillsContain && cachedPriceListID == 0)
            {
                //全部返回默认
                for (int i = 0; i < arg.Materials.Count; i++)
                {
                    MaterialInfo materialInfo = arg.Materials[i];
                    JSONObject priceInfoObj = new JSONObject();
                    priceInfoObj.Put("FMasterId", materialInfo.MasterId);
                    priceInfoObj.Put("IsIncludedTax", true);
                    priceInfoObj.Put("FPrice", 0);
                    priceInfoObj.Put("FPriceUnitId", 0);
                    priceInfoObj.Put("FPriceUnitName", "");
                    priceInfoObj.Put("FTaxRate", 0);
                    priceList.Add(priceInfoObj);
                }

                return MobileCommonService.WrapSuccess(priceList);
            }

            PurPriceArgsPackage ppPackage = new PurPriceArgsPackage();
            ppPackage.HeadPriceListId = cachedPriceListID;
            long supplierMasterID = 0;
            // Prices are treated as tax-exclusive unless a price list was found, in which case its
            // flag decides; only the text "1" counts as true.
            bool isPriceExcludeTax = true;
            if (priceListObj != null)
            {
                supplierMasterID = priceListObj.GetDynamicValue<long>("FSupplierMasterId", 0);
            }
            if (cachedPriceListID != 0)
            {
                isPriceExcludeTax = (priceListObj["FIsPriceExcludeTax"].ToString()) == "1";
            }
            //设置参数
            PreparePriceArgs(ctx, arg, ppPackage, supplierMasterID, isPriceExcludeTax);

            // Each result's Row is the material index set in PreparePriceArgs, which maps the
            // result to its request entry.
            List<PurPriceResult> ppResults = IxbeNo.SCM.ServiceHelper.PriceServiceHelper.GetNewPurchasePriceFromPriceList(ctx, ppPackage);
            foreach (PurPriceResult ppResult in ppResults)
            {
                MaterialInfo materialInfo = arg.Materials[ppResult.Row];
                JSONObject priceInfoObj = new JSONObject();
                priceInfoObj.Put("FMasterId", materialInfo.MasterId);
                priceInfoObj.Put("IsIncludedTax", ppResult.IsIncludedTax);
                priceInfoObj.Put("FPrice", ppResult.TaxPrice);
                // The unit reported is the one the request supplied, not one taken from the price
                // result.
                priceInfoObj.Put("FPriceUnitId", materialInfo.PriceUnitId);
                priceInfoObj.Put("FPriceUnitName", GetUnitName(ctx, materialInfo.PriceUnitId));
                priceInfoObj.Put("FTaxRate", ppResult.TaxRate);
                priceList.Add(priceInfoObj);
            }

            return MobileCommonService.WrapSuccess(priceList);
        }

        #endregion

        #region "GetDefaultPurchasePriceList"
        /// <summary>
        /// 获取默认采购价目表
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject GetDefaultPurchasePriceList(string parameter, Context ctx)
        {
            JSONObject priceList = new JSONObject();

            DefaultPurPriceListArg arg = KDObjectConverter.DeserializeObject<DefaultPurPriceListArg>(parameter);

            // Both ids are required; a zero value, including one missing from the JSON, returns
            // error code 1 before any query runs.
            if (arg.PurchaseOrgId == 0)
            {
                return MobileCommonService.WrapError("参数PurchaseOrgId不能为空", 1);
            }

            if (arg.SupplierId == 0)
            {
                return MobileCommonService.WrapError("参数SupplierId不能为空", 1);
            }

            DynamicObject cachedPriceListObj = GetPurPriceList(ctx, arg.SupplierId, arg.PurchaseOrgId);

            if (cachedPriceListObj != null)
            {
                // When the supplier has no price list, ISNULL makes the id 0; the tax flag is
                // false when the joined list is missing, not in status 'C', or its forbid status
                // is not 'A'.
                priceList.Put("FPriceListId", Convert.ToInt64(cachedPriceListObj["FPriceListId"]));
                priceList.Put("FIsIncludedTax", (cachedPriceListObj["FIsIncludedTax"].ToString()) == "1");
            }
            else
            {
                // A supplier with no business row for the organization gives the same values as
                // one without a list: id 0 and not tax-included.
                priceList.Put("FPriceListId", 0);
                priceList.Put("FIsIncludedTax", false);
            }

            return MobileCommonService.WrapSuccess(priceList);
        }
        #endregion

        private DynamicObject GetLot(Context ctx, string lotNumber, long matMasterId, long stockOrgId)
        {
            // Lot lookup by lot number, material master id and stock organization; only the first
            // row is used, and none gives null.
            DynamicObjectCollection s = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetLotID(ctx, lotNumber, matMasterId.ToString(), stockOrgId.ToString());
            if (s.Count <= 0)
            {
                return null;
            }
            return s[0];
        }

        /// <summary>
        /// 获取默认价目表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="stockOrgId"></param>
        /// <param name="deliveryOrgId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private long GetDefaultPriceList(Context ctx, long stockOrgId, long deliveryOrgId, string date)
        {
            long priceListId = 0;

            // Both organization ids must be nonzero; otherwise no lookup runs and 0 is returned.
            // FirstOrDefault also gives 0 when the service finds no list for the date.
            if (stockOrgId != 0 && deliveryOrgId != 0)
            {
                DateTime priceDT = Convert.ToDateTime(date);
                priceListId = IxbeNo.DE.ServiceHelper.PriceServiceHelper.GetPriceList(ctx, deliveryOrgId, stockOrgId, priceDT, 1).FirstOrDefault();
            }

            return priceListId;
        }

        /// <summary>
        /// Reads the allot price list's tax-included flag; only the text "1" gives true, and a
        /// missing row gives false.
        /// </summary>
        private bool GetIsIncludeTax(Context ctx, long priceListId)
        {
            bool isIncludeTax = false;
            string sql = string.Format(@"select FISINCLUDEDTAX from T_SCMS_ALLOTPRICELIST where FId = {0}", priceListId);
            DynamicObjectCollection s = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);

            if (s.Count > 0)
            {
                isIncludeTax = (s[0]["FIsIncludedTax"].ToString()) == "1";
            }

            return isIncludeTax;
        }

        /// <summary>
        /// 设置价格参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="arg"></param>
        /// <param name="priceArgsPackage"></param>
        private void PreparePriceArgs(Context ctx, PurPriceArg arg, PurPriceArgsPackage priceArgsPackage, long supplierMasterId, bool isPriceExcludeTax)
        {
            // Builds one PurPriceArgs per material, with Row set to its index and a quantity of 1.
            // The supplier master id and tax-exclusive flag are the same for every row.
            priceArgsPackage.BusinessType = "";
            priceArgsPackage.IsSumQtyByGroupData = false;

            //“项目”缓存为元数据
            IMetaDataService metaSrv = ServiceFactory.GetService<IMetaDataService>(ctx);
            FormMetadata BD_FlexsItemDetailV = (FormMetadata)metaSrv.Load(ctx, "BD_FLEXSITEMDETAILV", true);

            for (int i = 0; i < arg.Materials.Count; i++)
            {
                PurPriceArgs priceArg = new PurPriceArgs();

                MaterialInfo materialInfo = arg.Materials[i];

                //单据信息
                priceArg.CurrentBill = arg.FormId;
                priceArg.Row = i;
                priceArg.PurchaseOrgId = arg.PurchaseOrgId;

                //价格业务基础信息
                priceArg.CurrencyId = 1;
                // The date comes from GetDateValue, which reads only request-level fields, so
                // every row gets the same date.
                priceArg.Date = GetDateValue(ctx, arg, i);

                priceArg.MaterialId = materialInfo.MaterialId;
                priceArg.MaterialMasterId = materialInfo.MasterId;

                priceArg.UnitId = materialInfo.PriceUnitId;
                priceArg.Qty = 1;

                //申请部门组织
                priceArg.RequireOrgId = arg.RequireOrgId;

                //供应商信息
                priceArg.SupplierMasterId = supplierMasterId;
                priceArg.IsPriceExcludeTax = isPriceExcludeTax;

                //兼容历史遗留问题
                priceArg.DefBaseDataOId = 0;
                priceArg.DefBaseDataTId = 0;
                priceArg.DefAssistantOId = string.Empty;
                priceArg.DefAssistantTId = string.Empty;
                priceArg.DefTextO = string.Empty;
                priceArg.DefTextT = string.Empty;

                priceArg.AuxPropId = 0;

                // Auxiliary properties are filtered the same way as in the delivery path: unknown
                // keys are dropped, and a null or empty dictionary leaves AuxProp unset.
                if (materialInfo.AuxProp != null && materialInfo.AuxProp.Count > 0)
                {
                    DynamicObject extendObj = new DynamicObject(BD_FlexsItemDetailV.BusinessInfo.GetDynamicObjectType());
                    foreach (KeyValuePair<string, string> item in materialInfo.AuxProp)
                    {
                        if (extendObj.DynamicObjectType.Properties.ContainsKey(item.Key))
                        {
                            extendObj[item.Key] = item.Value;
                        }
                    }

                    priceArg.AuxProp = extendObj;
                }

                priceArgsPackage.PriceArgs.Add(priceArg);
            }
        }

        /// <summary>
        /// 获取业务日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="arg"></param>
        /// <param name="row"></param>
        private DateTime GetDateValue(Context ctx, PurPriceArg arg, int row)
        {
            // PricePoint "1" uses the system date. Null uses the request Date, or the system date
            // if Date is null. Any other value uses the request Date, or
            // KDTimeZone.MinSystemDateTime if Date is null; for example, PricePoint "2" with no
            // Date yields that minimum date.
            DateTime sysDate = TimeServiceHelper.GetSystemDateTime(ctx);
            DateTime value = KDTimeZone.MinSystemDateTime;

            string pricePoint = arg.PricePoint;
            string date = arg.Date;

            switch (pricePoint)
            {
                case "1":
                    value = sysDate;
                    break;
                case null:
                    if (date != null)
                    {
                        value = Convert.ToDateTime(date);
                    }
                    else
                    {
                        value = sysDate;
                    }
                    break;
                default:
                    if (date != null)
                    {
                        value = Convert.ToDateTime(date);
                    }
                    break;
            }

            return value;
        }

        #region "数据库查询"
        /// <summary>
        /// 获取缓存价目表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="supplierId"></param>
        /// <param name="purchaseOrgId"></param>
        /// <returns></returns>
        private DynamicObject GetPurPriceList(Context ctx, long supplierId, long purchaseOrgId)
        {
            // The supplier must belong to the purchase organization. The left join keeps the
            // supplier row when no audited, unforbidden price list matches, and the ISNULL
            // defaults give list 0, tax-included '0' and tax-exclusive '1'. Only the first row is
            // returned.
            string sql = string.Format(@"
            select sb.FSUPPLIERID FSupplierId,sr.FMASTERID FSupplierMasterId,ISNULL(sb.FPRICELISTID, 0) FPriceListId, ISNULL(p.FIsIncludedTax, '0') FIsIncludedTax, ISNULL(p.FIsPriceExcludeTax, '1') FIsPriceExcludeTax
            from T_BD_SUPPLIER sr
            INNER JOIN T_BD_SUPPLIERBUSINESS sb ON sb.FSUPPLIERID = sr.FSUPPLIERID 
            left join t_PUR_PriceList p on sb.FPRICELISTID = p.FID AND p.FDOCUMENTSTATUS = 'C' and p.FFORBIDSTATUS = 'A'
            where sr.FUSEORGID = {0}  AND sr.FSUPPLIERID = {1} ", purchaseOrgId, supplierId);

            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam[] { });
            if (result.Count <= 0)
            {
                return null;
            }
            return result[0];
        }

        /// <summary>
        /// 获取价目表信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="priceListId"></param>
        /// <returns></returns>
        private DynamicObject GetPurPriceListInfo(Context ctx, long priceListId)
        {
            // The left join keeps the price list row even if its supplier is missing; a list id
            // with no row gives null.
            string sql = string.Format(@"
            select p.FSupplierID FSupplierId, sup.FMASTERID FSupplierMasterId, p.FIsPriceExcludeTax
            from t_PUR_PriceList p
            left join T_BD_SUPPLIER sup on p.FSUPPLIERID = sup.FSUPPLIERID
            where FID = {0}
            ", priceListId);

            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam[] { });
            if (result.Count <= 0)
            {
                return null;
            }
            return result[0];
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="unitId"></param>
        /// <param name="lcid"></param>
        /// <returns></returns>
        private string GetUnitName(Context ctx, long unitId, int lcid = 2052)
        {
            // Loads the unit's name through the business data service, filtered on the unit id;
            // when no unit matches, an empty string is returned.
            List<SelectorItemInfo> selectorItemInfos = new List<SelectorItemInfo>();
            selectorItemInfos.Add(new SelectorItemInfo("FName"));

            string filterString = $"FUnitId = {unitId}";
            OQLFilter filter = OQLFilter.CreateHeadEntityFilter(filterString);

            DynamicObject[] unitObjs = BusinessDataServiceHelper.Load(ctx, "BD_UNIT", selectorItemInfos, filter);

            if (unitObjs.Length > 0)
            {
                DynamicObject unitObj = unitObjs[0];
                return Convert.ToString(unitObj["Name"]);
            }

            return string.Empty;
        }

        #endregion


    }

    /// <summary>
    /// Request for GetDeliveryPrice; Date is parsed with Convert.ToDateTime, and DeliveryOrgId may
    /// be 0 to have it looked up.
    /// </summary>
    internal class DeliveryPriceArg
    {
        public long OrgId { get; set; }

        public long DeliveryOrgId { get; set; }

        public string Date { get; set; }

        public List<MaterialInfo> Materials { get; set; }
    }

    /// <summary>
    /// Shared by both price requests: OwnerId, StockId and LotNumber feed only the delivery path,
    /// and PriceUnitId only the purchase path.
    /// </summary>
    internal class MaterialInfo
    {
        /// <summary>
        /// 物料内码
        /// </summary>
        public long MaterialId { get; set; }

        /// <summary>
        /// 物料基础资料内码
        /// </summary>
        public long MasterId { get; set; }

        public long OwnerId { get; set; }

        public long StockId { get; set; }

        public string LotNumber { get; set; }

        public Dictionary<string, string> AuxProp { get; set; }

        public string AuxPropId { get; set; }

        /// <summary>
        /// 计价单位
        /// </summary>
        public long PriceUnitId { get; set; }
    }

    /// <summary>
    /// One slot per requested material; a slot that receives no usable price keeps the zeros set
    /// here.
    /// </summary>
    internal class DeliveryPriceResult
    {
        /// <summary>
        /// 计价单位
        /// </summary>
        public long PriceUnitId { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal TaxRate { get; set; }

        public int index { get; set; }

        public DeliveryPriceResult()
        {
            this.PriceUnitId = 0;
            this.Price = 0;
            this.TaxRate = 0;
            this.index = 0;
        }
    }

    /// <summary>
    /// Request for GetPurchasePrice; FormId is matched against the purchase system parameter, and
    /// PricePoint with Date decides the pricing date.
    /// </summary>
    internal class PurPriceArg
    {
        public string FormId { get; set; }

        public long PurchaseOrgId { get; set; }

        public long RequireOrgId { get; set; }

        public long SupplierId { get; set; }

        public string PricePoint { get; set; }

        public string Date { get; set; }

        public List<MaterialInfo> Materials { get; set; }
    }

    /// <summary>
    /// Request for GetDefaultPurchasePriceList; both ids must be nonzero.
    /// </summary>
    internal class DefaultPurPriceListArg
    {
        public long PurchaseOrgId { get; set; }

        public long SupplierId { get; set; }
    }
}
