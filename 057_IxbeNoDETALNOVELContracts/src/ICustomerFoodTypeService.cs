/*
 * Declares two pushes of selected integer IDs to a URL with an access token, each returning bool.
 */
using Kingdee.BOS;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface ICustomerFoodTypeService
    {
        bool PostToO2O(Context ctx, int[] selectIds, string url, string accessToken);

        bool PostToDown(Context ctx, int[] selectIds, string url, string accessToken);
    }
}
