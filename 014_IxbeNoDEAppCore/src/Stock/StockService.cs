/*
 * Finds warehouses used for consignment stock deduction. GetStockID returns the first audited,
 * enabled warehouse of a stock organisation whose corresponding organisation is the consignor.
 * GetNonDefaultStockMat lists materials used on POS sales bills that, in the given organisation,
 * have no default warehouse. The result pairs each material with the organisation's name so the
 * caller can report them.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts.Stock;

namespace IxbeNo.DE.App.Core.Stock
{
    /// <summary>
    /// 委托扣库的仓库：受托库存组织下对应组织为委托方的仓库（T_BD_STOCK.FCORRESPONDORGID），
    /// 以及 POS 销售单用料中在受托组织下未设置默认仓库的物料
    /// </summary>
    public class StockService : IStockService
    {
        /// <summary>
        /// 库存组织 useOrgId 下、对应组织为 orgId 的已审核未禁用仓库；没有时为 0
        /// </summary>
        public int GetStockID(Context ctx, long useOrgId, long orgId)
        {
            // ORDER BY FSTOCKID makes the lowest warehouse ID win when several warehouses match,
            // since only the first value is read.
            string sql = @"SELECT FSTOCKID FROM T_BD_STOCK WHERE FUSEORGID = @FUSEORGID AND FCORRESPONDORGID = @FORGID
                AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ORDER BY FSTOCKID";
            // Returns 0 when no warehouse matches.
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0,
                new SqlParam("@FUSEORGID", KDDbType.Int64, useOrgId), new SqlParam("@FORGID", KDDbType.Int64, orgId));
        }

        /// <summary>
        /// POS 销售单（fidList）用料中，在库存组织 orgId 下没有默认仓库的物料：组织名称 OrgName、物料编码 MatNumber
        /// </summary>
        public DynamicObjectCollection GetNonDefaultStockMat(Context ctx, long orgId, List<long> fidList)
        {
            List<SqlParam> ps = fidList.Select((id, i) => new SqlParam("@FID" + i, KDDbType.Int64, id)).ToList();
            // With no bill IDs the method returns an empty collection and runs no query, avoiding
            // an empty IN () list.
            if (ps.Count == 0)
            {
                return new DynamicObjectCollection(null);
            }
            ps.Add(new SqlParam("@FORGID", KDDbType.Int64, orgId));
            // The locale picks which translation of the organisation name is returned.
            ps.Add(new SqlParam("@FLOCALEID", KDDbType.Int32, ctx.UserLocale.LCID));
            // M is the copy of each bill material in organisation @FORGID, found by master. The
            // left join with COALESCE(...) = 0 keeps materials that have no stock row or whose
            // stock ID is 0. DISTINCT removes repeats across bills.
            string sql = string.Format(@"SELECT DISTINCT ORGL.FNAME AS OrgName, M.FNUMBER AS MatNumber
                FROM T_TALNOVEL_POSSalesBillMaterial BM
                INNER JOIN T_BD_MATERIAL M0 ON M0.FMATERIALID = BM.FMATERIALID
                INNER JOIN T_BD_MATERIAL M ON M.FMASTERID = M0.FMASTERID AND M.FUSEORGID = @FORGID
                LEFT JOIN T_BD_MATERIALSTOCK MS ON MS.FMATERIALID = M.FMATERIALID
                LEFT JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORGL.FORGID = @FORGID AND ORGL.FLOCALEID = @FLOCALEID
                WHERE BM.FID IN ({0}) AND COALESCE(MS.FSTOCKID, 0) = 0", string.Join(",", ps.Take(fidList.Count).Select(p => p.Name)));
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text, ps.ToArray());
        }
    }
}
