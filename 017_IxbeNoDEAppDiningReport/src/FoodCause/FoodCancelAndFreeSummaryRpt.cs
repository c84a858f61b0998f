/*
 * Builds a summary of cancelled and complimentary ("招待") food per organisation, food, kind and
 * department. BuilderReportSqlAndTempTable stores the filter clause from GetCustomFilterString and
 * then calls the FoodRpt base build. ViewTable places that stored clause inside the cancel/free
 * row source and adds window totals of ordered quantity and amount. QryString and GroupByString
 * then aggregate each group into cancel and free totals and percentage rates. The other overrides
 * supply column headers, decimal precision, formulas for the totals row and the filter titles
 * shown above the grid.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Dining.Report.FoodCause
{
    /// <summary>
    /// 食品取消\招待汇总报表—服务端插件
    /// </summary>
    [Description("食品取消\\招待汇总报表—服务端插件")]
    public class FoodCancelAndFreeSummaryRpt : FoodRpt
    {
        /// <summary>
        /// Filter clause read by ViewTable. BuilderReportSqlAndTempTable sets it before the base
        /// build, and it keeps the value from the latest build call.
        /// </summary>
        private string SumFilterString = "";

        public override void Initialize()
        {
            // Names the detail report linked to this summary and its report type. Both are set
            // before base.Initialize runs.
            this.ReportProperty.DetailReportId = "DE_TALNOVEL_FoodCancelAndFreeRpt";
            this.ReportProperty.DetailReportType = ReportType.REPORTTYPE_NORMAL;

            base.Initialize();
        }

        protected override string Caption
        {
            get
            {
                return "食品取消\\招待汇总报表";
            }
        }

        protected override string BillKeyFieldName
        {
            get
            {
                return "FOrgID";
            }
        }

        protected override string GroupByString
        {
            get
            {
                // FOrderQty1 and FOrderAmt1 are window totals over org, food, kind and dept, so
                // they are equal on every row of a group. Listing them here lets QryString select
                // them unaggregated without splitting any group. FDecimal is grouped for the same
                // reason.
                return "Group by ForgID,FOrgName,FFoodNo,FFoodName,FKindName,FDeptNo,FDeptName,FOrderQty1,FOrderAmt1,FDecimal";
            }
        }

        protected override string ViewTable
        {
            get
            {
                StringBuilder sql = new StringBuilder();

                // The window sums run after the WHERE {1} filter but before the outer cancel/free
                // filter, so order totals count every filtered order row. For example, one food
                // has two rows with qty 3 (1 cancelled) and qty 2 (nothing cancelled or free).
                // Both rows get FOrderQty1 = 5; the second is then dropped, and the kept row still
                // reports 5.
                sql.AppendFormat(@"select * from (select sum(FOrderQty) over(partition by ForgID,FFoodNo,FKindName,FDeptNo) FOrderQty1,
                                      sum(FOrderAmt) over(partition by ForgID,FFoodNo,FKindName,FDeptNo) FOrderAmt1
                                      ,*
                               from ({0}) tm                
                               where {1}) tmp where (FCAUSEQTY > 0 OR FFREEQTY > 0) ", string.Format(CAUSEFORMAT(CauseType.All), "QTY>0", this.Context.UserLocale.LCID), this.SumFilterString);

                // Wrapped and aliased as tmpTbl so the whole query can stand as a FROM source.
                return string.Format("({0}) tmpTbl", sql.ToString());
            }
        }

        /// <summary>
        /// 设置多个小数点方案对应的字段
        /// </summary>
        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Extends the base list rather than replacing it, so base precision settings stay
                // in force.
                List<DecimalControlField> fieldList = base.DecimalControlList;

                DecimalControlField decimalField;

                List<string> setList = new List<string>() 
                { "FPrice", "FCauseQty","FCauseAmt","FFreeQty",
                  "FFreeAmt","FOrderQty1","FOrderAmt1","FCauseAmtRate","FFreeAmtRate" };

                foreach (string item in setList)
                {
                    decimalField = new DecimalControlField();

                    decimalField.ByDecimalControlFieldName = item;
                    // Each listed column is rounded to the precision held in the same row's
                    // FDecimal column.
                    decimalField.DecimalControlFieldName = "FDecimal";

                    fieldList.Add(decimalField);
                }
                return fieldList;
            }
        }

        protected override string QryString
        {
            get
            {
                StringBuilder sql = new StringBuilder();

                // FGOrder from the base begins the select list; the columns below follow it with
                // leading commas.
                sql.Append(FGOrder);
                sql.Append(",FOrgName");
                sql.Append(",FFoodNo");
                sql.Append(",FFoodName");
                sql.Append(",FKindName");
                sql.Append(",FDeptNo");
                sql.Append(",FDeptName");
                // Average price comes from the window totals. For example, 200 / 8 gives 25.
                sql.Append(",FOrderAmt1/FOrderQty1 FPrice");
                sql.Append(",FOrderQty1");
                sql.Append(",FOrderAmt1");
                sql.Append(",sum(FCauseQty) FCauseQty");
                sql.Append(",sum(FCauseAmt) FCauseAmt");
                // Rate as a percentage of the ordered amount, with 0 when nothing was ordered. For
                // example, cancelled 30 of ordered 200 gives 15.
                sql.Append(",case when FOrderAmt1=0 then 0 else sum(FCauseAmt)/FOrderAmt1*100 end FCauseAmtRate");
                sql.Append(",sum(FFreeQty) FFreeQty");
                sql.Append(",sum(FFreeAmt) FFreeAmt");
                sql.Append(",case when FOrderAmt1=0 then 0 else sum(FFreeAmt)/FOrderAmt1*100 end FFreeAmtRate");
                sql.Append(",FDecimal");

                return sql.ToString();
            }
        }

        protected override string GetFilterString(IRptParams filter)
        {
            return this.GetCustomFilterString(filter);
        }

        private string GetCustomFilterString(IRptParams filter)
        {
            // The three lists are read by position. Entry i maps filter key i to report column i,
            // using comparison type i. They must keep the same length and order. Each begin/end
            // pair targets one column, so FBeginDate and FEndDate both bound FShopDay.
            List<string> mapField = new List<string>() { "FOrgId"
                ,"FBeginDate"
                ,"FEndDate"
                ,"FBeginFloorId,Number"
                ,"FEndFloorId,Number"
                ,"FBeginRoomId,Number"
                ,"FEndRoomId,Number"
                ,"FBeginFoodDeptId,Number"
                ,"FEndFoodDeptId,Number"
                ,"FBeginFoodKindId,Number"
                ,"FEndFoodKindId,Number"
                ,"FBeginFoodId,Number"
                ,"FEndFoodId,Number"};

            List<string> rptField = new List<string>() { "FOrgId"
                ,"FShopDay"
                ,"FShopDay"
                ,"FFloorNO"
                ,"FFloorNO"
                ,"FRoomNO"
                ,"FRoomNO"
                ,"FDeptNO"
                ,"FDeptNO"
                ,"FKindNO"
                ,"FKindNO"
                ,"FFoodNO"
                ,"FFoodNO"};

            List<FieldType> fieldTypes = new List<FieldType>()
            {
                FieldType.FIELDNUMBER,
                FieldType.FIELDDATEBEGIN,
                FieldType.FIELDDATEEND,
                FieldType.FIELDSTRINGBEGIN,
                FieldType.FIELDSTRINGEND,
                FieldType.FIELDSTRINGBEGIN,
                FieldType.FIELDSTRINGEND,
                FieldType.FIELDSTRINGBEGIN,
                FieldType.FIELDSTRINGEND,
                FieldType.FIELDSTRINGBEGIN,
                FieldType.FIELDSTRINGEND,
                FieldType.FIELDSTRINGBEGIN,
                FieldType.FIELDSTRINGEND
            };

            // Hands the three parallel lists to the base overload, which turns them into the SQL
            // condition text.
            return this.GetFilterString(filter, mapField, rptField, fieldTypes, true);

        }

        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // Must run before the base build, because ViewTable reads SumFilterString while the
            // query is assembled.
            this.SumFilterString = this.GetFilterString(filter);
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject filterParameter = filter.FilterParameter.CustomFilter;

            // Without an organisation selected, the base titles are returned and no range titles
            // are added.
            if (filterParameter["FOrgId"] == null || string.IsNullOrWhiteSpace(filterParameter["FOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }

            ReportTitles AuxTitles = new ReportTitles();

            // Dates become titles only when filled in and are shown as short dates.
            if (this.GetDataByKey(filterParameter, "FOrgId").Length > 0)
            {
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterParameter, "FBeginDate")))
                {
                    AuxTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(filterParameter, "FBeginDate")).ToShortDateString());
                }

                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(filterParameter, "FEndDate")))
                {
                    AuxTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(filterParameter, "FEndDate")).ToShortDateString());
                }

                // Range titles are added even when their begin or end values are empty.
                // GetObjRange receives the begin and end keys plus the property names to read from
                // the selected objects.
                AuxTitles.AddTitle("FFloorRange", this.GetObjRange(filterParameter, "FBeginFloorId", "FEndFloorId", "Number", "Name"));
                AuxTitles.AddTitle("FRoomRange", this.GetObjRange(filterParameter, "FBeginRoomId", "FEndRoomId", "Number", "Name"));
                AuxTitles.AddTitle("FFoodDeptRange", this.GetObjRange(filterParameter, "FBeginFoodDeptId", "FEndFoodDeptId", "Number", "Name"));
                AuxTitles.AddTitle("FFoodKindRange", this.GetObjRange(filterParameter, "FBeginFoodKindId", "FEndFoodKindId", "Number", "Name"));
                AuxTitles.AddTitle("FFoodRange", this.GetObjRange(filterParameter, "FBeginFoodId", "FEndFoodId", "Number", "Name"));
            }

            return AuxTitles;
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader reportHeader = new ReportHeader();

            // Each key must match an alias produced by QryString, or the column shows no data.
            // Labels use the current user's locale id.
            reportHeader.AddChild("FOrgName", new LocaleValue("组织机构", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FFoodNo", new LocaleValue("食品编号", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FFoodName", new LocaleValue("食品名称", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FKindName", new LocaleValue("食品类别", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FDeptNo", new LocaleValue("部门编码", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FDeptName", new LocaleValue("部门名称", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            reportHeader.AddChild("FPrice", new LocaleValue("平均单价", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FOrderQty1", new LocaleValue("下单数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FOrderAmt1", new LocaleValue("下单金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FCauseQty", new LocaleValue("取消数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FCauseAmt", new LocaleValue("取消金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FCauseAmtRate", new LocaleValue("取消金额/下单金额%", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FFreeQty", new LocaleValue("招待数量", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FFreeAmt", new LocaleValue("招待金额", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            reportHeader.AddChild("FFreeAmtRate", new LocaleValue("招待金额/下单金额%", base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return reportHeader;
        }

        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> result = new List<SummaryField>();

            // Plain quantities and amounts can be added up directly in the totals row.
            string[] decimal2SumItem = new string[] { "FOrderQty1", "FOrderAmt1"
                , "FCauseQty", "FCauseAmt"
                , "FFreeQty", "FFreeAmt" };

            // Price and rates cannot be summed, so GetSummaryColumsSQL recomputes them from the
            // summed totals.
            string[] decimal2FormualItem = new string[] { "FPrice"
                , "FCauseAmtRate", "FFreeAmtRate" };

            SummaryField summary = null;
            foreach (string item in decimal2SumItem)
            {
                summary = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                result.Add(summary);
            }
            
            foreach(string item in decimal2FormualItem)
            {
                summary = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.FORMULA);
                result.Add(summary);
            }

            return result;
        }

        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder sumColumns = new StringBuilder();

            foreach (SummaryField field in summaryFields)
            {
                // Each case writes one column expression followed by a comma. A FORMULA key other
                // than the three handled below adds nothing.
                switch (field.SummaryType)
                {
                    //公式
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.FORMULA:
                        if (field.Key == "FPrice")
                        {
                            // The totals-row price is total amount over total quantity, with 0
                            // when quantity sums to 0. For example, 300 / 12 gives 25.
                            sumColumns.AppendFormat("case when SUM(FOrderQty1)=0 then 0 else SUM(FOrderAmt1)/SUM(FOrderQty1) end AS {0}", field.Key);
                            sumColumns.Append(",");
                        }
                        if (field.Key == "FCauseAmtRate")
                        {
                            // The rate is recomputed from the totals rather than adding row rates.
                            // For example, rows with 10 of 100 and 40 of 100 give 50 / 200 = 25%,
                            // not 10% + 40% = 50%.
                            sumColumns.AppendFormat("case when SUM(FOrderAmt1)=0 then 0 else sum(FCauseAmt)/SUM(FOrderAmt1)*100 end AS {0}", field.Key);
                            sumColumns.Append(",");
                        }
                        if (field.Key == "FFreeAmtRate")
                        {
                            sumColumns.AppendFormat("case when SUM(FOrderAmt1)=0 then 0 else sum(FFreeAmt)/SUM(FOrderAmt1)*100 end AS {0}", field.Key);
                            sumColumns.Append(",");
                        }
                        break;
                    case Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM:
                        // The column key doubles as the alias, so the totals row lines up with the
                        // detail columns.
                        sumColumns.AppendFormat("SUM({0}) AS {0}", field.Key);
                        sumColumns.Append(",");
                        break;
                }
            }

            // Drops the comma left after the last column expression.
            sumColumns.Remove(sumColumns.Length - 1, 1);

            return sumColumns.ToString();
        }
    }
}
