/*
 * Recomputes two base-unit quantities on purchase order entry rows from the T_ST_PUR link table
 * and writes them back onto those rows. Both static methods take the extended entity set and pick
 * the FPOOrderEntry rows. For each row they run aggregate queries keyed by the row's Id in
 * FPURCHARSED_ID. WriteBackPOJoinQty sets BaseJoinQty to the valid in-stock or receive quantity
 * minus the valid free-goods and no-replenish return quantity. WriteBackPOReturnQty sets
 * BASEMRBQTY to the audited, valid return quantity. No save is made here; the values are set only
 * on the passed data entities.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.Core.MFG;
using IxbeNo.Core.SCM;
using IxbeNo.SCM.Contracts;
using System;
using System.Linq;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public class WriteBackCommon
    {
        /// <summary>
        /// 更新采购申请单审核后已下单量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="info"></param>
        /// <param name="sourceEntitySet"></param>
        public static void WriteBackPOJoinQty(Context ctx, BusinessInfo info, ExtendedDataEntitySet sourceEntitySet)
        {
            // Rows are picked by entity key, so a set with no FPOOrderEntry rows leaves nothing to
            // do.
            var datas = sourceEntitySet.FindByEntityKey("FPOOrderEntry");
            // Two queries run per row, so the number of database calls grows with the number of
            // entry rows.
            foreach (var entityRow in datas)
            {
                //采购订单内码
                long finterid = Convert.ToInt64(entityRow.DataEntity["Id"]);
                //累计申请数量(基本单位数量)计算
                string sql = string.Format(@"select isnull(sum(famount),0) as FAmount
from   T_ST_PUR
where  ((ISNULL(FINSTOCK_ID,0)<>0 AND ISNULL(FINSTOCK_ISINVALID,0)=0 AND ISNULL(FRECEIVE_ISINVALID,0)=0)
		or (ISNULL(FRECEIVE_ID,0)<>0 AND ISNULL(FRECEIVE_ISINVALID,0)=0)) and FPURCHARSED_ID={0}", finterid.ToString());
                // First total: rows whose in-stock or receive link is set and not invalidated.
                // isnull keeps the sum at 0 when nothing matches. The result is read as decimal, so
                // fractional quantities survive.
                decimal joinedQty = DBUtils.ExecuteScalar<decimal>(ctx, sql, 0m);
                //累计赠品及退料不补货数量
                sql = string.Format(@"select isnull(sum(famount),0) as FAmount
from   T_ST_PUR
where  ((ISNULL(FFREEGOODS_ID,0)<>0 AND ISNULL(FFREEGOODS_ISINVALID,0)=0) 
		or (ISNULL(FReturnNoReplenish_ID,0)<>0 AND ISNULL(FReturnNoReplenish_ISINVALID,0)=0)) and FPURCHARSED_ID={0}", finterid.ToString());
                decimal freeAndNoReplenishQty = DBUtils.ExecuteScalar<decimal>(ctx, sql, 0m);
                // Example: linked in-stock and receive rows sum to 100 and free-goods plus
                // no-replenish return rows sum to 15, so BaseJoinQty becomes 85. Nothing clamps
                // the result, so it goes negative when the second sum is larger.
                entityRow.DataEntity["BaseJoinQty"] = joinedQty - freeAndNoReplenishQty;
            }
        }

        /// <summary>
        /// 更新采购申请单审核后已退料量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="info"></param>
        /// <param name="sourceEntitySet"></param>
        public static void WriteBackPOReturnQty(Context ctx, BusinessInfo info, ExtendedDataEntitySet sourceEntitySet)
        {
            // Rows are picked the same way as in WriteBackPOJoinQty, but here only one query runs
            // per row.
            var datas = sourceEntitySet.FindByEntityKey("FPOOrderEntry");
            foreach (var entityRow in datas)
            {
                //采购订单内码
                long finterid = Convert.ToInt64(entityRow.DataEntity["Id"]);
                //累计退料数量
                string sql = string.Format(@"select isnull(sum(famount),0) as FAmount 
from   T_ST_PUR
where  ((ISNULL(FReturnNoReplenish_ID,0)<>0 and ISNULL(FReturnNoReplenish_ISINVALID,0)=0 and FReturnNoReplenish_ISAUDIT=1)
		or (ISNULL(FReturnAndReplenish_ID,0)<>0 and ISNULL(FReturnAndReplenish_ISINVALID,0)=0 and FReturnAndReplenish_ISAUDIT=1)) and FPURCHARSED_ID={0}", finterid.ToString());
                // Returns of both kinds, no-replenish and return-and-replenish, count only when
                // their ISAUDIT flag is 1 and they are not invalidated; with no match the sum is
                // 0.
                decimal returnQty = DBUtils.ExecuteScalar<decimal>(ctx, sql, 0m);
                // The value is overwritten rather than added to, so calling again for the same
                // rows gives the same result.
                entityRow.DataEntity["BASEMRBQTY"] = returnQty;
            }
        }

    }
}
