/*
 * Declares one sync of selected list rows to a URL with a token, returning bool plus an out
 * message.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IPOSRoomService
    {
        bool SyncToO2O(Context ctx, ListSelectedRowCollection selectRowCollection, string url, string accessToken, out string message);

    }
}
