/*
 * Declares a conversion plug-in that adds no members and takes all its behaviour from
 * AbstractDECommonConvert.
 */
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using IxbeNo.DE.App.CRM.ServicePlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    [Description("POS销售单下推简单生产领料单，单据转换插件")]
    public class POSSalesBillToSPPickMtrl : AbstractDECommonConvert
    {
    }
}
