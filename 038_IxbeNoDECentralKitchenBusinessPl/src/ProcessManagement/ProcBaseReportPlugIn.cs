/*
 * Declares a report plugin with no members, so AbstractCYSysReportPlugIn handles every report
 * event.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcessManagement
{
    [Description("餐饮加工管理基类-报表插件")]
    [Kingdee.BOS.Util.HotUpdate]
    public class ProcBaseReportPlugIn : AbstractCYSysReportPlugIn
    {
    }
}
