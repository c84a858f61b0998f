/*
 * After data binding, scans the refund source entries for a source type of CRM_SquareUpPinCard. If
 * one is found, it sets FPURPOSEID to 90000 on each row of the refund entry.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.FIN.Business.PlugIn
{
    [Description("收款退款单单据插件")]
    public class RecREFUNDEdit : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            var isSqfqPinReCard = false;
            var entrys =this.View.Model.DataObject["REFUNDBILLSRCENTRY"] as DynamicObjectCollection;
            // A single matching source row is enough, so the loop stops at the first match.
            foreach (DynamicObject entry in entrys)
            {
                if (entry["SOURCETYPE"].ToString() == "CRM_SquareUpPinCard")
                {
                    isSqfqPinReCard = true;
                    break;
                }
            }
            var receiveEntrys= this.View.Model.DataObject["REFUNDBILLENTRY"] as DynamicObjectCollection;
            if (isSqfqPinReCard)
            {
                // Writes by row index, so every row of REFUNDBILLENTRY gets the value, whatever
                // its own source.
                for (int i = 0; i < receiveEntrys.Count; i++)
                {
                    this.View.Model.SetValue("FPURPOSEID", 90000, i);
                }
            }

        }
    }

}
