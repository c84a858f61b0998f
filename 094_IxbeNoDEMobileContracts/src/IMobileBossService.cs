/*
 * Contract returning boss report rows for a context and a string-keyed filter; ServiceFactory maps
 * it to MobileBossService in Core.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Rpc;
using System.Collections.Generic;
using System.ServiceModel;

namespace IxbeNo.DE.Mobile.Contracts
{
    public interface IMobileBossService
    {
        [FaultContract(typeof(ServiceFault))]
        [OperationContract]
        DynamicObjectCollection GetBossRptInfo(Context ctx, Dictionary<string, string> filter);
    }
}
