/*
 * Forwards read, insert and delete requests for network control records, each keyed by a list of
 * bill IDs and a netCtrlId. The service comes from ServiceFactory.GetNetworkCtrlService rather
 * than the generic GetService used by the other helpers. Each method returns the service's result
 * unchanged and releases the service in a finally block.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 联网控油调用方法
    /// </summary>
    public class NetWorkCtrlServiceHelper
    {
        #region NetWorkCtrlServiceHelper

        /// <summary>
        /// 获取联网控油数据
        /// </summary>
        public static List<string> GetNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId)
        {
            var service = ServiceFactory.GetNetworkCtrlService(ctx);
            try
            {
                return service.GetNetworkCtrl(ctx, billIds, netCtrlId);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        /// <summary>
        /// 插入联网控油数据
        /// </summary>
        public static bool InsertNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId, long executiveOrgID, string cardNo)
        {
            // Only the insert takes executiveOrgID and cardNo. The boolean it returns is the
            // service's own result, not computed here.
            var service = ServiceFactory.GetNetworkCtrlService(ctx);
            try
            {
                return service.InsertNetworkCtrl(ctx, billIds, netCtrlId, executiveOrgID, cardNo);
            }
            finally { ServiceFactory.CloseService(service); }
        }

        /// <summary>
        /// 删除联网控油数据
        /// </summary>
        public static bool DeleteNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId)
        {
            var service = ServiceFactory.GetNetworkCtrlService(ctx);
            try
            {
                // Delete takes the same bill-ID list and netCtrlId as the read and insert calls.
                return service.DeleteNetworkCtrl(ctx, billIds, netCtrlId);
            }
            finally { ServiceFactory.CloseService(service); }

        }


        #endregion
    }
}
