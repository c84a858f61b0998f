/*
 * Passes selected list rows, a URL and an access token to ISchemeCalendarService, opening the
 * service per call and closing it in finally.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.CRM.Contracts;

namespace IxbeNo.DE.CRM.ServiceHelper
{
    public class SchemeCalendarServiceHelper
    {
        public static bool SyncToO2O(Context ctx, ListSelectedRowCollection selectRowCollection, string url, string accessToken, out string message)
        {
            ISchemeCalendarService svr = ServiceFactory.GetService<ISchemeCalendarService>(ctx);
            try
            {
                // The out message is set by the service; if the call throws, no message reaches
                // the caller.
                return svr.SyncToO2O(ctx,selectRowCollection,url,accessToken,out message);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }
    }
}
