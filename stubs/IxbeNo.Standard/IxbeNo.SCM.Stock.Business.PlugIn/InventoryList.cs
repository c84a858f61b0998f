// Stand-in for the platform maker's standard modules: the stock on hand list's plug-in (STK_Inventory);
// the product's subclass adds to it, the standard's own handling is not had here.
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.SCM.Stock.Business.PlugIn
{
    public class InventoryList : AbstractListPlugIn
    {
    }
}
