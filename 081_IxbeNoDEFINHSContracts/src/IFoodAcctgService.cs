/*
 * Declares a food accounting contract with two operations: a wizard-run food cost calculation, and
 * a lookup of the current accounting ID for the given parameters.
 */
using Kingdee.BOS;
using IxbeNo.DE.Core.FIN;

namespace IxbeNo.DE.FIN.HS.Contracts
{
    public interface IFoodAcctgService
    {
        void WizardCalFoodCost(Context context, FoodAcctgParameters acctgParameters);

        int GetCurrentAcctgId(Context ctx, FoodAcctgParameters acctgParameters);
    }
}
