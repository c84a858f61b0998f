/*
 * Adds class subtotals to SimpleRptBase: after the base Initialize it turns on group summary and
 * all columns, and after the main SELECT ... INTO it appends SummaryBasisMap's statements when
 * ClassSummary is set and the user chose no grouping. FGOrder and SummaryRules meet
 * ISummaryReport, so SummaryBasisMap can use the ISummaryReportExt builders.
 */
using System;
using System.Collections.Generic;

using Kingdee.BOS.App;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Core.Report
{
    /// <summary>
    /// 汇总报表抽象
    /// </summary>
    public abstract class SummaryRptBase : SimpleRptBase,ISummaryReport
    {
        /// <summary>
        /// 按订单
        /// 小计分组
        /// 总计规则
        /// </summary>
        public abstract KeyValuePair<string, string>[] SummaryRules { get;}

        /// <summary>
        /// 外层排序
        /// </summary>
        protected override string DefaultOrder { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            base.ReportProperty.IsGroupSummary = true;
            // Replaces the false set by SimpleRptBase.Initialize, so it must follow the base call.
            base.ReportProperty.SimpleAllCols = true;


        }

        protected override List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            var ret = base.BuildSQLArray(filter, tableName, sql);

            // Skipped when the user grouped the report, since AdvGroupByString then holds that
            // grouping.
            if (String.IsNullOrWhiteSpace(AdvGroupByString)&&ClassSummary)
            {
                ret.AddRange(this.SummaryBasisMap(tableName));
            }
            return ret;
        }

        /// <summary>
        /// 统计用排序字段
        /// </summary>
        public string FGOrder { get { return "FGOrder"; } }

        /// <summary>
        /// 按类小计
        /// </summary>
        public bool ClassSummary { get; set; }

        /// <summary>
        /// 小计依据
        /// </summary>
        public string SummaryBasis { get; set; }

        /// <summary>
        /// 构建统计分组SQL
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public abstract List<string> SummaryBasisMap(string tableName);

    }
}
