/*
 * Builds the member contribution report: for each day, organization name, card number and guest
 * name, it counts card journal entries and sums their consumed plus stored amounts.
 * BuilderReportSqlAndTempTable composes one SELECT INTO statement that writes rows straight into
 * the temp table the platform names. That statement takes its inner WHERE fragment from
 * BuildFilters and its outer filter from get_advancedWhere. GetDataByKey turns filter values into
 * strings where empty means unset, and both BuildFilters and GetReportTitles read the same custom
 * filter through it. The headers, summary columns and decimal settings describe the FConTriCount
 * and FConTriMOUNT columns that the SQL produces.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.CommonFilter;
using static Kingdee.BOS.Core.Enums.BOSEnums;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 会员贡献度分析报表
    /// </summary>
    [Description("会员贡献度分析报表")]
    public class DE_CRM_ConsumeConDegreeAnalyzeRpt: SysReportBaseService
    {
        /// <summary>
        /// SetDecimalControl runs before base.Initialize. Because IsCreateTempTableByPlugin is set,
        /// the SELECT INTO in BuilderReportSqlAndTempTable must itself create the table it is
        /// given. FID is the GUID column that query generates for each grouped row.
        /// </summary>
        public override void Initialize()
        {
            SetDecimalControl();
            base.Initialize();
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("会员贡献度分析", base.Context.UserLocale.LCID);
            this.IsCreateTempTableByPlugin = true;      // 是否由插件创建临时表，否则传入的tablename为空
            this.ReportProperty.IsUIDesignerColumns = false;    // 报表锁定列

            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.SimpleAllCols = false;
            this.ReportProperty.PrimaryKeyFieldName = "FID";        // 指定主键字段名，如果指定，取汇总值方法GetSummaryTotal统一根据主键字段名取汇总值
            this.ReportProperty.IsDefaultOnlyDspSumAndDetailData = true; // 是否默认只显示汇总和明细数据
        }

        /// <summary>
        /// Column keys match the aliases the SQL produces: FDate, FORGID, FGuestNo, FGuestName,
        /// FConTriCount and FConTriMOUNT.
        /// </summary>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            header.AddChild("FDate", new LocaleValue("日期"));
            header.AddChild("FORGID", new LocaleValue("组织"));
            header.AddChild("FGuestNo", new LocaleValue("会员编号"));
            header.AddChild("FGuestName", new LocaleValue("会员姓名"));
            // AddChild with no key makes a parent node, and the two contribution columns below it
            // are stored as decimals.
            var contributionHeader = header.AddChild();
            contributionHeader.AddChild("FConTriCount", new LocaleValue(ResManager.LoadKDString("贡献次数", "016024000000479", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            contributionHeader.AddChild("FConTriMOUNT", new LocaleValue(ResManager.LoadKDString("贡献金额", "016024000000479", SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }


        /// <summary>
        /// 构建报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // 加工报表数据 tableName,创建临时表名称，返回ds取数
            base.BuilderReportSqlAndTempTable(filter, tableName);
            // The default sort is by FDate, and a non-empty SortString chosen by the user replaces
            // it, padded with spaces. The formatted KSQL_SEQ text fills placeholder {0} as an
            // extra column beside every grouped column in the outer select.
            string sortStr = string.Format(KSQL_SEQ, "FDate");//序时簿排序字段
            //自定义过滤
            var customFilter = filter.FilterParameter;
            if (customFilter.SortString.Length > 0)//如果有排序字段，则按用户选中的字段列排序
            {
                sortStr = string.Format(KSQL_SEQ, " " + filter.FilterParameter.SortString.ToString() + " ");
            }
            // The inner query reads DISTINCT journal rows, so two entries with identical card,
            // date, amounts, operation type and organization count once. Style 23 cuts FDate to
            // its yyyy-mm-dd day, so entries from one day group together. Each group gets a fresh
            // newid() as FID, a constant 2 in FDecimal, a row count, and the sum of
            // FCONSUMEAMOUNT+FSTOREAMOUNT at two decimals. For example, entries of 30+0 and 0+50
            // for one card on one day give FConTriCount 2 and FConTriMOUNT 80.00. BuildFilters
            // fills {2} in the inner WHERE, where FDate is the unconverted source column. The
            // advanced filter {3} applies to the grouped result.
            string sqlStr =string.Format(
                 @"/*dialect*/
                        select*,{0} into {1} from (
                                 select newid() FID,FDate, FORGID,FGuestNo,2 FDecimal,FGuestName,Count(1) as FConTriCount
                                 ,convert(decimal(18,2),sum(bb.FCONSUMEAMOUNT+bb.FSTOREAMOUNT)) as FConTriMOUNT
                                 from(
                                 select Convert(varchar(100), b.FDate, 23) as FDate  --营业日期
                                 ,CO.FNAME as FORGID  --组织
                                 ,b.FCARDNUMBER as FGuestNo--会员编号
                                 ,TGL.FNAME as FGuestName --会员姓名
                                 ,FCONSUMEAMOUNT
                                 ,FSTOREAMOUNT
                                 FROM (select distinct FGUESTCARDID,FCARDNUMBER,FDate,FCONSUMEAMOUNT,FSTOREAMOUNT,FOPTYPE,FORGID from T_CRM_CARDJOURNALACCOUNT) b 
                                 LEFT JOIN T_CRM_GUESTCARD g ON b.FGUESTCARDID = g.FID 
                                 LEFT JOIN T_CRM_GUEST_L AS TGL ON g.FGUESTID = TGL.FID 
                                 LEFT OUTER JOIN dbo.T_org_organizations_L AS CO ON b.FORGID = CO.FORGID
                                 where 1=1 {2} 
                                 )bb 
                                 group by FDate, FORGID,FGuestNo,FGuestName
                                 )a {3}", sortStr, tableName, BuildFilters(filter), get_advancedWhere(filter));

            // This runs only for its effect of creating and filling tableName; the returned
            // objects are not used.
            DBUtils.ExecuteDynamicObject(this.Context, sqlStr);
        }

        /// <summary>
        /// 根据关键字取出动态对象值
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the value's text. It returns an empty string when the object is null, the
            // value is null or blank, or reading the key throws. Callers therefore test Length > 0
            // to mean the filter field is set.
            var str = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    str = dy[key].ToString();
                }
            }
            catch
            {
                str = string.Empty;
            }
            return str;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes so a value stays inside one quoted SQL literal: a'b becomes
            // a''b. A null value is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 将逗号分隔的组织ID转换为数值列表
        /// </summary>
        private static string ToIdList(string value)
        {
            // Keeps only the comma-separated parts that parse as long integers and writes them
            // back in parsed form, so " 101, x,,0102" becomes "101,102". If no part parses, the
            // result is an empty string.
            var ids = new List<string>();
            foreach (var part in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long id;
                if (long.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// 构建过滤条件
        /// </summary>
        private object BuildFilters(IRptParams filter)
        {
            // Each condition starts with AND so that it follows the fixed "where 1=1" in the SQL.
            // If no valid organization ID is given, 1<>1 is added and the report returns no rows.
            string whereStr = string.Empty;
            var customFilter = filter.FilterParameter.CustomFilter;
            var orgIdList = ToIdList(GetDataByKey(customFilter, "FDoneOrgId"));
            if (orgIdList.Length > 0)
            {
                whereStr += string.Format(" AND b.FORGID in ({0})", orgIdList);
            }
            else
            {
                whereStr += string.Format(" AND 1<>1 ");
            }
            if (GetDataByKey(customFilter, "FBeginShopDay").Length > 0)
            {
                whereStr += string.Format(" AND FDate >= '{0}'", EscapeSql(customFilter["FBeginShopDay"].ToString()));
            }
            if (GetDataByKey(customFilter, "FEndShopDay").Length > 0)
            {
                // Adding one day and comparing with < keeps the whole end day, including entries
                // timed later on that day.
                whereStr += string.Format(" AND FDate < DATEADD(DAY,1,'{0}') ", EscapeSql(customFilter["FEndShopDay"].ToString()));
            }
            if (GetDataByKey(customFilter, "FBeginCardNo").Length > 0)
            {
                // Card range bounds come from the Number property of the selected card objects and
                // are compared as strings.
                whereStr += string.Format(" AND FCARDNUMBER >= '{0}'", EscapeSql(((DynamicObject)customFilter["FBeginCardNo"])["Number"].ToString()));
            }
            if (GetDataByKey(customFilter, "FEndCardNo").Length > 0)
            {
                whereStr += string.Format(" AND FCARDNUMBER <= '{0}'", EscapeSql(((DynamicObject)customFilter["FEndCardNo"])["Number"].ToString()));
            }

            // An FConDegree of AB selects both operation types A and B. Any other non-empty value
            // is matched exactly, and an empty value adds no operation-type condition.
            if (GetDataByKey(customFilter,"FConDegree").Length > 0)
            {
                if (GetDataByKey(customFilter, "FConDegree") == "AB")
                {
                    whereStr += " AND FOPTYPE in ('A','B') ";
                }
                else
                {
                    whereStr += string.Format(" AND FOPTYPE = '{0}' ", EscapeSql(GetDataByKey(customFilter, "FConDegree")));
                }
            }
            // As a side effect of building the SQL, this clears QuickFilterString on the shared
            // filter object.
            filter.FilterParameter.QuickFilterString = "";
            return whereStr.ToString();
        }
        /// <summary>
        /// If FDoneOrgId is null or blank, only the base titles are returned and none of the custom
        /// titles below are added.
        /// </summary>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // 筛选条件的字符串对象可以先构建好，然后传入报表服务中统一进行处理，此处方式仅供参考
            string conDegree = "";
            var customFilter=filter.FilterParameter.CustomFilter;
            if ( customFilter["FDoneOrgId"] == null|| string.IsNullOrWhiteSpace(customFilter["FDoneOrgId"].ToString()))
            {
                // 为空 不出任何数据
                return base.GetReportTitles(filter);
            }
            ReportTitles reportTitles = new ReportTitles();
            if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "FBeginShopDay")))
            {
                // The date is shown in the current culture's short date form. Convert.ToDateTime
                // throws if the stored text is not a date.
                reportTitles.AddTitle("FBeginShopDay", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginShopDay")).ToShortDateString());
            }
            if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "FEndShopDay")))
            {
                reportTitles.AddTitle("FEndShopDay", Convert.ToDateTime(GetDataByKey(customFilter, "FEndShopDay")).ToShortDateString());
            }
            // Maps the operation-type choice to its caption: AB to 全部, A to 储值, B to 消费. Any other
            // value leaves the title as empty text.
            if (this.GetEnmString(filter, "FConDegree") == "AB")
            {
                conDegree = "全部";
            }
            else if (this.GetEnmString(filter, "FConDegree") == "A")
            {
                conDegree = "储值";
            }
            else if (this.GetEnmString(filter, "FConDegree") == "B")
            {
                conDegree = "消费";
            }
            reportTitles.AddTitle("FConDegree", conDegree);
            return reportTitles;
        }
        /// <summary>
        /// The trimmed advanced filter string becomes a WHERE over the outer grouped table, so it
        /// can use output columns such as FConTriMOUNT. A blank string yields no clause.
        /// </summary>
        private string get_advancedWhere(IRptParams filter)
        {
            //是否有高级过滤条件
            var advancedWhere = "";
            advancedWhere = filter.FilterParameter.FilterString.Trim();
            if (!string.IsNullOrEmpty(advancedWhere))
            {
                advancedWhere = " where " + advancedWhere;
            }
            return advancedWhere;
        }

        /// <summary>
        /// 报表内容合计行
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // 自定义汇总列
            List<SummaryField> summaryCols = new List<SummaryField>();
            // Both contribution columns are totaled with SUM in the summary row.
            string[] summaryArray = new string[] { "FConTriCount", "FConTriMOUNT" };
            // 合计字段
            SummaryField summaryColsInfo = null;
            foreach (var e in summaryArray)
            {
                summaryColsInfo = new SummaryField(e, Enu_SummaryType.SUM);
                summaryCols.Add(summaryColsInfo);
            }
            return summaryCols;
        }

        /// <summary>
        /// 解决科学计数
        /// </summary>
        protected void SetDecimalControl()
        {
            // Builds one DecimalControlField per contribution column. Each entry names FDecimal,
            // the column the SQL fills with 2, as its precision source.
            List<DecimalControlField> decimalCols = new List<DecimalControlField>();
            DecimalControlField decimalField = new DecimalControlField();
            List<string> keys = new List<string>(){
                "FConTriCount",
                "FConTriMOUNT",

            };
            foreach (var key in keys)
            {
                decimalField = new DecimalControlField();
                decimalField.ByDecimalControlFieldName = key;
                decimalField.DecimalControlFieldName = "FDecimal";
                decimalCols.Add(decimalField);
            }
        }



    }
}
