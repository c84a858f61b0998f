/*
 * Wraps card-number and serial-number checks and the UnFreeze call around an ICommonService from
 * ServiceFactory.GetCommonService rather than the generic GetService. Each method opens its own
 * service and passes the context and arguments straight through. It closes the service in finally,
 * even when the call throws.
 */
using Kingdee.BOS;
using IxbeNo.DE.CRM.Contracts;

namespace IxbeNo.DE.CRM.ServiceHelper
{
    public class CommonServiceHelper
    {
        /// <summary>
        /// Both the candidate number and cardID go to the service unchanged, and its bool result is
        /// returned as is.
        /// </summary>
        public static bool CheckCardNo(Context ctx, string newCardNo, int cardID)
        {
            ICommonService svr = ServiceFactory.GetCommonService(ctx);
            try
            {
                return svr.CheckCardNo(ctx, newCardNo, cardID);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }

        public static bool CheckSerialNO(Context ctx, string newSerialNO, int cardID)
        {
            ICommonService svr = ServiceFactory.GetCommonService(ctx);
            try
            {
                return svr.CheckSerialNO(ctx, newSerialNO, cardID);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }

        /// <summary>
        /// 检测系统是否可用
        /// </summary>
        public static ResInfo UnFreeze(Context ctx)
        {
            // The fully qualified names refer to the same ServiceFactory and ICommonService
            // brought in by the using directive.
            IxbeNo.DE.CRM.Contracts.ICommonService svr = IxbeNo.DE.CRM.Contracts.ServiceFactory.GetCommonService(ctx);
            try
            {
                return svr.UnFreeze(ctx);
            }
            finally
            {
                IxbeNo.DE.CRM.Contracts.ServiceFactory.CloseService(svr);
            }
        }
    }
}
