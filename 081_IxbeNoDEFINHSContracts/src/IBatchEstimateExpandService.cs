/*
 * Declares a contract that returns price-list rows for a list of material IDs under a given
 * accounting system, organization and policy.
 */
using Kingdee.BOS;
using System.Collections.Generic;

namespace IxbeNo.DE.FIN.HS.Contracts
{
    public interface IBatchEstimateExpandService
    {
        Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetPriceFromPriceList(Context ctx, List<int> materialIds, long acctgSystemID, long acctgOrgID, long acctPolicyID);
    }
}
