/*
 * Subclass of the purchase-return edit plug-in whose only override hands F7 selection straight to
 * the base, so all behaviour stays the base class's.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class PurchaseReturnEditX : IxbeNo.SCM.Purchase.Business.PlugIn.PurchaseReturnEdit

    {


        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
        }
    }
}
