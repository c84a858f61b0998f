/*
 * Report plug-in that takes all its behavior from the base class; its one override only passes
 * form opening to the base.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
using System.ComponentModel;

namespace IxbeNo.DE.FIN.Report.PlugIn
{
    [Description("财务报表通用插件")]
    public class CommonReportPlugIn : AbstractCYSysReportPlugIn
    {
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
        }
    }
}
