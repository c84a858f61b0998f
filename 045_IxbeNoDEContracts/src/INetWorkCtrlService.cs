/*
 * Declares a WCF contract of three operations keyed by a list of bill ids plus a network-control
 * id. Get returns a list of strings. Insert also takes an executive org id and a card number, and
 * both insert and delete return a Boolean.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface INetWorkCtrlService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        List<string> GetNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean InsertNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId, Int64 executiveOrgID, string cardNo);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        Boolean DeleteNetworkCtrl(Context ctx, List<string> billIds, string netCtrlId);
    }
}
