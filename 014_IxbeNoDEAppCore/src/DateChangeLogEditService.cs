/*
 * Recounts the cloud-side row counts recorded in T_DTS_TRANSMONITOR for one shop and business day.
 * Revise builds one UPDATE ... FROM whose derived table unions five COUNT queries, one per POS
 * table. Each count is tagged with its table name, shop id and day, and is matched to monitor rows
 * on those three columns. It returns true once the statement runs and false on any exception,
 * which is swallowed.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 按门店营业日重新统计传输监控表中的云端数据条数
    /// </summary>
    public class DateChangeLogEditService : IDateChangeLogEditService
    {
        public bool Revise(Context ctx, int orgId, DateTime shopDay)
        {
            try
            {
                // The full time down to milliseconds goes into every comparison, so only rows
                // whose stored day equals shopDay exactly, time included, are counted and updated.
                string shopDayText = shopDay.ToString("yyyy-MM-dd HH:mm:ss.fff");
                StringBuilder sql = new StringBuilder();
                // Only existing monitor rows with a matching shop, table name and day are updated;
                // none are inserted, and rows for other table names keep their counts.
                sql.AppendLine("/*dialect*/  update T_DTS_TRANSMONITOR set FCLOUDDATACOUNT=p.FCLOUDDATACOUNT from (  ");

                //账单
                sql.AppendLine(string.Format(" select COUNT(b.BILLID) as FCLOUDDATACOUNT,'POS_Bill' as FTABLENAME ,'{0}' as FSHOPID,'{1}' as FSHOPDAY  from pos_bill b inner join POS_BILLSTATE bs ", orgId, shopDayText));
                // Bills count when their state is 49, 50 or 51 and they are not revoked; the other
                // four counts accept state 49 only.
                sql.AppendLine(string.Format(" on b.BILLSTATEID = bs.BILLSTATEID and b.FSHOPID = bs.FSHOPID where bs.BillState in (49, 50, 51) and b.IsRevoked = 0 and b.FSHOPID={0} and b.SHOPDAY='{1}' ", orgId, shopDayText));

                //结算
                sql.AppendLine(string.Format(" union all SELECT COUNT(b.BILLID) as FCLOUDDATACOUNT ,'POS_BillBalance' as FTABLENAME ,'{0}' as FSHOPID,'{1}' as FSHOPDAY FROM POS_BILL b ", orgId, shopDayText));
                sql.AppendLine(" inner join POS_BILLSTATE bs on b.BILLSTATEID = bs.BILLSTATEID and b.FSHOPID = bs.FSHOPID ");
                // COUNT(b.BILLID) counts joined rows, so a bill with two balance rows adds 2; the
                // same holds for the food, feel and invoice rows below.
                sql.AppendLine(" inner join pos_billbalance bb on b.billid = bb.billid and b.fshopid = bb.fshopid ");
                sql.AppendLine(string.Format(" where bs.BillState = 49 and b.IsRevoked = 0  and b.FSHOPID = {0} AND b.SHOPDAY = '{1}' ", orgId, shopDayText));

                //菜品
                sql.AppendLine(string.Format(" union all SELECT COUNT(b.BILLID) as FCLOUDDATACOUNT,'POS_BillFood' as FTABLENAME ,'{0}' as FSHOPID,'{1}' as FSHOPDAY FROM POS_BILL b inner join POS_BILLSTATE bs ", orgId, shopDayText));
                // Only food lines with IsSend = 1 are counted.
                sql.AppendLine(" on b.BILLSTATEID = bs.BILLSTATEID and b.FSHOPID = bs.FSHOPID inner join POS_BillFood pb on pb.BILLID=b.BILLID and  pb.FSHOPID=b.FSHOPID where  pb.IsSend = 1 and  ");
                sql.AppendLine(string.Format(" bs.BillState = 49 and b.IsRevoked = 0  and b.FSHOPID = {0} AND b.SHOPDAY = '{1}' ", orgId, shopDayText));

                //菜品口味
                sql.AppendLine(string.Format(" union all SELECT COUNT(b.BILLID) as FCLOUDDATACOUNT,'POS_BillFoodFeel' as FTABLENAME ,'{0}' as FSHOPID,'{1}' as FSHOPDAY FROM   POS_BILL b ", orgId, shopDayText));
                sql.AppendLine(" inner join POS_BILLSTATE bs on b.BILLSTATEID = bs.BILLSTATEID and b.FSHOPID = bs.FSHOPID inner join POS_BillFood bf on bf.BILLID = b.BILLID and bf.FSHOPID = b.FSHOPID ");
                // Feel rows join through the food line's ORDERID, so they count only under sent
                // food lines of qualifying bills.
                sql.AppendLine(" inner join  POS_BillFoodFeel bff on bff.ORDERID=bf.ORDERID  and bff.FSHOPID=bf.FSHOPID ");
                sql.AppendLine(string.Format(" where bs.BillState = 49 and b.IsRevoked = 0  and b.FSHOPID = {0} AND b.SHOPDAY = '{1}' and bf.ISSEND = 1 ", orgId, shopDayText));

                //发票
                sql.AppendLine(string.Format(" union all SELECT COUNT(b.BILLID) as FCLOUDDATACOUNT,'POS_BillInvoice' as FTABLENAME ,'{0}' as FSHOPID,'{1}' as FSHOPDAY FROM POS_BILL b inner join POS_BILLSTATE bs ", orgId, shopDayText));
                sql.AppendLine(" on b.BILLSTATEID = bs.BILLSTATEID and b.FSHOPID = bs.FSHOPID inner join  POS_BillInvoice pbi on pbi.BILLID=b.BILLID and pbi.FSHOPID=b.FSHOPID ");
                sql.AppendLine(string.Format(" where bs.BillState = 49 and b.IsRevoked = 0  and b.FSHOPID = {0} AND b.SHOPDAY = '{1}' ", orgId, shopDayText));

                // FSHOPID and FSHOPDAY come out of the union as string literals and are compared
                // with the monitor columns through the database's own type conversion.
                sql.AppendLine(" )  p where p.FSHOPID=T_DTS_TRANSMONITOR.FSHOPID and p.FTABLENAME=T_DTS_TRANSMONITOR.FTABLENAME and p.FSHOPDAY=T_DTS_TRANSMONITOR.FSHOPDAY ; ");
                DBUtils.Execute(ctx, sql.ToString());
                return true;
            }
            catch (Exception)
            {
                // The exception is discarded, so callers learn only that the update did not
                // complete.
                return false;
            }
        }
    }
}
