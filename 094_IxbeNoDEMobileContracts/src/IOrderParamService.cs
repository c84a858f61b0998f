/*
 * Service contract for order parameters. It reads entry rows for organization IDs passed as one
 * string, and reads order accounts for a list of numeric organization IDs. It checks online
 * payment and saves; both of those operations take the same pair of base and pay entry
 * collections.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.ServiceModel;

namespace IxbeNo.DE.Mobile.Contracts
{
	[RpcServiceError]
	[ServiceContract]
	public interface IOrderParamService
	{
		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObjectCollection GetEntryData(Context ctx, string orgIds);

		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		bool HasCheckPayOnline(Context ctx, string orgIds, DynamicObjectCollection baseEntities, DynamicObjectCollection payEntities);

		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObjectCollection GetOrderAccount(Context ctx, List<long> orgIds);

		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		bool Save(Context ctx, DynamicObjectCollection baseEntities, DynamicObjectCollection payEntities);
	}
}
