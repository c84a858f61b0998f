/*
 * Empty bill plug-in that adds nothing to the base class it derives from.
 */
namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class InStockEdit : IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn
    {
        
    }
}
