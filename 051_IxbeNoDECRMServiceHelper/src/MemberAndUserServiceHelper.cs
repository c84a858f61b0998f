/*
 * Passes a MemberAndUserInfo to IMemberAndUserService and returns whatever MemberAndUserInfo the
 * service gives back. The service is opened per call and closed in finally.
 */
using Kingdee.BOS;
using IxbeNo.DE.CRM.Contracts;
using IxbeNo.DE.Common.BusinessEntity.CRM;

namespace IxbeNo.DE.CRM.ServiceHelper
{
    public class MemberAndUserServiceHelper
    {
        /// <summary>
        /// 查找系统会员体系映射
        /// </summary>
        public static MemberAndUserInfo MappingMemberAndUser(Context ctx, MemberAndUserInfo memberInfo)
        {
            IMemberAndUserService svr = ServiceFactory.GetService<IMemberAndUserService>(ctx);
            try
            {
                return svr.MappingMemberAndUser(ctx, memberInfo);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }
    }
}
