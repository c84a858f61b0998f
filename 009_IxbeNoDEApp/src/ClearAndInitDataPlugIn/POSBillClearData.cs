/*
 * Deletes point-of-sale bill data whose business day is on or before a cutoff, for the
 * organizations chosen in a clear-and-init run, once that run ends. One T-SQL batch removes the
 * child rows first (food detail extras, food lines, balances, states and invoices) and the header
 * bills last, because each child delete finds its rows by joining back to POS_BILL.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ClearAndInitData.Plugin;
using Kingdee.BOS.ClearAndInitData.Plugin.Args;
using Kingdee.BOS.Core;
using System;

namespace IxbeNo.DE.App.ClearAndInitDataPlugIn
{

    public class POSBillClearData : AbstractClearAndInitBillData
    {
        public override void EndClearAndInitData(Kingdee.BOS.Context ctx, ClearAndInitArgs clearAndInitArgs)
        {
            // Order matters: the first delete reaches its rows through POS_BILLFOOD, so it must
            // run before POS_BILLFOOD is emptied, and POS_BILL must go last or the child deletes
            // have nothing to join on.
            string sql = @"/*dialect*/DECLARE @deletetodate DATETIME
            set @deletetodate='{0}'    

            delete t from POS_BILLFOODFEEL t inner join POS_BILLFOOD a on t.ORDERID=a.ORDERID and t.FSHOPID=a.FSHOPID 
            inner join POS_BILL b on b.BILLID=a.BILLID  and b.FSHOPID=a.FSHOPID 
            where b.SHOPDAY<=@deletetodate and a.FSHOPID IN ({1})

            delete t from POS_BILL a inner join POS_BILLFOOD t
            on a.BILLID=t.BILLID and a.FSHOPID=t.FSHOPID 
            where a.SHOPDAY<=@deletetodate and a.FSHOPID IN ({1})

            delete t from POS_BILL a inner join POS_BILLBALANCE t
            on a.BILLID=t.BILLID and a.FSHOPID=t.FSHOPID 
            where a.SHOPDAY<=@deletetodate and a.FSHOPID IN ({1})

            delete t from POS_BILL a inner join POS_BILLSTATE t
            on a.BILLID=t.BILLID and a.FSHOPID=t.FSHOPID 
            where a.SHOPDAY<=@deletetodate and a.FSHOPID IN ({1})

            delete t from POS_BILL a inner join POS_BILLINVOICE t
            on a.BILLID=t.BILLID and a.FSHOPID=t.FSHOPID 
            where a.SHOPDAY<=@deletetodate and a.FSHOPID IN ({1})

            delete from POS_BILL  where SHOPDAY<=@deletetodate  and FSHOPID IN ({1});";
            // The inherited DeadLine fills {0}, and the selected organizations joined with commas
            // fill every {1}; for example, orgs 100001 and 100002 give "FSHOPID IN
            // (100001,100002)".
            string strSQL = string.Format(sql, DeadLine, string.Join(",", clearAndInitArgs.SelectedOrgs));

            try
            {
                DBUtils.Execute(ctx, strSQL);
            }
            catch
            {
                // Any database error is replaced by this fixed message (clearing the original
                // bills failed), so the underlying exception detail does not reach the caller.
                throw new System.Exception("清除原始账单失败！");
            }
        }
    }
}
