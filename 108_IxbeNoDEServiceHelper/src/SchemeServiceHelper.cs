/*
 * Static helpers over ISchemeService covering two concerns: calendar checks for a central scheme,
 * and conversion of a purchase quantity by a minimum-order rule. The calendar checks work by
 * scheme ID, by organisation and date range, or by form and item ID. Every method obtains the
 * service through the fully qualified IxbeNo.DE.Contracts.ServiceFactory and calls one service
 * method. It returns that result unchanged and closes the service in a finally block.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 云应用平台连接方案
    /// </summary>
    public class SchemeServiceHelper
    {
        /// <summary>
        /// 中心方案是否已生成日历
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schemeCenterID"></param>
        /// <returns></returns>
        public static bool IsCreatedCalendar(Context ctx, long schemeCenterID)
        {
            var svrch = IxbeNo.DE.Contracts.ServiceFactory.GetService<ISchemeService>(ctx);
            try
            {
                return svrch.IsCreatedCalendar(ctx, schemeCenterID);
            }
            finally
            { IxbeNo.DE.Contracts.ServiceFactory.CloseService(svrch); }
        }

        /// <summary>
        /// 从中心表判断该组织是否存在对应的日历
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="schemeCenterID">中心方案</param>
        /// <param name="useOrgID">使用组织</param>
        /// <param name="startDate">中心方案开始日期</param>
        /// <param name="endDate">中心方案结束日期</param>
        /// <returns></returns>
        public static bool IsExistCenter(Context ctx, long schemeCenterID, long useOrgID, string startDate, string endDate)
        {
            var svrch = IxbeNo.DE.Contracts.ServiceFactory.GetService<ISchemeService>(ctx);
            try
            {
                // startDate and endDate are plain strings, so their format is not checked here;
                // the scheme and organisation IDs are longs.
                return svrch.IsExistCenter(ctx, schemeCenterID, useOrgID, startDate, endDate);
            }
            finally
            { IxbeNo.DE.Contracts.ServiceFactory.CloseService(svrch); }
        }

        /// <summary>
        /// 判断当中方案是否是当前组织新建的待生成日历，且对应的日期超过中心方案的日期范围
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fromId"></param>
        /// <param name="fItemId"></param>
        /// <returns></returns>
        public static bool IsCanViewValid(Context ctx, string fromId, string fItemId)
        {
            var svrch = IxbeNo.DE.Contracts.ServiceFactory.GetService<ISchemeService>(ctx);
            try
            {
                // Unlike the two calls above, this one is keyed by the strings fromId and fItemId
                // rather than by a scheme ID.
                return svrch.IsCanViewValid(ctx, fromId, fItemId);
            }
            finally
            { IxbeNo.DE.Contracts.ServiceFactory.CloseService(svrch); }
        }

        /// <summary>
        /// 根据最小起订量转换采购数量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="RealApplyQty"></param>
        /// <param name="dMaterialId"></param>
        /// <returns></returns>
        public static decimal setToMinPoQTY(Context ctx, decimal RealApplyQty, DynamicObject dMaterialId)
        {
            var svrch = IxbeNo.DE.Contracts.ServiceFactory.GetService<ISchemeService>(ctx);
            try
            {
                // ctx is used only to resolve the service. The service's setToMinPoQTY receives
                // just the quantity and the material object, not the context.
                return svrch.setToMinPoQTY(RealApplyQty, dMaterialId);
            }
            finally
            { IxbeNo.DE.Contracts.ServiceFactory.CloseService(svrch); }
        }

        /// <summary>
        /// 根据最小起订量转换采购数量
        /// </summary>
        /// <param name="RealApplyQty"></param>
        /// <param name="MinPOQty"></param>
        /// <param name="IncreaseQty"></param>
        /// <returns></returns>
        public static decimal setToMinPoQTY(Context ctx, decimal RealApplyQty, long lMaterialId, decimal MinPOQty, decimal IncreaseQty)
        {
            var svrch = IxbeNo.DE.Contracts.ServiceFactory.GetService<ISchemeService>(ctx);
            try
            {
                // Overload taking a material ID plus explicit MinPOQty and IncreaseQty instead of
                // a material object. As in the other overload, the context is not passed to the
                // service call.
                return svrch.setToMinPoQTY(RealApplyQty, lMaterialId, MinPOQty, IncreaseQty);
            }
            finally
            { IxbeNo.DE.Contracts.ServiceFactory.CloseService(svrch); }
        }
    }
}
