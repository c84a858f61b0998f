// Stand-in for the platform maker's standard modules: the purchase module's price service. It answers
// from the host database: a row's price is the entry of the head's price list (T_PUR_PRICELIST,
// audited and not forbidden; T_PUR_PRICELISTENTRY) for the row's material and unit in force on the
// row's date (FEFFECTIVEDATE..FEXPIRYDATE), the latest by effective date; a row with no such entry
// (or no head price list) gets no result.
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.Args;

namespace IxbeNo.SCM.ServiceHelper
{
    public static class PriceServiceHelper
    {
        public static List<PurPriceResult> GetNewPurchasePriceFromPriceList(Context ctx, PurPriceArgsPackage package)
        {
            var results = new List<PurPriceResult>();
            if (package == null || package.HeadPriceListId == 0) return results;
            string sql = @"SELECT E.FPRICE, E.FTAXPRICE, E.FTAXRATE, P.FISINCLUDEDTAX FROM T_PUR_PRICELIST P
                INNER JOIN T_PUR_PRICELISTENTRY E ON E.FID = P.FID
                WHERE P.FID = @list AND P.FDOCUMENTSTATUS = 'C' AND P.FFORBIDSTATUS = 'A' AND E.FMATERIALID = @material
                AND (@unit = 0 OR E.FUNITID = @unit) AND E.FEFFECTIVEDATE <= @date AND E.FEXPIRYDATE >= @date
                ORDER BY E.FEFFECTIVEDATE DESC";
            foreach (PurPriceArgs arg in package.PriceArgs)
            {
                DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                    new SqlParam("@list", KDDbType.Int64, package.HeadPriceListId), new SqlParam("@material", KDDbType.Int64, arg.MaterialId),
                    new SqlParam("@unit", KDDbType.Int64, arg.UnitId), new SqlParam("@date", KDDbType.DateTime, arg.Date.Date));
                if (rows.Count == 0) continue;
                results.Add(new PurPriceResult
                {
                    Row = arg.Row,
                    PriceListId = package.HeadPriceListId,
                    Price = System.Convert.ToDecimal(rows[0]["FPRICE"]),
                    TaxPrice = System.Convert.ToDecimal(rows[0]["FTAXPRICE"]),
                    TaxRate = System.Convert.ToDecimal(rows[0]["FTAXRATE"]),
                    IsIncludedTax = System.Convert.ToString(rows[0]["FISINCLUDEDTAX"]) == "1",
                });
            }
            return results;
        }
    }
}
