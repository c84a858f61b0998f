/*
 * Forwards account record operations to an IAccountRecordService that each method gets from
 * ServiceFactory with the caller's Context. Each method passes its arguments through unchanged and
 * returns whatever the service returns. It then hands the service to ServiceFactory.CloseService
 * in a finally block, so the service is closed whether the call returns or throws. The class keeps
 * no fields, so no state carries between calls and they can be made in any order.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.TALNOVEL.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
 public class AccountRecordServiceHelper
    {
                /// <summary>
        /// 取消分錄分攤數據
        /// </summary>
        /// <param name="ctx">上下文信息</param>
        /// <param name="lstId">分錄ID集合</param>
        /// <param name="ifHead">是否是單頭</param>
        public static void CanCelDevisionData(
           Context ctx,
           List<string> lstId,
            bool ifHead = false)
        {
            var service = ServiceFactory.GetService<IAccountRecordService>(ctx);
            try
            {
                // ifHead defaults to false, so callers that leave it out send false to the
                // service; lstId goes on as given, empty or not.
                service.CanCelDevisionData(ctx, lstId, ifHead);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        public static void sortEntryRow(
          Context ctx,
          long fid)
        {
            var service = ServiceFactory.GetService<IAccountRecordService>(ctx);
            try
            {
                // Only the Context and the record id fid are sent; the method returns nothing, so
                // the caller learns of a failure only through an exception.
                service.sortEntryRow(ctx, fid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        /// <summary>
        /// 費用分攤記錄單專用,AddNewBill
        /// </summary>
        /// <param name="ctx">上下文信息</param>
        /// <param name="AccountRecordEntityList">費用分攤記錄集合</param>
        public static DynamicObject[] AddNewBill(
            Context ctx,
            List<AccountRecordEntity> AccountRecordEntityList)
        {
            var service = ServiceFactory.GetService<IAccountRecordService>(ctx);
            try
            {
                // The array from the service is returned as is, and the finally block runs after
                // that value is taken and before control leaves the method.
                return service.AddNewBill(ctx, AccountRecordEntityList);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
