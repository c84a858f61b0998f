/*
 * List plug-in for consumption discount schemes; it gates the forbid toolbar action.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("消费优惠方案列表插件")]
    public class CRMConsPrefSchemeList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":
                    {
                        // A true result from ValidateSchemaInList, checked against this table and
                        // scheme field, cancels the forbid click.
                        e.Cancel = this.ValidateSchemaInList("T_CRM_ConsPrefScheme", "FCONSUMESCHEME", "消费优惠方案");
                        break;
                    }
            }
        }
    }
}
