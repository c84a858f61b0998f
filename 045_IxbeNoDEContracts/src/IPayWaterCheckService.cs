/*
 * Declares a WCF contract with two operations. GetPosBillData reads POS bill rows for an org, a
 * time range and a pay-method string. addPoCytzBill builds bill objects from POS entry rows and
 * jyls entry rows.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System;
using System.ServiceModel;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceErrorAttribute]
    public interface IPayWaterCheckService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetPosBillData(Context ctx, DateTime StartTime, DateTime EndTime, string orgid, string fPayMethodStr);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObject[] addPoCytzBill(Context ctx, DynamicObjectCollection posEntryRows, DynamicObjectCollection jylsEntryRows);

    }
}
