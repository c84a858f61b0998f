/*
 * Recomputes quantity fields on purchase order entries from linked rows in T_ST_PUR. For each
 * FPOOrderEntry row in the set, the entry Id is matched against FPURCHARSED_ID, the matching
 * amounts are summed, and the result is set on the entry object; nothing here saves it.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill.PlugIn;
using System;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    public class WriteBackCommon
    {
        public static  void WriteBackPOJoinQty(Context ctx, BusinessInfo info, ExtendedDataEntitySet sourceEntitySet)
        {
            ExtendedDataEntity[] sourceEntities = sourceEntitySet.FindByEntityKey("FPOOrderEntry");
            foreach (var entryItem in sourceEntities)
            {
                long id = Convert.ToInt64(entryItem.DataEntity["Id"]);
                // The received amount counts rows with a valid in-stock link whose receive is not
                // invalid, or with a valid receive link; ISNULL makes the sum 0 when no row
                // matches.
                string stri = string.Format(@"select isnull(sum(famount),0) as FAmount
from   T_ST_PUR
where  ((ISNULL(FINSTOCK_ID,0)<>0 AND ISNULL(FINSTOCK_ISINVALID,0)=0 AND ISNULL(FRECEIVE_ISINVALID,0)=0)
		or (ISNULL(FRECEIVE_ID,0)<>0 AND ISNULL(FRECEIVE_ISINVALID,0)=0)) and FPURCHARSED_ID={0}", id.ToString());
                decimal receivedAmount = DBUtils.ExecuteScalar<decimal>(ctx, stri, 0m);
                stri = string.Format(@"select isnull(sum(famount),0) as FAmount
from   T_ST_PUR
where  ((ISNULL(FFREEGOODS_ID,0)<>0 AND ISNULL(FFREEGOODS_ISINVALID,0)=0) 
		or (ISNULL(FReturnNoReplenish_ID,0)<>0 AND ISNULL(FReturnNoReplenish_ISINVALID,0)=0)) and FPURCHARSED_ID={0}", id.ToString());
                decimal deductedAmount = DBUtils.ExecuteScalar<decimal>(ctx, stri, 0m);
                // FFREEGOODS and FReturnNoReplenish amounts are subtracted; e.g. 100 received less
                // 15 deducted sets BaseJoinQty to 85. A row that matches both filters counts on
                // both sides.
                entryItem.DataEntity["BaseJoinQty"] = receivedAmount - deductedAmount;
            }
        }
        public static void WriteBackPOReturnQty(Context ctx, BusinessInfo info, ExtendedDataEntitySet sourceEntitySet)
        {
            ExtendedDataEntity[] sourceEntities = sourceEntitySet.FindByEntityKey("FPOOrderEntry");
            foreach (var entryItem in sourceEntities)
            {
                long id = Convert.ToInt64(entryItem.DataEntity["Id"]);
                // Only audited, valid FReturnNoReplenish and FReturnAndReplenish rows count, and
                // their sum replaces BASEMRBQTY.
                string tstri = string.Format(@"select isnull(sum(famount),0) as FAmount 
from   T_ST_PUR
where  ((ISNULL(FReturnNoReplenish_ID,0)<>0 and ISNULL(FReturnNoReplenish_ISINVALID,0)=0 and FReturnNoReplenish_ISAUDIT=1)
		or (ISNULL(FReturnAndReplenish_ID,0)<>0 and ISNULL(FReturnAndReplenish_ISINVALID,0)=0 and FReturnAndReplenish_ISAUDIT=1)) and FPURCHARSED_ID={0}", id.ToString());
                decimal amount = DBUtils.ExecuteScalar<decimal>(ctx, tstri, 0m);
                entryItem.DataEntity["BASEMRBQTY"] = amount;
            }
        }
    }
}
