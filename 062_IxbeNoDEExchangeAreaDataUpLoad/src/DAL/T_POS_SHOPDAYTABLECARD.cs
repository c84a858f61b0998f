/*
 * Sets the business day on the POS_SHOPDAYTABLECARD rows that share an FID with the given
 * organisation's POS_SYSSET rows. It returns the pool's code, or Exchange_Error when the call
 * throws.
 */
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;
using System;
using System.Data.SqlClient;


namespace IxbeNo.DE.Exchange.Area.DataUpLoad.DAL
{
    public class T_POS_SHOPDAYTABLECARD
    {
        public int UpdateShopDay(string dbId, int shopId, DateTime shopDay)
        {
            SqlCommand objCmd = new SqlCommand();

            // Every card row whose FID matches a settings row of that organisation is updated, so
            // several rows may change at once.
            objCmd.CommandText = "Update POS_SHOPDAYTABLECARD Set ShopDay=@ShopDay  From POS_SHOPDAYTABLECARD a inner join POS_SYSSET b on a.FID=b.FID where b.FUSEORGID=@UserOrgID";
            objCmd.Parameters.Add("@UserOrgID", System.Data.SqlDbType.Int).Value = shopId;
            objCmd.Parameters.Add("@ShopDay", System.Data.SqlDbType.DateTime).Value = shopDay;

            try
            {
                return DBCmdPoolFactory.GetDBCmdPool(dbId).ExecCmd(objCmd);
            }
            catch (System.Exception)
            {
                return ExchangeReturnCode.Exchange_Error;
            }
        }
    }
}
