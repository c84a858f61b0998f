/*
 * Declares a list plug-in with no members, so every list event keeps AbstractListPlugIn's
 * behaviour.
 */
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class PurchaseApplyList: AbstractListPlugIn
    {
    }
}
