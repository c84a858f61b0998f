/*
 * Produces a free-dish summary on SQL Server. Report setup links a detail report and two-decimal
 * display precision. One statement then aggregates business-summary food rows per shop and dish
 * and keeps only rows with a free quantity. It writes them into the framework's temp table with a
 * random row id and a sequence number in sort order. User filter fields are mapped onto source
 * columns before grouping. Group summary rows add up quantities and amounts but recompute average
 * price and free rate from those sums. On other database types no rows are written and only the
 * base method runs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.DE.Core.Report;
using IxbeNo.DE.Core;
using Kingdee.BOS.Core.CommonFilter;
using IxbeNo.FIN.Core;

namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    [Description("食品赠送汇总报表—服务端插件（新）")]
    public class FoodFreeSummaryRpt_New : Kingdee.BOS.Contracts.Report.SysReportBaseService
    {
        public override void Initialize()
        {
            // Names the detail report linked to this summary; both reports use the normal report
            // type.
            this.ReportProperty.DetailReportId = "JALMEREN_TALNOVEL_FoodFreeRpt_New";//对应明细表
            this.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue(ResManager.LoadKDString("食品赠送汇总报表", "016003000000109", SubSystemType.POS), this.Context.UserLocale.LCID);
            this.ReportProperty.SimpleAllCols = false;
            // Enables group summary rows, whose columns and SQL come from the two summary
            // overrides at the end of the class.
            this.ReportProperty.IsGroupSummary = true;
            // The property builds a new list on each read, binding each listed numeric column to
            // the FDecimal column for its precision.
            this.ReportProperty.DecimalControlFieldList = DecimalControlList;
          
            base.Initialize();
        }
        /// <summary>
        /// The inner aggregate query ends at its FROM clause so the caller can append the WHERE and
        /// GROUP BY. Each ratio is taken from group sums and returns 0 when its divisor sum is
        /// zero, so it never divides by zero.
        /// </summary>
        private string ViewTable
        {

            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select FShopID,FOrgName,FFoodNo,FFoodName,FFoodDeptName,FFoodKindName,FFoodSubKindName,");
                sb.AppendLine(" FFoodTypeName,FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo,");
                sb.AppendLine(" sum(isnull(FOrderQty,0)) as FOrderQty,sum(isnull(FFreeQty,0)) as FFreeQty,");
                sb.AppendLine(" sum(isnull(FSaleQty,0)) as FSaleQty,sum(isnull(FAbsQty,0)) as FAbsQty,");
                sb.AppendLine(" sum(isnull(FOrderAmt,0)) as FOrderAmt,");
                sb.AppendLine(" sum(isnull(FFreeAmt,0)) as FFreeAmt,sum(isnull(FSaleAmt,0)) as FSaleAmt,");
                sb.AppendLine(" sum(isnull(FAbsAmt,0)) as FAbsAmt,sum(isnull(FDiscountAmt,0)) as FDiscountAmt,");
                // Example: a group with order amounts 300 and 180 and quantities 4 and 2 gives
                // 480/6 = 80.
                sb.AppendLine(" case when sum(isnull(FOrderQty,0))=0 then 0 else sum(isnull(FOrderAmt,0))/sum(isnull(FOrderQty,0)) end as FAvgPrice,");
                sb.AppendLine(" case when sum(isnull(FAbsQty,0))=0  then 0 else sum(isnull(FAbsAmt,0))/sum(isnull(FAbsQty,0)) end as FNetAvgPrice,");
                // Share of ordered value given away, as a percentage: free 50 of ordered 400 gives
                // 50/400*100 = 12.5. A group with no ordered amount shows 0.
                sb.AppendLine(" CASE WHEN sum(ISNULL(FOrderAmt,0))=0 THEN 0 ELSE sum(isnull(FFreeAmt,0))/sum(isnull(FOrderAmt,0)) *100 END AS FFreeAmtRate");
                sb.AppendLine(" from His_POSBillFood_BusinessSum ");
                return sb.ToString();
            }
        }
        /// <summary>
        /// 分组部分sql
        /// </summary>
        private string GroupByString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("  group by FShopID,FOrgName,FFoodNo,FFoodName,FFoodDeptName,");
                sb.AppendLine("FFoodKindName,FFoodSubKindName,FFoodTypeName,");
                sb.AppendLine("FFoodDeptNo,FFoodKindNo,FFoodSubKindNo,FFoodTypeNo");
                return sb.ToString();
            }
        }
        /// <summary>
        /// Outer column list read from the grouped rows. FShopID is renamed FOrgId, the name used
        /// as the default sort column, and the constant 2 becomes the FDecimal column that sets
        /// display precision.
        /// </summary>
        private string QryString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                //报表返回的字段
                sb.AppendLine("FShopID as FOrgId,FOrgName,FFoodNo,FFoodName,FFoodKindName,FFoodDeptNo,FFoodDeptName, FAvgPrice,");
                sb.AppendLine("FOrderQty,FFreeQty,FOrderAmt,FFreeAmt, FFreeAmtRate,2 FDecimal");
                return sb.ToString();
            }
        }
        /// <summary>
        /// Fills the temp table named by the framework and then hands over to the base method; the
        /// SQL is built only for SQL Server.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            Boolean IsMssql = this.Context.DatabaseType == DatabaseType.MsSql;
            //   返回调用端时只能使用“3级的数据类型”
            //   filter.DynamicObjectType 返回值类型为3级数据类型
            if (IsMssql)
            {
                #region 拼SQL
                FilterParameter FilterPara = filter.FilterParameter;
                String RowID = "FROWID";//过滤判断列，否则返回ID列
                String OrgField = "FOrgId";//默认排序列
                String SelectStr = GetFilterString(filter);
                if (SelectStr != "")
                {
                    // A free quantity above zero is always required, and any user filter is joined
                    // with AND. This WHERE sits inside ViewTable before GROUP BY, so it acts on
                    // source rows and the filter's column names must be source-table columns.
                    SelectStr = string.Format(" FFreeQty>0 and {0}", SelectStr);
                }
                else
                {
                    SelectStr = " FFreeQty>0 ";
                }
                // Placeholders: {0} row id column, {1} outer columns, {2} sequence expression, {3}
                // temp table, {4} inner aggregate query, {5} WHERE text, {6} GROUP BY. The result
                // selects every column plus ROW_NUMBER into the temp table. It reads from a select
                // that adds newid() as FROWID to each grouped row.
                String fmssl = "/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM ( {4} where {5} {6} ) as T   ) tmp;";
                // Sorts by the user's sort string, or by FOrgId when that is empty; FOrgId exists
                // only as the alias set in QryString.
                String orderStr = string.Format("order by {0}", FilterPara.SortString.Length > 0 ? FilterPara.SortString : OrgField);

                // KSQL_SEQ is an inherited member; the numbering follows the same order as
                // orderStr.
                KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", orderStr);//FIDENTITYID需要写死
                fmssl = string.Format(fmssl, RowID, QryString, KSQL_SEQ, tableName, this.ViewTable, SelectStr, this.GroupByString);

                // BuildSQLArray wraps the statement into a one-item list, which is run as one
                // batch.
                DBUtils.ExecuteBatchWithTime(Context, BuildSQLArray(filter, tableName, fmssl), 1, 300);

                #endregion
            }
            // Runs for every database type, after the temp table has been filled on SQL Server.
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }
        /// <summary>
        /// 构建存储SQL的集合
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName">临时表</param>
        /// <param name="sql">报表主体SQL</param>
        /// <returns></returns>
        protected virtual List<String> BuildSQLArray(IRptParams filter, String tableName, String sql = "")
        {
            // Returns the statement as the only item, or an empty list when it is blank. Because
            // the method is virtual, a derived class can return further statements for the same
            // batch.
            var list = new List<String>();
            if (!String.IsNullOrWhiteSpace(sql))
            {
                list.Add(sql);
            }
            return list;
        }
        protected string GetFilterString(IRptParams filter)
        {
            return this.GetCustomFilterString(filter);
        }
        private string GetCustomFilterString(IRptParams filter)
        {
            // The three lists are matched by index and must keep the same length and order. Item 1
            // maps FBeginDate to FShopDay as a start date, and item 2 maps FEndDate to the same
            // FShopDay as an end date, so both bound one column. "FBeginFloorId,Number" maps the
            // floor's number to FFloorNO.
            List<String> filterFields = new List<String>()
            {
             "FOrgId",           //"门店"
             "FBeginDate",       //开始日期
             "FEndDate",         //结束日期
             "FBeginFloorId,Number",   //楼层
             "FBeginRoomId,Number",     //房间
             "FBeginFoodDeptId,Number", //菜品部门
             "FBeginFoodKindId,Number", //菜品分类
             "FBeginFoodId,Number",     //菜品
            };
            //筛选过滤字段对应的  SQL 字段
            List<String> filterSqlFields = new List<String>()
            {
             "FSHOPID",
             "FShopDay",
             "FShopDay",
             "FFloorNO",
             "FRoomNO",
             "FFoodDeptNo",
             "FFoodKindNo",
             "FFoodNO"
            };
            List<FieldType> filterTypes = new List<FieldType>()
            {
             FieldType.TYPE_COMBO,
             FieldType.TYPE_DATE,
             FieldType.TYPE_ENDDATE,
             FieldType.TYPE_COMBO,
             FieldType.TYPE_COMBO,
             FieldType.TYPE_COMBO,
             FieldType.TYPE_COMBO,
             FieldType.TYPE_COMBO
            };
            // Hands the aligned lists to the inherited overload, which builds the condition text.
            return this.GetFilterString(filter, filterFields, filterSqlFields, filterTypes, true);
        }

        protected List<Kingdee.BOS.Core.Report.DecimalControlField> DecimalControlList
        {
            get
            {
                List<Kingdee.BOS.Core.Report.DecimalControlField> _DecimalControlList = new List<Kingdee.BOS.Core.Report.DecimalControlField>();
                Kingdee.BOS.Core.Report.DecimalControlField _Control = null;
                // Each name must match a temp-table column produced by QryString.
                List<string> list = new List<string>() { "FOrderQty", "FFreeQty", "FOrderAmt", "FFreeAmt", "FFreeAmtRate", "FAvgPrice" };

                foreach (string item in list)
                {
                    _Control = new Kingdee.BOS.Core.Report.DecimalControlField();
                    _Control.ByDecimalControlFieldName = item;
                    _Control.DecimalControlFieldName = "FDecimal";
                    _DecimalControlList.Add(_Control);
                }

                return _DecimalControlList;
            }
        }
        //报表条件输出
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;//过滤字段

            // With no shop chosen, the base titles are used instead.
            if (filterObj["FOrgId"] == null || String.IsNullOrWhiteSpace(filterObj["FOrgId"].ToString()))//判断过滤条件为空
            {
                return base.GetReportTitles(filter);
            }
            ReportTitles tite = new ReportTitles();
            // Dates appear only when set, as short dates in the current culture. Each range title
            // comes from GetMulFilterString over the named multi-select filter.
            if (this.GetDataByKey(filterObj, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterObj, "FBeginDate")))
                {
                    tite.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterObj, "FBeginDate")).ToShortDateString());
                }

                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterObj, "FEndDate")))
                {
                    tite.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterObj, "FEndDate")).ToShortDateString());
                }

                tite.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FBeginFloorId"));
                tite.AddTitle("FRoomRange", this.GetMulFilterString(filter, "FBeginRoomId"));
                tite.AddTitle("FFoodDeptRange", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                tite.AddTitle("FFoodKindRange", this.GetMulFilterString(filter, "FBeginFoodKindId"));
                tite.AddTitle("FFoodRange", this.GetMulFilterString(filter, "FBeginFoodId"));

            }
            return tite;
        }
        /// <summary>
        /// 选择的汇总列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<Kingdee.BOS.Core.Report.SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Quantities and amounts are summed. Average price and free rate get the custom type
            // (-1), because adding per-row ratios is wrong: rates of 10 and 20 would give 30.
            var list = new List<Kingdee.BOS.Core.Report.SummaryField>();
            string[] summarySum = new[] {
                "FOrderQty",
                "FOrderAmt",
                "FFreeQty",
                "FFreeAmt" };
            string[] summaryEvalue = new[] {
                "FAvgPrice",//“平均价”
                "FFreeAmtRate" //“赠送比例”
            };
            Kingdee.BOS.Core.Report.SummaryField temp = null;
            foreach (string item in summarySum)
            {
                temp = new Kingdee.BOS.Core.Report.SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                list.Add(temp);
            }
            foreach (string item in summaryEvalue)
            {
                temp = new Kingdee.BOS.Core.Report.SummaryField(item, (Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType)(-1));
                list.Add(temp);
            }
            return list;
        }
        /// <summary>
        /// 获取汇总列 SQL,sum平均、自定义、求和 sql语句
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<Kingdee.BOS.Core.Report.SummaryField> summaryFields)
        {
            // Builds a comma-separated column list: SUM for summed fields, ratio expressions for
            // custom ones, and nothing for the rest. Each emitted column is followed by a comma
            // that the last step trims. So at least one field must emit a column; with none,
            // Remove is called at index -1 on an empty builder and throws.
            var sb = new StringBuilder();
            foreach (var item in summaryFields)
            {
                switch (item.SummaryType)
                {
                    case (Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType)(-1):
                        //执行自定义的汇总方式

                        if (item.Key == "FAvgPrice")//“平均价”
                        {
                            // Weighted over the group: total ordered amount over total ordered
                            // quantity, e.g. 900/12 = 75. Like the rate below, it gives 0 when the
                            // quantity is zero.
                            sb.AppendFormat("case when SUM(FOrderQty)=0 then 0 else SUM(FOrderAmt)/SUM(FOrderQty) end AS {0}", item.Key);
                            sb.Append(",");
                        }
                        if (item.Key == "FFreeAmtRate")//“赠送比例”
                        {
                            // Recomputed from group sums: free 45 of ordered 300 gives 15, not the
                            // sum of the rows' own rates.
                            sb.AppendFormat("case when SUM(FOrderAmt)=0 then 0 else sum(FFreeAmt)/SUM(FOrderAmt)*100 end AS {0}", item.Key);
                            sb.Append(",");
                        }
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.NONE:
                        //不用执行汇总动作
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:
                        //执行汇总求和动作
                        sb.AppendFormat("SUM({0}) AS {0}", item.Key);
                        sb.Append(",");
                        break;
                    default:
                        //默认不汇总
                        break;
                }
            }
            sb.Remove(sb.Length - 1, 1);//去掉末尾的一个逗号
            return sb.ToString();
        }
    }
}
