/*
 * Builds a report that totals the amounts on six kinds of stock documents by department and
 * material group, with one column per day of the month (F01 to F31) plus a row total.
 * BuilderReportSqlAndTempTable turns the user's filter into a WHERE clause and stores it in
 * StrWhere before calling the base class. ViewTable embeds that clause, the day list and the
 * user's locale into the SQL constant. QryString re-aggregates the pivoted rows. Headers, decimal
 * settings and summary columns are all built from the same StrDateRange list, so they match the
 * pivot columns one for one.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.Report;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.HS.App.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [Description("部门物料分组汇总报表")]
    public class DE_CD_DeptMaterialGroupSummary_YH : IxbeNo.DE.Core.Report.SummaryRptBase
    {
        public DE_CD_DeptMaterialGroupSummary_YH()
        {
            // Rows are sorted by department and then material group, the same columns that
            // GroupByString groups on.
            DefaultOrder = "FDEPTID,FDEPTNAME,FMATERIALGROUP,FMATERIALGROUPNAME";
        }

        public override void Initialize()
        {
            base.Initialize();
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.SimpleAllCols = true;
            this.ReportProperty.DetailReportId = "DE_CD_DeptMaterialGroupSummary";
            this.ReportProperty.DetailReportType = ReportType.REPORT_NORMAL;
        }

        protected override string Caption
        {
            get { return "部门物料分组汇总报表"; }
        }

        protected override string BillKeyFieldName
        {
            get
            {
                return "FDEPTID";
            }
        }

        protected override string GroupByString
        {
            get
            {
                // FDecimal has to appear here because QryString selects it without an aggregate.
                // It is the constant 2 in every branch of the SQL, so grouping on it never splits
                // a department and group pair into extra rows.
                return "Group by FDEPTID,FDEPTNUMBER,FDEPTNAME,FMATERIALGROUP,FMATERIALGROUPNUMBER,FMATERIALGROUPNAME,FDecimal";
            }
        }

        protected string StrDateRange
        {
            get
            {
                string strDateRange = "";
                // Always produces the 31 names "F01,F02,...,F31". For example, i = 5 is padded to
                // "05", which gives "F05,". The trailing comma is cut off after the loop. Days
                // that have no documents still get a column, and the pivot leaves it NULL.
                for (int i = 1; i <= 31; i++)
                {
                    strDateRange += string.Format("F" + i.ToString().PadLeft(2, '0') + ",");
                }
                return strDateRange.Substring(0, strDateRange.Length - 1);
            }
        }

        protected override string ViewTable
        {
            get
            {
                // {0} becomes the PIVOT IN list of day columns, {1} the WHERE clause built by
                // FixFilter, and {2} the locale used to choose material group names. StrWhere must
                // already be set here, or the query would end in an empty WHERE.
                return string.Format("({0}) tmp ", string.Format(SQL, this.StrDateRange, this.StrWhere, this.Context.UserLocale.LCID));
            }
        }

        protected override string QryString
        {
            get
            {
                string strSum = "";
                string strTotal = "";
                string[] strArr = StrDateRange.Split(',');
                foreach (var item in strArr)
                {
                    // For F01 this adds ",SUM(ISNULL(F01,0)) F01" to the select list and
                    // "SUM(ISNULL(F01,0)) +" to the total. ISNULL is needed because the pivot
                    // leaves NULL on days without amounts, and one NULL term would make the whole
                    // FTOTAL sum NULL.
                    strSum += string.Format(",SUM(ISNULL({0},0)) {1}", item, item);
                    strTotal += string.Format("SUM(ISNULL({0},0)) +", item);
                }

                StringBuilder strBuil = new StringBuilder();
                strBuil.AppendLine(string.Format(" FDEPTID"));
                strBuil.AppendLine(string.Format(" ,FDEPTNAME"));                       //名称
                strBuil.AppendLine(string.Format(" ,FDEPTNUMBER"));
                strBuil.AppendLine(string.Format(" ,FMATERIALGROUP"));                      //类别
                strBuil.AppendLine(string.Format(" ,FMATERIALGROUPNUMBER"));
                strBuil.AppendLine(string.Format(" ,FMATERIALGROUPNAME"));
                // The trailing "+" is removed, so FTOTAL becomes the sum of all 31 day sums.
                // AppendFormat adds no line break, so the next line starts with its own leading
                // comma.
                strBuil.AppendFormat(",{0} FTOTAL", strTotal.Substring(0, strTotal.Length - 1));
                strBuil.AppendLine(string.Format(" ,FDecimal"));                        //小数点位数
                strBuil.AppendLine(string.Format(strSum));
                return strBuil.ToString();
            }
        }

        protected override string GetFilterString(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // The real conditions are placed inside the SQL through StrWhere, so this override
            // adds no further condition.
            return "1=1";
        }

        private string FixFilter(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // The three lists are parallel: entry i gives the filter key, the column it is
            // compared with, and how it is compared. Both dates map to FDATE, one as the lower
            // bound and one as the upper bound. The department and material group bounds are read
            // through their Number property.
            List<string> itemFieldKeys = new List<string> { "FBeginDate", "FEndDate", "FSTOCKORGID", "FBILLTYPE", "FDocumentStatus", "FBeginDeptId,Number", "FEndDeptId,Number", "FBeginMaterialGroup,Number", "FEndMaterialGroup,Number" };
            List<string> propertyNames = new List<string> { "FDATE", "FDATE", "FSTOCKORGID", "FBILLTYPE", "FDOCUMENTSTATUS", "FDEPTID", "FDEPTID", "FMATERIALGROUP", "FMATERIALGROUP" };
            List<IxbeNo.DE.Core.Report.FieldType> fieldTypes = new List<IxbeNo.DE.Core.Report.FieldType>
            {
                IxbeNo.DE.Core.Report.FieldType.BEGINDATE,
                IxbeNo.DE.Core.Report.FieldType.ENDDATE,
                IxbeNo.DE.Core.Report.FieldType.BASE,
                IxbeNo.DE.Core.Report.FieldType.BASE,
                IxbeNo.DE.Core.Report.FieldType.BASE,
                IxbeNo.DE.Core.Report.FieldType.BEGINBASEPROPERTY,
                IxbeNo.DE.Core.Report.FieldType.ENDBASEPROPERTY,
                IxbeNo.DE.Core.Report.FieldType.BEGINBASEPROPERTY,
                IxbeNo.DE.Core.Report.FieldType.ENDBASEPROPERTY
            };
            // The generic column names produced by the base method are rewritten to the aliases
            // used in the SQL constant. As a result, department and material group ranges are
            // compared on their codes (I.FNUMBER, H.FNUMBER), not their internal IDs.
            string filterSql = this.GetFilterString(filter, itemFieldKeys, propertyNames, fieldTypes, true);
            filterSql = filterSql.Replace("FDOCUMENTSTATUS", "TMP.FDOCUMENTSTATUS");
            filterSql = filterSql.Replace("FMATERIALGROUP", "H.FNUMBER");
            filterSql = filterSql.Replace("FDEPTID", "I.FNUMBER");
            filterSql = filterSql.Replace("FBILLTYPE", "TMP.FBILLTYPE");
            filterSql = filterSql.Replace("FSTOCKORGID", "TMP.FSTOCKORGID");
            filterSql = filterSql.Replace("FDATE", "TMP.FDATE");
            return filterSql;
        }

        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Starts from the base list and makes every day column and FTOTAL take their
                // decimal places from FDecimal, which the SQL sets to 2 on every row.
                List<DecimalControlField> result = base.DecimalControlList;
                DecimalControlField field = null;
                string[] strArr = StrDateRange.Split(',');
                foreach (var item in strArr)
                {
                    field = new DecimalControlField();
                    field.ByDecimalControlFieldName = item;
                    field.DecimalControlFieldName = "FDecimal";
                    result.Add(field);
                }
                field = new DecimalControlField();
                field.ByDecimalControlFieldName = "FTOTAL";
                field.DecimalControlFieldName = "FDecimal";
                result.Add(field);
                return result;
            }
        }


        #region 报表数据查询语句
        /// <summary>
        /// The inner UNION ALL gathers document lines. Purchase receipts and store receipts keep a
        /// positive amount, while purchase returns, store returns, delivery outbound and delivery
        /// returns are multiplied by -1. CONVERT style 112 gives yyyymmdd, and SUBSTRING(...,7,2)
        /// keeps the day, so a document on day 7 becomes column F07. PIVOT implicitly groups by
        /// every other column, including bill number and material, so one department and group pair
        /// can still span many rows. That is why QryString sums the day columns again.
        /// </summary>
        private const string SQL = @"
            SELECT * FROM (
                SELECT TMP.FBILLTYPE
						,TMP.FBILLNO
						,TMP.FDOCUMENTSTATUS
						,TMP.FSTOCKORGID
						,TMP.FDEPTID
						,TMP.FMATERIALID
						,'F'+SUBSTRING(CONVERT(NVARCHAR(20),TMP.FDATE,112),7,2) FDATE
						,ROUND(TMP.FAMOUNT,2) FAMOUNT
						,TMP.FDecimal
						,G.FNAME FDEPTNAME
						,E.FMATERIALGROUP FMATERIALGROUP
						,F.FNAME FMATERIALGROUPNAME
                        ,H.FNUMBER FMATERIALGROUPNUMBER
                        ,I.FNUMBER FDEPTNUMBER
					FROM (
						SELECT A.FBILLNO FBILLNO ,D.FNUMBER FBILLTYPE,A.FDOCUMENTSTATUS,A.FSTOCKORGID FSTOCKORGID
						,A.FSTOCKDEPTID FDEPTID,B.FMATERIALID FMATERIALID ,A.FDATE FDATE,C.FAMOUNT FAMOUNT,2 FDecimal
						FROM t_STK_InStock A --采购入库单 （金额）
						INNER JOIN T_STK_INSTOCKENTRY B ON A.FID=B.FID
						INNER JOIN T_STK_INSTOCKENTRY_F C ON B.FENTRYID=C.FENTRYID 
						INNER JOIN T_BAS_BILLTYPE D ON A.FBILLTYPEID=D.FBILLTYPEID AND A.FOBJECTTYPEID='STK_InStock'

						UNION ALL
						SELECT A.FBILLNO FBILLNO ,D.FNUMBER FBILLTYPE,A.FDOCUMENTSTATUS,A.FSTOCKORGID FSTOCKORGID
						,A.FMRDEPTID FDEPTID,B.FMATERIALID FMATERIALID,A.FDATE FDATE,C.FAMOUNT*-1 FAMOUNT,2 FDecimal
						FROM t_PUR_MRB A --采购退料单（金额）
						INNER JOIN T_PUR_MRBENTRY B ON A.FID=B.FID
						INNER JOIN T_PUR_MRBENTRY_F C ON B.FENTRYID=C.FENTRYID  
						INNER JOIN T_BAS_BILLTYPE D ON A.FBILLTYPEID=D.FBILLTYPEID AND A.FOBJECTTYPEID='PUR_MRB'

						UNION ALL
						SELECT A.FBILLNO FBILLNO ,D.FNUMBER FBILLTYPE,A.FDOCUMENTSTATUS,A.FSTOCKORGID FSTOCKORGID
						,A.FSTOCKDEPTID FDEPTID,B.FMATERIALID FMATERIALID,A.FDATE FDATE,B.FRealAmount FAMOUNT,2 FDecimal
						FROM T_SCMS_ALLOTRECEIPT A --门店收货单（实收金额）
						INNER JOIN T_SCMS_ALLOTRECEIPTENTRY B ON A.FID=B.FID
						INNER JOIN T_BAS_BILLTYPE D ON A.FBILLTYPEID=D.FBILLTYPEID AND A.FOBJECTTYPEID='DE_SCMS_ALLOTRECEIPT'

						UNION ALL
						SELECT A.FBILLNO FBILLNO ,D.FNUMBER FBILLTYPE,A.FDOCUMENTSTATUS,A.FSTOCKORGID FSTOCKORGID
						,A.FMRDEPTID FDEPTID,B.FMATERIALID FMATERIALID,A.FDATE FDATE,B.FRTAMOUNT*-1 FAMOUNT,2 FDecimal
						FROM T_SCMS_DRB A --门店退货单 （金额）
						INNER JOIN T_SCMS_DRBETY B ON A.FID=B.FID
						INNER JOIN T_BAS_BILLTYPE D ON A.FBILLTYPEID=D.FBILLTYPEID AND A.FOBJECTTYPEID='DE_SCMS_DRB'

						UNION ALL
						SELECT A.FBILLNO FBILLNO ,D.FNUMBER FBILLTYPE,A.FDOCUMENTSTATUS,A.FSTOCKORGID FSTOCKORGID
						,A.FDELIVERYDEPTID FDEPTID,B.FMATERIALID FMATERIALID,A.FDATE FDATE,C.FAMOUNT*-1 FAMOUNT,2 FDecimal
						FROM T_SAL_OUTSTOCK A --配送出库单 （金额）
						INNER JOIN T_SAL_OUTSTOCKENTRY B ON A.FID=B.FID
						INNER JOIN T_SAL_OUTSTOCKENTRY_F C ON B.FENTRYID=C.FENTRYID
						INNER JOIN T_BAS_BILLTYPE D ON A.FBILLTYPEID=D.FBILLTYPEID AND A.FOBJECTTYPEID='SAL_OUTSTOCK'

						UNION ALL
						SELECT A.FBILLNO FBILLNO ,D.FNUMBER FBILLTYPE,A.FDOCUMENTSTATUS,A.FSTOCKORGID FSTOCKORGID
						,A.FSTOCKDEPTID FDEPTID,B.FMATERIALID FMATERIALID, A.FDATE FDATE,C.FAMOUNT*-1 FAMOUNT,2 FDecimal
						FROM T_SAL_RETURNSTOCK A --配送退货单
						INNER JOIN T_SAL_RETURNSTOCKENTRY B ON A.FID=B.FID
						INNER JOIN T_SAL_RETURNSTOCKENTRY_F C ON B.FENTRYID=C.FENTRYID
						INNER JOIN T_BAS_BILLTYPE D ON A.FBILLTYPEID=D.FBILLTYPEID AND A.FOBJECTTYPEID='SAL_RETURNSTOCK'

					) TMP 
					LEFT JOIN T_BD_MATERIAL E ON TMP.FMATERIALID=E.FMATERIALID
					LEFT JOIN T_BD_MATERIALGROUP_L F ON E.FMATERIALGROUP=F.FID AND F.FLOCALEID={2}
					LEFT JOIN T_BD_DEPARTMENT_L G ON TMP.FDEPTID=G.FDEPTID
					LEFT JOIN T_BD_MATERIALGROUP H ON E.FMATERIALGROUP =H.FID 
					LEFT JOIN T_BD_DEPARTMENT I ON G.FDEPTID=I.FDEPTID

                    WHERE {1}                                                   --部门为空不处理，TMP.FDEPTID > 0 AND 
                ) T PIVOT(SUM(FAMOUNT) FOR FDATE IN ({0})) P";
        #endregion

        /// <summary>
        /// Holds the WHERE clause for the current run. It is set only in
        /// BuilderReportSqlAndTempTable and read only by ViewTable.
        /// </summary>
        private string StrWhere;

        public override void BuilderReportSqlAndTempTable(Kingdee.BOS.Core.Report.IRptParams filter, string tableName)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // This must come before the base call, so that ViewTable already contains this
            // filter's conditions.
            this.StrWhere = FixFilter(filter);
            base.BuilderReportSqlAndTempTable(filter, tableName);
        }

        public override ReportTitles GetReportTitles(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles title = new ReportTitles();
            // A date title is added only when that date was entered. It is shown in the current
            // culture's short date format.
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
            {
                title.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
            {
                title.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
            }
            // The range titles are built from the begin and end fields of the custom filter, using
            // each one's Number and Name.
            title.AddTitle("FDEPTIDRange", this.GetObjRange(customFilter, "FBeginDeptId", "FEndDeptId", "Number", "Name"));
            title.AddTitle("FMATERIALGROUPRange", this.GetObjRange(customFilter, "FBeginMaterialGroup", "FEndMaterialGroup", "Number", "Name"));
            return title;
        }

        public override ReportHeader GetReportHeaders(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            // Every column is added with its SQL storage type. Text columns describe the row, and
            // decimal columns hold the FTOTAL amount and the daily amounts.
            header.AddChild("FDEPTNAME", new LocaleValue("部门", this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FDEPTNUMBER", new LocaleValue("部门编码", this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FMATERIALGROUPNAME", new LocaleValue("物料分组", this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FMATERIALGROUPNUMBER", new LocaleValue("物料分组编码", this.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FTOTAL", new LocaleValue("合计", this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            string[] strArr = StrDateRange.Split(',');
            foreach (var item in strArr)
            {
                string strTemp = item;
                // The caption swaps F for D, so the column F07 is shown as "D07". The field key
                // stays F07 to match the pivot column.
                header.AddChild(strTemp, new LocaleValue(strTemp.Replace('F', 'D'), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            }
            return header;
        }

        public override List<string> SummaryBasisMap(string tableName)
        {
            return null;
        }

        public override KeyValuePair<string, string>[] SummaryRules
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 获取合计列字段信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(Kingdee.BOS.Core.Report.IRptParams filter)
        {
            // Lists the same 32 columns as DecimalControlList, the 31 days plus FTOTAL, each
            // summed.
            List<SummaryField> results = new List<SummaryField>();
            SummaryField field = null;
            string[] strArr = StrDateRange.Split(',');
            foreach (var item in strArr)
            {
                field = new SummaryField(item, BOSEnums.Enu_SummaryType.SUM);
                results.Add(field);
            }
            field = new SummaryField("FTOTAL", BOSEnums.Enu_SummaryType.SUM);
            results.Add(field);
            return results;
        }

        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder strSum = new StringBuilder();
            foreach (SummaryField f in summaryFields)
            {
                BOSEnums.Enu_SummaryType summaryType;
                summaryType = f.SummaryType;
                // Only SUM fields are emitted, for example "SUM(F01) AS F01,". The last comma is
                // removed afterwards. If no field is SUM, the builder is empty and that removal
                // throws ArgumentOutOfRangeException.
                if (summaryType == BOSEnums.Enu_SummaryType.SUM)
                {
                    strSum.AppendFormat("SUM({0}) AS {0}", f.Key);

                    strSum.Append(",");
                }
            }

            //去掉最后一个","
            strSum.Remove(strSum.Length - 1, 1);
            return strSum.ToString();
        }
    }
}
