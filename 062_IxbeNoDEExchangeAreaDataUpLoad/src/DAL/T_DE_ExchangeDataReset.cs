/*
 * Data access for the exchange-data reset table: one query reads the shop's pending reset rows and
 * one update marks them accepted. Both run without a transaction and turn any thrown exception
 * into Exchange_Error.
 */
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;
using System;
using System.Data;
using System.Data.SqlClient;


namespace IxbeNo.DE.Exchange.Area.DataUpLoad.DAL
{
    public class T_DE_ExchangeDataReset
    {
        public int GetExchangeDataReset(string dbId, int shopId, ref DataSet dsResult)
        {
            SqlCommand objCmd = new SqlCommand();
            // Only rows with FSTATUS = 1 count as pending; the shop id is matched against FORGID.
            objCmd.CommandText = "SELECT * FROM  T_DE_ExchangeDataReset WHERE FORGID = @FshopID and FSTATUS = 1";
            objCmd.Parameters.Add("@FshopID", SqlDbType.Int).Value = shopId;
            try
            {
                return DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(objCmd, ref dsResult);
            }
            catch (Exception)
            {
                return ExchangeReturnCode.Exchange_Error;
            }
        }

        public int UpdateExchangeDataReset(string dbId, int shopId)
        {
            SqlCommand objCmd = new SqlCommand();
            // Clears the status of every row for the shop, whatever its current status, and
            // records the accepted-by-store text as the last result.
            objCmd.CommandText = "UPDATE T_DE_ExchangeDataReset SET FSTATUS = 0, FLASTEXECRESULT = '门店已受理'  WHERE FORGID = @FshopID ";
            objCmd.Parameters.Add("@FshopID", SqlDbType.Int).Value = shopId;
            try
            {
                return DBCmdPoolFactory.GetDBCmdPool(dbId).ExecCmd_NoTran(objCmd);
            }
            catch (Exception)
            {
                return ExchangeReturnCode.Exchange_Error;
            }
        }
    }
}
