// Stand-in for the platform maker's standard modules: the stock on hand summary list's plug-in;
// the product's subclass adds to it, the standard's own handling is not had here.
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.SCM.Stock.Business.PlugIn
{
    public class InvSumQueryList : AbstractListPlugIn
    {
    }
}
