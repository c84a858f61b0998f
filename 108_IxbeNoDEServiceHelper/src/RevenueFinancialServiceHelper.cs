/*
 * Static entry points to IRevenueFinancialService. Process takes a ContactInfo. The other calls
 * are keyed by organisation ID and business day: they update data, create data from a string of
 * POS bill IDs, or return supplied records as DynamicObjects. Each method resolves the service,
 * forwards its arguments unchanged, returns the service's result and closes the service in a
 * finally block.
 */
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using System;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 【收入（财务）】操作类
    /// </summary>
    public class RevenueFinancialServiceHelper
    {
        #region RevenueFinancialServiceHelper
        /// <summary>
        /// 【统一接口处理】收入（财务）
        /// 1.生成/更新字段
        /// 2.生成账单
        /// 3.作废
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">数据</param>
        /// <returns>返回值</returns>
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            var service = ServiceFactory.GetService<IRevenueFinancialService>(ctx);
            try
            {
                // The ResponseInfo is returned exactly as the service built it; an exception
                // propagates after CloseService runs.
                return service.Process(ctx, contactInfo);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        /// <summary>
        /// 【更新 - 收入（财务）】
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织ＩＤ</param>
        /// <param name="shopDay">营业日期</param>
        /// <returns>返回值</returns>
        public static ResponseInfo UpdateZdData(Context ctx, int orgId, DateTime shopDay)
        {
            var service = ServiceFactory.GetService<IRevenueFinancialService>(ctx);
            try
            {
                // shopDay is forwarded as is, time part included.
                return service.UpdateZdData(ctx, orgId, shopDay);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        /// <summary>
        /// 【生成-收入（财务）】
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织ＩＤ</param>
        /// <param name="shopDay">营业日期</param>
        /// <param name="posBillIds">POS机homeUp的单ID字符串(DE_KS01_902314230465538-DE_KS01_902314286887363-DE_KS01_902314313629442-DE_KS01_902314333961474)</param>
        /// <returns>返回值</returns>
        public static ResponseInfo CreateDataByPosApi(Context ctx, int orgId, DateTime shopDay, string posBillIds)
        {
            var service = ServiceFactory.GetService<IRevenueFinancialService>(ctx);
            try
            {
                // posBillIds is a single string forwarded without splitting or checking.
                return service.CreateDataByPosApi(ctx, orgId, shopDay, posBillIds);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        /// <summary>
        /// 【补数据】
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">组织ＩＤ</param>
        /// <param name="shopDay">营业日期</param>
        /// <param name="isSupply">补数据标志</param>
        /// <returns>返回值</returns>
        public static DynamicObject[] SupplyData(Context ctx, int orgId, DateTime shopDay, bool isSupply)
        {
            var service = ServiceFactory.GetService<IRevenueFinancialService>(ctx);
            try
            {
                // isSupply is passed straight through. Unlike the other methods here, this one
                // returns the service's DynamicObject array rather than a ResponseInfo.
                return service.SupplyData(ctx, orgId, shopDay, isSupply);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        #endregion
    }
}
