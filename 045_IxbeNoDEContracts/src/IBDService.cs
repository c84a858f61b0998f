/*
 * Remote contract for base-data lookups under a Context: operator and operator-group ids and
 * details, stock location use, and inventory initialisation for an organisation. Some members
 * carry [OperationContract] with a ServiceFault fault contract, and some carry neither.
 */
using Kingdee.BOS;
using Kingdee.BOS.Rpc;
using System.ServiceModel;
using System.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Contracts
{
    [ServiceContract]
    [RpcServiceError]
    public interface IBDService
    {
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        long GetOperatorGroupIDByID(Context ctx, long id);

        /// <summary>
        /// Overload that takes an extra type string and has no operation attributes.
        /// </summary>
        long GetOperatorGroupIDByID(Context ctx, long id, string type);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool StockIsOpenLocation(Context ctx, long stockId);

        /// <summary>
        /// The organisation id is a string here, while the other ids in this contract are long.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        bool IsInvInit(Context ctx, string fOrgID);

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DataTable GetOpertorDetail(Context ctx, string sType = "");

        long GetOperatorId(Context ctx, string sType = "");

        long GetOperatorGroupId(Context ctx, string sType = "");

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DataTable GetOpertorGroupDetail(Context ctx, string sType = "");

        [OperationContract]
        [FaultContract(typeof(ServiceFault))]
        DynamicObjectCollection GetOpertorByGroupID(Context ctx, string OperatorGroupType, string number);
    }
}
