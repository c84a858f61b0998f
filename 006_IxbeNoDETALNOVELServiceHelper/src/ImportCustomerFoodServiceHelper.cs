/*
 * Relays customer food import and POS bill amount updates to IImportCustomerFoodService. Each
 * method gets the service per call and closes it in a finally block, whether it returns or throws.
 */
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class ImportCustomerFoodServiceHelper
    {
        public static bool ImportCustomerFood(Context ctx)
        {
            var service = ServiceFactory.GetService<IImportCustomerFoodService>(ctx);
            try
            {
                // Only the Context is passed, so any input the import uses comes from the service
                // side; its bool is returned unchanged.
                return service.ImportCustomerFood(ctx);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 更新POS账单-应有金额
        /// </summary>
        public static bool UpdatePOSSalesBillData(Context ctx, long FID)
        {
            var service = ServiceFactory.GetService<IImportCustomerFoodService>(ctx);
            try
            {
                // The single bill id FID is the only input besides the Context.
                return service.UpdatePOSSalesBillData(ctx, FID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
