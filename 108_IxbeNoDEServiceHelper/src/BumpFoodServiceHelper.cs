/*
 * Forwards CopyBump for the given id to an IBumpFoodService from ServiceFactory, returns the
 * service's string, and closes the instance in a finally block even if the call throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    public class BumpFoodServiceHelper
    {
        public static string CopyBump(Context ctx, long Id) {
            IBumpFoodService bumpService = ServiceFactory.GetService<IBumpFoodService>(ctx);
            try
            {
                return bumpService.CopyBump(ctx,Id);
            }
            finally
            {
                ServiceFactory.CloseService(bumpService);
            }
        }
    }
}
