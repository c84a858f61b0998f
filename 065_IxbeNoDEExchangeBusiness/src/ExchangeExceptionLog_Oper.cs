/*
 * Writes exception log entries through the T_DE_ExchangeExceptionLog data-access object, either
 * one at a time stamped with the current local time or as a bulk DataTable, but only while
 * GlobalParam.RecordExLog is on.
 */
using System;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Exchange.DAL;
using IxbeNo.DE.Exchange.Command;
using System.Data;
namespace IxbeNo.DE.Exchange.Business
{
    public class ExchangeExceptionLog_Oper
    {
        private static T_DE_ExchangeExceptionLog m_T_DE_ExchangeExceptionLog = new T_DE_ExchangeExceptionLog();

        /// <summary>
        /// 日志需要判断是否开启记录标识
        /// </summary>
        /// <param name="dbId"></param>
        /// <param name="shopId"></param>
        /// <param name="exMsg"></param>
        /// <param name="exType"></param>
        /// <returns></returns>
        public static int AddEx(string dbId, string shopId, string exMsg, string exType)
        { return GlobalParam.RecordExLog ? m_T_DE_ExchangeExceptionLog.AddEx(dbId, shopId, exMsg, exType, System.DateTime.Now) : ExchangeReturnCode.Exchange_RightLess; }

        /// <summary>
        /// With logging off nothing is written and Exchange_RightLess is returned in place of the
        /// data layer's result, so that code marks a skipped write here.
        /// </summary>
        public static int BulkAddLog(string dbId, DataTable dt)
        { return GlobalParam.RecordExLog ? m_T_DE_ExchangeExceptionLog.BulkAddLog(dbId, dt) : ExchangeReturnCode.Exchange_RightLess; }

    }
}
