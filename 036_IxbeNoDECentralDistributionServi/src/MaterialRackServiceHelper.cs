/*
 * Forwards PutOn and PutOff requests to IMaterialRackService, each request carrying a list of
 * material ids and a list of org ids. Each method obtains the service for the context and closes
 * it in a finally block, so the service is closed even when the call throws.
 */
using Kingdee.BOS;
using IxbeNo.DE.CentralDistribution.Contracts;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralDistribution.ServiceHelper
{
    public class MaterialRackServiceHelper
    {
        /// <summary>
        /// These ids are int, unlike the long material ids used by
        /// StockPlanServiceHelper.GetDownRackMaterial.
        /// </summary>
        public static void PutOn(Context ctx, List<int> materialIds, List<int> orgIds)
        {
            IMaterialRackService service = ServiceFactory.GetService<IMaterialRackService>(ctx);
            try
            {
                service.PutOn(ctx, materialIds, orgIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void PutOff(Context ctx, List<int> materialIds, List<int> orgIds)
        {
            IMaterialRackService service = ServiceFactory.GetService<IMaterialRackService>(ctx);
            try
            {
                service.PutOff(ctx, materialIds, orgIds);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
