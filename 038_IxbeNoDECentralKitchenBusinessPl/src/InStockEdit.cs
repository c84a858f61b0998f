/*
 * Bill edit plug-in that adds no behaviour to AbstractBillPlugIn.
 */
using Kingdee.BOS.Core.Bill.PlugIn;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    public class InStockEdit:AbstractBillPlugIn
    {
    }
}
