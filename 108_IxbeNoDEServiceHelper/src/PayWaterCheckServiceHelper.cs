/*
 * Two static pass-throughs to IPayWaterCheckService. One reads POS bill data for a time range,
 * organisation and payment-method string. The other hands POS entry rows and jyls entry rows to
 * addPoCytzBill and returns the DynamicObject array it builds. Each releases the service in a
 * finally block.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 支付来账复核服务接口操作类
    /// </summary>
    public class PayWaterCheckServiceHelper
    {
        #region PayWaterCheckServiceHelper
        /// <summary>
        /// 获取POS机单数据
        /// </summary>
        public static DynamicObjectCollection GetPosBillData(Context ctx, DateTime StartTime, DateTime EndTime, string orgid, string fPayMethodStr)
        {
            var service = ServiceFactory.GetService<IPayWaterCheckService>(ctx);
            try
            {
                // StartTime, EndTime, orgid and fPayMethodStr reach the service unchanged; this
                // helper does no range or format checks.
                return service.GetPosBillData(ctx, StartTime, EndTime, orgid, fPayMethodStr);
            }
            finally { ServiceFactory.CloseService(service); }
        }
        /// <summary>
        /// 生成资金调拨单
        /// </summary>
        public static DynamicObject[] addPoCytzBill(Context ctx, DynamicObjectCollection posEntryRows, DynamicObjectCollection jylsEntryRows)
        {
            var service = ServiceFactory.GetService<IPayWaterCheckService>(ctx);
            try
            {
                return service.addPoCytzBill(ctx, posEntryRows, jylsEntryRows);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        #endregion
    }
}
