/*
 * Declares put-on and put-off calls taking the same int lists of material and org ids.
 */
using System.Collections.Generic;
using Kingdee.BOS;

namespace IxbeNo.DE.CentralDistribution.Contracts
{
    public interface IMaterialRackService
    {
        void PutOn(Context ctx, List<int> materialIds, List<int> orgIds);
        void PutOff(Context ctx, List<int> materialIds, List<int> orgIds);
    }
}
