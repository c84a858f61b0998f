using Kingdee.BOS.Orm.DataEntity;
using System.ServiceModel;
using Kingdee.BOS.Rpc;
using Kingdee.BOS;

namespace IxbeNo.DE.Mobile.Contracts
{
	[RpcServiceError]
	[ServiceContract]
	public interface IRechargeBillService
	{
		/// <summary>
		/// Overload without a pay type; the other overload narrows results by settleTypeid.
		/// </summary>
		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObjectCollection GetHQReceiptAccount(Context ctx, long orgId);

		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObjectCollection GetHQReceiptAccount(Context ctx, long orgId, int settleTypeid);

		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObject GetStoreAcctSetting(Context ctx, long orgId, string acctType);
	}
}
