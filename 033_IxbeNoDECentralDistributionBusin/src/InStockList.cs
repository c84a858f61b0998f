/*
 * Empty list plug-in that adds no behaviour to AbstractListPlugIn.
 */
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class InStockList : AbstractListPlugIn
    {
        
    }
}
