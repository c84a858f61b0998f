using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AdjustPriceList
{
}
