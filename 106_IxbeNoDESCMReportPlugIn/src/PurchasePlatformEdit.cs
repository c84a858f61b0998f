/*
 * Drives a report workbench of purchase orders that pushes orders to an external platform and
 * pulls delivered and refunded quantities back into the matching stock-in and return bills. A
 * toolbar click loops over the selected rows and sends each row to one or more sync routines. Each
 * routine adds its outcome to one shared OperateResultCollection, which is shown after the report
 * refreshes. The sync routines call ShScmCommonServiceHelper and then write the returned
 * quantities with batched parameterised SQL, resolving each external product code to a material id
 * through GetMaterialID. Clicking a bill-number cell opens that bill read-only in a new tab after
 * a permission check and an id lookup.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;

namespace IxbeNo.DE.SCM.Report.PlugIn
{
    /// <summary>
    /// selredor-平台采购工作台-表单插件
    /// </summary>
    [Description("平台采购工作台表单插件")]
    public class PurchasePlatformEdit : AbstractSysReportPlugIn
    {
        /// <summary>
        /// Handles report toolbar buttons and needs at least one selected row. Every routine
        /// appends to the shared result list instead of stopping the loop, so one failing row does
        /// not block the rest.
        /// </summary>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);

            if (SysReportView.SelectedDataRows == null || SysReportView.SelectedDataRows.Length == 0)
            {
                this.View.ShowErrMessage("请选择单据！");
                return;
            }

            var opResults = new OperateResultCollection();

            foreach (DataRow item in SysReportView.SelectedDataRows)
            {
                // The key is compared in upper case, so button keys match regardless of case;
                // unknown keys do nothing for each row.
                switch (e.BarItemKey.ToUpperInvariant())
                {
                    case "TBUPLOADPURCHASEORDER":
                        this.UploadPurchaseOrder(item, opResults);
                        break;

                    case "TBUPDATEPURCHASEINSTOCK":
                        this.UpdatePurchaseInStock(item, opResults);
                        break;

                    case "TBUPDATEPURCHASERETURN":
                        this.UpDatePurchaseRefund(item, opResults);
                        break;

                    // Runs all three steps in this order for the row and ignores their return
                    // values, so an upload that fails still lets the stock-in and return updates
                    // run.
                    case "TBSYNPLATFORMDATA":
                        this.UploadPurchaseOrder(item, opResults);
                        this.UpdatePurchaseInStock(item, opResults);
                        this.UpDatePurchaseRefund(item, opResults);
                        break;

                    default:
                        break;
                }
            }

            // Refreshes first so the grid shows the rewritten quantities, then shows the batch
            // results; nothing is shown when no row produced a result.
            this.View.Refresh();
            if (opResults.Count > 0)
            {
                this.View.ShowOperateResult(opResults, "BOS_BatchTips");
            }
        }

        /// <summary>
        /// Opens the bill behind a clicked bill-number cell; negative row indexes are ignored.
        /// </summary>
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            base.EntryButtonCellClick(e);

            if (e.Row < 0)
            {
                return;
            }

            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FPURCHASEORDERNO":
                    // Reads the row at e.Row - 1 of the report data source; the three cases differ
                    // only in column, form id, table and display name passed to QueryBill.
                    var purchaseOrderNo = this.SysReportView.Model.DataSource.Rows[e.Row - 1]["FPurchaseOrderNo"].ToString();
                    this.QueryBill("PUR_PurchaseOrder", purchaseOrderNo, "t_PUR_POOrder", "采购订单");
                    break;
                case "FPURCHASEINSTOCKNO":
                    var purchaseInStockNo = this.SysReportView.Model.DataSource.Rows[e.Row - 1]["FPurchaseInStockNo"].ToString();
                    this.QueryBill("STK_InStock", purchaseInStockNo, "T_STK_INSTOCK", "采购入库单");
                    break;
                case "FPURCHASERETURNNO":
                    var purchaseReturnNo = this.SysReportView.Model.DataSource.Rows[e.Row - 1]["FPurchaseReturnNo"].ToString();
                    this.QueryBill("PUR_MRB", purchaseReturnNo, "t_PUR_MRB", "采购退货单");
                    break;
            }
        }

        /// <summary>
        /// 调用蜀海采购订单，上传
        /// </summary>
        /// <param name="item"></param>
        /// <param name="opResultS"></param>
        private bool UploadPurchaseOrder(DataRow item, OperateResultCollection opResultS)
        {
            // Only status C may be uploaded, and the message treats any other status as not yet
            // approved. The service result is added as returned, and its SuccessStatus becomes the
            // return value.
            if (item["FPurchaseOrderStatus"].ToString() != "C")
            {
                this.BuildMessage(opResultS, string.Format("采购订单{0}未审核不能上传！", item["FPurchaseOrderNo"].ToString()), "上传采购订单");
                return false;
            }

            var result = ShScmCommonServiceHelper.UploadShSaleBill(this.Context, item["FPurchaseOrderNo"].ToString());
            opResultS.Add(result);
            return result.SuccessStatus;
        }

        /// <summary>
        /// 更新采购入库单，以及源单采购订单
        /// </summary>
        /// <param name="item"></param>
        /// <param name="opResultS"></param>
        private bool UpdatePurchaseInStock(DataRow item, OperateResultCollection opResultS)
        {
            // The stock-in counts as missing only when both status and number are empty; if either
            // one is set, the row goes on.
            if (item["FPurchaseInStockStatus"].ToString() == "" && item["FPurchaseInStockNo"].ToString() == "")
            {
                this.BuildMessage(opResultS, string.Format("采购订单{0}对应的采购入库单不存在！", item["FPurchaseOrderNo"].ToString()), "更新采购入库单");
                return false;
            }

            // A stock-in with status C, reported as already approved, is not overwritten.
            if (item["FPurchaseInStockStatus"].ToString() == "C")
            {
                this.BuildMessage(opResultS, string.Format("采购入库单{0}已审核不能更新采购入库单！", item["FPurchaseInStockNo"].ToString()), "更新采购入库单");
                return false;
            }

            var result = ShScmCommonServiceHelper.GetSendQuantity(this.Context, Convert.ToInt32(item["FPurchaseOrgId"]), item["FPurchaseOrderNo"].ToString());

            // On failure ReturnValue carries the error text, and on success a SaleOrderShopsModel;
            // both casts below rely on this.
            if (!result.Result)
            {
                this.BuildMessage(opResultS, (string)result.ReturnValue, "更新采购入库单");
                return false;
            }

            var saleOrderShops = (SaleOrderShopsModel)result.ReturnValue;
            // Writes back only once at least one product has a send quantity. The order status
            // update is issued before the quantity update, so an error while parsing quantities
            // comes after the status statement has already run.
            if (this.IsSended(saleOrderShops))
            {
                this.UpdatePurchaseOrderStatus(this.Context, item["FPurchaseOrderNo"].ToString());
                this.UpdatePurchaseInStockRealQty(this.Context, Convert.ToInt32(item["FPurchaseOrgId"]), item["FPurchaseOrderNo"].ToString(), saleOrderShops);
                this.BuildMessage(opResultS, "更新采购入库单成功!", "更新采购入库单", true);
                return true;
            }

            this.BuildMessage(opResultS, "蜀海销售订单未配送", "更新采购入库单");
            return false;
        }

        /// <summary>
        /// 更新采退货单
        /// </summary>
        /// <param name="item"></param>
        /// <param name="opResultS"></param>
        /// <returns></returns>
        private bool UpDatePurchaseRefund(DataRow item, OperateResultCollection opResultS)
        {
            // Unlike the stock-in path there is no status check, so a return bill is updated
            // whatever its status.
            if (item["FPurchaseReturnStatus"].ToString() == "" && item["FPurchaseReturnNo"].ToString() == "")
            {
                this.BuildMessage(opResultS, string.Format("采购订单{0}对应的采购退货单不存在！", item["FPurchaseOrderNo"].ToString()), "更新采购退货单");
                return false;
            }

            var result = ShScmCommonServiceHelper.GetRefundQuantity(this.Context, Convert.ToInt32(item["FPurchaseOrgId"]), item["FPurchaseOrderNo"].ToString());

            if (!result.Result)
            {
                this.BuildMessage(opResultS, (string)result.ReturnValue, "更新采购退货单");
                return false;
            }

            var saleRefundShops = (SaleRefundShopsModel)result.ReturnValue;

            // Passes the stock-in number, not the order number, as billNo; UpdatePurchaseRefundQty
            // matches it against the return entries' FSRCBILLNO.
            this.UpdatePurchaseRefundQty(this.Context, Convert.ToInt32(item["FPurchaseOrgId"]), item["FPurchaseInStockNo"].ToString(), saleRefundShops);
            this.BuildMessage(opResultS, "更新采购退货单成功!", "更新采购退货单", true);
            return true;
        }

        /// <summary>
        /// 查询单据
        /// </summary>
        /// <param name="formId"></param>
        private void QueryBill(string formId, string billNo, string tableName, string billName)
        {
            var ctx = this.View.Context;
            // Checks the view permission on the target form with a fixed permission item id before
            // any query; if it does not pass, a message is shown and nothing opens.
            var formAuth = PermissionServiceHelper.FuncPermissionAuth(ctx, new BusinessObject { Id = formId }, "6e44119a58cb4a8e86f6c385e14a17ad");

            if (!formAuth.Passed)
            {
                this.View.ShowErrMessage("对不起您没有对应单据的查看权限！");
                return;
            }

            string sql;
            // The table name is formatted into the SQL text and comes from the literals in
            // EntryButtonCellClick; only the bill number is passed as a parameter.
            sql = string.Format("SELECT Fid FROM {0} WHERE FBillNo = @billNo", tableName);
            var ds = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam[] { new SqlParam("@billNo", KDDbType.String, billNo) });
            // An empty result means no bill with that number exists in the given table.
            if (ds == null || ds.Count() == 0)
            {
                this.View.ShowErrMessage(string.Format("未查询到单号为{0}的{1}！,请确认单据是否存在！", billNo, billName));
                return;
            }

            // Opens the first match's Fid in view mode in a new main tab.
            var parameter = new BillShowParameter
            {
                Status =  OperationStatus.VIEW,
                OpenStyle = { ShowType = ShowType.MainNewTabPage },
                FormId = formId,
                PKey = ds[0]["Fid"].ToString()
            };
            this.View.ShowForm(parameter);
        }

        /// <summary>
        /// Wraps a plugin-built message as a result in the shared collection. It defaults to
        /// failure, so only the success messages pass true, and PKValue is the class name rather
        /// than a bill key.
        /// </summary>
        private void BuildMessage(OperateResultCollection opResults, string message, string name, bool IsSuccess = false)
        {
            opResults.Add(new OperateResult
            {
                Message = message,
                Name = string.Format("{0}", name),
                SuccessStatus = IsSuccess,
                PKValue = "PurchasePlatformEdit"
            });
        }

        private bool IsSended(SaleOrderShopsModel saleOrderShops)
        {
            // Any product with a non-blank sendQuantity counts; for example, quantities "" and "5"
            // give one sent item and so true.
            var sentProductList = saleOrderShops.products.Where(p => !string.IsNullOrWhiteSpace(p.sendQuantity)).ToList();

            return sentProductList != null && sentProductList.Count > 0;
        }

        /// <summary>
        /// 更新采购入库单实收数量
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="billNo"></param>
        /// <param name="saleOrderShops"></param>
        private void UpdatePurchaseInStockRealQty(Kingdee.BOS.Context ctx, int orgId, string billNo, SaleOrderShopsModel saleOrderShops)
        {
            // Builds one UPDATE per product with a send quantity and runs them in a single batch.
            // Products with blank quantities are skipped, and the batch call is skipped when no
            // statements remain.
            var sqlObjects = new List<SqlObject>();
            int materialId;
            foreach (var item in saleOrderShops.products)
            {
                if (!string.IsNullOrWhiteSpace(item.sendQuantity))
                {
                    // An unknown product code yields material id 0, so the update then matches
                    // only entries whose FMaterialId is 0.
                    materialId = this.GetMaterialID(ctx, orgId, item.productId);
                    // Matches stock-in entries by source bill number and material, so every entry
                    // of that material under the order gets the same FRealQty. The quantity is
                    // parsed with the invariant culture: "12.5" becomes 12.5, while non-numeric
                    // text throws FormatException out of the toolbar handler.
                    sqlObjects.Add(new SqlObject("update T_STK_INSTOCKENTRY set FRealQty=@qty where FSRCBILLNO=@billNo and FMaterialId=@materialId ", new List<SqlParam>
                    {
                        new SqlParam("@qty", KDDbType.Decimal, decimal.Parse(item.sendQuantity, CultureInfo.InvariantCulture)),
                        new SqlParam("@billNo", KDDbType.String, billNo),
                        new SqlParam("@materialId", KDDbType.Int32, materialId)
                    }));
                }
            }

            if (sqlObjects.Count > 0)
            {
                DBUtils.ExecuteBatch(ctx, sqlObjects);
            }
        }

        /// <summary>
        /// 更新采购订单第三方状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billNo"></param>
        private void UpdatePurchaseOrderStatus(Kingdee.BOS.Context ctx, string billNo)
        {
            // Sets the third-party status column to the fixed value 3 for the order; it is only
            // called after at least one product shows a send quantity.
            string sql = "update t_PUR_POOrder set FThirdMallBillStatus='3' where FBILLNO=@billNo ";
            DBUtils.Execute(ctx, sql, new List<SqlParam> { new SqlParam("@billNo", KDDbType.String, billNo) });
        }

        /// <summary>
        /// 更新采购退货单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="billNo"></param>
        /// <param name="saleRefundShops"></param>
        private void UpdatePurchaseRefundQty(Kingdee.BOS.Context ctx, int orgId, string billNo, SaleRefundShopsModel saleRefundShops)
        {
            // Follows the same pattern as UpdatePurchaseInStockRealQty, but reads each product's
            // quantity and writes FThirdPlatformRefundQty on return entries.
            var sqlObjects = new List<SqlObject>();
            int materialId;
            foreach (var item in saleRefundShops.products)
            {
                if (!string.IsNullOrWhiteSpace(item.quantity))
                {
                    materialId = this.GetMaterialID(ctx, orgId, item.productId);
                    sqlObjects.Add(new SqlObject("update t_PUR_MRBENTRY set FThirdPlatformRefundQty=@qty where FSRCBILLNO=@billNo and FMaterialId=@materialId ", new List<SqlParam>
                    {
                        new SqlParam("@qty", KDDbType.Decimal, decimal.Parse(item.quantity, CultureInfo.InvariantCulture)),
                        new SqlParam("@billNo", KDDbType.String, billNo),
                        new SqlParam("@materialId", KDDbType.Int32, materialId)
                    }));
                }
            }

            if (sqlObjects.Count > 0)
            {
                DBUtils.ExecuteBatch(ctx, sqlObjects);
            }
        }

        /// <summary>
        /// 获取物料Id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        private int GetMaterialID(Kingdee.BOS.Context ctx, int orgId, string productId)
        {
            // Looks up the external product code as a material number within the given use
            // organisation. The first row wins if several match, and 0 is returned when none does.
            string sql = "select FMaterialID from T_BD_Material where FUSEORGID=@orgId and FNUMBER=@productId ";
            var dycObj = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam[]
            {
                new SqlParam("@orgId", KDDbType.Int32, orgId),
                new SqlParam("@productId", KDDbType.String, productId)
            });

            if (dycObj != null && dycObj.Count > 0)
            {
                return Convert.ToInt32(dycObj[0]["FMaterialID"]);
            }

            return 0;
        }
    }
}
