/*
 * Forwards a permission check for a request type and id to ICyPermitListService, closing the
 * service afterwards.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.ServiceHelper
{
    public class CyPermitListServiceHelper
    {
        public static bool isPermitted(Context ctx, string reqType, string id, ref string message)
        {
            ICyPermitListService service = ServiceFactory.GetService<ICyPermitListService>(ctx);
            try
            {
                // message is passed by ref, so the caller's variable holds whatever text the
                // service leaves in it, alongside the boolean result.
                return service.isPermitted(ctx, reqType, id, ref message);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
