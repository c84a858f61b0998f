/*
 * Overrides the inherited inventory-detail list so that clicking an exact base, stock or secondary
 * quantity cell opens an in/out detail report for that row, while every other cell goes to the
 * base class. ShowInOutDetailRpt looks up the row's inventory record and requires a stock
 * organization on it. It takes the start date from the organization's last close date or, failing
 * that, its stock date, and passes the source form, key, organization and date to the report as
 * custom parameters. Any failed check shows a notice and opens nothing.
 */
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.STK;
using IxbeNo.SCM.Stock.Business.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Resource;
using IxbeNo.SCM.ServiceHelper;
namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("即时库存明细")]
    public class DE_InventoryList : InventoryList
    {
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            // The Contains test only routes keys away from the base class; a key that merely
            // contains one of the names, say FQTYX, passes here, fails the exact match below and
            // returns with neither the report nor base handling.
            string upper = e.FieldKey.ToUpper();
            if (upper.Contains("FBASEQTY") || upper.Contains("FQTY") || upper.Contains("FSECQTY"))
            {
                string fieldKey = e.FieldKey.ToUpper();
                upper = fieldKey;
                string str = fieldKey;
                if (str != null)
                {
                    if (!(str == "FBASEQTY") && !(str == "FQTY") && !(str == "FSECQTY"))
                    {
                        return;
                    }
                    this.ShowInOutDetailRpt(e.Row);
                    e.Cancel = true;
                }
            }
            else
            {
                base.EntryButtonCellClick(e);
            }
        }

        private void ShowInOutDetailRpt(int selRow)
        {

            // selRow is 1-based: on a page of 20 rows, 1 through 20 are accepted and row 1 reads
            // index 0, while 0 or 21 return silently.
            if (selRow > this.ListView.CurrentPageRowsInfo.Count || selRow <= 0)
            {
                return;
            }
            ListSelectedRow listSelectedRow = this.ListView.CurrentPageRowsInfo[selRow - 1];
            if (listSelectedRow == null || string.IsNullOrWhiteSpace(listSelectedRow.PrimaryKeyValue))
            {
                return;
            }
            // The row's primary key is looked up again through the stock service; only the first
            // returned record is used below.
            IEnumerable<InvQueryRetRecord> inventoryDatas = IxbeNo.SCM.ServiceHelper.StockServiceHelper.GetInventoryDatas(this.ListView.Context, listSelectedRow.PrimaryKeyValue, 0L);
            if (inventoryDatas == null || inventoryDatas.Count<InvQueryRetRecord>() <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("找不到对应的基础资料数据，可能即时库存数据已经被删除，请刷新数据后重试！", "004023030004741", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                return;
            }
            InvQueryRetRecord invQueryRetRecord = inventoryDatas.ToArray<InvQueryRetRecord>()[0];
            // Records without a stock organization (ID 0 or below) cannot supply the organization
            // the report needs.
            if (invQueryRetRecord.StockOrgID <= 0L)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请选择库存组织有值的数据执行链接查询！", "004023030004744", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                return;
            }
            DateTime dateTime = DateTime.MinValue;
            DataTable stockOrgAcctLastCloseDate = CommonServiceHelper.GetStockOrgAcctLastCloseDate(this.Context, invQueryRetRecord.StockOrgID.ToString());
            // The last close date is used only when the query gives exactly one row with a
            // non-null, non-blank value that parses to something other than DateTime.MinValue;
            // otherwise dateTime stays MinValue and the fallback below runs.
            if (stockOrgAcctLastCloseDate.Rows.Count == 1 && !(stockOrgAcctLastCloseDate.Rows[0]["FCLOSEDATE"] is DBNull) && !string.IsNullOrWhiteSpace(stockOrgAcctLastCloseDate.Rows[0]["FCLOSEDATE"].ToString()) && DateTime.Parse(stockOrgAcctLastCloseDate.Rows[0]["FCLOSEDATE"].ToString()) != DateTime.MinValue)
            {
                dateTime = DateTime.Parse(stockOrgAcctLastCloseDate.Rows[0]["FCLOSEDATE"].ToString());
            }
            // Fallback when no close date was usable: the organization must have a closed stock
            // initialization, and GetUpdateStockDate then gives the start date; a null or blank
            // result stops with a notice.
            if (dateTime == DateTime.MinValue)
            {
                if (!CommonServiceHelper.HaveStockInitCloseRecord(this.Context, invQueryRetRecord.StockOrgID))
                {
                    this.View.ShowMessage(ResManager.LoadKDString("库存组织未结束初始化，请先在库存系统结束初始化！", "004023030004747", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                    return;
                }
                object updateStockDate = IxbeNo.SCM.ServiceHelper.StockServiceHelper.GetUpdateStockDate(this.Context, invQueryRetRecord.StockOrgID);
                if (updateStockDate != null && !string.IsNullOrWhiteSpace(updateStockDate.ToString()))
                {
                    dateTime = DateTime.Parse(updateStockDate.ToString());
                }
                else
                {
                    this.View.ShowMessage(ResManager.LoadKDString("库存组织启用日期获取失败！", "004023030004750", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                    return;
                }
            }

            // The report opens as a 950 by 700 single-select form with its filter panel hidden, as
            // a child of this page.
            MoveReportShowParameter moveReportShowParameter = new MoveReportShowParameter

            {
                ParentPageId = this.View.PageId,
                MultiSelect = false,
                FormId = "DE_BA_TalnovelStockDetailRpt",
                Height = 700,
                Width = 950,
                IsShowFilter = false
            };
            // All four values go as strings; the begin date uses DateTime.ToString, so its text
            // follows the current culture.
            moveReportShowParameter.CustomParams.Add("SourceBillFormId", "STK_Inventory");//用于定位源单
            moveReportShowParameter.CustomParams.Add("SourceBillId", listSelectedRow.PrimaryKeyValue);
            moveReportShowParameter.CustomParams.Add("SourceOrgId", invQueryRetRecord.StockOrgID.ToString());
            moveReportShowParameter.CustomParams.Add("SourceBeginDate", dateTime.ToString());
            this.View.ShowForm(moveReportShowParameter);
        }
    }


}
