    /*
     * Defines the server-side plugin for the food-cancellation detail report. It points the report
     * at the cancel variant of the cause query, wrapped as a derived table, and lists the columns
     * to read from it. It builds the row filter from the parent report the user drilled from (the
     * refund report, the cancel summary, or any parent with a quick filter), or from the
     * filter-panel fields when the report is opened directly. Titles, decimal precision and summed
     * totals use the same column names, so renaming a column in QryString means renaming it in
     * those members too.
     */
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
        [Description("食品取消明细报表—服务端插件（新）")]
        public class FoodCancelAndFreeRpt_New : FoodRpt_New
        {
            protected override string Caption
            {
                get
                {
                    return "食品取消明细报表";
                }
            }

            protected override string BillKeyFieldName
            {
                get
                {
                    return "FBillNo";
                }
            }

            protected override string ViewTable
            {
                get
                {
                    // The derived table is aliased tmpTbl so the column list and filter can name
                    // its columns directly; CauseType_New.Cancel asks the cause query for its
                    // cancel variant.
                    return string.Format("({0}) tmpTbl", CAUSEFORMAT(CauseType_New.Cancel));
                }
            }

            protected override System.Collections.Generic.List<Kingdee.BOS.Core.Report.DecimalControlField> DecimalControlList
            {
                get
                {
                    //需要进行精度控制的列 
                    List<DecimalControlField> list = base.DecimalControlList;
                    DecimalControlField field = null;
                    // Each of these five quantity and amount columns takes its decimal places from
                    // the FDecimal column of the same row. They are added to the precision fields
                    // the base already returns, not put in their place.
                    List<string> listNumColumns = new List<string>
            {"FPrice","FCauseQty","FCauseAmt","FFreeQty","FFreeAmt"};

                    foreach (var item in listNumColumns)
                    {
                        // A new field object is created for each column because the list holds
                        // references; reusing one object would leave every entry pointing at the
                        // last column name.
                        field = new DecimalControlField();
                        field.ByDecimalControlFieldName = item;
                        field.DecimalControlFieldName = "FDecimal";
                        list.Add(field);
                    }

                    return list;
                }
            }

            protected override string QryString
            {
                get
                {
                    StringBuilder sb = new StringBuilder();

                    // The grouping column from FGOrder goes first, which is why every later column
                    // is appended with a leading comma.
                    sb.Append(FGOrder);

                    sb.Append(",FOrgName");
                    sb.Append(",FFoodNo");
                    sb.Append(",FFoodName");
                    sb.Append(",FKindName");
                    sb.Append(",FDeptNo");
                    sb.Append(",FDeptName");
                    // Style 11 renders the shop day as yy/mm/dd, dropping the time of day.
                    sb.Append(",CONVERT(varchar(100),FShopDay,11) FShopDay");
                    sb.Append(",FBillID");
                    sb.Append(",FBillNo");
                    sb.Append(",FFloorNo");
                    sb.Append(",FFloorName");
                    sb.Append(",FRoomNo");
                    sb.Append(",FRoomName");
                    sb.Append(",FPrice");
                    sb.Append(",FOrderENo");
                    sb.Append(",FOrderEName");
                    sb.Append(",FOrderTime");
                    // Style 8 keeps only the hh:mi:ss part of this elapsed-time value, so a gap of
                    // one day and two hours would read 02:00:00.
                    sb.Append(",CONVERT(varchar(100),FOrderCauseDiffTime,8) FOrderCauseDiffTime");
                    sb.Append(",FCauseENo");
                    sb.Append(",FCauseEName");
                    sb.Append(",FCauseTime");
                    sb.Append(",FCauseName");
                    sb.Append(",FCauseQty");
                    sb.Append(",FCauseAmt");
                    sb.Append(",FFreeENo");
                    sb.Append(",FFreeEName");
                    sb.Append(",FFreeTime");
                    sb.Append(",CONVERT(varchar(100),FOrderFreeDiffTime,8) FOrderFreeDiffTime");
                    sb.Append(",FFreeName");
                    sb.Append(",FFreeQty");
                    sb.Append(",FFreeAmt");
                    // FDecimal is selected so that DecimalControlList has its precision source in
                    // every row.
                    sb.Append(",FDecimal");

                    return sb.ToString();
                }
            }

            protected override string GetFilterString(IRptParams filter)
            {
                // The branches below are checked in order and the first match returns. The two
                // named parent reports therefore take priority over the generic quick-filter case,
                // even when their own quick filter is non-empty.
                var fp = filter.GetParentReportFilter();

                #region 退款明细追查过来
                // Drilled from the refund report: the current parent row's organization, shop day
                // and bill id are joined with And into one condition, and the parent's quick
                // filter is not carried over.
                if (fp != null && fp.SchemeEntity.FormID == "JALMEREN_POS_RefundBillRpt")
                {
                    var row = filter.GetParentReportCurrentRow();

                    string numFilter = string.Format("{0} And {1} and {2}",
                        this.GetSingleByKey(row, "FORGID"),
                        this.GetSingleByKey(row, "FShopDay"),
                        this.GetSingleByKey(row, "FBillID"));

                    // Each drill-through branch clears CustomParams and returns at once, so the
                    // filter-panel key lists at the end are never consulted for it.
                    filter.CustomParams.Clear();
                    return numFilter;
                }
                #endregion
                #region 退餐汇总追查过来
                if (fp != null && fp.SchemeEntity.FormID == "JALMEREN_DE_FoodCancelSummaryRpt_New")
                {
                    var row = filter.GetParentReportCurrentRow();

                    //替换一些基础资料编码代字段名称缺省值
                    string quickFilterString = fp.QuickFilterString.Replace("FSHOPID", "FORGID")
                        .Replace("FFoodDeptNo", "FDeptNo")
                        .Replace("FFoodKindNo", "FKINDNO")
                        .Replace("FFoodKindName", "FKindName")
                        .Replace("FFoodDeptName", "FDeptName");

                    // When the rewritten quick filter is blank, no leading And is emitted, and the
                    // condition is just organization plus food number.
                    string numFilter = string.Format("{0}{1} and {2}",
                        string.IsNullOrWhiteSpace(quickFilterString) ? "" : quickFilterString + " And ",
                        this.GetSingleByKey(row, "ForgID"),
                        this.GetSingleByKey(row, "FFoodNo"));

                    filter.CustomParams.Clear();
                    return numFilter;
                }
                #endregion

                //传递快速过滤过来
                if (fp != null && !string.IsNullOrWhiteSpace(fp.QuickFilterString))
                {
                    // Any other parent with a quick filter: its text is used as-is, without the
                    // renaming above, and is combined with the current row's organization and food
                    // number.
                    var row = filter.GetParentReportCurrentRow();

                    string numFilter = string.Format("{0} And {1} and {2}",
                         fp.QuickFilterString,
                        this.GetSingleByKey(row, "ForgID"),
                        this.GetSingleByKey(row, "FFoodNo"));

                    filter.CustomParams.Clear();
                    return numFilter;
                }

                // The three lists are read by position. Entry i of keyList is the filter-panel
                // key, entry i of fieldKeyList is the report column, and entry i of fieldTypes
                // says how to compare them. All three must keep the same eight items in the same
                // order.
                List<string> keyList = new List<string> {"FOrgId",
                "FBeginDate","FEndDate","FBeginFloorId,Number","FBeginRoomId,Number",
                "FBeginFoodDeptId,Number","FBeginFoodKindId,Number","FBeginFoodId,Number"   };

                // FBeginDate and FEndDate both map to FShopDay; their DateBegin and DateEnd types
                // make them the lower and upper bounds of one range.
                List<string> fieldKeyList = new List<string> {"FOrgId",
                "FShopDay","FShopDay","FFloorNO","FRoomNO",
                "FDeptNO","FKindNO","FFoodNO"   };

                List<FieldType> fieldTypes = new List<FieldType> { FieldType.Numeric,
                FieldType.DateBegin,FieldType.DateEnd,FieldType.Numeric,FieldType.Numeric,
                FieldType.Numeric,FieldType.Numeric,FieldType.Numeric};

                return this.GetFilterString(filter, keyList, fieldKeyList, fieldTypes, isQueryBaseinfoFiled: true);
            }

            //获取报表头显示内容 
            public override ReportTitles GetReportTitles(IRptParams filter)
            {
                DynamicObject customFilter = filter.FilterParameter.CustomFilter;
                // With no organization chosen, the base report titles are returned unchanged.
                if (customFilter["FOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FOrgId"].ToString()))
                {
                    return base.GetReportTitles(filter);//如果没录入组织号，就传递查询融合的Title
                }
                ReportTitles title = new ReportTitles();
                //不指定组织则日期为空  
                if (this.GetDataByKey(customFilter, "FOrgId").Length > 0)
                {
                    // Each date title is added only when that date was entered, and it shows just
                    // the short date part.
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
                    {
                        title.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                    }
                    if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
                    {
                        title.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                    }
                    // Within this branch the five range titles are added whether or not anything
                    // was selected, taking whatever GetMulFilterString returns.
                    title.AddTitle("FFloorRange", this.GetMulFilterString(filter, "FBeginFloorId"));

                    title.AddTitle("FRoomRange", this.GetMulFilterString(filter, "FBeginRoomId"));
                    title.AddTitle("FFoodDeptRange", this.GetMulFilterString(filter, "FBeginFoodDeptId"));
                    title.AddTitle("FFoodKindRange", this.GetMulFilterString(filter, "FBeginFoodKindId"));
                    title.AddTitle("FFoodRange", this.GetMulFilterString(filter, "FBeginFoodId"));
                }

                return title;
            }

            public override List<Kingdee.BOS.Core.Report.SummaryField> GetSummaryColumnInfo(IRptParams filter)
            {
                List<Kingdee.BOS.Core.Report.SummaryField> lstItemSum = new List<Kingdee.BOS.Core.Report.SummaryField>();


                // Only the quantity and amount columns are totalled; FPrice is a unit price and is
                // left out of the sums.
                string[] filedItem = new string[]{ 
            "FCauseQty" , "FCauseAmt","FFreeQty","FFreeAmt"       
            };

                Kingdee.BOS.Core.Report.SummaryField sumclm = null;
                foreach (string item in filedItem)
                {
                    sumclm = new Kingdee.BOS.Core.Report.SummaryField(item,
                        Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                    lstItemSum.Add(sumclm);
                }
                return lstItemSum;
            }
        }
    }
