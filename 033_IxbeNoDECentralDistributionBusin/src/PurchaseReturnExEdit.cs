/*
 * Purchase-return edit plug-in that passes F7 selection to the base only for the supplier field,
 * and skips it there when FBusinessType is "ZB".
 */
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class PurchaseReturnExEdit : IxbeNo.SCM.Purchase.Business.PlugIn.PurchaseReturnEdit
    {
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Fields other than supplier never reach base.BeforeF7Select, so the base's F7
            // handling is not applied to them.
            switch (e.FieldKey.ToUpper())
            {
                //供应商
                case "FSUPPLIERID":
                    {
                        if (this.Model.GetValue("FBusinessType").ToString()== "ZB")
                        {
                            // This break leaves the switch before the base call; for any other
                            // business type the block ends and control falls to
                            // base.BeforeF7Select.
                            break;
                        }                        
                    }
                    base.BeforeF7Select(e);
                    break;             
                default:
                    break;
            }
        }
    }
}
