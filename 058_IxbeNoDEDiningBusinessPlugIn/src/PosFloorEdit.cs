/*
 * Registers a bill plug-in for floor maintenance that adds no behavior of its own.
 */
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
     [Description("楼层维护插件")]
    public class PosFloorEdit : Kingdee.BOS.Core.Bill.PlugIn.AbstractBillPlugIn
    {
    }
}
