/*
 * Fills the suggested and actual supplier on a purchase request line with the default supplier for
 * its material and purchase organization. The lookup runs again whenever either field changes on
 * that row.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("采购申请单-默认供应商设置")]
    public class PurchaseApplyEditForSupplier : AbstractBillPlugIn
    {
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FMATERIALID":
                case "FPURCHASEORGID":
                    GetSupplier(e.Row);
                    break;
            }
        }

        private void GetSupplier(int rowIndex)
        {
            // Nothing is looked up until both the material and the purchase organization are
            // filled. Clearing either one leaves the current suppliers as they are.
            if (this.View.Model.GetValue("FMaterialID", rowIndex) != null && this.View.Model.GetValue("FPurchaseOrgId", rowIndex) != null)
            {
                // The material is identified by its "msterid" value rather than its "Id". The
                // arrival date is read without a row index and passed to the lookup as a string.
                int materialID = Convert.ToInt32((this.View.Model.GetValue("FMaterialId", rowIndex) as DynamicObject)["msterid"]);
                int purchaseOrgId = Convert.ToInt32((this.View.Model.GetValue("FPurchaseOrgId", rowIndex) as DynamicObject)["Id"]);
                string date = Convert.ToString(this.View.Model.GetValue("FArrivalDate"));
                var dtDefPriceList = DEPurchaseServiceHelper.GetDefaultSupplier(this.View.Context, materialID, purchaseOrgId, date);
                if (dtDefPriceList.Count > 0)
                {
                    // Both supplier fields are written on every row returned, so when several rows
                    // come back, the last one is the value that stays.
                    foreach (var item in dtDefPriceList)
                    {
                        this.View.Model.SetValue("FSuggestSupplierId", item["FSUPPLIERID"], rowIndex);
                        this.View.Model.SetValue("FSupplierId", item["FSUPPLIERID"], rowIndex);
                    }
                }
                else
                {
                    // When no default exists, both suppliers are set to 0, which clears any
                    // supplier left from an earlier material or organization.
                    this.View.Model.SetValue("FSuggestSupplierId", 0, rowIndex);
                    this.View.Model.SetValue("FSupplierId", 0, rowIndex);
                }
            }
        }
    }
}
