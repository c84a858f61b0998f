/*
 * Checks a user key and a record count before an exchange request proceeds, returning only pass or
 * fail while the ref returnCode and message arguments carry the reason. An empty key or a count of
 * zero or less fails before the token check runs, and the token check's own code is written into
 * returnCode.
 */
using System;
using IxbeNo.DE.Exchange.Command;

namespace IxbeNo.DE.Exchange.Business
{
    /// <summary>
    /// 数据校验
    /// </summary>
    public class DataValidate_Oper
    {
        /// <summary> 数据检验
        /// </summary>
        /// <param name="userKey">经销商唯一标识</param>
        /// <param name="dataCount">数据条数</param>
        /// <param name="returnCode">返回码</param>
        /// <param name="message">消息</param>
        /// <returns></returns>
        public  static bool DataValidate(String userKey,int dataCount, ref int returnCode, ref String message)
        {
            if (string.IsNullOrEmpty(userKey) || dataCount <= 0)
            { 
                returnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                message = "RequestConId、UserKey或数据为空"; return false;
            }

            if ((returnCode = Token_Oper.Exchange_TokenCheck(userKey)) == ExchangeReturnCode.Exchange_OK)
            { return true; }
            message = "UserKey验证失败"; return false;
        }
    }
}
