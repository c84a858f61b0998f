/*
 * Fetches a DataTable from ICustomerCareService for the given metaObjectTypeID. The service is
 * opened from ServiceFactory for this single call and closed in finally, whether or not the call
 * throws.
 */
using Kingdee.BOS;
using System.Data;
using IxbeNo.DE.CRM.Contracts;

namespace IxbeNo.DE.CRM.ServiceHelper
{
    public class CustomerCareServiceHelper
    {
        public static DataTable GetMemorialGuest(Context ctx, string metaObjectTypeID)
        {
            ICustomerCareService svr = ServiceFactory.GetService<ICustomerCareService>(ctx);
            try
            {
                return svr.GetMemorialGuest(ctx, metaObjectTypeID);
            }
            finally
            {
                ServiceFactory.CloseService(svr);
            }
        }
    }
}
