/*
 * Computes stock figures for goods requests, summed per material master so that every
 * organisation's copy of a material counts. GetInwayQty builds one parameter per requested
 * material and adds the organisation and date. It then sums base quantities of audited request
 * lines arriving on or after that day, grouped per requested material ID. GetStockQty sums on-hand
 * base quantity in the stock organisation for every material sharing the given material's master.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Contracts.Stock;

namespace IxbeNo.DE.App.Core.Stock
{
    /// <summary>
    /// 要货用的库存数量：组织的即时库存（基本单位）与在途量（已审核、到货日期不早于指定日期的要货申请数量），
    /// 均按物料主档（同一物料在各组织）汇总
    /// </summary>
    public class GetStockQtyService : IGetStockQtyService
    {
        public Dictionary<long, decimal> GetInwayQty(Context ctx, long orgId, DateTime date, List<long> lstMaterialId)
        {
            Dictionary<long, decimal> result = new Dictionary<long, decimal>();
            // A null or empty list returns an empty dictionary without querying, which also avoids
            // an empty IN () clause.
            if (lstMaterialId == null || lstMaterialId.Count == 0)
            {
                return result;
            }
            // Builds one parameter per material, named @M0, @M1 and so on in list order. Because
            // @FORGID and @FDATE are appended afterwards, Take(lstMaterialId.Count) on the SQL
            // line picks only the material names for the IN list.
            List<SqlParam> ps = lstMaterialId.Select((id, i) => new SqlParam("@M" + i, KDDbType.Int64, id)).ToList();
            ps.Add(new SqlParam("@FORGID", KDDbType.Int64, orgId));
            // The time of day is dropped, so a line arriving on the given day still counts as in
            // transit.
            ps.Add(new SqlParam("@FDATE", KDDbType.DateTime, date.Date));
            string sql = string.Format(@"SELECT M.FMATERIALID, SUM(AE.FBASEQTY) AS FQTY
                FROM T_SCMS_APPLYGOOLS A
                INNER JOIN T_SCMS_APPLYGOOLSENTRY AE ON AE.FID = A.FID
                INNER JOIN T_BD_MATERIAL AM ON AM.FMATERIALID = AE.FMATERIALID
                INNER JOIN T_BD_MATERIAL M ON M.FMASTERID = AM.FMASTERID
                WHERE A.FAPPLICATIONORGID = @FORGID AND A.FDOCUMENTSTATUS = 'C' AND AE.FARRIVALDATE >= @FDATE
                AND M.FMATERIALID IN ({0})
                GROUP BY M.FMATERIALID", string.Join(",", ps.Take(lstMaterialId.Count).Select(p => p.Name)));
            foreach (var row in DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text, ps.ToArray()))
            {
                // Materials with no qualifying request lines get no entry, so callers should treat
                // a missing key as zero. The key is the requested material ID M, not the ID on the
                // request line.
                result[Convert.ToInt64(row["FMATERIALID"])] = Convert.ToDecimal(row["FQTY"]);
            }
            return result;
        }

        public decimal GetStockQty(Context ctx, long orgId, long materialId)
        {
            // Joins through FMASTERID, so inventory held under any material that shares the
            // requested material's master is summed for the stock organisation.
            string sql = @"SELECT SUM(TSI.FBASEQTY) FROM T_STK_INVENTORY TSI
                INNER JOIN T_BD_MATERIAL TM ON TM.FMATERIALID = TSI.FMATERIALID
                INNER JOIN T_BD_MATERIAL M ON M.FMASTERID = TM.FMASTERID AND M.FMATERIALID = @FMATERIALID
                WHERE TSI.FSTOCKORGID = @FORGID";
            // 0m is passed as the default for a missing scalar result.
            return DBUtils.ExecuteScalar<decimal>(ctx, sql, 0m,
                new SqlParam("@FORGID", KDDbType.Int64, orgId), new SqlParam("@FMATERIALID", KDDbType.Int64, materialId));
        }
    }
}
