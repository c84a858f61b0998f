/*
 * Passes a ContactInfo to IDeviceLicenseService.Process, returns its ResponseInfo and closes the
 * service in a finally block. The alias makes ServiceFactory name the TALNOVEL contracts type even
 * though IxbeNo.DE.Contracts is also imported.
 */
using IxbeNo.DE.Contracts;
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class DeviceLicenseServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            var service = ServiceFactory.GetService<IDeviceLicenseService>(ctx);
            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
