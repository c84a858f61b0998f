/*
 * Declares a contract that takes a purchase hook JSON object and returns a JSON result.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.FIN.HS.Contracts
{
    public interface ICYHookService
    {
        JSONObject PurchaseHook(Context ctx, JSONObject hookObject);
    }
}
