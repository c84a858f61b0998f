/*
 * Service contract exposing the user-to-department map, the organizations of a given user ID, and
 * a yes/no IsDeptShop check for the context, with faults declared as ServiceFault.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Mobile.Contracts
{
	[RpcServiceError]
	[ServiceContract]
	public interface IUserDeptMapService
	{
		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObjectCollection GetUserDeptMap(Context ctx);

		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObjectCollection GetUserOrgs(Context ctx, long userId);

		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		bool IsDeptShop(Context ctx);
	}
}
