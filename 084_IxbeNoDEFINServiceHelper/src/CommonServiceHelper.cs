/*
 * Static wrappers that get an ICommonService from ServiceFactory for the given context, pass the
 * period-date or dimension query straight to it, and hand the service to
 * ServiceFactory.CloseService afterwards.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.FIN.Contracts;

namespace IxbeNo.DE.FIN.ServiceHelper
{
    /// <summary>
    /// 公共类服务
    /// </summary>
    public class CommonServiceHelper
    {
        /// <summary>
        /// 获取当前会计政策的某个日期是会计日期
        /// </summary>
        public static DynamicObjectCollection GetPeriodDate(Context ctx, long acctPolicyId, int curYear, int curPeriod)
        {
            ICommonService service = ServiceFactory.GetService<ICommonService>(ctx);

            // The try/finally runs CloseService whether the service call returns or throws, and
            // any exception still reaches the caller.
            try
            {
                return service.GetPeriodDate(ctx, acctPolicyId, curYear, curPeriod);
            }
            finally
            {
                // 关闭服务
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 根据业务范围获取会计维度信息
        /// </summary>
        public static DynamicObjectCollection GetDimensionByAcctgId(Context ctx, int acctgId)
        {
            ICommonService service = ServiceFactory.GetService<ICommonService>(ctx);

            // Same get, call and close pattern, and acctgId is passed through unchecked.
            try
            {
                return service.GetDimensionByAcctgId(ctx, acctgId);
            }
            finally
            {
                // 关闭服务
                ServiceFactory.CloseService(service);
            }
        }
    }
}
