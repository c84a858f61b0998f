/*
 * Extends the inherited inventory summary list so that clicking an exact base, stock or secondary
 * quantity cell opens a stock in/out detail report for that summary row, with all other cells left
 * to the base class. ShowInOutDetailRpt fetches the summary record for the row and requires a
 * stock organization. It takes the start date from the organization's last close date or else its
 * stock date, and stops with a notice on any failed check. Which report form opens depends on the
 * subsystem that opened this list, and GetShowFields tells the report whether the MTO number
 * column is visible.
 */
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.STK;
using IxbeNo.SCM.ServiceHelper;
using IxbeNo.SCM.Stock.Business.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("即时库存")]
    public class DE_InvertorySumList : InvSumQueryList
    {
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            // A key containing but not equal to one of the three names returns at the exact check
            // below without reaching the base class.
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
            // Rows are 1-based here: index selRow - 1 is read, so 0 and values above the page's
            // row count return without a message.
            if (selRow > this.ListView.CurrentPageRowsInfo.Count || selRow <= 0)
            {
                return;
            }
            ListSelectedRow listSelectedRow = this.ListView.CurrentPageRowsInfo[selRow - 1];
            if (listSelectedRow == null || string.IsNullOrWhiteSpace(listSelectedRow.PrimaryKeyValue))
            {
                return;
            }
            // Uses the summary lookup, not the detail one, on the row's primary key; only the
            // first record is used.
            IEnumerable<InvQueryRetRecord> sumInventoryDatas = IxbeNo.SCM.ServiceHelper.StockServiceHelper.GetSumInventoryDatas(this.ListView.Context, listSelectedRow.PrimaryKeyValue, 0L);
            if (sumInventoryDatas == null || sumInventoryDatas.Count<InvQueryRetRecord>() <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("找不到对应的基础资料数据，请选择库存组织有值的数据执行链接查询！", "004023030004762", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                return;
            }
            InvQueryRetRecord invQueryRetRecord = sumInventoryDatas.ToArray<InvQueryRetRecord>()[0];
            if (invQueryRetRecord.StockOrgID <= 0L)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请选择库存组织有值的数据执行链接查询！", "004023030004744", SubSystemType.SCM, new object[0]), MessageBoxType.Notice);
                return;
            }
            DateTime dateTime = DateTime.MinValue;
            DataTable stockOrgAcctLastCloseDate = CommonServiceHelper.GetStockOrgAcctLastCloseDate(this.Context, invQueryRetRecord.StockOrgID.ToString());
            // A close date counts only from a single-row result whose value is non-null, non-blank
            // and not DateTime.MinValue once parsed; anything else leaves MinValue and triggers
            // the fallback.
            if (stockOrgAcctLastCloseDate.Rows.Count == 1 && !(stockOrgAcctLastCloseDate.Rows[0]["FCLOSEDATE"] is DBNull) && !string.IsNullOrWhiteSpace(stockOrgAcctLastCloseDate.Rows[0]["FCLOSEDATE"].ToString()) && DateTime.Parse(stockOrgAcctLastCloseDate.Rows[0]["FCLOSEDATE"].ToString()) != DateTime.MinValue)
            {
                dateTime = DateTime.Parse(stockOrgAcctLastCloseDate.Rows[0]["FCLOSEDATE"].ToString());
            }
            // Fallback start date: requires a closed stock initialization, then
            // GetUpdateStockDate; a null or blank date ends with a notice.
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

            //判断当前是否由指定子系统打开
            bool IsDinner = false;
            // The report form depends on the subsystem that opened this list: that subsystem gets
            // DE_BA_TalnovelStockDetailRpt, any other gets STK_StockDetailRpt.
            if (this.View.OpenParameter.SubSystemId == "1fb4a7d8a66441d1a0603a08d71f15ca")
            {
                IsDinner = true;
            }

            MoveReportShowParameter moveReportShowParameter = new MoveReportShowParameter
            {
                ParentPageId = this.View.PageId,
                MultiSelect = false,
                FormId = IsDinner ? "DE_BA_TalnovelStockDetailRpt" : "STK_StockDetailRpt",
                Height = 700,
                Width = 950,
                IsShowFilter = false
            };
            // Unlike the detail list, the source form here is STK_InvSumQuery and a ShowFields
            // entry is added; the begin date is culture-formatted DateTime.ToString text.
            moveReportShowParameter.CustomParams.Add("SourceBillFormId", "STK_InvSumQuery");
            moveReportShowParameter.CustomParams.Add("SourceBillId", listSelectedRow.PrimaryKeyValue);
            moveReportShowParameter.CustomParams.Add("SourceOrgId", invQueryRetRecord.StockOrgID.ToString());
            moveReportShowParameter.CustomParams.Add("SourceBeginDate", dateTime.ToString());
            moveReportShowParameter.CustomParams.Add("ShowFields", this.GetShowFields());
            this.View.ShowForm(moveReportShowParameter);
        }


        /// <summary>
        /// Returns "FMTONO" when a visible column has the key FMtoNo, otherwise an empty string;
        /// the match is case-sensitive, and the break means at most one entry is ever joined.
        /// </summary>
        private string GetShowFields()
        {
            List<string> showFields = new List<string>();
            // Only columns marked Visible in the list's current filter parameter are considered,
            // so a hidden MTO column yields an empty string.
            List<ColumnField> visibleColumns = this.ListView.Model.FilterParameter.ColumnInfo.Where((ColumnField p) => p.Visible).ToList<ColumnField>();
            foreach (ColumnField columnField in visibleColumns)
            {
                if (columnField.Key == "FMtoNo")
                {
                    showFields.Add(columnField.Key.ToUpper());
                    break;
                }
            }
            return string.Join(",", showFields);
        }
    }
}
