/*
 * Colours rows of the store ordering-monitor report: each row with FScheduleStatus 0 turns blue,
 * and each row with FOrderStatus 0 turns red. One whole-row format condition is added for every
 * row. When both statuses are 0 the later red check wins.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report.PlugIn.Args;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 门店订货情况监控表单插件
    /// </summary>
    [Description("门店订货情况监控表单插件")]
    public class OrderMonitorRptEdit : AbstractSysReportPlugIn
    {


        public override void OnFormatRowConditions(ReportFormatConditionArgs args)
        {
            base.OnFormatRowConditions(args);

            FormatCondition fc = new FormatCondition();
            fc.ApplayRow = true;
            
            //排班状态==0，标蓝
            if (Convert.ToInt16(args.DataRow["FScheduleStatus"]) == 0)
            {
                fc.BackColor = "#0000FF";  //识别颜色
            }

            //订货状态==0，标红
            if (Convert.ToInt16(args.DataRow["FOrderStatus"]) == 0)
            {
                fc.BackColor = "#DC143C";  //识别颜色
            }

            // The condition is added even when neither status is 0, in which case no BackColor is
            // set on it.
            args.FormatConditions.Add(fc);
        }
    }
}
