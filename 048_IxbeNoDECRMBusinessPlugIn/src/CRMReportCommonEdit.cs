/*
 * Declares a report plugin whose only override forwards ReportInitialize to
 * AbstractCYSysReportPlugIn, so all of its report behaviour comes from that base class.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("CRM报表通用插件(查询用户组权限)")]
    public class CRMReportCommonEdit : AbstractCYSysReportPlugIn
    {



        /// <summary>
        /// 报表初始化
        /// </summary>
        /// <param name="e"></param>
        public override void ReportInitialize(ReportInitializeEventArgs e)
        {
            // Nothing is added before or after the base initialization.
            base.ReportInitialize(e);
        }
    }  
}
