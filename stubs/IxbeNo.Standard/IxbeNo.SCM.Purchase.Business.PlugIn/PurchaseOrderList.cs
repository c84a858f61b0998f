// Stand-in for the platform maker's standard modules: the purchase order list's plug-in;
// the product's subclass adds to it, the standard's own handling is not had here.
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.SCM.Purchase.Business.PlugIn
{
    public class PurchaseOrderList : AbstractListPlugIn
    {
    }
}
