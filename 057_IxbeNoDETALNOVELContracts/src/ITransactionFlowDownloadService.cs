using System.Collections.Generic;
using System.ServiceModel;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using Kingdee.BOS.Rpc;
using Kingdee.BOS;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    /// <summary>
    /// 交易流水下载 接口
    /// </summary>
    [ServiceContract]
    [RpcServiceError]
    public interface ITransactionFlowDownloadService
    {
        /// <summary>
        /// 下载 流水交易 流水信息
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<AccountTransInfo> DownloadBillData(Context ctx, List<AccountTransInfo> accountTransDateList);
    }
}
