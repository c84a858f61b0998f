// Stand-in for the platform maker's standard modules: the expected quantity query. A line's
// expected quantity is the stock organisation's inventory of its material in base units
// (T_STK_INVENTORY), over all warehouses or in the line's warehouse when it names one. The
// stand-in keeps no expected in/out statistics of bills, so the bills' expected quantity
// plug-ins add nothing; the inventory has no columns for the other dimensions of a line.
using System.Collections.Generic;
using IxbeNo.Core.ExpectQty;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.ServiceHelper
{
    public static class ExpectQtyQueryServiceHelper
    {
        /// <summary>One result a line, in the lines' order (the last argument is not regarded).</summary>
        public static List<GetExpectQtyResult> GetExpectQty(Context ctx, List<GetExpectQtyArgs> args, bool isSummary)
        {
            var results = new List<GetExpectQtyResult>();
            foreach (GetExpectQtyArgs arg in args)
            {
                decimal qty = DBUtils.ExecuteScalar<decimal>(ctx, "SELECT COALESCE(SUM(FBASEQTY), 0) FROM T_STK_INVENTORY WHERE FSTOCKORGID = @org AND FMATERIALID = @material AND (@stock = 0 OR FSTOCKID = @stock)", 0m,
                    new SqlParam("@org", KDDbType.Int64, arg.StockOrgId), new SqlParam("@material", KDDbType.Int64, arg.MaterialId), new SqlParam("@stock", KDDbType.Int64, arg.StockId));
                results.Add(new GetExpectQtyResult { Row = arg.Row, StockOrgId = arg.StockOrgId, MaterialId = arg.MaterialId, StockId = arg.StockId, AuxPropId = arg.AuxPropId, ExpectQty = qty });
            }
            return results;
        }
    }
}
