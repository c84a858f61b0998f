/*
 * After a save on a purchase order, production order or sales outbound form, passes the saved
 * bill's primary key and the form id to DistributionSumServiceHelper.WriteBack. Saves on any other
 * form do nothing.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public class AskGoodsSumWriteBack : AbstractBillPlugIn
    {
        public override void AfterSave(Kingdee.BOS.Core.Bill.PlugIn.Args.AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            // The form id doubles as the bill type string handed to WriteBack.
            if (base.View.OpenParameter.FormId == "PUR_PurchaseOrder")
            {
                string billType = "PUR_PurchaseOrder";
                WriteBack(billType);
                return;
            }
            if (base.View.OpenParameter.FormId == "PRD_MO")
            {
                string billType = "PRD_MO";
                WriteBack(billType);
                return;
            }
            if (base.View.OpenParameter.FormId == "SAL_OUTSTOCK")
            {
                string billType = "SAL_OUTSTOCK";
                WriteBack(billType);
                return;
            }
        }

        private void WriteBack(string sBillType)
        {
            // This runs after the save, so GetPKValue reads the key of the bill just stored.
            string sBillID = base.View.Model.GetPKValue().ToString();
            DistributionSumServiceHelper.WriteBack(base.Context, sBillID, sBillType);
        }
    }
}
