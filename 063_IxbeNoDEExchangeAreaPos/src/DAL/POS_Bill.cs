/*
 * Reads, with a single SQL query, the highest id of each bill-related table for one shop. It fills
 * the caller's DataSet and returns the command pool's status code.
 */
using IxbeNo.DE.Exchange.DBAdapter;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace IxbeNo.DE.Exchange.Area.Pos.DAL
{
    public class POS_Bill
    {
        public int GetPosMaxId(string dbId,int shopId,ref DataSet dsResult)
        {
            SqlCommand cmd = new SqlCommand();
            // Each UNION branch yields exactly one row, labelled by a literal table name. SYS_Logs
            // matches the shop id against FORGID instead of FSHOPID. ISNULL maps MAX over no rows
            // to 0.
            cmd.CommandText = @"
SELECT Name AS FName, ISNULL(maxId, 0) AS FMaxID FROM (
SELECT 'pos_bill' AS Name, MAX(billid) as maxId From POS_bill where FSHOPID=@FSHOPID
UNION
select 'pos_billfood' AS Name, MAX(ORDERID) as maxId From pos_billfood where FSHOPID=@FSHOPID
UNION
select 'POS_BILLBALANCE' AS Name, MAX(BLNCID) as maxId From POS_BILLBALANCE where FSHOPID=@FSHOPID
UNION
select 'POS_BILLINVOICE' AS Name, MAX(INVID) as maxId From POS_BILLINVOICE where FSHOPID=@FSHOPID
UNION
select 'POS_BILLSTATE' AS Name, MAX(BILLSTATEID) as maxId From POS_BILLSTATE where FSHOPID=@FSHOPID
UNION
SELECT 'SYS_Logs' AS Name, MAX(FLOGSID) as maxId From SYS_Logs where FORGID=@FSHOPID
UNION
select 'POS_BookBalance' AS Name, MAX(FBKBID) as maxId From POS_BookBalance where FSHOPID=@FSHOPID
) A";
            cmd.Parameters.Add("@FshopID", SqlDbType.Int).Value = shopId;
            try
            {
                return DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(cmd, ref dsResult);
            }
            catch (Exception)
            {
                // Any exception from the pool or query becomes the Error status, so callers see a
                // failure code rather than an exception.
                return IxbeNo.DE.Command.ReturnCode.Error;
            }
        }
    }
}
