/*
 * Colors subtotal rows in the department material group summary report: each row whose FROWID is
 * null or DBNull gets a light cyan background across the whole row, while detail rows, which carry
 * a row id, keep the default look.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Report.PlugIn.Args;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 部门物料分组汇总报表客户端插件
    /// </summary>
    [Description("部门物料分组汇总报表客户端插件")]
    public class DE_CD_DeptMaterialGroupSummaryRpt_YH : AbstractSysReportPlugIn
    {
        public override void OnFormatRowConditions(ReportFormatConditionArgs args)
        {
            // The base conditions are added first, so this format is appended after them.
            base.OnFormatRowConditions(args);

            //汇总行
            if (args.DataRow["FROWID"] == null || args.DataRow["FROWID"] == DBNull.Value)
            {
                FormatCondition format = new FormatCondition();
                // ApplayRow makes the back color apply to the whole row.
                format.ApplayRow = true;
                format.BackColor = "#BBFFFF";
                args.FormatConditions.Add(format);
            }

        }
    }
}
