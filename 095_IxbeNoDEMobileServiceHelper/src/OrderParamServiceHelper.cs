/*
 * Wraps the ordering parameter service: reading entry rows, checking the online payment setting,
 * reading store receipt accounts, and saving base and payment entries. Each static method opens
 * its own service, makes one call, and closes the service in finally, so calling several in a row
 * opens and closes the service several times. The methods share no state. Organizations are passed
 * as a string to two methods and as a list of long ids to GetOrderAccount.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.Mobile.ServiceHelper
{
    /// <summary>
    /// 点餐参数设置服务调用帮助类
    /// </summary>
    public class OrderParamServiceHelper
    {
        /// <summary>
        /// Reads entry rows for the organizations in orgIds, which is passed as one string as
        /// given.
        /// </summary>
        public static DynamicObjectCollection GetEntryData(Context ctx, string orgIds)
        {
            var service = ServiceFactory.GetService<IOrderParamService>(ctx);
            try
            {
                return service.GetEntryData(ctx, orgIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Takes the same base and payment entry collections that Save accepts, along with orgIds,
        /// and returns the service's true or false answer unchanged.
        /// </summary>
        public static bool HasCheckPayOnline(Context ctx, string orgIds, DynamicObjectCollection baseEntities, DynamicObjectCollection payEntities)
        {
            var service = ServiceFactory.GetService<IOrderParamService>(ctx);
            try
            {
                return service.HasCheckPayOnline(ctx, orgIds, baseEntities, payEntities);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取点餐参数单据中维护的门店收款账户
        /// </summary>
        public static DynamicObjectCollection GetOrderAccount(Context ctx, List<long> orgIds)
        {
            // Here the organizations are a typed list of ids rather than the string used by the
            // other methods.
            var service = ServiceFactory.GetService<IOrderParamService>(ctx);
            try
            {
                return service.GetOrderAccount(ctx, orgIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// Returns the service's success flag. The two collections are passed as they are, with no
        /// check for null or empty input here.
        /// </summary>
        public static bool Save(Context ctx, DynamicObjectCollection baseEntities, DynamicObjectCollection payEntities)
        {
            var service = ServiceFactory.GetService<IOrderParamService>(ctx);
            try
            {
                return service.Save(ctx, baseEntities, payEntities);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }

        }


    }
}
