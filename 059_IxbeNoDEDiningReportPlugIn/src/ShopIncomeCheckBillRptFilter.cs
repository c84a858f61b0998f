/*
 * Adds no behavior of its own; this report filter relies entirely on NewReportControlFilter.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    [Description("门店收银对账列表筛选框")]
    public class ShopIncomeCheckBillRptFilter : NewReportControlFilter
    {
    }
}
