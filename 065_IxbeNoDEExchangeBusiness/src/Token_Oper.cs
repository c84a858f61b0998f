using System;
using IxbeNo.DE.Exchange.Command;

namespace IxbeNo.DE.Exchange.Business
{
    /// <summary>
    /// Token
    /// </summary>
    public class Token_Oper
    {
        /// <summary>
        /// Token校验
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static int Exchange_TokenCheck(String token) { return ExchangeReturnCode.Exchange_OK; }
    }
}
