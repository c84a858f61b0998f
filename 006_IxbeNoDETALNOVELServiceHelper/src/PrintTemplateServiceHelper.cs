/*
 * Relays print template saving and ContactInfo processing to IPrintTemplateService. The class is
 * static, so it has no instances or fields. Each method gets the service for the Context, returns
 * its response and closes it in a finally block. The alias picks the TALNOVEL ServiceFactory over
 * the other imported namespace.
 */
using IxbeNo.DE.Contracts;
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public static class PrintTemplateServiceHelper
    {
        public static ResponseInfoV2 SavePrintTemplate(Context ctx, Dictionary<string, byte[]> files, NameValueCollection form)
        {
            var service = ServiceFactory.GetService<IPrintTemplateService>(ctx);
            try
            {
                // files maps string keys to raw byte arrays and form carries name value pairs, and
                // both go to the service unchanged.
                return service.SavePrintTemplate(ctx, files, form);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            var service = ServiceFactory.GetService<IPrintTemplateService>(ctx);
            try
            {
                // Returns the older ResponseInfo type, while SavePrintTemplate returns
                // ResponseInfoV2.
                return service.Process(ctx, contact);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

    }
}
