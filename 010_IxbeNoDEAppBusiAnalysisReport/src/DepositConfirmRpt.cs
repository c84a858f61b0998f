/*
 * Server-side plugin for the store cash-deposit report, which lists, per store and day, the
 * opening balance, stored-value cash, business cash, actual deposits and the remaining amount to
 * deposit. Initialize reserves a temporary table name in tmpRptTbl. When the report runs,
 * BuilderReportSqlAndTempTable writes a condition string into the filter and calls SetRptData,
 * which runs the single SQL script built by GetRptDataSql. That script fills four session work
 * tables, joins them per store and day into tmpRptTbl, copies the rows with a sequence number into
 * the framework table, and then drops everything except that table. GetReportHeaders and
 * GetSummaryColumnInfo describe the columns the script produces, and CloseReportInstance releases
 * temporary tables when the instance closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;//注释用到的命名空间
using System.Globalization;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    [Description("门店现金存款表服务端插件")]
    public class DepositConfirmRpt : DepositConfirmRptCommon
    {
        public override void Initialize()
        {
            base.ReportProperty.ReportType = ReportType.REPORTTYPE_NORMAL;
            base.ReportProperty.ReportName = new LocaleValue("门店现金存款表", base.Context.UserLocale.LCID);
            // The temporary name must exist before any report SQL is built, because GetRptDataSql
            // uses tmpRptTbl as a SELECT INTO target and drops it at the end of the same script.
            CreateDataTable();
            base.Initialize();
        }

        protected void CreateDataTable()
        {
            IDBService service = ServiceHelper.GetService<IDBService>();
            this.tmpRptTbl = service.CreateTemporaryTableName(base.Context);
        }

        /// <summary>
        /// 设置报表头信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            ReportTitles result = new ReportTitles();
            // Date titles are added only when both ends are filled. Convert.ToDateTime throws if a
            // stored value cannot be parsed as a date.
            if (GetDataByKey(customFilter, "FBeginDate").Length > 0 && GetDataByKey(customFilter, "FEndDate").Length > 0)
            {
                result.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                result.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
            }

            return result;
        }

        /// <summary>
        /// 表头
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            // The column keys must match the column names produced by GetRptDataSql (FOrgName,
            // FShopDay, FDate, FBeginAmount and so on), or the grid columns stay empty.
            header.AddChild("FOrgName", new LocaleValue("门店", base.Context.UserLocale.LCID));
            header.AddChild("FShopDay", new LocaleValue("营业日期", base.Context.UserLocale.LCID));
            header.AddChild("FDate", new LocaleValue("存款日期", base.Context.UserLocale.LCID));
            header.AddChild("FBeginAmount", new LocaleValue("期初金额", base.Context.UserLocale.LCID));
            // An unnamed child acts as a group caption spanning the stored-value, business and
            // total columns.
            ListHeader depositAmountHeader = header.AddChild();
            depositAmountHeader.Caption= new LocaleValue("应存金额", base.Context.UserLocale.LCID);
            depositAmountHeader.AddChild("FStoreAmount", new LocaleValue("储值现金", base.Context.UserLocale.LCID));
            depositAmountHeader.AddChild("FBusinessAmount", new LocaleValue("营业现金", base.Context.UserLocale.LCID));
            depositAmountHeader.AddChild("FTotalAmount", new LocaleValue("合计", base.Context.UserLocale.LCID));
            header.AddChild("FDepositAmount", new LocaleValue("实存金额", base.Context.UserLocale.LCID));
            header.AddChild("FEndAmount", new LocaleValue("应存余额", base.Context.UserLocale.LCID));

            return header;
        }

        /// <summary>
        /// 取得过滤条件字符串
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string GetWhere(IRptParams filter)
        {
            StringBuilder sbSql = new StringBuilder();
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // With no store selected, the appended " AND 1<>1" makes the condition match nothing.
            if (GetDataByKey(customFilter, "FOrgId").Length > 0)
            {
                sbSql.AppendLine(string.Format(" AND DT.FShopID IN ({0})", GetSafeIdList(customFilter["FOrgId"].ToString())));
            }
            else
                sbSql.AppendLine(" AND 1<>1");
            //存款日期从
            if (customFilter["FBeginDate"] != null && customFilter["FBeginDate"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND DT.FDATE >= '{0}'", Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate"))));
            }
            //存款日期到
            if (customFilter["FEndDate"] != null && customFilter["FEndDate"].ToString() != "0")
            {
                sbSql.AppendLine(string.Format(" AND DT.FDATE <= '{0}'", Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate"))));
            }
            return sbSql.ToString();
        }

        private string getAdvancedWhere(IRptParams filter)
        {
            string sWhere = "";
            sWhere = filter.FilterParameter.FilterString.Trim();
            // Maps the advanced-filter field names to the query aliases DT, ORG and ORGL. Replace
            // is a case-sensitive substring swap, so every occurrence of the text changes; FDATE
            // is not matched again after the first swap.
            sWhere = sWhere.Replace("FDate", "DT.FDATE");
            sWhere = sWhere.Replace("FOrgNo", "ORG.FNUMBER");
            sWhere = sWhere.Replace("FOrgName", "ORGL.FNAME");
            // " AND " is added only for a non-empty expression, so an empty advanced filter
            // contributes nothing to the joined condition.
            if (sWhere != "")
            {
                sWhere = " AND " + sWhere;
            }
            return sWhere;
        }

        /// <summary>
        /// 构建报表查询语句和临时表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="tableName"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            //准备条件
            filter.FilterParameter.QuickFilterString = ContactString(GetWhere(filter), getAdvancedWhere(filter));
            //构建报表数据
            this.SetRptData(tableName, filter);
        }

        /// <summary>
        /// 获取范围条件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="valList"></param>
        /// <returns></returns>
        private string GetInFilter(string key, string valList)
        {
            // An empty or null list yields an equality test with -1 instead of an empty IN list.
            // For example, (" bill.FSHOPID", "101,102") gives "  bill.FSHOPID in (101,102)".
            if (valList != null && !string.IsNullOrEmpty(valList))
            {
                return string.Format(" {0} in ({1})", key, valList);
            }
            return string.Format(" {0} = -1 ", key);
        }

        /// <summary>
        /// 只保留数字ID
        /// </summary>
        /// <param name="valList"></param>
        /// <returns></returns>
        private string GetSafeIdList(string valList)
        {
            if (string.IsNullOrEmpty(valList))
            {
                return valList;
            }
            long id;
            // Keeps only the comma-separated pieces that parse as long integers, so "5,x, 9"
            // becomes "5,9". An empty input is returned as is.
            return string.Join(",", valList.Split(',').Select(s => s.Trim()).Where(s => long.TryParse(s, out id)));
        }

        /// <summary>
        /// 取得日期条件值
        /// </summary>
        /// <param name="customFilter"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetSqlDate(DynamicObject customFilter, string key)
        {
            // Returns an empty string when the key has no value. Otherwise the date is written as
            // compact year-month-day with 24-hour time using the invariant culture, so the SQL
            // text does not depend on the server's regional settings.
            string value = GetDataByKey(customFilter, key);
            if (value.Length == 0)
            {
                return value;
            }
            return Convert.ToDateTime(value).ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 构建报表数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        private void SetRptData(string tableName, IRptParams filter)
        {
            // The whole script goes in one SqlObject with no parameters, so the # work tables
            // created at its start stay visible to every later statement in the batch.
            List<SqlObject> list = new List<SqlObject>();
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(GetRptDataSql(tableName, filter));
            list.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            DBUtils.ExecuteBatch(base.Context, list);
        }

        /// <summary>
        /// 取得数据源sql
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected string GetRptDataSql(string tableName, IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            StringBuilder sbSql = new StringBuilder();                        

            sbSql.AppendLine("/*dialect*/");
            // The work tables hold, in order: the opening balance per store, POS cash per store
            // and shop day, stored-value cash per store and day, and bank deposits per store and
            // day.
            sbSql.AppendLine(" create table #TableBegin (FOrgID int,FDATE datetime,FBeginAmount decimal(23,2),FIsInitialize bit)");           
            sbSql.AppendLine(" create table #TablePos (FOrgID int,ShopDay datetime,FBusinessAmount decimal(23,2))");
            sbSql.AppendLine(" create table #TableStore (FOrgID int,FStoreDate datetime,FStoreAmount decimal(23,2))");
            sbSql.AppendLine(" create table #TableDeposit (FOrgID int,FDATE datetime,FDepositAmount decimal(23,2))");

            // Store IDs are sanitized and split, with empty pieces removed, so each ID yields one
            // opening-balance insert.
            List<string> orgIds = new List<string>(GetSafeIdList(customFilter["FOrgId"].ToString()).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
           
            foreach (string orgId in orgIds)
            {
                //T1 期初金额
                sbSql.AppendLine(" insert into #TableBegin select top 1 a.FOrgID,a.FDate,a.FEndAmount,a.FIsInitialize  from T_DepositInventory a  ");
                // Takes the store's latest inventory row dated on or before the begin date.
                // Ordering by FIsInitialize means a row with 0 wins over one with 1 on that same
                // date. A store with no such row gets nothing in #TableBegin, and because every
                // later query inner-joins #TableBegin, that store disappears from the report.
                sbSql.AppendLine(string.Format(" inner join (select FOrgID,max(FDate) FDate from T_DepositInventory where FDATE <= '{0}' and FOrgID={1} group by FOrgID) b ", GetSqlDate(customFilter, "FBeginDate"), orgId));
                sbSql.AppendLine(string.Format(" on a.FOrgID=b.FOrgID and a.FDate=b.FDate where a.FOrgID={0} order by a.FIsInitialize ", orgId));
            }

            //POS
            //T2 营业现金                         
            sbSql.AppendLine(" insert into #TablePos ");
            // Business cash is Debit minus Credit, summed per shop and shop day. Only bills in
            // state 49 that are not revoked, with settlement types of category '1', are counted.
            sbSql.AppendLine(" select bill.FSHOPID as FOrgID,bill.ShopDay,sum(bal.Debit-bal.Credit) as FBusinessAmount ");
            sbSql.AppendLine(" from pos_billState bs ");
            sbSql.AppendLine(" inner join pos_bill bill on bs.billid = bill.BillID and bs.fshopid = bill.fshopid ");
            sbSql.AppendLine(" inner join pos_billbalance bal on bs.billid = bal.billid and bs.fshopid = bal.fshopid ");
            sbSql.AppendLine(" inner join T_BD_SETTLETYPE setype on setype.FNUMBER = bal.BlncType and setype.FSETTLECATEGORY = '1' ");
            // The join supplies each store's own opening-balance date, so the range runs from that
            // date to the end date, inclusive at both ends.
            sbSql.AppendLine(" inner join #TableBegin tb on bill.FSHOPID=tb.FOrgID ");
            sbSql.AppendLine(string.Format(" where bs.BILLSTATE = 49 and bill.ISREVOKED = 0 and bill.SHOPDAY between tb.FDate and '{0}' ",
                GetSqlDate(customFilter, "FEndDate")));
            //门店
            sbSql.AppendLine(string.Format(" and {0}", GetInFilter(" bill.FSHOPID", GetSafeIdList(customFilter["FOrgId"].ToString()))));
            sbSql.AppendLine(" group by bill.FSHOPID,bill.ShopDay ");

            //T3 储值现金           
            sbSql.AppendLine(" insert into #TableStore ");
            // Style 120 cut to char(10) keeps only the date part of the receipt time, so
            // stored-value amounts are grouped per calendar day.
            sbSql.AppendLine(" select a.FORGID,convert(char(10),a.FRECEIPTTIME,120) as FStoreDate,sum(a.FREALFILLINGAMOUNT) as FStoreAmount ");
            sbSql.AppendLine(" from T_CRM_CARDJOURNALACCOUNT a ");
            sbSql.AppendLine(" inner join #TableBegin tb on a.FORGID=tb.FOrgID ");
            sbSql.AppendLine(string.Format(" where a.FBILLTYPEID = 'f3d3e2e688c441abb293c80a83666f76' and convert(char(10),a.FRECEIPTTIME,120) between tb.FDate and '{0}' ",
                GetSqlDate(customFilter, "FEndDate")));
            //门店
            sbSql.AppendLine(string.Format(" and {0}", GetInFilter(" a.FORGID", GetSafeIdList(customFilter["FOrgId"].ToString()))));
            sbSql.AppendLine(" group by a.FORGID,convert(char(10),a.FRECEIPTTIME,120) ");

            //T4 实存金额          
            sbSql.AppendLine(" insert into #TableDeposit ");
            // Deposits are receipt bills whose paying unit is an organization, whose contact
            // customer has number '098' and whose cancel status is 'A'. The received amounts are
            // summed per store and date.
            sbSql.AppendLine(" select  a.FPAYUNIT as FOrgID,a.FDATE,sum(c.fREALRECAMOUNTFOR) as FDepositAmount ");
            sbSql.AppendLine(" from T_AR_RECEIVEBILL a ");
            sbSql.AppendLine(" inner join T_AR_RECEIVEBILLENTRY c on a.fid= c.fid "); 
            sbSql.AppendLine(" inner join t_bd_customer b on  a.FPAYUNITTYPE = 'ORG_Organizations' and a.FCONTACTUNIT = b.FCUSTID and b.FNumber = '098' ");
            sbSql.AppendLine(" inner join #TableBegin tb on a.FPAYUNIT=tb.FOrgID ");
            sbSql.AppendLine(string.Format(" where  a.FCANCELSTATUS = 'A' and a.FDATE between tb.FDate and '{0}' ",
                GetSqlDate(customFilter, "FEndDate")));
            //门店
            sbSql.AppendLine(string.Format(" and {0}", GetInFilter(" a.FPAYUNIT", GetSafeIdList(customFilter["FOrgId"].ToString()))));
            sbSql.AppendLine(" group by a.FPAYUNIT,a.FDATE ");

            // Each row is one store-day. FShopDay takes the POS day, or the stored-value day if
            // there is no POS row, so a day with only a deposit shows FDate but an empty FShopDay.
            sbSql.AppendLine(" select a.FOrgID,OL.FName FOrgName,isnull(b.ShopDay,c.FStoreDate) FShopDay,d.FDate,");
            // The opening amount appears only on the first row per store (row_number = 1 in day
            // order) and is 0 elsewhere, so summing the column does not repeat it.
            sbSql.AppendLine(" (case when row_number() over(partition by a.FOrgID order by x.FDay)=1 then a.FBeginAmount else 0 end) FBeginAmount,c.FStoreAmount,b.FBusinessAmount,");
            sbSql.AppendLine(" isnull(c.FStoreAmount,0)+isnull(b.FBusinessAmount,0) FTotalAmount,d.FDepositAmount,");
            // FEndAmount is worked out per row, not as a running total. With opening 500, stored
            // 100, business 300 and deposit 600, the first row gives 300. A later row with
            // business 200 and no deposit gives 200.
            sbSql.AppendLine(" (case when row_number() over(partition by a.FOrgID order by x.FDay)=1 then a.FBeginAmount else 0 end)+isnull(c.FStoreAmount,0)+isnull(b.FBusinessAmount,0)-isnull(d.FDepositAmount,0) FEndAmount ");
            sbSql.AppendLine(string.Format("INTO {0}", tmpRptTbl));
            sbSql.AppendLine(" from #TableBegin a ");
            // UNION removes duplicates, so each store-day appears once even when all three sources
            // have that day. A store with no activity still yields one row with empty days,
            // showing just its opening amount.
            sbSql.AppendLine(" left join (select FOrgID,ShopDay FDay from #TablePos union select FOrgID,FStoreDate from #TableStore union select FOrgID,FDATE from #TableDeposit) x on a.FOrgID=x.FOrgID ");
            sbSql.AppendLine(" left join #TablePos b on x.FOrgID=b.FOrgID and x.FDay=b.ShopDay ");
            sbSql.AppendLine(" left join #TableStore c on x.FOrgID=c.FOrgID and x.FDay=c.FStoreDate ");
            sbSql.AppendLine(" left join #TableDeposit d on x.FOrgID=d.FOrgID and x.FDay=d.FDATE ");
            // Inner joins to the organization and its name in the user's language drop any store
            // lacking either row.
            sbSql.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS O ON A.FORGID=O.FORGID");
            sbSql.AppendLine(string.Format(" INNER JOIN T_ORG_ORGANIZATIONS_L OL ON O.FORGID=OL.FORGID AND OL.FLOCALEID={0}", base.Context.UserLocale.LCID));

            // 构造FIDENTITYID 序列字段
            this.sumOrderby = string.Format("a.FOrgID,a.FShopDay,a.FDate");
            if (filter.FilterParameter.SortString.Length > 0)
                 this.sumOrderby = this.sumOrderby + "," + filter.FilterParameter.SortString;
            this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER(ORDER BY {0} ) FIDENTITYID", this.sumOrderby);            
            sbSql.AppendLine(string.Format(" select a.*, {0} INTO {1} FROM {2} a ", this.KSQL_SEQ, tableName, tmpRptTbl));

            // Rows whose amounts are all zero are left out; NULL amounts fail their <> 0 test.
            sbSql.AppendLine(" where a.FBeginAmount<>0 or a.FStoreAmount<>0 or a.FBusinessAmount<>0 or a.FDepositAmount<>0 or a.FEndAmount<>0 ");

            // Only tableName survives the script; the work tables and tmpRptTbl are dropped within
            // the same batch.
            sbSql.AppendLine(" drop table #TableBegin ");
            sbSql.AppendLine(" drop table #TablePos ");
            sbSql.AppendLine(" drop table #TableStore ");
            sbSql.AppendLine(" drop table #TableDeposit ");
            sbSql.AppendLine(string.Format(" DROP TABLE {0} ", tmpRptTbl));

            return sbSql.ToString();
        }
        
        public override void CloseReport()
        {
            base.CloseReport();
        }

        public override void CloseReportInstance()
        {
            this.DropTmpTbl();
            base.CloseReportInstance();
        }

        /// <summary>
        /// 设置合计列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // All six amount columns are summed. The FBeginAmount total equals the sum of the
            // store opening balances because only each store's first row carries it.
            List<SummaryField> result = new List<SummaryField>();
            SummaryField summaryField = null;
            summaryField = new SummaryField("FBeginAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(summaryField);
            summaryField = new SummaryField("FStoreAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(summaryField);
            summaryField = new SummaryField("FBusinessAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(summaryField);
            summaryField = new SummaryField("FTotalAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(summaryField);
            summaryField = new SummaryField("FDepositAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(summaryField);
            summaryField = new SummaryField("FEndAmount", Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
            result.Add(summaryField);
            return result;
        }
        #region util
        /// <summary>
        /// Returns "number(name)" when a Number exists and otherwise the literal "全部".
        /// </summary>
        private string GetTitleScrope(DynamicObject from)
        {
            string result = string.Empty;
            if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
            }
            else if (GetDataByKey(from, "Number").Length > 0)
            {
                result = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
            }
            else
            {
                result = "全部";
            }
            return result;
        }
        #endregion
    }
}
