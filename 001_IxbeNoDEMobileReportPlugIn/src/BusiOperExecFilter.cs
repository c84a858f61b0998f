/*
 * A filter-dialog plug-in whose three overrides, after lookup selection, after data binding and on
 * a value change, only pass each event to the base class and add no behavior of their own.
 */
using System;
using System.ComponentModel;

using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;



namespace IxbeNo.DE.Mobile.Report.PlugIn
{
    [Description("营销政策执行情况过滤框插件")]
    public class BusiOperExecFilter : AbstractCommonFilterPlugIn
    {

        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {

            base.AfterF7Select(e);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
        }
    }
}
