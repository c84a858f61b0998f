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

        /// <summary>The same lookup for a bill made by conversion (a package without a head price list
        /// takes the lists of each row's supplier).</summary>
        public static List<PurPriceResult> GetNewPurchasePriceForBillConvert(Context ctx, PurPriceArgsPackage package)
        {
            return ServiceFactory.GetPriceService(ctx).GetNewPurchasePriceFromPriceList(ctx, package);
        }
    }
}
