/*
 * Sends AccountTransInfo entries to an ITransactionFlowDownloadService obtained from
 * ServiceFactory and returns the resulting list, closing the service in a finally block.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.TALNOVEL.Contracts;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    [Description("交易流水下载服务Helper")]
    public class TransactionFlowDownloadServiceHelper
    {
        /// <summary>
        /// 下载流水数据
        /// </summary>
        public static List<AccountTransInfo> DownloadBillData(Kingdee.BOS.Context ctx, List<AccountTransInfo> accountTransDateList)
        {
            ITransactionFlowDownloadService serivce = ServiceFactory.GetService<ITransactionFlowDownloadService>(ctx);
            try
            {
                // The service's list is returned as is. Whether it is the input list or a new one
                // is decided by the service.
                return serivce.DownloadBillData(ctx, accountTransDateList);
            }
            finally
            {
                ServiceFactory.CloseService(serivce);
            }
        }
    }
}
