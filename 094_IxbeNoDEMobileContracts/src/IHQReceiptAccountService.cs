using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Mobile.Contracts
{
	[RpcServiceError]
	[ServiceContract]
	public interface IHQReceiptAccountService
	{
		/// <summary>
		/// Returns organizations sharing the given settle type; faults reach callers as ServiceFault.
		/// </summary>
		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObjectCollection GetSamePayWayOrg(Context ctx, int settleTypeId);
	}
}
