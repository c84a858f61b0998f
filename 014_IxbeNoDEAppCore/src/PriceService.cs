/*
 * Works out prices and additional charges for document rows by querying the database. GetPriceList
 * and GetAddtionList find the IDs of approved, non-forbidden price lists and addition lists that
 * cover a store under a headquarters organization on a given date; a caller then passes one of
 * those IDs in PriceArgs or AddtionArgs. GetDispatchPriceArray either matches rows against a
 * loaded price list or reads each row's stock inventory price, GetNegotiatePriceArray takes the
 * latest approved inbound cost for each row's material and lot, and GetAddtionListArray matches
 * rows against an addition list. Both list matchers filter entries by material or material
 * category, lot, quantity tier and status, then pass the survivors to
 * AuxPropService.GetMatchPriceList after initialising it with the whole entry collection. Apart
 * from early returns of an empty list, each array method yields one result per input row, in input
 * order, tagged with that row's Row value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Cache;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 定价服务
    /// </summary>
    public class PriceService : IPriceService
    {
        #region 上下文
        /// <summary>
        /// 获取当前门店的有效定价表ID
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="CDOrgID">总部组织</param>
        /// <param name="ApplyOrgID">门店组织</param>
        /// <param name="effectiveDate">生效日期</param>
        /// <param name="isDefault">是否默认</param>
        /// <returns></returns>
        public List<long> GetPriceList(Context ctx, long CDOrgID, long ApplyOrgID, DateTime effectiveDate, int isDefault = 2)
        {
            // Builds the query by appending text, so the store and default conditions land in the
            // JOIN's ON clause and the organization, status and date conditions follow in WHERE;
            // the order of the appends is what keeps the SQL valid.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT distinct TS.FID FROM T_SCMS_ALLOTPRICELIST TS ");
            sb.AppendLine("INNER JOIN T_SCMS_APPLYSTORES TSI ON TS.FID = TSI.FID ");
            // The default value 2 means no filter on the store's default flag; any other value,
            // for example 1, adds "AND TSI.FSTOREDEFAULT = 1" to the join condition.
            if (isDefault != 2)
            {
                sb.AppendLine(string.Format(" AND TSI.FSTOREDEFAULT = {0}", isDefault));
            }
            // Only price lists with document status 'C' and forbid status 'A' are returned, and
            // only for the given store under the given allotting organization.
            sb.AppendLine(string.Format(" AND TSI.FSTOREID = {0} WHERE TS.FALLOTORGID = {1} AND FDocumentStatus  = 'C'  AND  FForbidStatus  =  'A' ", ApplyOrgID, CDOrgID));
            // The date is inserted as quoted text using DateTime's default string form, so the
            // database must be able to read that text as a date; the list's effective and expiry
            // dates both count as inside the range.
            sb.AppendLine(string.Format(" AND '{0}' >= TS.FEFFECTIVEDATE AND '{0}' <= TS.FEXPIRYDATE ", effectiveDate));
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            // DISTINCT ensures each price list ID appears once even if several store rows match;
            // an empty list means no list applies.
            return objs.Select(p => Convert.ToInt64(p[0])).ToList();
        }

        /// <summary>
        /// 获取当前门店的有效附加表ID
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="CDOrgID">总部组织</param>
        /// <param name="ApplyOrgID">门店组织</param>
        /// <param name="effectiveDate">生效日期</param>
        /// <param name="isDefault">是否默认</param>
        /// <returns></returns>
        public List<long> GetAddtionList(Context ctx, long CDOrgID, long ApplyOrgID, DateTime effectiveDate, int isDefault = 2)
        {
            StringBuilder sb = new StringBuilder();
            // Same shape and filters as GetPriceList, but over addition lists and their
            // applicable-store rows; there is no DISTINCT here, so an ID appears once for each
            // matching store row.
            sb.AppendLine("SELECT TS.FID FROM T_SCMS_ADDTIONLIST TS");
            sb.AppendLine("INNER JOIN T_SCMS_SUITSTORES TSI ON TS.FID = TSI.FID ");
            if (isDefault != 2)
            {
                // As in GetPriceList, the value 2 skips the default-store condition.
                sb.AppendLine(string.Format(" AND TSI.FSTOREDEFAULT = {0}", isDefault));
            }
            sb.AppendLine(string.Format(" AND TSI.FSTOREID = {0} WHERE TS.FALLOTORGID = {1} AND FDocumentStatus  = 'C'  AND  FForbidStatus  =  'A' ", ApplyOrgID, CDOrgID));
            sb.AppendLine(string.Format(" AND '{0}' >= TS.FEFFECTIVEDATE AND '{0}' <= TS.FEXPIRYDATE ", effectiveDate));
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            // Returns the first column of each row as a long; an empty list means no addition list
            // applies to the store on that date.
            return objs.Select(p => Convert.ToInt64(p[0])).ToList();
        }

        /// <summary>
        /// 获取下发定价表信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="priceArg">价格参数</param>
        /// <param name="isCDPriceList">是否总部定价表带价格（否：取直供库存金额，是：取定价表价格）</param>
        /// <returns>价格结果</returns>
        public List<PriceResult> GetDispatchPriceArray(Context ctx, PriceArgs priceArg, bool isCDPriceList = false)
        {
            List<PriceResult> priceResults = new List<PriceResult>();
            // The common service is obtained from the local service factory but nothing in this
            // method reads it.
            ICommonService commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<ICommonService>();

            // True reads prices from the price list named by priceArg.PriceListId; false reads the
            // FDEPrice amount from stock inventory for each row instead.
            if (isCDPriceList)
            {
                return GetPriceFromList(ctx, priceArg);
            }
            else
            {
                // Inventory prices are looked up one row at a time, so the result list has exactly
                // one entry per detail row, in the same order.
                for (int i = 0; i < priceArg.PriceDetailArg.Count; i++)
                {
                    //获取直供库存帐的材料密码表中的金额 FDEPrice
                    priceResults.Add(GetPriceFromStockInventory(ctx, priceArg, i));
                }
            }
            return priceResults;
        }
        /// <summary>
        /// 获取物流销售定价表定价
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="priceArg">价格参数</param>
        /// <returns>价格结果</returns>
        public List<PriceResult> GetNegotiatePriceArray(Context ctx, PriceArgs priceArg)
        {            
            // Each detail row is priced separately from its latest approved inbound cost, giving
            // one result per row.
            List<PriceResult> priceResults = new List<PriceResult>();
            //循环处理
            for (int i = 0; i < priceArg.PriceDetailArg.Count; i++)
            {
                priceResults.Add(GetPriceFromInstockCost(ctx, priceArg, i));
            }
            return priceResults;
        }

        /// <summary>
        /// 获取当前门店的附加表
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="addtionArg">附加参数</param>
        /// <returns></returns>
        public List<AddtionResult> GetAddtionListArray(Context ctx, AddtionArgs addtionArg)
        {
            List<AddtionResult> result = new List<AddtionResult>();
            // No detail rows means no work; the addition list is not even loaded.
            if (addtionArg.AddtionDetailArg.Count == 0)
            {
                return result;
            }
            AddtionResult tmp = new AddtionResult();
            long addtionId = addtionArg.AddtionListId;
            // Loads the addition list with its entries; null means the ID was not found or the
            // list header is forbidden, and then no results are returned at all, not zero-valued
            // ones.
            DynamicObject addObj = GetDispatchAddList(ctx, addtionId);
            if (addObj == null)
            {
                return result;
            }
            //查询生效的附加行
            DynamicObjectCollection addEntry = (DynamicObjectCollection)addObj["SCMS_ADDTIONLISTENTRY"];
            if (addEntry == null)
            {
                return result;
            }
            DynamicObject[] addEntryArr = null;
            DynamicObject matchData = null;

            //获取可以设置批号的物料集合
            List<long> lotRelateMatList = GetLotRelateMatList(ctx, addtionArg.AddtionDetailArg.Select(p => p.MaterialMasterId).Distinct().ToList());
            AuxPropService service = new AuxPropService();
            // The auxiliary property service is primed with the full entry collection before any
            // matching, because GetMatchPriceList is later called with filtered subsets of these
            // same entries.
            service.InitMatchPriceListAuxProp(ctx, addEntry);

            //单据行匹配价目表行 
            string priceObject = addObj["PriceObject"].ToString();

            foreach (AddtionDetailArg detailArg in addtionArg.AddtionDetailArg)
            {
                // A fresh result is created for every row so values from one row never carry into
                // the next.
                tmp = new AddtionResult();
                tmp.Row = detailArg.Row;
                long materialId = detailArg.MaterialId;
                long materialmsterId = detailArg.MaterialMasterId;
                // Additions are matched on the base-unit quantity, whereas GetPriceFromList
                // matches on detailArg.Qty.
                decimal materialQty = detailArg.BaseQty;
                string lotNo = detailArg.LotNo;
                // A missing lot number is treated as "0", which below matches entries whose lot ID
                // is "0".
                if (lotNo == null)
                    lotNo = "0";
                if (priceObject == "A")//按物料
                {
                    // An entry qualifies when its material matches, its lot matches if the
                    // material is lot-priced, the quantity lies in its tier and its forbid status
                    // is 'A'. The tier test is BasePriceBase < qty and (BaseToQty >= qty or
                    // BaseToQty = 0): with tiers 0–10, 10–50 and 50–0, a quantity of 10 hits only
                    // the first, 30 hits only the second, and 60 hits only the open-ended third.
                    // Sorting by BaseToQty ascending puts open-ended rows (0) first.
                    DynamicObject[] tmpSortedDynamicObject = addEntry.Where(
                        p =>
                            p["MaterialId"] != null &&
                            ((DynamicObject)p["MaterialId"])[FormConst.MASTER_ID].ToString() ==
                            materialmsterId.ToString() &&
                            ((!lotRelateMatList.Contains(materialmsterId) ||
                              ((lotNo == "0" && p["Lot_Id"].ToString() == lotNo) || (
                                               p["Lot_Text"] != null && p["Lot_Text"].ToString() == lotNo)))) &&
                            Convert.ToDecimal(p["BasePriceBase"]) < materialQty &&
                            ((Convert.ToDecimal(p["BaseToQty"]) >= materialQty) ||
                             (Convert.ToDecimal(p["BaseToQty"]) == Convert.ToDecimal(0))) &&
                            p["ForbidStatus"].ToString() == "A").OrderBy(p => p["BaseToQty"]).ToArray();
                    addEntryArr = tmpSortedDynamicObject;
                }
                else
                {
                    // Category mode costs two extra queries per row to resolve the material's
                    // category master ID; a material without a category gets 0 and so matches no
                    // entry with a real category.
                    long materialTypemsterId = GetMaterialTypeMasterId(ctx, materialId);
                    DynamicObject[] tmpSortedDynamicObject = addEntry.Where(
                        p =>
                            p["MaterialTypeId"] != null &&
                            ((DynamicObject)p["MaterialTypeId"])[FormConst.MASTER_ID].ToString() ==
                            materialTypemsterId.ToString() &&
                            (!lotRelateMatList.Contains(materialmsterId) ||
                             ((lotNo == "0" && p["Lot_Id"].ToString() == lotNo) || (
                                              p["Lot_Text"] != null && p["Lot_Text"].ToString() == lotNo))) &&
                            Convert.ToDecimal(p["BasePriceBase"]) < materialQty &&
                            ((Convert.ToDecimal(p["BaseToQty"]) >= materialQty) ||
                             (Convert.ToDecimal(p["BaseToQty"]) == Convert.ToDecimal(0))) &&
                            p["ForbidStatus"].ToString() == "A").OrderBy(p => p["BaseToQty"]).ToArray();//按物料类别
                    addEntryArr = tmpSortedDynamicObject;
                }
                // The final choice among the tier candidates, using the row's auxiliary property,
                // is made by the auxiliary property service; null means no entry fits.
                matchData = service.GetMatchPriceList(materialmsterId, addEntryArr, detailArg.AuxPropId, detailArg.AuxProp);
                if (matchData != null)
                {
                    // Addition type "D" turns the entry's rate and amount negative, so a discount
                    // of 5 becomes an addition of -5; any other type keeps them positive.
                    if (matchData["AddtionType"].ToString() == "D")
                    {
                        tmp.AddtionRate = -Convert.ToDecimal(matchData["DiscountRate"]);
                        tmp.AddtionPrice = -Convert.ToDecimal(matchData["ReducedPrice"]);
                    }
                    else
                    {
                        tmp.AddtionRate = Convert.ToDecimal(matchData["DiscountRate"]);
                        tmp.AddtionPrice = Convert.ToDecimal(matchData["ReducedPrice"]);
                    }
                }
                else
                {
                    // Rows with no matching entry still get a result with zero rate and zero
                    // amount, keeping one result per row.
                    tmp.AddtionRate = 0;
                    tmp.AddtionPrice = 0;
                }
                result.Add(tmp);
            }
            return result;
        }

        #endregion

        #region 获取定价帐价格

        /// <summary>
        /// 从直供直供库存取材料特征属性表中的金额 FDEPrice（非定价表，定价表：引用定价表中的价格）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="priceArg">价格参数</param>
        /// <param name="argRowIndex">行索引</param>
        /// <returns>价格结果</returns>
        private PriceResult GetPriceFromStockInventory(Context ctx, PriceArgs priceArg, int argRowIndex)
        {
            //价格结果集合
            List<PriceResult> priceResults = new List<PriceResult>();
            // The priceResults list declared above is not used; the method builds and returns a
            // single result for one row.
            PriceResult priceResult;
            StringBuilder sb = new StringBuilder();
            DataTable dt;
            decimal price = 0;

            //获取当前行价格参数
            PriceDetailArg priceDetailArg = priceArg.PriceDetailArg[argRowIndex];

            //实例化结果对象，并记录行信息，为后续匹配回单据提供少量参数
            priceResult = new PriceResult();
            // Row ties the result back to the document row it was priced for.
            priceResult.Row = priceDetailArg.Row;

            //获取单据行的物料，物料的计价单位、批号
            sb.Clear();
            sb.AppendLine(" SELECT TOP 1 FDEPrice,FBaseUNITID ");
            sb.AppendLine(" FROM t_stk_inventory ");
            // The caller supplies the whole WHERE condition as SQL text in StockInventoryWhere; it
            // is inserted as is.
            sb.AppendLine(string.Format(" WHERE {0} ", priceDetailArg.StockInventoryWhere));
            // TOP 1 with no ORDER BY means that if several inventory rows match, whichever one the
            // database returns first supplies the price.
            dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];
            if (dt.Rows.Count > 0)
            {
                // The inventory amount is used for both the price and the tax-inclusive price,
                // with ratio 1 and no default, lower or discount values.
                price = Convert.ToDecimal(dt.Rows[0]["FDEPrice"]);
                priceResult.Price = price;
                priceResult.TaxPrice = price;
                priceResult.CoreFieldKey = "FPriceKey";
                priceResult.PriceRatio = 1;
                priceResult.DefaultPrice = 0;
                priceResult.LowerPrice = 0;
                priceResult.DiscountRate = 0;
                // The price unit is always the inventory row's base unit.
                priceResult.PriceUnit = Convert.ToInt64(dt.Rows[0]["FBaseUNITID"]);//这里固定取基本单位
            }
            else
            {
                // With no inventory row the price is zero and the unit is 0; CoreFieldKey is left
                // unset in this branch.
                priceResult.Price = 0;
                priceResult.TaxPrice = 0;
                priceResult.PriceRatio = 1;
                priceResult.DefaultPrice = 0;
                priceResult.LowerPrice = 0;
                priceResult.DiscountRate = 0;
                priceResult.PriceUnit = 0;
            }
            return priceResult;
        }

        /// <summary>
        /// 取物流销售业务，获取最近入库批号的价格
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="priceArg">价格参数</param>
        /// <param name="argRowIndex">行索引</param>
        /// <returns>价格结果</returns>
        private PriceResult GetPriceFromInstockCost(Context ctx, PriceArgs priceArg, int argRowIndex)
        {

            //价格结果集合
            List<PriceResult> priceResults = new List<PriceResult>();
            PriceResult priceResult;
            StringBuilder sb = new StringBuilder();
            DataTable dt;
            decimal price = 0;
            //获取当前行价格参数
            PriceDetailArg priceDetailArg = priceArg.PriceDetailArg[argRowIndex];
            // Tax rate is a percentage, used below to derive the tax-inclusive price.
            decimal taxRate = priceDetailArg.TaxRate;
            //实例化结果对象，并记录行信息，为后续匹配回单据提供少量参数
            priceResult = new PriceResult();
            priceResult.Row = priceDetailArg.Row;

            //根据日期取最近的入库价格
            sb.Clear();
            sb.AppendLine(" SELECT TOP 1 TSIE.FMATERIALID, TSIE.FLOT, ");
            // Converts the entry's cost price to a base-unit price through the unit conversion
            // rate of its price unit: a cost of 120 with denominator 1 and numerator 12 gives 10.
            sb.AppendLine(" TSIEF.FCOSTPRICE * TUC.FCONVERTDENOMINATOR / TUC.FCONVERTNUMERATOR AS FCOSTBASEPRICE, ");
            sb.AppendLine(" TSIEF.FPRICEUNITID, TUC.FCONVERTDENOMINATOR, TUC.FCONVERTNUMERATOR ");
            sb.AppendLine(" FROM T_STK_INSTOCKENTRY TSIE");
            // Only inbound documents with status 'C' count, and the lot is compared on its text;
            // single quotes in the lot are doubled so the text stays a valid SQL literal, and a
            // null lot is compared as an empty string.
            sb.AppendLine(" LEFT JOIN t_STK_InStock TS ON TSIE.FID = TS.FID");
            sb.AppendLine(" LEFT JOIN T_STK_INSTOCKENTRY_F TSIEF ON TSIE.FENTRYID = TSIEF.FENTRYID");
            sb.AppendLine(" LEFT JOIN T_BD_UNITCONVERTRATE TUC ON TSIEF.FPRICEUNITID = TUC.FCURRENTUNITID");
            sb.AppendLine(string.Format(" WHERE TS.FDOCUMENTSTATUS = 'C' AND TSIE.FMATERIALID = {0} AND TSIE.FLOT_TEXT = '{1}'", priceDetailArg.MaterialId, (priceDetailArg.LotNo ?? string.Empty).Replace("'", "''")));
            //按日期取最近的入库价格
            sb.AppendLine(" ORDER BY TS.FDATE DESC, TSIE.FENTRYID DESC");
            dt = DBUtils.ExecuteDataSet(ctx, sb.ToString()).Tables[0];
            if (dt.Rows.Count > 0)
            {
                // A null computed cost, for example when no conversion rate row joins, becomes 0
                // instead of failing the conversion.
                price = dt.Rows[0]["FCOSTBASEPRICE"] == DBNull.Value ? 0 : Convert.ToDecimal(dt.Rows[0]["FCOSTBASEPRICE"]);
                priceResult.Price = price;
                // The tax-inclusive price adds the percentage rate: a price of 10 at rate 13 gives
                // 10 × 1.13 = 11.3.
                priceResult.TaxPrice = price * (1 + taxRate / 100);
                priceResult.CoreFieldKey = "FPriceKey";
                priceResult.PriceRatio = 1;
                priceResult.DefaultPrice = 0;
                priceResult.LowerPrice = 0;
                // PriceUnit is not set in this method, in either branch.
                priceResult.DiscountRate = 0;                
            }
            else
            {
                // No matching inbound entry gives a zero price with ratio 1; CoreFieldKey is not
                // set here.
                priceResult.Price = 0;
                priceResult.TaxPrice = 0;
                priceResult.PriceRatio = 1;
                priceResult.DefaultPrice = 0;
                priceResult.LowerPrice = 0;
                priceResult.DiscountRate = 0;
            }
            return priceResult;
        }

        /// <summary>
        ///  从价目表获取对应的定价
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="priceArg"></param>        
        private List<PriceResult> GetPriceFromList(Context ctx, PriceArgs priceArg)
        {
            List<PriceResult> result = new List<PriceResult>();
            // With no detail rows the price list is not loaded and an empty list is returned.
            if (priceArg.PriceDetailArg.Count == 0)
            {
                return result;
            }
            PriceResult tmp = new PriceResult();
            long priceId = priceArg.PriceListId;
            DateTime billDate = priceArg.BillDate;
            decimal price = 0;
            decimal taxPrice = 0;
            DynamicObject unitObj;
            // Null means the list ID was not found or its header is forbidden; then no results are
            // returned, not zero-priced ones.
            DynamicObject priceObj = GetDispatchPriceList(ctx, priceId);
            if (priceObj == null)
            {
                return result;
            }
            //查询生效的价目表行
            DynamicObjectCollection priceEntry = (DynamicObjectCollection)priceObj["SCMS_PRICELISTENTRY"];
            // The list-level tax flag decides which price field the caller treats as the key one.
            bool isIncludedTax = Convert.ToBoolean(priceObj["IsIncludedTax"]);
            if (priceEntry == null)
            {
                return result;
            }
            DynamicObject[] priceEntryArr = null;
            DynamicObject matchData = null;

            //获取可以设置批号的物料集合
            List<long> lotRelateMatList = GetLotRelateMatList(ctx, priceArg.PriceDetailArg.Select(p => p.MaterialMasterId).Distinct().ToList());

            AuxPropService service = new AuxPropService();
            // Must run before the loop, because every GetMatchPriceList call below works on
            // subsets of these entries.
            service.InitMatchPriceListAuxProp(ctx, priceEntry);

            //单据行匹配价目表行            
            string priceObject = priceObj["PriceObject"].ToString();
            foreach (PriceDetailArg detailArg in priceArg.PriceDetailArg)
            {
                tmp = new PriceResult();
                tmp.Row = detailArg.Row;
                long materialId = detailArg.MaterialId;
                long materialmsterId = detailArg.MaterialMasterId;
                // Tier matching here uses detailArg.Qty, not the base quantity used for additions.
                decimal materialQty = detailArg.Qty;
                string lotNo = detailArg.LotNo;
                // A null lot becomes "0" so it matches entries whose lot ID is "0".
                if(lotNo == null)
                    lotNo = "0";
                if (priceObject == "A")//按物料
                {
                    // Same material, lot, tier and forbid-status test as the addition matcher,
                    // plus two more rules: the bill date must fall within the entry's effective
                    // and expiry dates, both ends included, and the row audit status must be 'A'.
                    // Ascending BaseToQty puts open-ended tiers (0) before bounded ones.
                    DynamicObject[] tmpSortedDynamicObject = priceEntry.Where(
                        p =>
                            p["MaterialId"] != null &&
                            ((DynamicObject)p["MaterialId"])[FormConst.MASTER_ID].ToString() ==
                            materialmsterId.ToString() &&
                            ((!lotRelateMatList.Contains(materialmsterId) || 
                            ((lotNo == "0" && p["Lot_Id"].ToString() == lotNo) || (p["Lot_Text"] != null && p["Lot_Text"].ToString() == lotNo)))) &&
                            Convert.ToDecimal(p["BasePriceBase"]) < materialQty &&
                            ((Convert.ToDecimal(p["BaseToQty"]) >= materialQty) ||
                             (Convert.ToDecimal(p["BaseToQty"]) == Convert.ToDecimal(0))) &&
                            (Convert.ToDateTime(p["EffectiveDate"]) <= billDate &&
                             Convert.ToDateTime(p["ExpiryDate"]) >= billDate &&
                             p["ForbidStatus"].ToString() == "A" &&
                             p["RowAuditStatus"].ToString() == "A")).OrderBy(p => p["BaseToQty"]).ToArray();
                    priceEntryArr = tmpSortedDynamicObject;
                }
                else
                {
                    // Resolves the material's category master ID, costing two queries per row; 0
                    // when the material or its category is missing.
                    long materialTypemsterId = GetMaterialTypeMasterId(ctx, materialId);
                    DynamicObject[] tmpSortedDynamicObject = priceEntry.Where(
                        p =>
                            p["MaterialTypeId"] != null &&
                            ((DynamicObject)p["MaterialTypeId"])[FormConst.MASTER_ID].ToString() ==
                            materialTypemsterId.ToString() &&
                            (!lotRelateMatList.Contains(materialmsterId) || 
                            ((lotNo == "0" && p["Lot_Id"].ToString() == lotNo) || (p["Lot_Text"] != null && p["Lot_Text"].ToString() == lotNo))) &&
                            Convert.ToDecimal(p["BasePriceBase"]) < materialQty &&
                            ((Convert.ToDecimal(p["BaseToQty"]) >= materialQty) ||
                             (Convert.ToDecimal(p["BaseToQty"]) == Convert.ToDecimal(0))) &&
                            (Convert.ToDateTime(p["EffectiveDate"]) <= billDate &&
                             Convert.ToDateTime(p["ExpiryDate"]) >= billDate &&
                             p["ForbidStatus"].ToString() == "A" &&
                             p["RowAuditStatus"].ToString() == "A")).OrderBy(p => p["BaseToQty"]).ToArray();//按物料类别
                    priceEntryArr = tmpSortedDynamicObject;
                }
                // The auxiliary property service picks the final entry from the candidates; null
                // means the row gets a zero price.
                matchData = service.GetMatchPriceList(materialmsterId, priceEntryArr, detailArg.AuxPropId, detailArg.AuxProp);
                if (matchData != null)
                {
                    unitObj =
                        (DynamicObject)matchData["PriceUnitId"];
                    // The unit's conversion-rate collection is read here but not used in the price
                    // calculation.
                    DynamicObjectCollection items = (DynamicObjectCollection)unitObj["UNITCONVERTRATE"];
                    price = Convert.ToDecimal(matchData["Price"]);
                    taxPrice = Convert.ToDecimal(matchData["FTaxPrice"]);
                    tmp.TaxRate = Convert.ToDecimal(matchData["FTAXRATE"]);
                    tmp.PriceUnit = Convert.ToInt64(matchData["PriceUnitId_id"]);
                    // Both branches copy the same list price and tax price; only CoreFieldKey
                    // differs, "FTaxPriceKey" for tax-inclusive lists and "FPriceKey" otherwise.
                    if (isIncludedTax)
                    {
                        tmp.Price = price;
                        tmp.TaxPrice = taxPrice;
                        tmp.CoreFieldKey = "FTaxPriceKey";
                    }
                    else
                    {
                        tmp.Price = price;
                        tmp.TaxPrice = taxPrice;
                        tmp.CoreFieldKey = "FPriceKey";
                    }
                    // A price base of 0 is replaced by 1, so the ratio is never zero; a price base
                    // of 10 gives a ratio of 10.
                    tmp.PriceRatio = Convert.ToDecimal(matchData["PriceBase"]) == 0 ? 1 : Convert.ToDecimal(matchData["PriceBase"]);
                    tmp.DefaultPrice = Convert.ToDecimal(matchData["NetPrice"]);
                    tmp.LowerPrice = Convert.ToDecimal(matchData["DownPrice"]);
                    // Discount type "1" keeps the rate positive; any other type negates it, so a
                    // rate of 5 becomes -5.
                    if (matchData["DiscountType"].ToString() == "1")
                    {
                        tmp.DiscountRate = Convert.ToDecimal(matchData["DiscountRate"]);
                    }
                    else
                    {
                        tmp.DiscountRate = -Convert.ToDecimal(matchData["DiscountRate"]);
                    }
                }
                else
                {
                    // Unmatched rows still produce a result with zero prices, ratio 1, tax rate 0
                    // and unit 0, keeping the output aligned with the input rows.
                    tmp.Price = 0;
                    tmp.TaxPrice = 0;
                    tmp.PriceRatio = 1;
                    tmp.DefaultPrice = 0;
                    tmp.LowerPrice = 0;
                    tmp.DiscountRate = 0;
                    tmp.TaxRate = 0;
                    tmp.PriceUnit = 0;
                }
                result.Add(tmp);
            }
            return result;
        }
        #endregion

        #region 工具类方法

        /// <summary>
        /// Picks one tier entry from a sorted candidate array: null for an empty array, the only
        /// item when there is one, and otherwise the second item when the first has ToQty 0, else
        /// the first.
        /// </summary>
        private DynamicObject GetDefaultItem(DynamicObject[] priceitems)
        {
            DynamicObject matchItem = null;
            if (!priceitems.IsNullOrEmpty() && priceitems.Length > 0)
            {
                if (priceitems.Length == 1)
                {
                    matchItem = priceitems[0];
                }
                else
                {
                    // With entries sorted by quantity, a first entry with ToQty 0 is the
                    // open-ended tier, so the next bounded one is taken; for ToQty values [0, 50,
                    // 100] the result is the item with 50.
                    if (Convert.ToDecimal(priceitems[0]["ToQty"]) == 0)
                    {
                        matchItem = priceitems[1];
                    }
                    else
                    {
                        matchItem = priceitems[0];
                    }
                }
            }
            return matchItem;
        }

        //获取物料
        private DynamicObject GetMaterial(Context ctx, long materialId)
        {
            //格式化选择字段对象
            List<SelectorItemInfo> selItemKeys = new List<SelectorItemInfo>();
            // Only the category field is read from the material form; GetMaterialTypeMasterId uses
            // it.
            selItemKeys.Add(new SelectorItemInfo("FCategoryID"));
            //条件
            string Filter = " FMATERIALID=@materialId";

            //查询参数字段
            string querytblName = "BD_MATERIAL";

            //构建查询参数
            QueryBuilderParemeter paramter = new QueryBuilderParemeter()
            {
                FormId = querytblName,
                SelectItems = selItemKeys,
                FilterClauseWihtKey = Filter
            };
            //构建参数
            List<SqlParam> parameters = new List<SqlParam>();
            // The material ID is passed as a typed Int64 parameter instead of being placed in the
            // filter text.
            parameters.Add(new SqlParam("@materialId", System.Data.DbType.Int64, materialId));
            //调用服务
            IQueryService qryService = Kingdee.BOS.App.ServiceHelper.GetService<IQueryService>();
            DynamicObjectCollection objs = qryService.GetDynamicObjectCollection(ctx, paramter, parameters);
            // Returns null when no material has that ID.
            return objs.FirstOrDefault();
        }

        //获取物料类别
        private DynamicObject GetMaterialCategory(Context ctx, long categoryId)
        {
            //格式化选择字段对象
            List<SelectorItemInfo> selItemKeys = new List<SelectorItemInfo>();
            // Only the category's master ID is read; it is the value compared against the
            // MaterialTypeId master ID on list entries.
            selItemKeys.Add(new SelectorItemInfo("FMasterID"));
            //条件
            string Filter = " FCATEGORYID=@categoryId";

            //查询参数字段
            string querytblName = "BD_MATERIALCATEGORY";

            //构建查询参数
            QueryBuilderParemeter paramter = new QueryBuilderParemeter()
            {
                FormId = querytblName,
                SelectItems = selItemKeys,
                FilterClauseWihtKey = Filter
            };
            //构建参数
            List<SqlParam> parameters = new List<SqlParam>();
            parameters.Add(new SqlParam("@categoryId", System.Data.DbType.Int64, categoryId));
            //调用服务
            IQueryService qryService = Kingdee.BOS.App.ServiceHelper.GetService<IQueryService>();
            DynamicObjectCollection objs = qryService.GetDynamicObjectCollection(ctx, paramter, parameters);
            // Returns null when no category has that ID.
            return objs.FirstOrDefault();
        }

        /// <summary>
        /// 获取物料类型ID
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialId"></param>
        /// <returns></returns>
        private long GetMaterialTypeMasterId(Context ctx, long materialId)
        {
            // The result stays 0 when the material is missing, has no category, or its category
            // record is missing.
            long result = 0;
            DynamicObject matObj = GetMaterial(ctx, materialId);
            if (matObj != null)
            {
                //读出物料类别ID
                long matcategoryId = Convert.ToInt64(matObj["FCategoryID"]);
                // Category IDs of 0 or below are treated as no category, so no second query runs.
                if (matcategoryId > 0)
                {
                    //读出类别主键
                    DynamicObject matcategoryObj = GetMaterialCategory(ctx, matcategoryId);
                    if (matcategoryObj != null)
                    {
                        result = Convert.ToInt64(matcategoryObj["FMasterID"]);
                    }
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// 取分派定价信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="pricelistId"></param>
        /// <returns></returns>
        private DynamicObject GetDispatchPriceList(Context ctx, long pricelistId)
        {
            // The cache manager is scoped to this class's namespace and the current database ID.
            IKCacheManager cacheMgr = KCacheManagerFactory.Instance.GetCacheManager(this.GetType().Namespace, ctx.DBId);
            string key = "";
            object cacheObj = null;

            // The list is loaded through the view service on every call and then stored with the
            // cache manager when one is available.
            if (cacheObj == null)
            {
                List<SelectorItemInfo> selItemKeys = new List<SelectorItemInfo>();
                // Only these fields are loaded; GetPriceFromList reads its entry properties from
                // them, so a field it uses must be listed here.
                selItemKeys.Add(new SelectorItemInfo("FIsIncludedTax"));
                selItemKeys.Add(new SelectorItemInfo("FPriceObject"));
                selItemKeys.Add(new SelectorItemInfo("FPriceUnitId"));
                selItemKeys.Add(new SelectorItemInfo("FPriceBase"));
                selItemKeys.Add(new SelectorItemInfo("FNetPrice"));
                selItemKeys.Add(new SelectorItemInfo("FMaterialId"));
                selItemKeys.Add(new SelectorItemInfo("FMaterialTypeId"));
                selItemKeys.Add(new SelectorItemInfo("FAuxPropId"));
                selItemKeys.Add(new SelectorItemInfo("FToQty"));
                selItemKeys.Add(new SelectorItemInfo("FPrice"));
                selItemKeys.Add(new SelectorItemInfo("FDownPrice"));
                selItemKeys.Add(new SelectorItemInfo("FEntryEffectiveDate"));
                selItemKeys.Add(new SelectorItemInfo("FEntryExpiryDate"));
                selItemKeys.Add(new SelectorItemInfo("FEntryForbidStatus"));
                selItemKeys.Add(new SelectorItemInfo("FDiscountType"));
                selItemKeys.Add(new SelectorItemInfo("FDiscountRate"));
                selItemKeys.Add(new SelectorItemInfo("FBaseUnitID"));
                selItemKeys.Add(new SelectorItemInfo("FBasePriceBase"));
                selItemKeys.Add(new SelectorItemInfo("FBaseToQty"));
                selItemKeys.Add(new SelectorItemInfo("FRowAuditStatus"));
                selItemKeys.Add(new SelectorItemInfo("FTaxPrice")); //含税价
                selItemKeys.Add(new SelectorItemInfo("FTaxRate"));  //税率
                selItemKeys.Add(new SelectorItemInfo("FLot"));  //批号
                OQLFilter filters = new OQLFilter();
                Kingdee.BOS.Core.Metadata.OQLFilterHeadEntityItem hr = new OQLFilterHeadEntityItem();
                // The ID is formatted into the filter as a number, and the header forbid status
                // must be 'A'; any other status yields null.
                hr.FilterString = string.Format(" FID = {0} and FForbidStatus='A' ", pricelistId);
                filters.Add(hr);

                IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
                // Loads the allotment price form and takes the first object, or null when none
                // matches.
                var model = viewService.Load(ctx, "DE_SCMS_AllotPrice", selItemKeys, filters).FirstOrDefault();
                if (cacheMgr != null)
                {
                    cacheMgr.Put(key, model);
                }
                return model;
            }
            else
            {
                return (DynamicObject)cacheObj;
            }
        }

        /// <summary>
        /// 取附加表信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="addlistId"></param>
        /// <returns></returns>
        private DynamicObject GetDispatchAddList(Context ctx, long addlistId)
        {
            // Same loading pattern as GetDispatchPriceList, applied to the addition list form with
            // its own field set.
            IKCacheManager cacheMgr = KCacheManagerFactory.Instance.GetCacheManager(this.GetType().Namespace, ctx.DBId);
            string key = "";
            object cacheObj = null;

            if (cacheObj == null)
            {
                List<SelectorItemInfo> selItemKeys = new List<SelectorItemInfo>();
                // GetAddtionListArray reads its entry properties from these fields, so a field it
                // uses must be listed here.
                selItemKeys.Add(new SelectorItemInfo("FPriceObject"));
                selItemKeys.Add(new SelectorItemInfo("FMaterialId"));
                selItemKeys.Add(new SelectorItemInfo("FMaterialTypeId"));
                selItemKeys.Add(new SelectorItemInfo("FAuxPropId"));
                selItemKeys.Add(new SelectorItemInfo("FLot"));
                selItemKeys.Add(new SelectorItemInfo("FAddtionType"));
                selItemKeys.Add(new SelectorItemInfo("FDiscountRate"));
                selItemKeys.Add(new SelectorItemInfo("FReducedPrice"));
                selItemKeys.Add(new SelectorItemInfo("FEntryForbidStatus"));
                selItemKeys.Add(new SelectorItemInfo("FBaseUnitID"));
                selItemKeys.Add(new SelectorItemInfo("FBasePriceBase"));
                selItemKeys.Add(new SelectorItemInfo("FBaseToQty"));
                OQLFilter filters = new OQLFilter();
                Kingdee.BOS.Core.Metadata.OQLFilterHeadEntityItem hr = new OQLFilterHeadEntityItem();
                // Only a non-forbidden addition list with this ID is returned; otherwise the
                // result is null.
                hr.FilterString = string.Format(" FID = {0} and FForbidStatus='A' ", addlistId);
                filters.Add(hr);

                IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
                // Null from here makes GetAddtionListArray return an empty list.
                var model = viewService.Load(ctx, "kd_DE_CD_AdditionList", selItemKeys, filters).FirstOrDefault();
                if (cacheMgr != null)
                {
                    cacheMgr.Put(key, model);
                }
                return model;
            }
            else
            {
                return (DynamicObject)cacheObj;
            }
        }


        /// <summary>
        /// 获取批号关联物料的集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialIdList"></param>
        /// <returns></returns>
        private static List<long> GetLotRelateMatList(Context ctx, List<long> materialIdList)
        {
            StringBuilder sb = new StringBuilder();
            // Returns the master IDs of materials whose inventory property is enabled and affects
            // price, limited to approved, non-forbidden materials; only these have their lot
            // checked during matching.
            sb.AppendFormat(@"SELECT TBM.FMASTERID
                    FROM T_BD_MATERIAL TBM
                    INNER JOIN t_BD_MaterialInvPty TBMA ON TBMA.FMATERIALID = TBM.FMATERIALID "
                );
            // The ID list is passed as one table-valued parameter joined as a table, so any number
            // of IDs needs no SQL text per ID.
            sb.AppendFormat(@"INNER JOIN {0} TAP ON TBM.FMATERIALID=TAP.FID ",
                StringUtils.GetSqlWithCardinality(materialIdList.Count(), "@FID"));
            // Column names here are unqualified, so each must resolve to a single joined table.
            sb.AppendFormat(@"WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FISENABLE = 1 AND FISAFFECTPRICE = 1");
            DynamicObjectCollection objs =
                DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, CommandType.Text,
                    new SqlParam("@FID", KDDbType.udt_inttable, materialIdList.ToArray()));
            // Starts empty, so no match yields an empty list instead of null, and callers can call
            // Contains without a null check.
            List<long> lotRelateMatList = new List<long>();
            if (objs.Count > 0)
            {
                lotRelateMatList = objs.Select(p => Convert.ToInt64(p["FMASTERID"])).ToList();
            }
            return lotRelateMatList;
        }

        #endregion
    }
}
