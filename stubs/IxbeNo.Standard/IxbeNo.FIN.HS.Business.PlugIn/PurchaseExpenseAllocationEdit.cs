// Stand-in for the platform maker's standard modules: the purchase expense allocation bill's plug-in;
// the standard allocates expenses to purchase receipts (STK_InStock) alone.
using System;
using Kingdee.BOS.Core.Bill.PlugIn;

namespace IxbeNo.FIN.HS.Business.PlugIn
{
    public class PurchaseExpenseAllocationEdit : AbstractBillPlugIn
    {
        /// <summary>Whether a bill of this form may be a source of the allocation.</summary>
        public virtual bool CheckBillFormDirection(string billForm)
        {
            return string.Equals(billForm, "STK_InStock", StringComparison.OrdinalIgnoreCase);
        }
    }
}
