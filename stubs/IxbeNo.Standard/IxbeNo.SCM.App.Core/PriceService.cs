// Stand-in for the platform maker's standard modules: the purchase module's price engine, answering
// from the host database. A row's price is the entry of a purchase price list (T_PUR_PRICELIST, audited
// and not forbidden; T_PUR_PRICELISTENTRY) for the row's material and unit in force on the row's date
// (FEFFECTIVEDATE..FEXPIRYDATE), the latest by effective date; the list is the head's price list, or,
// when the head names none, any list of the row's supplier (by master id) in the row's currency; a
// lookup in named lists takes the first list with an entry for the row. A row's discount is the rate of
// the discount list's entry (T_PUR_DISCOUNTLIST, T_PUR_DISCOUNTLISTENTRY) for its material in force on
// the date, taken off the row's gross amount.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.Args;
using IxbeNo.SCM.Contracts;

namespace IxbeNo.SCM.App.Core
{
    public class PriceService : IPriceService
    {
        private const string PriceSql = @"SELECT P.FID, E.FENTRYID, E.FUNITID, E.FPRICE, E.FTAXPRICE, E.FTAXRATE, E.FUPPRICE, E.FDOWNPRICE, P.FISINCLUDEDTAX
                FROM T_PUR_PRICELIST P INNER JOIN T_PUR_PRICELISTENTRY E ON E.FID = P.FID
                WHERE P.FDOCUMENTSTATUS = 'C' AND P.FFORBIDSTATUS = 'A'
                AND (P.FID = @list OR (@list = 0 AND (@currency = 0 OR P.FCURRENCYID = @currency)
                    AND P.FSUPPLIERID IN (SELECT FSUPPLIERID FROM T_BD_SUPPLIER WHERE FMASTERID = @supplier)))
                AND E.FMATERIALID = @material AND (@unit = 0 OR E.FUNITID = @unit OR E.FUNITID = @priceunit)
                AND E.FEFFECTIVEDATE <= @date AND E.FEXPIRYDATE >= @date
                ORDER BY E.FEFFECTIVEDATE DESC";

        /// <summary>The price list entry of the material (in the unit or the price unit) in force on the
        /// date: in the list, or, with no list, in the supplier's lists of the currency; null when none.</summary>
        private static DynamicObject Find(Context ctx, long listId, long currencyId, long supplierMasterId, long materialId, long unitId, long priceUnitId, DateTime date)
        {
            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, PriceSql, null, null, CommandType.Text,
                new SqlParam("@list", KDDbType.Int64, listId), new SqlParam("@currency", KDDbType.Int64, currencyId),
                new SqlParam("@supplier", KDDbType.Int64, supplierMasterId), new SqlParam("@material", KDDbType.Int64, materialId),
                new SqlParam("@unit", KDDbType.Int64, unitId), new SqlParam("@priceunit", KDDbType.Int64, priceUnitId),
                new SqlParam("@date", KDDbType.DateTime, date.Date));
            return rows.Count == 0 ? null : rows[0];
        }

        public List<PurPriceResult> GetNewPurchasePriceFromPriceList(Context ctx, PurPriceArgsPackage package)
        {
            var results = new List<PurPriceResult>();
            if (package == null) return results;
            foreach (PurPriceArgs arg in package.PriceArgs)
            {
                DynamicObject row = Find(ctx, package.HeadPriceListId, arg.CurrencyId, arg.SupplierMasterId, arg.MaterialId, arg.UnitId, arg.UnitId, arg.Date);
                if (row == null) continue;
                results.Add(new PurPriceResult
                {
                    Row = arg.Row,
                    PriceListId = Convert.ToInt64(row["FID"]),
                    PriLstEntryId = Convert.ToInt64(row["FENTRYID"]),
                    Price = Convert.ToDecimal(row["FPRICE"]),
                    TaxPrice = Convert.ToDecimal(row["FTAXPRICE"]),
                    TaxRate = Convert.ToDecimal(row["FTAXRATE"]),
                    UpperPrice = Convert.ToDecimal(row["FUPPRICE"]),
                    LowerPrice = Convert.ToDecimal(row["FDOWNPRICE"]),
                    IsIncludedTax = Convert.ToString(row["FISINCLUDEDTAX"]) == "1",
                });
            }
            return results;
        }

        public List<PriceResult> GetPurPriceArray(Context ctx, PriceArgs args)
        {
            var results = new List<PriceResult>();
            foreach (PriceDetailArg arg in args.PriceDetailArg)
            {
                DynamicObject row = null;
                foreach (long listId in args.PriceListIds.Distinct().Where(id => id != 0))
                {
                    row = Find(ctx, listId, 0, 0, arg.MaterialId, arg.UnitId, arg.MaterialPriceUnitId, args.BillDate);
                    if (row != null) break;
                }
                if (row == null) continue;
                bool includedTax = Convert.ToString(row["FISINCLUDEDTAX"]) == "1";
                results.Add(new PriceResult
                {
                    Row = arg.Row,
                    Price = Convert.ToDecimal(row["FPRICE"]),
                    TaxPrice = Convert.ToDecimal(row["FTAXPRICE"]),
                    DefaultPrice = Convert.ToDecimal(row[includedTax ? "FTAXPRICE" : "FPRICE"]),
                    UpperPrice = Convert.ToDecimal(row["FUPPRICE"]),
                    LowerPrice = Convert.ToDecimal(row["FDOWNPRICE"]),
                    PriceUnitId = Convert.ToInt64(row["FUNITID"]),
                    TaxRate = Convert.ToDecimal(row["FTAXRATE"]),
                    PriceRatio = 1,
                });
            }
            return results;
        }

        public List<DiscountResult> GetPurDiscountArray(Context ctx, DiscountArgs args)
        {
            var results = new List<DiscountResult>();
            string sql = @"SELECT E.FENTRYID, E.FDISCOUNTRATE FROM T_PUR_DISCOUNTLIST D INNER JOIN T_PUR_DISCOUNTLISTENTRY E ON E.FID = D.FID
                WHERE D.FID = @list AND D.FDOCUMENTSTATUS = 'C' AND D.FFORBIDSTATUS = 'A' AND E.FMATERIALID = @material
                AND E.FEFFECTIVEDATE <= @date AND E.FEXPIRYDATE >= @date ORDER BY E.FEFFECTIVEDATE DESC";
            foreach (DiscountDetailArg arg in args.DiscountDetailArg)
            {
                DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                    new SqlParam("@list", KDDbType.Int64, args.DiscountListId), new SqlParam("@material", KDDbType.Int64, arg.MaterialId),
                    new SqlParam("@date", KDDbType.DateTime, args.BillDate.Date));
                if (rows.Count == 0) continue;
                decimal rate = Convert.ToDecimal(rows[0]["FDISCOUNTRATE"]);
                decimal discount = arg.AllAmount * rate / 100;
                var result = new DiscountResult { Row = arg.Row, TotalDiscount = discount };
                result.DiscountDetail.Add(new DiscountDetailResult { DiscountEntryId = Convert.ToInt64(rows[0]["FENTRYID"]), DiscountRate = rate, Discount = discount, EndAmount = arg.AllAmount - discount });
                results.Add(result);
            }
            return results;
        }
    }
}
