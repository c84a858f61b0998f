/*
 * Contract returning profit report rows for a context and a string-keyed filter, with faults
 * declared as ServiceFault.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Mobile.Contracts
{
	public interface IMobileProfitRptService
	{
		[FaultContract(typeof(ServiceFault))]
		[OperationContract]
		DynamicObjectCollection GetProfitRptInfo(Context ctx, Dictionary<string, string> filter);
	}
}
