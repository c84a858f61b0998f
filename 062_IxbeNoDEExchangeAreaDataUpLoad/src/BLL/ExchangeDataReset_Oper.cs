/*
 * Hands a shop its pending data-reset window. When a reset row with status 1 exists for the shop,
 * its start and end times are returned, and then every reset row for the shop is marked as
 * accepted.
 */
using IxbeNo.DE.Exchange.Area.DataUpLoad.DAL;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Model;
using System.Data;

namespace IxbeNo.DE.Exchange.Area.DataUpLoad.BLL
{
    public class ExchangeDataReset_Oper
    {
        private static T_DE_ExchangeDataReset m_T_DE_ExchangeDataReset = new T_DE_ExchangeDataReset();

        public static ResponseMessage GetExchangeDataReset(string dbId, int shopId)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            DataSet dsResult = new DataSet();
            responseMessage.ReturnCode = m_T_DE_ExchangeDataReset.GetExchangeDataReset(dbId, shopId, ref dsResult);
            if (responseMessage.ReturnCode == ExchangeReturnCode.Exchange_OK)
            {
                // Only the first returned row is read if several pending rows exist.
                responseMessage.Data = new
                {
                    StartTime = dsResult.Tables[0].Rows[0]["FSTARTDATETIME"],
                    EndTime = dsResult.Tables[0].Rows[0]["FENDDATETIME"]
                };
                // Runs after Data is filled; its result code does not change the returned
                // ReturnCode.
                m_T_DE_ExchangeDataReset.UpdateExchangeDataReset(dbId, shopId);
            }
            return responseMessage;
        }
    }
}
