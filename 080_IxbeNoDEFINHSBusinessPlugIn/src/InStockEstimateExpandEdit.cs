/*
 * Form plug-in that imports unit prices into the entry rows of the K48012eae collection from one
 * of two sources, picked by the FSelectedBillForm value. The two toolbar buttons are turned off
 * after binding and are turned back on in DataChanged only when the selection matches their bill
 * form. A click checks the selection again before importing. Both import paths get a DataTable
 * with FSEQ and FCOSTPRICE columns from FoodCostHSServiceHelper, write each price into FPrice of
 * the matching row, and report how many rows changed.
 */
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.FIN.Core;

namespace IxbeNo.DE.FIN.HS.Business.PlugIn
{
    public class InStockEstimateExpandEdit : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //禁用本地工具栏表格
            this.View.GetMainBarItem("tbReceipt").Enabled = false;
            this.View.GetMainBarItem("tbDRB").Enabled = false;
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The bill form is checked again here, so a click on a button whose bill form is not
            // selected imports nothing.
            if (e.BarItemKey == "tbReceipt")
            {
                if (!IsAllotReceipt())
                {
                    return;
                }
                ImportReceiptPrice();
            }
            if (e.BarItemKey == "tbDRB")
            {
                if (!IsDRB())
                {
                    return;
                }
                ImportDRBPrice();
            }
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The field key is compared without regard to case, but IsDRB and IsAllotReceipt
            // compare the value case-sensitively.
            if (e.Field.Key.Equals("FSelectedBillForm", StringComparison.OrdinalIgnoreCase))
            {
                this.View.GetMainBarItem("tbReceipt").Enabled = IsAllotReceipt();
                this.View.GetMainBarItem("tbDRB").Enabled = IsDRB();
            }
        }

        private bool IsDRB()
        {
            // A null value counts as not selected, so the field is read twice: once for the null
            // test and once for the string compare.
            return (this.View.Model.GetValue("FSelectedBillForm") != null) &&
                this.View.Model.GetValue("FSelectedBillForm").ToString() == "DE_SCMS_DRB";
        }
        private bool IsAllotReceipt()
        {
            return (this.View.Model.GetValue("FSelectedBillForm") != null) &&
                this.View.Model.GetValue("FSelectedBillForm").ToString() == "DE_SCMS_ALLOTRECEIPT";
        }
        /// <summary>签收单 引入单价</summary>
        private void ImportReceiptPrice()
        {
            var dtSourcePrice = new System.Data.DataTable();
            int updatedRows = 0;
            var org = (Kingdee.BOS.Orm.DataEntity.DynamicObject)this.View.Model.GetValue("FACCTGORGID");
            // Reads the FRGCDCostSrc system parameter for the accounting org, with "A" as the
            // default; this expects FACCTGORGID to hold an org with an Id.
            var fRGCDCostSrc = CommonServiceHelper.GetSystemProfile(Context, long.Parse(org["Id"].ToString()),
                "HS_SystemParameter", "FRGCDCostSrc", "A");
            bool isDistinct = true; //是否去重
            // "A", "B" and "C" each pick a different helper query. Any other value leaves the
            // table empty, so no row changes and no message is shown.
            if (fRGCDCostSrc.ToString() == "A")
            {
                var entryList = this.View.Model.DataObject["K48012eae"] as Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection;
                dtSourcePrice = IxbeNo.DE.FIN.HS.ServiceHelper.FoodCostHSServiceHelper.GetAllotreceiptPrice(Context, entryList, isDistinct);
            }
            else if (fRGCDCostSrc.ToString() == "B")
            {
                var entryList = this.View.Model.DataObject["K48012eae"] as Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection;
                dtSourcePrice = IxbeNo.DE.FIN.HS.ServiceHelper.FoodCostHSServiceHelper.GetPriceAndAmount(Context, entryList, isDistinct);
            }
            else if (fRGCDCostSrc.ToString() == "C")
            {
                var entryList = this.View.Model.DataObject["K48012eae"] as Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection;
                dtSourcePrice = IxbeNo.DE.FIN.HS.ServiceHelper.FoodCostHSServiceHelper.GetCostPriceAndAmount(Context, entryList, isDistinct);
            }


            if (dtSourcePrice != null)
            {
                foreach (System.Data.DataRow row in dtSourcePrice.Rows)
                {
                    // FSEQ is 1-based and the model row index is 0-based, so FSEQ 3 maps to row 2.
                    // Rows with zero base quantity are skipped and are not counted.
                    if (this.View.Model.GetValue<decimal>("FBASEQTY", Convert.ToInt32(row["FSEQ"]) - 1, 0m) == 0)//数量=0的分录，不刷新单价
                    {
                        continue;
                    }
                    // A DBNull cost price is written as 0, not skipped.
                    this.View.Model.SetValue("FPrice", row["FCOSTPRICE"] == DBNull.Value ? 0 : row["FCOSTPRICE"], Convert.ToInt32(row["FSEQ"]) - 1);
                    // Runs the field update service for that row after the value is set.
                    this.View.InvokeFieldUpdateService("FPrice", Convert.ToInt32(row["FSEQ"]) - 1);
                    updatedRows++;
                }
            }
            // The message only appears when at least one row changed, so an import that finds
            // nothing stays silent.
            if (updatedRows > 0)
            {
                this.View.ShowMessage(string.Format("引入单价成功{0}条!", updatedRows));
            }
        }
        /// <summary>引入发料单单价</summary>
        private void ImportDRBPrice()
        {
            var dtSourcePrice = new System.Data.DataTable();
            int updatedRows = 0;
            bool isDistinct = true; //是否去重
            var entryList = this.View.Model.DataObject["K48012eae"] as Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection;
            // Unlike the receipt path, this path reads no system parameter and always uses
            // GetSCMSPrice.
            dtSourcePrice = IxbeNo.DE.FIN.HS.ServiceHelper.FoodCostHSServiceHelper.GetSCMSPrice(Context, entryList, isDistinct);
            if (dtSourcePrice != null)
            {
                foreach (System.Data.DataRow row in dtSourcePrice.Rows)
                {
                    if (this.View.Model.GetValue<decimal>("FBASEQTY", Convert.ToInt32(row["FSEQ"]) - 1, 0m) == 0)//数量=0的分录，不刷新单价
                    {
                        continue;
                    }
                    this.View.Model.SetValue("FPrice", row["FCOSTPRICE"] == DBNull.Value ? 0 : row["FCOSTPRICE"], Convert.ToInt32(row["FSEQ"]) - 1);
                    this.View.InvokeFieldUpdateService("FPrice", Convert.ToInt32(row["FSEQ"]) - 1);
                    updatedRows++;
                }
            }
            if (updatedRows > 0)
            {
                this.View.ShowMessage(string.Format("引入单价成功{0}条!", updatedRows));
            }
        }
    }
}
