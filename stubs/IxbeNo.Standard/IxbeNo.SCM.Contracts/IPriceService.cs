// Stand-in for the platform maker's standard modules: the purchase module's price service.
using System.Collections.Generic;
using Kingdee.BOS;
using IxbeNo.Core.SCM.Args;

namespace IxbeNo.SCM.Contracts
{
    public interface IPriceService
    {
        /// <summary>Each row's price from the purchase price lists (see PriceService); rows without one
        /// get no result.</summary>
        List<PurPriceResult> GetNewPurchasePriceFromPriceList(Context ctx, PurPriceArgsPackage package);

        /// <summary>Each row's price from the first of the named price lists that has one (see PriceService).</summary>
        List<PriceResult> GetPurPriceArray(Context ctx, PriceArgs args);

        /// <summary>Each row's discount from the discount list; rows it has no line for get no result.</summary>
        List<DiscountResult> GetPurDiscountArray(Context ctx, DiscountArgs args);
    }
}
