/*
 * Declares syncing selected list rows to a URL with a token, reporting success and a message.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using System;

namespace IxbeNo.DE.CRM.Contracts
{
    public interface ISchemeCalendarService
    {
        bool SyncToO2O(Context ctx, ListSelectedRowCollection selectRowCollection, String url, String accessToken, out String message);
    }
}
