/*
 * Hands both conversion events to the shared ConvertService. Row selection is handled with the
 * settlement entity key and its table name, and the after-link work uses the same routine as
 * RevenueFin2OtherRec.
 */
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using IxbeNo.DE.Common;
using System.ComponentModel;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    [Description("营收与财务对账单下推其他应收单时调用")]
    public class POSRevenueBillToOtherReceivableBill : AbstractConvertPlugIn
    {
        /// <summary>
        /// 转换时选中分录行前
        /// </summary>
        /// <param name="e"></param>
        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            ConvertService service = new ConvertService();
            // The entity key and table name tell the service which source rows the selection
            // applies to.
            service.ToOtherRecSelectedRow(Context, "FEntitySettle", "T_CRM_ADVANCEBILL", e);
        }

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            ConvertService service = new ConvertService();
            service.ToOtherRecAfterLink(Context, e);
        }
    }
}
