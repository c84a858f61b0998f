/*
 * Declares a report client plug-in derived from AbstractCYSysReportPlugIn. Its only override,
 * OnLoad, just calls the base implementation, so loading and every other event behave as the base
 * class defines them.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.Stock.Report.PlugIn;
using System;
using System.ComponentModel;


namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("配送销售出/退库汇总报表客户端插件")]
    public class TALNOVEL_BA_SaleOutReturnRpt : AbstractCYSysReportPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
