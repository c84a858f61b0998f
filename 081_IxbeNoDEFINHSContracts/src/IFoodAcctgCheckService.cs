/*
 * Declares a check contract that takes food accounting parameters and a list of check results
 * owned by the caller, and returns nothing.
 */
using Kingdee.BOS;
using IxbeNo.DE.Common.BusinessEntity.FIN;
using IxbeNo.DE.Core.FIN;
using System.Collections.Generic;

namespace IxbeNo.DE.FIN.HS.Contracts
{
    public interface IFoodAcctgCheckService
    {
        void ExecuteCheck(Context ctx, FoodAcctgParameters acctgParameters, List<FoodAcctgCheckResult> checkResults);
    }
}
