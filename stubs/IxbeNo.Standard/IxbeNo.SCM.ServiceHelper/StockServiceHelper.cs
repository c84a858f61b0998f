// Stand-in for the platform maker's standard modules: the stock service helper's restore of a
// stock count input's book quantities: each entry row (T_STK_STKCOUNTINPUTENTRY of the input)
// takes as its book quantity (FBASEACCTQTY) the stock organization's inventory of its material in
// its warehouse (T_STK_INVENTORY). The stand-in keeps no dated stock ledger, so the count scheme's
// restore as of the backup date reads the same balance. On-hand stock of a row (GetInvStock): the
// sum of the stock organisation's inventory of the material in base units, in the row's warehouse when it
// names one, else over all its warehouses (the stock table keeps base units only: no secondary unit stock).
// Also the stock on hand records of a list row (T_STK_INVENTORY by its key) and a stock
// organisation's stock start date (as IxbeNo.SCM.App.Core.StartStockService reads it). The rule options a
// count sheet may be separated by (GetCountSepBillItem): the rows of T_STK_COUNTSEPBILLITEM of a source type.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeNo.Core.SCM.Args;
using IxbeNo.Core.SCM.STK;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;

namespace IxbeNo.SCM.ServiceHelper
{
    public static class StockServiceHelper
    {
        /// <summary>The restore for an input made from a cycle count plan; true when it ran.</summary>
        public static bool GetBackUpQty(Context ctx, long inputId, long stockOrgId)
        {
            DBUtils.Execute(ctx, @"UPDATE T_STK_STKCOUNTINPUTENTRY SET FBASEACCTQTY = (SELECT COALESCE(SUM(I.FBASEQTY), 0) FROM T_STK_INVENTORY I
                WHERE I.FSTOCKORGID = @org AND I.FMATERIALID = T_STK_STKCOUNTINPUTENTRY.FMATERIALID AND I.FSTOCKID = T_STK_STKCOUNTINPUTENTRY.FSTOCKID)
                WHERE FID = @fid", new[] { new SqlParam("@org", KDDbType.Int64, stockOrgId), new SqlParam("@fid", KDDbType.Int64, inputId) });
            return true;
        }

        /// <summary>The restore for an input made from a count scheme (as of its backup date).</summary>
        public static bool GetDateBackInputUpQty(Context ctx, long inputId, long stockOrgId)
        {
            return GetBackUpQty(ctx, inputId, stockOrgId);
        }

        /// <summary>The stock on hand record of the key (the last argument, a material, is not regarded).</summary>
        public static IEnumerable<InvQueryRetRecord> GetInventoryDatas(Context ctx, string inventoryId, long materialId)
        {
            string sql = "SELECT FSTOCKORGID FROM T_STK_INVENTORY WHERE FID = @id";
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@id", KDDbType.String, inventoryId))
                .Select(r => new InvQueryRetRecord { StockOrgID = Convert.ToInt64(r["FSTOCKORGID"]) }).ToList();
        }

        /// <summary>The records of a summary list row: the summary row is keyed as the record it sums.</summary>
        public static IEnumerable<InvQueryRetRecord> GetSumInventoryDatas(Context ctx, string inventoryId, long materialId)
        {
            return GetInventoryDatas(ctx, inventoryId, materialId);
        }

        /// <summary>The organisation's stock start date (null when it has none).</summary>
        public static object GetUpdateStockDate(Context ctx, long orgId)
        {
            object date;
            new IxbeNo.SCM.App.Core.StartStockService().GetBatchStockDate(ctx, new List<long> { orgId }).TryGetValue(orgId.ToString(), out date);
            return date;
        }

        public static List<GetInvStockResult> GetInvStock(Context ctx, GetInvStockArgs args)
        {
            var results = new List<GetInvStockResult>();
            foreach (GetInvStockDetailArg row in args.StockDetailArg)
            {
                decimal qty = DBUtils.ExecuteScalar<decimal>(ctx, "SELECT COALESCE(SUM(FBASEQTY), 0) FROM T_STK_INVENTORY WHERE FSTOCKORGID = @org AND FMATERIALID = @material AND @stock IN (0, FSTOCKID)", 0m,
                    new SqlParam("@org", KDDbType.Int64, row.StockOrgId), new SqlParam("@material", KDDbType.Int64, row.MaterialId), new SqlParam("@stock", KDDbType.Int64, row.StockId));
                results.Add(new GetInvStockResult { Row = row.Row, StockBaseUnitQty = qty, StockQty = qty });
            }
            return results;
        }

        /// <summary>The count sheet separation rule options of the type (e.g. "Table"), in their order.</summary>
        public static Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetCountSepBillItem(Context ctx, string type)
        {
            string sql = @"SELECT FKEY AS FKey, FCAPTION AS Caption, FENUMID AS EnumId, FVALUE AS Value, FSEQ AS Seq, FSRCFIELDNAME, FTABLENAME AS FTableName, FTABLERELATION
                FROM T_STK_COUNTSEPBILLITEM WHERE FTYPE = @type ORDER BY FSEQ";
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@type", KDDbType.String, type));
        }
    }
}
