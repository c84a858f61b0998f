/*
 * Creates WeChat and Alipay bill records from PayWaterEntity lists via IWeChatOriginalBillService.
 * AddWeixinBill and AddAliBill share one service contract and differ only in which service method
 * they call. Each gets the service, forwards the Context and list, and returns the ResponseInfo.
 * Each closes the service in finally.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 原始单据-WeChat/支付宝 账单对账Helper
    /// <para />
    /// 命名空间：IxbeNo.DE.ServiceHelper
    /// <para />
    /// 命名空间：IxbeNo.DE.Contracts
    /// <para />
    /// 命名空间：IxbeNo.DE.Core
    /// </summary>
    public class WeChatOriginalBillServiceHelper
    {
        /// <summary>
        /// 创建微信账单
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="entityList">类型：List[PayWaterEntity]</param>
        /// <returns>返回结果类型：<see cref="ResponseInfo"/>，成功返回success为true，失败为false，并返回对应的原因</returns>
        public static ResponseInfo AddWeixinBill(Context ctx, List<PayWaterEntity> entityList)
        {
            var service = ServiceFactory.GetService<IWeChatOriginalBillService>(ctx);

            try
            {
                // entityList is forwarded as the same list reference; the helper checks neither
                // for null nor for an empty list.
                return service.AddWeixinBill(ctx, entityList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 创建支付宝账单
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="entityList">类型：List[PayWaterEntity]</param>
        /// <returns>返回结果类型：<see cref="ResponseInfo"/>，成功返回success为true，失败为false，并返回对应的原因</returns>
        public static ResponseInfo AddAliBill(Context ctx, List<PayWaterEntity> entityList)
        {
            var service = ServiceFactory.GetService<IWeChatOriginalBillService>(ctx);

            try
            {
                // Takes the same list type as AddWeixinBill, so the caller picks the channel by
                // picking this method, not through any field the helper inspects.
                return service.AddAliBill(ctx, entityList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
