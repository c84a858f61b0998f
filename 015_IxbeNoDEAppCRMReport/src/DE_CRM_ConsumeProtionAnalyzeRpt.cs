/*
 * Builds a report of how much of each day's settled POS business at each organization is member
 * spending. For every business day and organization it counts settled bills, counts the bills
 * matched to a card journal row, sums member and total amounts, and derives two percentage
 * columns. BuilderReportSqlAndTempTable composes one dialect SQL statement and writes its result
 * into the temp table named by the caller. That statement takes its conditions from BuildFilters
 * (custom filter fields) and getAdvancedWhere (generic filter string). GetReportHeaders declares
 * the columns the query must produce. GetSummaryColumnInfo and GetSummaryColumsSQL rebuild the
 * percentage totals from summed counts and amounts instead of averaging row percentages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;


using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.CRM.Report
{
    [Description("会员消费占比分析报表")]
    public class DE_CRM_ConsumeProtionAnalyzeRpt : SysReportBaseService
    {
        public override void Initialize()
        {
            this.SetDecimalControl();
            base.Initialize();

            //报表类型
            this.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            this.ReportProperty.ReportName = new LocaleValue("会员消费占比分析", base.Context.UserLocale.LCID);
            // Tells the base service that this class creates and fills the temp table itself,
            // which BuilderReportSqlAndTempTable does with SELECT ... INTO.
            this.IsCreateTempTableByPlugin = true;
            //需要动态列 时关闭此处
            this.ReportProperty.IsUIDesignerColumns = false;
            //分组汇总
            this.ReportProperty.IsGroupSummary = true;
            //简易账表
            this.ReportProperty.SimpleAllCols = false;
            // FID is produced by newid() in the query, so each row has a unique key within one
            // run, but keys differ between runs.
            this.ReportProperty.PrimaryKeyFieldName = "FID";
            //审计信息设置打开  （仅看到汇总数据）
            ReportProperty.IsDefaultOnlyDspSumAndDetailData = true;
        }
        /// <summary>
        /// 栏目标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            var header = new ReportHeader();
            // FDate and FOrgID are the two grouping columns of the query; FOrgID carries the
            // organization's localized name, not its id.
            header.AddChild("FDate", new LocaleValue("日期")); 
            header.AddChild("FOrgID", new LocaleValue("组织"));
            // An unnamed parent header groups the six measure columns under one band.
            ListHeader field = header.AddChild();
            field.AddChild("FCardJournalAccountCount", new LocaleValue(ResManager.LoadKDString("会员消费笔数", "016024000000479", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            field.AddChild("FPOSBillCount", new LocaleValue(ResManager.LoadKDString("总消费笔数", "016024000000480", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            // Holds a percentage, not a fraction: 30 member bills out of 120 bills shows as 25.00.
            field.AddChild("FNboPpt", new LocaleValue(ResManager.LoadKDString("会员消费笔数占比%", "016024000000481", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            field.AddChild("FPosBillAmt", new LocaleValue(ResManager.LoadKDString("会员消费金额", "016024000000482", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            field.AddChild("FBillAmt", new LocaleValue(ResManager.LoadKDString("总消费金额", "016024000000483", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            field.AddChild("FAmtPpt", new LocaleValue(ResManager.LoadKDString("会员消费金额占比%", "016024000000484", SubSystemType.BOS), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            return header;
        }

        /// <summary>
        /// 创建临时表并写入数据
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="tableName">临时表名</param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            base.BuilderReportSqlAndTempTable(filter, tableName);

            //排序
            string seq = string.Format(KSQL_SEQ, "FDate");

            //Sort
            FilterParameter param = filter.FilterParameter;
            // A user-chosen sort replaces the default FDate ordering inside the inherited KSQL_SEQ
            // template, and the result is placed in the select list as {0}.
            if (param.SortString.Length > 0)
            {
                seq = string.Format(KSQL_SEQ, " " + filter.FilterParameter.SortString.ToString() + " ");
            }
            // The innermost query keeps settled bills (bs.billstate = 49), joins their food lines
            // and any card journal rows by shop and bill id, and sets CardFID to 1 when a journal
            // row matched. DISTINCT collapses the repeated rows that the food-line join produces.
            // Grouping by day and organization then gives Count(1) as the bill count and
            // Sum(CardFID) as the member bill count. Every group has at least one row, so FNboPpt
            // never divides by zero, while FAmtPpt needs its explicit zero case. Example: 40 of
            // 160 bills gives 25.00; 500 of 2000 in amount gives 25.00.
            string sql = string.Format(@"/*dialect*/
                        select*,{0} into {1} from (
                        select *, newid() FID, case FBillAmt when 0   then 0.00 else convert(decimal(18,2),FPosBillAmt*100.0/FBillAmt) end as FAmtPpt
                        from
                        (
                        select *, convert(decimal(18,2),FCardJournalAccountCount*100.0/FPOSBillCount) as  FNboPpt from
                        (
                        select  FDate, FOrgId,2 FDecimal,sum(FPosBillAmt)as FPosBillAmt,sum(FBillAmt)as FBillAmt
                        ,Sum(CardFID)as FCardJournalAccountCount
                        ,Count(1) as FPOSBillCount from 
                        (
                        SELECT distinct b.FShopID, b.BillID, Convert(varchar(100), b.ShopDay, 23) as FDate,  --营业日期
                        CO.FNAME as FOrgID,  --组织
                         convert(decimal(18,2),isnull(t.FPosBillAmt,0)) as FPosBillAmt,--会员消费金额
                        convert(decimal(18,2), isnull(bs.BillAmt,0)) AS FBillAmt,--账单金额
                        case when t.FID is not null then 1 
                             when t.FID is  null then 0
                        end as CardFID
                        from POS_BillState bs INNER JOIN POS_Bill b ON b.BillID = bs.BillID and b.FShopID = bs.FShopID and bs.billstateid=b.billstateid and bs.billstate=49
                        LEFT JOIN POS_BillFood bf ON b.BillID = bf.BillID and b.FShopID = bf.FShopID 
                        LEFT JOIN T_CRM_CARDJOURNALACCOUNT t on t.FORGID=bf.FSHOPID and t.FPOSBILLID=bf.BILLID
                        LEFT JOIN T_org_organizations_L AS CO ON b.FShopID = CO.FORGID and CO.FLOCALEID = {4}
                        where 1=1{2}
                        )b
                        group by FDate,FOrgID
                        ) bb
                        )bbb
                        )a  {3} ", seq, tableName, BuildFilters(filter), getAdvancedWhere(filter), this.Context.UserLocale.LCID);

            // Only the side effect matters: the SELECT ... INTO fills tableName, and the returned
            // object is discarded.
            DBUtils.ExecuteDynamicObject(this.Context, sql);

        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="dy"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the field's text, or an empty string when the object is null, the field is
            // null or whitespace, or the lookup throws. Callers can therefore test Length > 0
            // without null checks.
            string strdata = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    strdata = dy[key].ToString();
                }
            }
            catch
            {
                strdata = string.Empty;
            }
            return strdata;
        }

        /// <summary>
        /// 构建filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private object BuildFilters(IRptParams filter)
        {
            string str = string.Empty;

            DynamicObject obj = filter.FilterParameter.CustomFilter;

            // With no organization chosen, the condition "1<>1" makes the report return no rows
            // rather than every shop.
            if (this.GetDataByKey(obj, "FDoneOrgId").Length > 0)
            {
                // Keeps only digits, commas, spaces and single quotes from the stored value, and
                // splices that text in as the IN list; "100001, 100002" becomes IN (100001,
                // 100002).
                string orgIds = new string(obj["FDoneOrgId"].ToString().Where(c => char.IsDigit(c) || c == ',' || c == ' ' || c == '\'').ToArray());
                str += string.Format(" AND b.FShopID in ({0})", orgIds);
            }
            else
            {
                str += string.Format(" AND 1<>1 ");
            }

            if (this.GetDataByKey(obj, "FBeginShopDay").Length > 0)
            {
                // Quotes are doubled so the text stays one SQL string literal.
                str += string.Format(" AND b.ShopDay >= '{0}'", obj["FBeginShopDay"].ToString().Replace("'", "''"));
            }

            if (this.GetDataByKey(obj, "FEndShopDay").Length > 0)
            {
                // Comparing below the day after the end date includes every time of day on the end
                // date itself.
                str += string.Format(" AND b.ShopDay < DATEADD(DAY,1,'{0}') ", obj["FEndShopDay"].ToString().Replace("'", "''"));
            }
            // This changes the caller's filter object itself, so the empty quick filter string
            // persists after this method returns.
            filter.FilterParameter.QuickFilterString = "";
            return str.ToString();
        }

        /// <summary>
        /// 报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            // Titles from the base service are kept, and a new collection is created only when the
            // base returns none.
            ReportTitles result = base.GetReportTitles(filter);
            DynamicObject obj = filter.FilterParameter.CustomFilter;
            if (obj != null)
            {
                if (result == null)
                    result = new ReportTitles();
                // Convert.ToDateTime parses the stored text and throws if it is not a date. An
                // unset bound shows as an empty title.
                result.AddTitle("FBeginShopDay", this.GetDataByKey(obj, "FBeginShopDay").Length > 0 ? Convert.ToDateTime(this.GetDataByKey(obj, "FBeginShopDay")).ToShortDateString() : string.Empty);
                result.AddTitle("FEndShopDay", this.GetDataByKey(obj, "FEndShopDay").Length > 0 ? Convert.ToDateTime(this.GetDataByKey(obj, "FEndShopDay")).ToShortDateString() : string.Empty);
            }
            return result;
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        /// <param name="filter">报表过滤条件</param>
        /// <returns></returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            // The result is appended after the outermost alias "a", so the generic filter string
            // refers to the final output columns such as FAmtPpt or FOrgID.
            string result = "";
            result = filter.FilterParameter.FilterString.Trim();
            if (!string.IsNullOrEmpty(result))
            {
                result = " where " + result;
            }
            return result;
        }

        /// <summary>
        /// 汇总列
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Both percentage columns are marked AVG only so that GetSummaryColumsSQL can
            // recognise them and recompute them; the other four are summed.
            List<SummaryField> lstSummaryCols = new List<SummaryField>();
            SummaryField summaryField = null;
            summaryField = new SummaryField("FCardJournalAccountCount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryCols.Add(summaryField);
            summaryField = new SummaryField("FPOSBillCount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryCols.Add(summaryField);
            summaryField = new SummaryField("FNboPpt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG);
            lstSummaryCols.Add(summaryField);
            summaryField = new SummaryField("FPosBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryCols.Add(summaryField);
            summaryField = new SummaryField("FBillAmt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            lstSummaryCols.Add(summaryField);
            summaryField = new SummaryField("FAmtPpt", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.AVG);
            lstSummaryCols.Add(summaryField);
            return lstSummaryCols;
        }

        /// <summary>
        /// 汇总行
        /// </summary>
        /// <param name="summaryFields"></param>
        /// <returns></returns>
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            StringBuilder strSQL = new StringBuilder();

            // Produces the comma-separated select list used for the summary row.
            foreach (SummaryField sField in summaryFields)
            {
                switch (sField.SummaryType)
                {
                    //合计列如果要求平均值

                    case BOSEnums.Enu_SummaryType.AVG:

                        // Recomputes the ratio from summed counts instead of averaging day rows.
                        // Example: 10/20 (50%) and 10/80 (12.5%) would average to 31.25, while
                        // this gives 20/100 = 20.00.
                        if (sField.Key == "FNboPpt")
                        {
                            strSQL.AppendFormat("case when sum(FPOSBillCount)<>0 then convert(decimal(18,2),sum(FCardJournalAccountCount)*1.00/sum(FPOSBillCount)*100) else 0 end AS {0}", sField.Key);
                            strSQL.Append(",");
                        }
                        else if (sField.Key == "FAmtPpt")
                        {
                            // No 1.00 factor is needed here because both amount columns are
                            // already decimal(18,2) in the temp table.
                            strSQL.AppendFormat("case when sum(FBillAmt)<>0 then convert(decimal(18,2),sum(FPosBillAmt)/sum(FBillAmt)*100) else 0 end AS {0}", sField.Key);
                            strSQL.Append(",");
                        }

                        break;

                    //合计要求不汇总的字段不计算
                    case BOSEnums.Enu_SummaryType.NONE:
                        // NONE fields emit nothing, and so do summary types that have no case
                        // here.
                        break;

                    //默认汇总行
                    case BOSEnums.Enu_SummaryType.SUM:
                        strSQL.AppendFormat("SUM({0}) AS {0}", sField.Key);
                        strSQL.Append(",");
                        break;
                }
            }
            // Drops the trailing comma left by the last appended expression.
            strSQL.Remove(strSQL.Length - 1, 1);

            return strSQL.ToString();
        }


        /// <summary>
        /// 设置数据精度
        /// </summary>
        protected void SetDecimalControl()
        {
            List<DecimalControlField> decimalControlFieldList = new List<DecimalControlField>();
            DecimalControlField decimalControlField = new DecimalControlField();

            List<string> sKeys = new List<string> { "FConTriMOUNT" };
            foreach (var key in sKeys)
            {
                decimalControlField = new DecimalControlField();
                decimalControlField.ByDecimalControlFieldName = key;
                decimalControlField.DecimalControlFieldName = "FDecimal";
                decimalControlFieldList.Add(decimalControlField);
            }
        }
    }

}
