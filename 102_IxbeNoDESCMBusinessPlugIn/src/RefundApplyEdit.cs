/*
 * Enforces edit rules on a refund application bill and keeps its payment rows in step with its
 * detail rows. A change to a detail row's quantity, or the deletion of a detail row, becomes an
 * amount change. That amount uses tax-inclusive or tax-exclusive values according to
 * FIsIncludedTax. The row's first link record supplies the source bill id, and SubPaymentAmount or
 * AddPaymentAmount spread the change over the PaymentEntity rows that carry the same SrcBillId.
 * Saving first drops detail rows whose Qty is zero or less, and it is cancelled when no rows
 * remain.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 退款申请单插件
    /// </summary>
    [Description("退款申请单插件")]
    public class RefundApplyEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// keyEntity is the entry key for the view and model entry APIs, and ormEntity is the same
        /// entry's property name on the data object. DeleteNullRows reads rows through one and
        /// deletes through the other, so the two must name the same entry.
        /// </summary>
        private string keyEntity = "FEntity";
        private string ormEntity = "Entry";

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);

            switch (e.Key.ToUpper())
            {
                case "FQTY":
                    // FRefundAppQty is read without a row index. An FQty above it is rejected, and
                    // cancelling the update keeps the field's previous value.
                    var applyQty = Convert.ToDecimal(this.Model.GetValue("FRefundAppQty"));
                    if (Convert.ToDecimal(e.Value) > applyQty)
                    {
                        e.Cancel = true;
                        this.View.ShowNotificationMessage("退款数量不可大于退款申请数量！");
                    }
                    break;
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FPRICEUNITQTY":
                    //金额=（新退款数量-旧退款数量）*单价
                    var isIncludedTax = Convert.ToBoolean(this.Model.GetValue("FIsIncludedTax"));
                    // Example: with price 10, a quantity going from 5 to 3 gives deltaQty -2 and
                    // changeAmount -20, which is taken off the payment rows. Going from 3 to 5
                    // gives +20, which is added.
                    var price = isIncludedTax ? Convert.ToDecimal(this.Model.GetValue("FTaxPrice", e.Row)) : Convert.ToDecimal(this.Model.GetValue("FPrice", e.Row));
                    var deltaQty = Convert.ToDecimal(e.NewValue) - Convert.ToDecimal(e.OldValue);
                    var changeAmount = deltaQty * price;
                    // A zero change, including one caused by a zero price, leaves the payment rows
                    // untouched and skips the link lookup.
                    if (changeAmount == 0M)
                        return;

                    var srcId = this.GetSrcId(e.Row);
                    if (changeAmount < 0M)
                        this.SubPaymentAmount(srcId, changeAmount);
                    else
                        this.AddPaymentAmount(srcId, changeAmount);

                    // The payment amounts are written straight into the data objects, so the
                    // payment grid is refreshed here.
                    this.View.UpdateView("FPaymentEntity");
                    break;
            }
        }

        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDELETEENTRY":
                    // The row taken as deleted is the entry's current row. A row without a
                    // material is skipped.
                    var rowIndex = this.View.Model.GetEntryCurrentRowIndex(keyEntity);
                    var materialId = this.Model.GetValue("FMaterialId", rowIndex);
                    if (materialId == null)
                        return;

                    var entryRow = (this.Model.DataObject[ormEntity] as DynamicObjectCollection)[rowIndex];
                    var linkRows = entryRow["FEntity_Link"] as DynamicObjectCollection;
                    var srcId = linkRows.Select(p => p.GetDynamicValue("SBillId", 0L)).First();
                    var isIncludedTax = Convert.ToBoolean(this.Model.GetValue("FIsIncludedTax"));
                    // The whole row amount is released: TotalAmount with tax or Amount without. It
                    // is negated because SubPaymentAmount expects a negative value.
                    var deletedAmount = isIncludedTax ? entryRow.GetDynamicValue("TotalAmount", 0M) : entryRow.GetDynamicValue("Amount", 0M);

                    SubPaymentAmount(srcId, -deletedAmount);
                    this.View.UpdateView("FPaymentEntity");
                    break;
                default:
                    break;
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            // Empty rows are removed before the count check, so a bill holding only such rows
            // cannot be saved.
            DeleteNullRows(keyEntity, ormEntity, "Qty");

            var dataRows = (DynamicObjectCollection)this.View.Model.DataObject[ormEntity];
            if (dataRows.Count == 0)
            {
                e.Cancel = true;
                this.View.ShowErrMessage("明细信息不可为空!");
            }
        }

        /// <summary>
        /// 扣减金额
        /// </summary>
        /// <param name="srcId"></param>
        /// <param name="entryAmount">负数</param>
        private void SubPaymentAmount(long srcId, decimal entryAmount)
        {
            var paymentRows = this.Model.DataObject["PaymentEntity"] as DynamicObjectCollection;

            var newSubAmount = paymentRows.Where(p => p.GetDynamicValue("SrcBillId", 0L) == srcId)
                .OrderByDescending(s => s.GetDynamicValue("Seq", 0)).ToList();

            foreach (var row in newSubAmount)
            {
                var paymentAmount = row.GetDynamicValue("PaymentAmount", 0M);
                // Payment rows of the source are drained from the highest Seq down. Example: -150
                // over rows paying 100 (Seq 3) and 80 (Seq 2). Seq 3 drops to 0 and leaves -50,
                // then Seq 2 becomes 30 and the loop stops. Any shortfall left after the last row
                // is dropped.
                if (entryAmount + paymentAmount >= 0M)
                {
                    row["PaymentAmount"] = paymentAmount + entryAmount;
                    break;
                }
                else
                {
                    row["PaymentAmount"] = 0;
                    entryAmount += paymentAmount;
                }
            }
        }

        /// <summary>
        /// 增加金额
        /// </summary>
        /// <param name="srcId"></param>
        /// <param name="entryAmount">正数</param>
        private void AddPaymentAmount(long srcId, decimal entryAmount)
        {
            var paymentRows = this.Model.DataObject["PaymentEntity"] as DynamicObjectCollection;

            var newSubAmount = paymentRows.Where(p => p.GetDynamicValue("SrcBillId", 0L) == srcId)
                .OrderBy(s => s.GetDynamicValue("Seq", 0)).ToList();

            foreach (var row in newSubAmount)
            {
                var paymentAmount = row.GetDynamicValue("PaymentAmount", 0M);
                var appAmount = row.GetDynamicValue("AppAmount", 0M);
                if (appAmount > paymentAmount)
                {
                    var diff = appAmount - paymentAmount;
                    // Rows are filled from the lowest Seq up, each only to its AppAmount, and full
                    // rows are skipped. Example: adding 50 to rows at 80 of 100 and 30 of 60. The
                    // first fills to 100 and leaves 30, then the second reaches 60. Any amount
                    // beyond all remaining headroom is dropped.
                    if (entryAmount <= diff)
                    {
                        row["PaymentAmount"] = paymentAmount + entryAmount;
                        break;
                    }
                    else
                    {
                        row["PaymentAmount"] = appAmount;
                        entryAmount -= diff;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the SBillId of the detail row's first FEntity_Link record. The index must be in
        /// range and the link collection non-empty, or the indexer or First() throws.
        /// </summary>
        private long GetSrcId(int rowIndex)
        {
            var rows = this.Model.DataObject["Entry"] as DynamicObjectCollection;
            var row = rows[rowIndex];
            var linkRows = row["FEntity_Link"] as DynamicObjectCollection;
            var srcId = linkRows.Select(p => p.GetDynamicValue("SBillId", 0L)).First();

            return srcId;
        }

        /// <summary>
        /// 删除无数据行
        /// </summary>
        /// <param name="keyEntity"></param>
        /// <param name="ormEntity"></param>
        /// <param name="nullField"></param>
        protected void DeleteNullRows(string keyEntity, string ormEntity, string nullField)
        {
            var dataRows = (DynamicObjectCollection)this.View.Model.DataObject[ormEntity];

            // A row counts as empty when nullField is zero or negative.
            var nullRows = dataRows.AsEnumerable().Where(o => o.GetDynamicValue(nullField, 0M) <= 0M).ToList();

            // Deletion walks the collected rows backwards and uses Seq - 1 as the position, so it
            // relies on Seq being the 1-based row position. Going backwards keeps the positions of
            // the rows still to delete valid.
            for (int i = nullRows.Count - 1; i >= 0; i--)
            {
                var rowIndex = nullRows.ElementAt(i).GetDynamicValue("Seq", 0) - 1;
                this.View.Model.DeleteEntryRow(keyEntity, rowIndex);
            }
        }
    }
}
