/*
 * Bill plug-in for a transfer-out document that keeps each entry row's reference in-stock price
 * current through StockRefPriceExt. DataChanged reprices the changed row unless it is a return row
 * that already carries a negotiated price and amount. During a copy-row operation,
 * BeforeDoOperation sets isCopyEntryRow so that DataChanged only records row indexes in rowIndexs.
 * AfterDoOperation then reprices those rows through GetRefCost and empties the list. The file also
 * holds a stock-property warehouse filter and a negotiated-price lookup that writes
 * FNegotiatePrice through SetFieldValue.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata.EntityElement;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Args;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("分步式调出单单据插件")]
    public class StockTransferOutDEEdit : AbstractCYBillPlugIn
    {
        
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // A RETURN bill whose changed row has both a non-zero negotiated price and a non-zero
            // amount is left without repricing.
            if (this.View.Model.GetValue("FTransferDirect").ToString() == "RETURN"
                && Convert.ToDecimal(this.View.Model.GetValue("FNegotiatePrice", e.Row))!=0
                && Convert.ToDecimal(this.View.Model.GetValue("FNegotiateAmount", e.Row))!=0)
                return;

            // Outside a copy, the row is priced straight away from the listed field keys; during a
            // copy, pricing waits until AfterDoOperation.
            if (!isCopyEntryRow)
                StockRefPriceExt.SetCurrentInStockPrice(this, e, ",FMATERIALID,FSRCSTOCKID,FOWNERID,FSTOCKORGID,FLOT,FQTY,FBASEQTY,FUNITID,FBASEUNITID,", "FSTOCKORGID", "FSTKTRSOUTENTRY", "Entity", "FMATERIALID", "", "FDATE", "FOWNERID", "FSRCSTOCKID", "FLot", "FAuxPropId", "FBASEQTY"
                    , "FQty", "FNEGOTIATEPRICE", "FUNITID", "FIsIncludedTax", "FEntryTaxRate");
            else
            {
                // Row 0 is never deferred, and Contains prevents duplicates; for example, changes
                // on rows 2, 2 and 3 record [2, 3].
                if (e.Row != 0 && !rowIndexs.Contains(e.Row))
                    rowIndexs.Add(e.Row);
            }
        }

        /// <summary>
        /// True only between BeforeDoOperation and AfterDoOperation of a plain or associated
        /// copy-row operation.
        /// </summary>
        bool isCopyEntryRow = false;
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "COPYENTRYROW":
                case "ASSOCIATEDCOPYENTRYROW":
                    isCopyEntryRow = true;
                    break;
            }
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            switch (e.Operation.Operation.ToUpper())
            {
                case "COPYENTRYROW":
                case "ASSOCIATEDCOPYENTRYROW":
                    isCopyEntryRow = false;
                    // Each deferred row is repriced unless the bill is a RETURN and the row's
                    // negotiated price is non-zero.
                    foreach (int rowIndex in rowIndexs)
                    {
                        if (!(this.View.Model.GetValue("FTransferDirect").ToString() == "RETURN"
                        && Convert.ToDecimal(this.View.Model.GetValue("FNegotiatePrice", rowIndex))!=0
                        && Convert.ToDecimal(this.View.Model.GetValue("FNegotiatePrice", rowIndex))!=0))
                            GetRefCost(rowIndex);
                    }
                    // Clearing the list stops rows from one copy from being repriced again on the
                    // next.
                    rowIndexs.Clear();
                    break;
            }
        }

        /// <summary>
        /// Uses the row-specific overload of SetCurrentInStockPrice with the same field keys as
        /// DataChanged, for one row index.
        /// </summary>
        void GetRefCost(int rowIndex)
        {
            StockRefPriceExt.SetCurrentInStockPrice(this, "FSTOCKORGID", "FSTKTRSOUTENTRY", "Entity", "FMATERIALID", "", "FDATE", "FOWNERID", "FSRCSTOCKID", "FLot", "FAuxPropId", "FBASEQTY"
                    , "FQty", "FNEGOTIATEPRICE", "FUNITID", "FIsIncludedTax", "FEntryTaxRate", false, rowIndex);
        }

        /// <summary>
        /// 设置是选择进销跨组织还是非进销跨组织调出库存
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private bool GetStockFieldFilter(string fieldKey, out string filter, int row)
        {
            filter = "";
            if (string.IsNullOrWhiteSpace(fieldKey))
            {
                return false;
            }

            // 内部往来业务存在进销与非进销跨组织方式
            if (this.Model.GetValue("FTransferBizType").ToString() == "InnerOrgTransfer"
                && this.Model.GetValue("FOwnerTypeIdHead").ToString() == "BD_OwnerOrg")
            {
                switch (fieldKey.ToUpperInvariant())
                {
                    case "FSRCSTOCKID":
                        var kongguan = string.Empty;
                        // 调出仓库非空
                        var objDestStock = this.Model.GetValue("FDestStockID", row) as DynamicObject;
                        // An empty opposite warehouse gives no filter, so the lookup stays
                        // unrestricted.
                        var res = objDestStock == null ? string.Empty : Convert.ToString(objDestStock["StockProperty"]);
                        switch (res)
                        {
                            case "":
                                break;
                            case "5":
                                filter = string.Format(" FSTOCKPROPERTY='5' "); //小吃仓
                                break;
                            default:
                                filter = string.Format(" FSTOCKPROPERTY<>'5' "); //非小吃仓
                                break;
                        }
                        break;
                    case "FDESTSTOCKID":
                        var kommguan = string.Empty;
                        // 调入仓库非空
                        var objSrcStock = this.Model.GetValue("FSrcStockID", row) as DynamicObject;
                        var reres = objSrcStock == null ? string.Empty : Convert.ToString(objSrcStock["StockProperty"]);
                        switch (reres)
                        {
                            case "":
                                break;
                            case "5":
                                filter = string.Format(" FSTOCKPROPERTY='5' "); //小吃仓
                                break;
                            default:
                                filter = string.Format(" FSTOCKPROPERTY<>'5' "); //非小吃仓
                                break;
                        }
                        break;
                }
            }
            else
            {
                filter = string.Format(" FSTOCKPROPERTY<>'5' "); //非小吃仓
            }

            return !string.IsNullOrWhiteSpace(filter);
        }

        #region 议价相关

        /// <summary>
        /// Holds boxed ints; DataChanged fills it during a copy and AfterDoOperation unboxes and
        /// drains it.
        /// </summary>
        System.Collections.ArrayList rowIndexs = new System.Collections.ArrayList();

        /// <summary>
        /// A rowIndex of -1 prices every qualifying row in one service call; any other value prices
        /// only that row.
        /// </summary>
        private void GetPrice(int rowIndex = -1)
        {
            int editorRow = 0;
            PriceArgs priceArgs = new PriceArgs();
            PriceDetailArg priceDetailArg;
            var orgObj = (DynamicObject)View.Model.GetValue("FStockOrgID");

            // The stock org is both the dispatch org of the request and the org whose stock
            // parameter is read below.
            priceArgs.DispatchOrgID = Convert.ToInt32(orgObj["id"]);

            var entryCollections = View.Model.DataObject["STK_STKTRANSFEROUTENTRY"] as DynamicObjectCollection;
            // Nothing is priced unless the stock parameter FChkInstockPrice reads "true" in any
            // letter case.
            var isUseInPrice = CommonServiceHelper.GetSystemProfile(base.Context, Convert.ToInt32(orgObj["id"]), "STK_StockParameter",
            "FChkInstockPrice", false).ToString();
            if (isUseInPrice.ToUpper() == "TRUE")
            {


                if (rowIndex == -1)
                {
                    foreach (var dyn in entryCollections)
                    {
                        // Row index comes from Seq minus 1, so Seq 3 maps to row 2; this relies on
                        // Seq matching the row positions.
                        editorRow = Convert.ToInt32(dyn["Seq"]) - 1;
                        var Material = (DynamicObject)View.Model.GetValue("FMaterialId", editorRow);
                        // Rows with no material or a zero base or unit quantity are skipped, which
                        // keeps the later division by FQty away from zero.
                        if (Material != null && Convert.ToDecimal(dyn["BaseQty"]) != 0 && Convert.ToDecimal(dyn["FQty"]) != 0)
                        {
                            priceDetailArg = new PriceDetailArg();
                            priceDetailArg.MaterialId = Convert.ToInt64(dyn["MaterialId_id"]);
                            // A missing lot is sent as "0".
                            priceDetailArg.LotNo = dyn["LOT_Text"] == null ? "0" : dyn["LOT_Text"].ToString();
                            priceDetailArg.Row = editorRow;
                            priceArgs.PriceDetailArg.Add(priceDetailArg);
                        }
                    }
                    // The results carry their Row, so each price is written back to the row it was
                    // requested for, whatever order they come back in.
                    var result = PriceServiceHelper.GetNegotiatePriceArray(this.View.Context, priceArgs);
                    foreach (var item in result)
                    {
                        var currentRow = item.Row;
                        //当行的议价价格等于BOM对应数量的基本单位数量 * （议价价格 / 数量）
                        SetFieldValue("FNegotiatePrice", currentRow, item.Price * Convert.ToDecimal(View.Model.GetValue("FBaseQty", currentRow)) / Convert.ToDecimal(View.Model.GetValue("FQty", currentRow)));
                        // Runs the field's update service so values that depend on FNegotiatePrice
                        // are refreshed.
                        View.InvokeFieldUpdateService("FNegotiatePrice", currentRow);
                    }
                }
                else
                {
                    priceDetailArg = new PriceDetailArg();

                    // rowIndex is used directly as the collection position here, not derived from
                    // Seq.
                    var dyn = entryCollections[rowIndex];
                    priceDetailArg.MaterialId = Convert.ToInt64(dyn["MaterialId_id"]);
                    var material = (DynamicObject)View.Model.GetValue("FMaterialId", rowIndex);
                    if (material == null
                        || Convert.ToDecimal(dyn["BaseQty"]) == 0
                        || Convert.ToDecimal(dyn["FQty"]) == 0)
                    {
                        // Leaving before the service call means an unusable row costs no lookup
                        // and keeps its current price.
                        return;
                    }
                    priceDetailArg.LotNo = dyn["LOT_Text"] == null ? "0" : dyn["LOT_Text"].ToString();
                    priceDetailArg.Row = rowIndex;
                    priceArgs.PriceDetailArg.Add(priceDetailArg);
                    var result = PriceServiceHelper.GetNegotiatePriceArray(this.View.Context, priceArgs);
                    foreach (var item in result)
                    {
                        var currentRow = item.Row;
                        //当行的议价价格等于BOM对应数量的基本单位数量 * （议价价格 / 数量）
                        SetFieldValue("FNegotiatePrice", currentRow, item.Price * Convert.ToDecimal(View.Model.GetValue("FBaseQty", currentRow)) / Convert.ToDecimal(View.Model.GetValue("FQty", currentRow)));
                        View.InvokeFieldUpdateService("FNegotiatePrice", currentRow);
                    }
                }
            }

        }

        /// <summary>
        /// Writes only when the bill's metadata contains the key; otherwise the value is silently
        /// dropped.
        /// </summary>
        private void SetFieldValue(string key, int row, object value)
        {
            if (View.BillBusinessInfo.ContainsKey(key))
            {
                View.Model.SetValue(key, value, row);
            }
        }

        #endregion
    }
}
