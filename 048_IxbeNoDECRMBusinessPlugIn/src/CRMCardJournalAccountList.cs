/*
 * Adjusts a list's query and its ViewBill action. Before the list queries, PrepareFilterParameter
 * uses ReplaceFDateFilterStr to turn an exact FDate= condition into a between range covering that
 * whole day. This is done for both the filter and the quick filter. It then always adds a
 * condition keeping only bill types registered for the form that opened the list.
 * BeforeDoOperation intercepts ViewBill: it refuses a multi-row selection, and otherwise opens a
 * report page filtered by the selected row's org, POS bill number and shop day.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("卡消费列表插件")]
    public class CRMCardJournalAccountList : AbstractListPlugIn
    {
        /// <summary>
        /// 准备过滤条件
        /// </summary>
        /// <param name="e">事件</param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            // An exact FDate= match is swapped for a range from the start to the last second of
            // that day, so rows stamped at any time on that day qualify.
            if (this.ListModel.FilterParameter.FilterString.IndexOf("FDate=") >= 0)
            {
                string oldStr = string.Empty;
                // The rewritten filter, which already holds the range, replaces both the model's
                // filter and the event's filter, and the range on its own is also appended as a
                // query filter.
                string newFilterStr = ReplaceFDateFilterStr(this.ListModel.FilterParameter.FilterString, out oldStr);
                this.ListModel.FilterParameter.FilterString = oldStr;
                e.FilterString = oldStr;
                e.AppendQueryFilter(newFilterStr);
            }
            if (this.ListModel.FilterParameter.QuickFilterString.IndexOf("FDate=") >= 0)
            {
                string oldStr = string.Empty;
                // The quick filter is rewritten on the model only; the returned range is not
                // appended this time.
                string replaceStr = ReplaceFDateFilterStr(this.ListModel.FilterParameter.QuickFilterString, out oldStr);
                this.ListModel.FilterParameter.QuickFilterString = oldStr;
            }

            // The opening form's id is placed into the SQL text, keeping only rows whose bill type
            // has FBILLFORMID equal to that id.
            e.AppendQueryFilter(string.Format(" FBILLTYPEID IN (SELECT FBILLTYPEID FROM T_BAS_BILLTYPE WHERE FBILLFORMID = '{0}') ", this.View.OpenParameter.FormId));
            base.PrepareFilterParameter(e);
        }

        /// <summary>
        /// 操作准备前
        /// </summary>
        /// <param name="e">事件</param>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            if (e.Operation.FormOperation.Operation.Equals("ViewBill", StringComparison.CurrentCultureIgnoreCase))
            {
                // Two or more selected rows cancel ViewBill with a notice; a single selection goes
                // on to the report.
                if (this.GetSelectedIds(this.View as IListView).ToArray().Length > 1)
                {
                    this.View.ShowMessage(ResManager.LoadKDString("请选择唯一条目进行业务处理", "016108000001073", SubSystemType.CRM), MessageBoxType.Notice);
                    e.Cancel = true;
                }
                else
                {
                    DynamicObject selectV = this.GetSingleSelItem(this.View as IListView);
                    SysReportShowParameter parameter = new SysReportShowParameter
                    {
                        FormId = "DE_TALNOVEL_BillQueryRpt",
                        ParentPageId = this.View.PageId,
                        IsShowFilter = false,
                    };

                    // The report gets one comma-joined string in the order org id, POS bill
                    // number, shop day; ViewBill is not cancelled on this path, so the base
                    // handling still runs after the report page is shown.
                    parameter.ReportFilterParameter.Filter = string.Format("{0},{1},{2}", selectV["OrgId_Id"], selectV["FPOSBillNo"], selectV["FShopDay"]);
                    this.View.ShowForm(parameter);
                }
            }
            base.BeforeDoOperation(e);
        }

        /// <summary>
        /// 替换过滤头字段
        /// </summary>
        /// <param name="filterStr">过滤条件</param>
        /// <param name="oldStr">原始条件</param>
        /// <returns></returns>
        private string ReplaceFDateFilterStr(string filterStr, out string oldStr)
        {
            string result = string.Empty;
            // 替换FDate=以包含时间
            int indexFDate = filterStr.IndexOf("FDate=");
            // Example: with "FDate=" followed by "{" at index 10 and "}" at index 30, the date
            // text starts at 14 with length 30 - 1 - 14 = 15, covering indexes 14 to 28 and
            // dropping the character just before the closing brace.
            int startIndex = filterStr.IndexOf("{", indexFDate);
            int endIndex = filterStr.IndexOf("}", startIndex);
            string oldDateStr = filterStr.Substring(startIndex + 4, endIndex - 1 - (startIndex + 4));
            DateTime fDate;
            DateTime fShiftDate = DateTime.Parse(oldDateStr);
            fDate = fShiftDate.Date;
            // The upper bound is the next midnight minus one second, 23:59:59 of the same day;
            // both bounds are written with the current culture's DateTime text.
            result = string.Format(" FDate between '{0}' and '{1}'", fDate, fDate.AddDays(1).AddSeconds(-1));
            // oldStr receives the whole filter with the span from FDate= through the closing brace
            // replaced by the range; only the first FDate= is located, and the return value is the
            // range alone.
            oldStr = filterStr.Replace(filterStr.Substring(indexFDate, endIndex - indexFDate + 1), result);
            return result;
        }
    }
}
