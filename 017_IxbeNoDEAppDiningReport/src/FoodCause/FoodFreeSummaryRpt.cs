/*
 * Builds a summary report of food given free, per organization, food, food kind and department, on
 * top of the FoodRpt base report. BuilderReportSqlAndTempTable first turns the user's filter into
 * SQL and stores it in SumFilterString, then hands off to the base. ViewTable embeds that stored
 * filter in a derived table over the free-cause source query. QryString, GroupByString and
 * DecimalControlList describe how that table is aggregated and formatted, while GetReportTitles
 * and GetReportHeaders shape what is displayed. GetSummaryColumnInfo and GetSummaryColumsSQL make
 * totals rows add up quantities and amounts but recompute price and percentage columns from those
 * totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Enu_SummaryType = Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType;


namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    [Description("食品赠送汇总报表—服务端插件")]
    public class FoodFreeSummaryRpt : FoodRpt
    {
        /// <summary>
        /// Filter SQL shared between BuilderReportSqlAndTempTable, which sets it, and ViewTable,
        /// which places it directly after a where keyword. It stays empty until the builder runs,
        /// so ViewTable should only be read after that call.
        /// </summary>
        string SumFilterString = "";
        public override void Initialize()
        {
            // The drill-down target and its report type are set on ReportProperty before
            // base.Initialize is called.
            base.ReportProperty.DetailReportId = "DE_TALNOVEL_FoodCancelAndFreeRpt";
            base.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;
            base.Initialize();
        }

        /// <summary>
        /// 表头
        /// </summary>
        protected override string Caption
        {
            get
            {
                return "食品赠送汇总报表";
            }
        }

        protected override string BillKeyFieldName
        {
            get
            {
                // The organization column serves as the report's key field.
                return "FOrgID";
            }
        }

        /// <summary>
        /// 分组字段
        /// </summary>
        protected override string GroupByString
        {
            get
            {
                // The window totals FOrderQty1 and FOrderAmt1 and the precision column FDecimal
                // are grouped on rather than aggregated. The window totals hold one value per
                // organization, food, kind and department partition, so grouping on them keeps
                // those rows together while letting QryString select them bare.
                return "Group by ForgID,FOrgName,FFoodNo,FFoodName,FKindName,FDeptNo,FDeptName,FOrderQty1,FOrderAmt1,FDecimal";
            }
        }

        /// <summary>
        /// 视图表 取代Source
        /// </summary>
        protected override string ViewTable
        {
            get
            {
                // The inner select runs the free-cause source query, applies the user filter, then
                // adds order totals per organization, food, kind and department as window sums.
                // Window sums are evaluated after the inner where but before the outer FFREEQTY >
                // 0 test, so the totals still count filtered rows with no free quantity. For
                // example, two rows for one food with order quantities 4 and 6, where only the
                // second has a gift, leave FOrderQty1 = 10 on the surviving row.
                string tmpsql = @"select * from (select sum(FOrderQty) over(partition by ForgID,FFoodNo,FKindName,FDeptNo) FOrderQty1,
                                      sum(FOrderAmt) over(partition by ForgID,FFoodNo,FKindName,FDeptNo) FOrderAmt1
                                      ,*
                               from ({0}) tm                
                               where {1}) tmp where FFREEQTY > 0 ";
                // CAUSEFORMAT(CauseType.Free) is filled with a QTY>0 condition and the user's
                // locale id. The result becomes the derived table tm with SumFilterString as its
                // where clause, and the whole query is aliased tmpTbl.
                return String.Format("({0}) tmpTbl", String.Format(tmpsql, String.Format(CAUSEFORMAT(CauseType.Free), "QTY>0", Context.UserLocale.LCID), SumFilterString));

            }
        }

        /// <summary>
        /// 有小数位数控制
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // New entries are appended to the list that the base property returns.
                List<DecimalControlField> decimalControlFields = base.DecimalControlList;
                DecimalControlField decimalControlField = null;
                List<string> fieldKeys = new List<string>
                {
                    "FPrice",
                    "FCauseQty",
                    "FCauseAmt",
                    "FFreeQty","FFreeAmt",
                    "FOrderQty1",
                    "FOrderAmt1","FCauseAmtRate","FFreeAmtRate"
                };
                foreach (string item in fieldKeys)
                {
                    decimalControlField = new DecimalControlField();
                    decimalControlField.ByDecimalControlFieldName = item;
                    // Each listed amount, quantity or rate column takes its decimal places from
                    // the same row's FDecimal value, which is why FDecimal is carried through
                    // QryString and GroupByString.
                    decimalControlField.DecimalControlFieldName = "FDecimal";
                    decimalControlFields.Add(decimalControlField);
                }
                return decimalControlFields;
            }
        }

        /// <summary>
        /// 查询字段
        /// </summary>
        protected override string QryString
        {

            get
            {
                System.Text.StringBuilder Fields = new System.Text.StringBuilder();
                Fields.Append(FGOrder);
                Fields.Append(",FOrgName");
                Fields.Append(",FFoodNo");
                Fields.Append(",FFoodName");
                Fields.Append(",FKindName");
                Fields.Append(",FDeptNo");
                Fields.Append(",FDeptName");
                // Average sale price is the order amount over the order quantity, both taken from
                // the window totals, e.g. 600 / 12 = 50.
                Fields.Append(",FOrderAmt1/FOrderQty1 FPrice");
                Fields.Append(",FOrderQty1");
                Fields.Append(",FOrderAmt1");
                Fields.Append(",sum(FCauseQty) FCauseQty");
                Fields.Append(",sum(FCauseAmt) FCauseAmt");
                // Percentages of the order amount are forced to 0 when the order amount is 0 to
                // avoid dividing by zero; for example, a free amount of 30 against an order amount
                // of 600 gives 5.
                Fields.Append(",case when FOrderAmt1=0 then 0 else sum(FCauseAmt)/FOrderAmt1*100 end FCauseAmtRate");
                Fields.Append(",sum(FFreeQty) FFreeQty");
                Fields.Append(",sum(FFreeAmt) FFreeAmt");
                Fields.Append(",case when FOrderAmt1=0 then 0 else sum(FFreeAmt)/FOrderAmt1*100 end FFreeAmtRate");
                Fields.Append(",FDecimal");
                return Fields.ToString();
            }
        }

        /// <summary>
        /// 过滤条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string GetFilterString(IRptParams filter)
        {
            // Every caller of this override, including BuilderReportSqlAndTempTable, gets the same
            // custom filter built below.
            return GetCustomFilterString(filter);
        }

        private string GetCustomFilterString(IRptParams filter)
        {
            // The three lists are index-aligned and must keep the same length (13) and order:
            // entry i pairs a filter key with a table column and a comparison type. Begin and end
            // keys share one column so they form a range; for example, FBeginDate and FEndDate
            // both bound FShopDay, and FBeginFoodId,Number and FEndFoodId,Number both bound
            // FFoodNO.
            List<string> fields = new List<string>() { "FOrgId", "FBeginDate", "FEndDate", "FBeginFloorId,Number" ,
                                                       "FEndFloorId,Number", "FBeginRoomId,Number","FEndRoomId,Number", "FBeginFoodDeptId,Number", "FEndFoodDeptId,Number",
                                                       "FBeginFoodKindId,Number", "FEndFoodKindId,Number", "FBeginFoodId,Number","FEndFoodId,Number"};
            List<string> columns = new List<string>() {"FOrgId", "FShopDay", "FShopDay","FFloorNO","FFloorNO","FRoomNO","FRoomNO","FDeptNO",
                                                       "FDeptNO","FKindNO","FKindNO","FFoodNO","FFoodNO"};
            List<FieldType> fieldTypes = new List<FieldType>() { FieldType.TYPE_NUMBER, FieldType.TYPE_DATE_BEGIN, FieldType.TYPE_DATE_END,FieldType.TYPE_STRING_BEGIN ,FieldType.TYPE_STRING_END,
                                                                 FieldType.TYPE_STRING_BEGIN,FieldType.TYPE_STRING_END,FieldType.TYPE_STRING_BEGIN ,FieldType.TYPE_STRING_END,FieldType.TYPE_STRING_BEGIN,
                                                                 FieldType.TYPE_STRING_END,FieldType.TYPE_STRING_BEGIN,FieldType.TYPE_STRING_END };
            // This calls the base overload that takes the lists, not this class's one-argument
            // override, so there is no recursion.
            return this.GetFilterString(filter, fields, columns, fieldTypes, true);
        }


        /// <summary>
        /// 创建临时表的表SQL 和填充表的sql
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The filter is stored before handing off to the base, so any read of ViewTable during
            // the base build already sees the current filter.
            SumFilterString = GetFilterString(filter);
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        /// <summary>
        /// 获取报表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // Without an organization in the filter, the base titles are used unchanged.
            if (customFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString()))
                return base.GetReportTitles(filter);
            else
            {
                ReportTitles reportTitles = new ReportTitles();
                // Date titles appear only when a date was entered and are shown as short dates.
                // The range titles use the numbers and names of the begin and end objects.
                if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
                {
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
                        reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());

                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
                        reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());

                    reportTitles.AddTitle("FFloorRange", this.GetObjRange(customFilter, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                    reportTitles.AddTitle("FRoomRange", this.GetObjRange(customFilter, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                    reportTitles.AddTitle("FFoodDeptRange", this.GetObjRange(customFilter, "FBeginFoodDeptId", "FEndFoodDeptId", "Number", "Name"));
                    reportTitles.AddTitle("FFoodKindRange", this.GetObjRange(customFilter, "FBeginFoodKindId", "FEndFoodKindId", "Number", "Name"));
                    reportTitles.AddTitle("FFoodRange", this.GetObjRange(customFilter, "FBeginFoodId", "FEndFoodId", "Number", "Name"));
                }
                return reportTitles;
            }
        }

        /// <summary>
        /// 表格列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader reportHeader = new ReportHeader();
            var columnInfo = filter.FilterParameter.ColumnInfo;

            // Only these columns get headers; the cause quantity, amount and rate computed by
            // QryString have none here. Text columns use the default storage type, and numeric
            // ones are declared SqlDecimal.
            reportHeader.AddChild("FOrgName", new LocaleValue("组织", Context.UserLocale.LCID));
            reportHeader.AddChild("FFoodNo", new LocaleValue("食品编号", Context.UserLocale.LCID));
            reportHeader.AddChild("FFoodName", new LocaleValue("食品名称", Context.UserLocale.LCID));
            reportHeader.AddChild("FKindName", new LocaleValue("食品大类", Context.UserLocale.LCID));
            reportHeader.AddChild("FDeptNo", new LocaleValue("部门编码", Context.UserLocale.LCID));
            reportHeader.AddChild("FDeptName", new LocaleValue("部门名称", Context.UserLocale.LCID));

            reportHeader.AddChild("FPrice", new LocaleValue("食品销售均价", Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            reportHeader.AddChild("FOrderQty1", new LocaleValue("下单数量", Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            reportHeader.AddChild("FOrderAmt1", new LocaleValue("下单金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            reportHeader.AddChild("FFreeQty", new LocaleValue("赠送数量", Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            reportHeader.AddChild("FFreeAmt", new LocaleValue("赠送金额", Context.UserLocale.LCID), SqlStorageType.SqlDecimal);
            reportHeader.AddChild("FFreeAmtRate", new LocaleValue("赠送金额比", Context.UserLocale.LCID), SqlStorageType.SqlDecimal);

            return reportHeader;
        }


        /// <summary>
        /// 汇总字段
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> list = new List<SummaryField>();
            // Quantities and amounts can simply be added in totals rows. Price and percentage
            // columns are marked SUBTOTAL so that GetSummaryColumsSQL recomputes them from the
            // totals instead.
            string[] addFields = new string[] { "FOrderQty1", "FOrderAmt1", "FCauseQty", "FCauseAmt", "FFreeQty", "FFreeAmt" };
            string[] subFields = new string[] { "FPrice", "FCauseAmtRate", "FFreeAmtRate" };

            SummaryField summaryField = null;
            foreach (var key in addFields)
            {
                summaryField = new SummaryField(key, Enu_SummaryType.SUM);
                list.Add(summaryField);
            }
            foreach (var key in subFields)
            {
                summaryField = new SummaryField(key, Enu_SummaryType.SUBTOTAL);
                list.Add(summaryField);
            }
            return list;
        }


        /// <summary>
        /// 汇总字段SQL
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder sql = new StringBuilder();
            foreach (var item in summaryFields)
            {
                switch (item.SummaryType)
                {
                    case Enu_SummaryType.SUBTOTAL:
                        if (item.Key == "FPrice")
                        {
                            // The price is recomputed from summed totals rather than by adding row
                            // prices: rows with amount 100 for quantity 4 and 300 for quantity 6
                            // give 400 / 10 = 40, not 25 + 50. Each ratio returns 0 when its
                            // denominator is 0.
                            sql.AppendFormat("case when SUM(FOrderQty1)=0 then 0 else SUM(FOrderAmt1)/SUM(FOrderQty1) end AS {0}", item.Key);
                            sql.Append(",");
                        }
                        if (item.Key == "FCauseAmtRate")
                        {
                            sql.AppendFormat("case when SUM(FOrderAmt1)=0 then 0 else sum(FCauseAmt)/SUM(FOrderAmt1)*100 end AS {0}", item.Key);
                            sql.Append(",");
                        }

                        if (item.Key == "FFreeAmtRate")
                        {
                            sql.AppendFormat("case when SUM(FOrderAmt1)=0 then 0 else sum(FFreeAmt)/SUM(FOrderAmt1)*100 end AS {0}", item.Key);
                            sql.Append(",");
                        }
                        break;
                    case Enu_SummaryType.TOTAL:
                        // TOTAL fields add no column expression.
                        break;
                    case Enu_SummaryType.SUM:
                        sql.AppendFormat("SUM({0}) AS {0}", item.Key);
                        sql.Append(",");
                        break;
                }
            }
            // Drops the trailing comma left by the last expression. This needs at least one field
            // to have written text, which holds for the list from GetSummaryColumnInfo.
            sql.Remove(sql.Length - 1, 1);
            return sql.ToString();
        }


    }
}
