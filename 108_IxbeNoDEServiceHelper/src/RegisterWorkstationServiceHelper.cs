/*
 * Passes a ContactInfo request to IRegisterWorkstationService.Process and returns its ResponseInfo
 * unchanged; the service is closed in a finally block.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 【Pos机注册工作站】
    /// </summary>
    public class RegisterWorkstationServiceHelper
    {
        #region RegisterWorkstationServiceHelper
        /// <summary>
        /// 【Pos机注册工作站】
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">数据</param>
        /// <returns>返回值</returns>
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            var service = ServiceFactory.GetService<IRegisterWorkstationService>(ctx);
            try
            {
                // Same shape as PosV1ServiceHelper.Process, differing only in which service
                // interface is resolved from the context.
                return service.Process(ctx, contactInfo);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        #endregion
    }
}
