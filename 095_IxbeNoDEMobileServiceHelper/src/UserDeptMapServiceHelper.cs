/*
 * Answers user and store mapping questions: whether the current user's department is a store, the
 * full user to store mapping, and one user's store list. Each method obtains the user and
 * department map service, makes one call, and closes the service in finally, so no service
 * instance is reused across calls.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;

using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    /// <summary>
    /// 用户门店映射服务调用帮助类
    /// </summary>
    public class UserDeptMapServiceHelper
    {
        /// <summary>
        /// 当前员工所属部门并且是门市部判断
        /// </summary>
        public static bool IsDeptShop(Context ctx)
        {
            // Only the context is passed, so the current user is taken from ctx rather than from a
            // parameter.
            var service = ServiceFactory.GetService<IUserDeptMapService>(ctx);
            try
            {
                return service.IsDeptShop(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取用户门店映射配置数据
        /// </summary>
        /// <returns>用户及门店id列表，门店id间以","分隔</returns>
        public static DynamicObjectCollection GetUserDeptMap(Context ctx)
        {
            // Per the summary, each returned row pairs a user with a comma-separated string of
            // store ids, so callers must split that string to get separate ids.
            var service = ServiceFactory.GetService<IUserDeptMapService>(ctx);
            try
            {
                return service.GetUserDeptMap(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取用户的门店列表
        /// </summary>
        public static DynamicObjectCollection GetUserOrgs(Context ctx, long userId)
        {
            // Unlike IsDeptShop, this takes an explicit userId, so it can look up stores for a
            // user other than the one in ctx.
            var service = ServiceFactory.GetService<IUserDeptMapService>(ctx);
            try
            {
                return service.GetUserOrgs(ctx, userId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
