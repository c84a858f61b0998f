// Stand-in for the platform maker's standard modules: the purchase return bill's plug-in, the base
// the product's own return bill plug-ins extend; it adds nothing to the bill's events here.
using System;
using Kingdee.BOS.Core.Bill.PlugIn;

namespace IxbeNo.SCM.Purchase.Business.PlugIn
{
    [Serializable]
    public class PurchaseReturnEdit : AbstractBillPlugIn
    {
    }
}
