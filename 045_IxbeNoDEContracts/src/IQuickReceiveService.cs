/*
 * Declares a WCF contract with three quick-receive operations that differ in how the target is
 * chosen: order ids, order ids plus a material, or a supplier plus a material. Each returns a
 * string.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IQuickReceiveService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string QuickReceiveByOrderNO(Context ctx, List<Int64> orderIdList);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string QuickReceiveByOrderNOAndMaterial(Context ctx, List<Int64> orderIdList, Int64 materialId);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        string QuickReceiveBySupplierAndMaterial(Context ctx, Int64 supplier, Int64 materialId);
    }
}
