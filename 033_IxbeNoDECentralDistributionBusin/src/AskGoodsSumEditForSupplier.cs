/*
 * Fills each request-summary entry row with a default supplier and purchase price list.
 * DataChanged reacts to edits of the application org, material or arrival date by refreshing just
 * that row. AfterBindData refreshes every row once when a new bill is opened from a source other
 * than the default. Both routes go through GetSupplier to setPurPricelistValue. That method asks
 * DEPurchaseServiceHelper.GetDefaultSupplier about the row's material, org and date, then writes
 * the result back or zeroes both fields when nothing is found.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("要货申请汇总客户端插件-获取供应商")]
    public class AskGoodsSumEditForSupplier : AbstractBillPlugIn
    {
        /// <summary>
        /// 值改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Keys are upper-cased before matching, so the case labels must stay written in upper
            // case.
            switch (e.Field.Key.ToUpper())
            {
                case "FAPPLICATIONORGID":
                case "FMATERIALID":
                case "FARRIVALDATE":
                    // e.Row is the edited row, so only that row is looked up again.
                    GetSupplier(e.Row);
                    break;
                default:
                    break;
            }
            base.DataChanged(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // Both conditions must hold: the bill is new and its CreateFrom differs from Default.
            // Only then is every entry row filled.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW &&
                View.OpenParameter.CreateFrom != CreateFrom.Default)
            {
                GetSupplier();
            }
        }

        private void GetSupplier(int rowIndex = -1)
        {
            // -1 is the default and means every row of FEntity; any other value is treated as one
            // row index.
            if (rowIndex == -1)
            {
                DynamicObjectCollection objs = this.View.Model.DataObject["FEntity"] as DynamicObjectCollection;
                foreach (DynamicObject entryRow in objs)
                {
                    // Seq is 1-based while model row indexes start at 0, so Seq 3 gives row index
                    // 2.
                    rowIndex = Convert.ToInt32(entryRow["Seq"]) - 1;
                    setPurPricelistValue(rowIndex);
                }
            }
            else
            {
                setPurPricelistValue(rowIndex);
            }
        }

        private void setPurPricelistValue(int rowIndex)
        {
            int productId = 0;
            int al_appid = 0;

            // Both material and org must be set; if either is empty, the row's supplier and price
            // list are left as they are.
            if (View.Model.GetValue("FMaterialId", rowIndex) != null && View.Model.GetValue("FApplicationOrgId", rowIndex) != null)
            {
                // The product id comes from the material's msterid property, while the org uses
                // its Id.
                productId = Convert.ToInt32(((DynamicObject)(View.Model.GetValue("FMaterialId", rowIndex)))["msterid"]);
                al_appid = Convert.ToInt32(((DynamicObject)(View.Model.GetValue("FApplicationOrgId", rowIndex)))["Id"]);
                // The arrival date is sent in its string form; an empty date is sent as an empty string.
                string arrivalDate = Convert.ToString(View.Model.GetValue("FArrivalDate", rowIndex));
                DynamicObjectCollection objs = DEPurchaseServiceHelper.GetDefaultSupplier(this.View.Context, productId, al_appid, arrivalDate);
                if (objs.Count > 0)
                {
                    // Each returned row overwrites the same two fields, so when the service
                    // returns several rows the last one wins. Each pass also refreshes both fields
                    // and runs their field update services so that linked fields follow.
                    foreach (DynamicObject supplierRow in objs)
                    {
                        //供应商
                        View.Model.SetValue("FSupplierId", supplierRow["FSUPPLIERID"], rowIndex);
                        //价目表
                        View.Model.SetValue("FPurPriceList", supplierRow["FID"], rowIndex);

                        //刷新供应商界面
                        View.UpdateView("FSupplierId", rowIndex);
                        //刷新价目表界面
                        View.UpdateView("FPurPriceList", rowIndex);

                        //联动供应商
                        View.InvokeFieldUpdateService("FSupplierId", rowIndex);
                        //联动价目表
                        View.InvokeFieldUpdateService("FPurPriceList", rowIndex);
                    }
                }
                else
                {
                    //供应商
                    View.Model.SetValue("FSupplierId", 0, rowIndex);
                    //价目表
                    View.Model.SetValue("FPurPriceList", 0, rowIndex);
                }
            }
        }
    }
}
