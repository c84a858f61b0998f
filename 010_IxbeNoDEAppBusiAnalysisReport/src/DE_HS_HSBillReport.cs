/*
 * Extends the base stock-accounting document report by post-processing the temporary table that
 * the base report fills. After the base builds the table, CYAction reads four multi-select
 * exclusion lists from the custom filter. It deletes rows whose accounting range, warehouse, stock
 * organisation or owner number appears in any selected list, then renumbers fidentityid. It then
 * optionally negates quantity and amount on rows flagged '0'. ConvertDOCToString turns each
 * selected list into a quoted SQL IN list, and group summaries are switched on at initialisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Core;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using IxbeNo.FIN.HS.App.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public class DE_HS_HSBillReport : HS_HSBillReport
    {

        public override void Initialize()
        {
            base.Initialize();
            // Enables grouped subtotals for the report rows.
            this.ReportProperty.IsGroupSummary = true;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            return base.GetReportHeaders(filter);
        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The base call must run first, because it creates and fills tableName, which CYAction
            // then changes in place.
            base.BuilderReportSqlAndTempTable(filter, tableName);
            CYAction(filter, tableName);
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            return base.GetReportTitles(filter);
        }



        //在ExecuteSelectSql执行过程中调用，ExecuteSelectSql中会获取这个返回值，赋值给OutReportProperty中的SummaryColumnFields，
        //如果SummaryColumnFields有值，KCReport会在最后一行对后台返回的值进行最终的分组汇总计算
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            return base.GetSummaryColumnInfo(filter);



        }

        private void CYAction(IRptParams filter, string tableName)
        {
            DynamicObject filterparam = filter.FilterParameter.CustomFilter;
            StringBuilder sb = new StringBuilder();
            // Starting with "1=1" lets each exclusion be appended the same way with " and ...",
            // whatever subset of lists is selected.
            sb.Append(" 1=1 ");
            // Records whether any list was selected, so no delete runs when the predicate would be
            // only "1=1", which would empty the whole table.
            bool hasExclusion = false;

            if ((filterparam["FACCTGRANGEID_DE"] as DynamicObjectCollection).Count > 0)
            {
                hasExclusion = true;
                sb.AppendFormat(" and facctgrangeno Not IN ({0}) ",
                    this.ConvertDOCToString(filterparam["FACCTGRANGEID_DE"] as DynamicObjectCollection, "FACCTGRANGEID_DE"));
            }
            if ((filterparam["FSTOCKID_DE"] as DynamicObjectCollection).Count > 0)
            {
                hasExclusion = true;
                sb.AppendFormat(" and FstockNo Not IN ({0}) ",
                    this.ConvertDOCToString(filterparam["FSTOCKID_DE"] as DynamicObjectCollection, "FSTOCKID_DE"));
            }
            if ((filterparam["FSTOCKORGID_DE"] as DynamicObjectCollection).Count > 0)
            {
                hasExclusion = true;
                sb.AppendFormat(" and FstockOrgNo Not IN ({0}) ",
                    this.ConvertDOCToString(filterparam["FSTOCKORGID_DE"] as DynamicObjectCollection, "FSTOCKORGID_DE"));
            }
            if ((filterparam["FOwnerID_DE"] as DynamicObjectCollection).Count > 0)
            {
                hasExclusion = true;
                sb.AppendFormat(" and FownerNo Not IN ({0}) ",
                    this.ConvertDOCToString(filterparam["FOwnerID_DE"] as DynamicObjectCollection, "FOwnerID_DE"));
            }
            if (hasExclusion)
            {
                StringBuilder report = new StringBuilder();//update fidentityid字段
                report.AppendFormat("/*dialect*/ delete {0} where {1} ", tableName, sb.ToString());
                // After the delete, the surviving rows are renumbered in their existing
                // fidentityid order so the column runs 1..n without gaps. For example, surviving
                // ids 1, 3 and 4 become 1, 2 and 3.
                report.AppendFormat(" MERGE INTO {0} T USING(SELECT ROW_NUMBER() OVER(ORDER BY fidentityid ASC  ) fidasc,fidentityid ", tableName);
                report.AppendFormat(" FROM {0} ) T0 ", tableName);
                report.Append(" ON t.fidentityid=T0.fidentityid WHEN MATCHED THEN UPDATE SET t.fidentityid=T0.fidasc;");
                DBUtils.Execute(this.Context, report.ToString());
            }

            // When this filter checkbox is set, rows with FINOUTINDEXFLAG '0' get their base
            // quantity and amount sign-flipped. This is independent of whether any exclusion was
            // applied.
            if (Convert.ToBoolean(filterparam["FIsInOutSumMinus"]))
            {
                StringBuilder updatasql = new StringBuilder();
                updatasql.AppendFormat(" update {0} set fbaseqty=fbaseqty*(-1) ,FAMOUNT=FAMOUNT*(-1) where FINOUTINDEXFLAG='0' ", tableName);
                DBUtils.Execute(this.Context, updatasql.ToString());
            }


        }

        /// <summary>
        /// 将对象转为逗号分割的字符串 并加上''
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private string ConvertDOCToString(DynamicObjectCollection doc, string keyName)
        {
            // Reads each selected item's Number from the object referenced under keyName, doubles
            // any single quotes, and wraps the result in quotes, with each entry prefixed by a
            // comma.
            StringBuilder result = new StringBuilder();
            foreach (DynamicObject dy in doc)
            {
                result.AppendFormat(", '{0}' ", Convert.ToString((dy["" + keyName + ""] as DynamicObject)["Number"]).Replace("'", "''"));
            }
            // Removing the first character assumes the collection is non-empty, and callers pass
            // only lists with Count > 0. For example, the numbers A01 and B'2 give " 'A01' ,
            // 'B''2' ".
            result.Remove(0, 1);//第一个字符是逗号 
            return result.ToString();
        }

    }

}
