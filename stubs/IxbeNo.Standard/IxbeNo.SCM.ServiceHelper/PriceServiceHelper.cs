// Stand-in for the platform maker's standard modules: the purchase module's price helper; it asks the
// price service (IxbeNo.SCM.App.Core.PriceService, through the supply chain's service factory).
using System.Collections.Generic;
using Kingdee.BOS;
using IxbeNo.Core.SCM.Args;
using IxbeNo.SCM.Contracts;

namespace IxbeNo.SCM.ServiceHelper
{
    public static class PriceServiceHelper
    {
        public static List<PurPriceResult> GetNewPurchasePriceFromPriceList(Context ctx, PurPriceArgsPackage package)
        {
            return ServiceFactory.GetPriceService(ctx).GetNewPurchasePriceFromPriceList(ctx, package);
        }
    }
}
