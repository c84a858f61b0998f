/*
 * Empty abstract base for bill plug-ins, adding nothing to AbstractBillPlugIn.
 */
using Kingdee.BOS.Core.Bill.PlugIn;

namespace IxbeNo.DE.Core.PlugIn
{
    public abstract class DEAbstractBillPlugIn : AbstractBillPlugIn
    {
    }
}
