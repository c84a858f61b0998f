/*
 * Asks a ServiceFactory service for prices of the given material ids under one accounting system,
 * organization and policy, returning its collection as is.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS;
using IxbeNo.DE.Core.FIN;
using IxbeNo.DE.FIN.HS.Contracts;

namespace IxbeNo.DE.FIN.HS.ServiceHelper
{
    public class BatchEstimateExpandServiceHelper
    {
        public static DynamicObjectCollection GetPriceFromPriceList(Context ctx, List<Int32> materialIds, long acctgSystemID, long acctgOrgID, Int64 acctPolicyID)
        {
            IBatchEstimateExpandService service = ServiceFactory.GetService<IBatchEstimateExpandService>(ctx);
            try
            {
                return service.GetPriceFromPriceList(ctx, materialIds, acctgSystemID, acctgOrgID, acctPolicyID);
            }
            finally
            {
                // Sits in finally so the service is closed whether the call returns or throws.
                ServiceFactory.CloseService(service);
            }
        }
    }
}
