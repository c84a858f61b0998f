/*
 * Builds a monthly retention table for member cards: cards are grouped by the year-month they were
 * opened and by card type, and for each of the twelve months starting with the opening month the
 * report shows what percentage of those cards had at least one journal entry of op type 'B'.
 * BuilderReportSqlAndTempTable fills the temp table with a single SQL statement. Its WHERE parts
 * come from BuildFilters (parameterised custom filter fields) and getAdvancedWhere (the free
 * filter string), and its ordering comes from a sort expression. The percentages are stored as
 * text, with '' standing for zero, so both the sort rewrite and the AVG summary SQL turn '' back
 * into 0 before doing numeric work. The column keys FMonth1Per to FMonth12Per are repeated in the
 * headers, the SQL, the sort rewrite, the summary list and the decimal list, and all of them must
 * stay in step.
 */
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.CRM.Report
{
    /// <summary>
    /// 会员流失率分析服务端插件
    /// </summary>
    [Description("会员流失率分析服务端插件")]
    public class DE_CRM_LossRateRpt : SysReportBaseService
    {
        /// <summary>
        /// 初始化：设置某些报表属性
        /// </summary>
        public override void Initialize()
        {
            // Group summaries are turned on here. The columns they total and the SQL they use are
            // supplied by GetSummaryColumnInfo and GetSummaryColumsSQL below.
            this.ReportProperty.IsGroupSummary = true;
            this.ReportProperty.ReportType = ReportType.REPORT_NORMAL;
            // The display name is built with the current user's locale LCID, so it follows the
            // user's language setting.
            this.ReportProperty.ReportName = new LocaleValue("会员流失率分析服务端插件", base.Context.UserLocale.LCID);
            // Runs before base.Initialize. It pairs each of the twelve percentage columns with
            // FDecimal, a column the report query fills with the constant 2.
            SetDecimalControl();      //设置自定义小数点
            base.Initialize();
        }

        /// <summary>
        /// 获取报表列
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            // Each key added here must match a column alias produced by the temp-table SQL.
            // Renaming a column means changing the SQL, the sort rewrite and both column lists as
            // well.
            ReportHeader header = new ReportHeader();
            header.AddChild("FCreateCarDate", new LocaleValue("入会时间"));
            header.AddChild("FCardTypeName", new LocaleValue("卡类别"));
            header.AddChild("FcreateNum", new LocaleValue("入会会员数"));
            // M1 is an unnamed parent node, so the twelve month columns appear grouped under one
            // header.
            var M1 = header.AddChild();
            // The month columns are declared as SqlDecimal, but the SQL writes them as varchar
            // text in which '' means zero. The sorting and summary code both rely on converting
            // that text back to a number.
            M1.AddChild("FMonth1Per", new LocaleValue(ResManager.LoadKDString("第1月%", "016024000000479", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth2Per", new LocaleValue(ResManager.LoadKDString("第2月%", "016024000000480", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth3Per", new LocaleValue(ResManager.LoadKDString("第3月%", "016024000000481", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth4Per", new LocaleValue(ResManager.LoadKDString("第4月%", "016024000000482", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth5Per", new LocaleValue(ResManager.LoadKDString("第5月%", "016024000000483", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth6Per", new LocaleValue(ResManager.LoadKDString("第6月%", "016024000000484", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth7Per", new LocaleValue(ResManager.LoadKDString("第7月%", "016024000000485", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth8Per", new LocaleValue(ResManager.LoadKDString("第8月%", "016024000000486", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth9Per", new LocaleValue(ResManager.LoadKDString("第9月%", "016024000000487", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth10Per", new LocaleValue(ResManager.LoadKDString("第10月%", "016024000000488", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth11Per", new LocaleValue(ResManager.LoadKDString("第11月%", "016024000000489", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            M1.AddChild("FMonth12Per", new LocaleValue(ResManager.LoadKDString("第12月%", "016024000000490", SubSystemType.SYSREPORT), this.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);

            return header;
        }

        /// <summary>
        /// 生成SQL语句：从主数据源取数据到临时表
        /// </summary>
        /// <param name="filter"></param>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            // The base implementation runs first. This class then builds its own select-into for
            // the same tableName.
            base.BuilderReportSqlAndTempTable(filter, tableName);//基类返回sql
            //生成KSQL_SEQ语句的时候，是可以忽略Select结果列中的重复列的
            //而生成Select语句的时候，提供了存储过程分页功能，会根据有没有重复的列来判断能否使用存储过程分页，为了绕过这个判断并更好得使用存储过程分页功能
            //将排序规则这列修改一下名字
            FilterParameter filterObject = filter.FilterParameter;
            // Default ordering is by FCreateCarDate. That value is 'yyyy-mm' text, so sorting it
            // as a string also sorts it by month. The seq expression becomes the extra {0} column
            // in the select-into.
            string seq = string.Format(this.KSQL_SEQ, " FCreateCarDate ");
            // A user sort on a month column would compare text, for example putting '10.00' before
            // '9.50'. Each column name is therefore replaced with a case/convert expression that
            // sorts numerically and treats '' as 0. FMonth1Per is not a substring of FMonth10Per,
            // FMonth11Per or FMonth12Per, because those have a digit where FMonth1Per has 'P'.
            // Each Replace therefore rewrites only its own column.
            if (filterObject.SortString.Length > 0)
            {
                string sortString = filter.FilterParameter.SortString.ToString(); //转换为decimal(18,2)
                sortString = sortString.Replace("FMonth1Per", "case FMonth1Per when '' then 0 else convert(decimal(18,2),FMonth1Per) end");
                sortString = sortString.Replace("FMonth2Per", "case FMonth2Per when '' then 0 else convert(decimal(18,2),FMonth2Per) end");
                sortString = sortString.Replace("FMonth3Per", "case FMonth3Per when '' then 0 else convert(decimal(18,2),FMonth3Per) end");
                sortString = sortString.Replace("FMonth4Per", "case FMonth4Per when '' then 0 else convert(decimal(18,2),FMonth4Per) end");
                sortString = sortString.Replace("FMonth5Per", "case FMonth5Per when '' then 0 else convert(decimal(18,2),FMonth5Per) end");
                sortString = sortString.Replace("FMonth6Per", "case FMonth6Per when '' then 0 else convert(decimal(18,2),FMonth6Per) end");
                sortString = sortString.Replace("FMonth7Per", "case FMonth7Per when '' then 0 else convert(decimal(18,2),FMonth7Per) end");
                sortString = sortString.Replace("FMonth8Per", "case FMonth8Per when '' then 0 else convert(decimal(18,2),FMonth8Per) end");
                sortString = sortString.Replace("FMonth9Per", "case FMonth9Per when '' then 0 else convert(decimal(18,2),FMonth9Per) end");
                sortString = sortString.Replace("FMonth10Per", "case FMonth10Per when '' then 0 else convert(decimal(18,2),FMonth10Per) end");
                sortString = sortString.Replace("FMonth11Per", "case FMonth11Per when '' then 0 else convert(decimal(18,2),FMonth11Per) end");
                sortString = sortString.Replace("FMonth12Per", "case FMonth12Per when '' then 0 else convert(decimal(18,2),FMonth12Per) end");
                seq = string.Format(this.KSQL_SEQ, " " + sortString + " ");
            }

            // BuildFilters fills paramList while the string.Format arguments are evaluated. That
            // happens before ExecuteDynamicObject runs, so the @ names it adds are present when
            // the SQL executes.
            List<SqlParam> paramList = new List<SqlParam>();
            // The innermost T selects cards with FDOCUMENTSTATUS 'C' and appends the AND
            // conditions from BuildFilters. For each card, MonthN counts distinct FGUESTCARDID in
            // the journal for that card with FOPTYPE 'B' whose yyyy-mm equals the opening month
            // shifted by N-1 months. Because it is tied to one card, that count is 0 or 1. The
            // grouping gives FcreateNum as the number of cards in the group and unumN as the
            // number of those cards active in month N. For example, 7 active cards out of 40 gives
            // 7*100.0/40 = '17.50', and 0 active cards gives ''. FcreateNum is at least 1 in every
            // group row. The {3} where filters the final columns of c.
            string sql = string.Format(@"/*dialect*/
                                    select * ,{0} into {1} from (
                                    select FID
                                    ,FCreateCarDate 
                                    ,FCardTypeId
                                    ,FCardTypeName --卡类别名称
                                    ,FcreateNum
                                    ,2 FDecimal
                                    ,case when convert(decimal(18,2),unum1*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum1*100.0/FcreateNum)) end as FMonth1Per
									,case when convert(decimal(18,2),unum2*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum2*100.0/FcreateNum))  end   as FMonth2Per
									,case when convert(decimal(18,2),unum3*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum3*100.0/FcreateNum))  end  as FMonth3Per
									,case when convert(decimal(18,2),unum4*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum4*100.0/FcreateNum))  end  as FMonth4Per
									,case when convert(decimal(18,2),unum5*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum5*100.0/FcreateNum))  end  as FMonth5Per
									,case when convert(decimal(18,2),unum6*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum6*100.0/FcreateNum))  end  as FMonth6Per
									,case when convert(decimal(18,2),unum7*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum7*100.0/FcreateNum))  end  as FMonth7Per
									,case when convert(decimal(18,2),unum8*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum8*100.0/FcreateNum))  end  as FMonth8Per
									,case when convert(decimal(18,2),unum9*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum9*100.0/FcreateNum))  end  as FMonth9Per
									,case when convert(decimal(18,2),unum10*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum10*100.0/FcreateNum))  end  as FMonth10Per
									,case when convert(decimal(18,2),unum11*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum11*100.0/FcreateNum))  end  as FMonth11Per
									,case when convert(decimal(18,2),unum12*100.0/FcreateNum)=0 then '' else convert(varchar,convert(decimal(18,2),unum12*100.0/FcreateNum))  end  as FMonth12Per
         
                                     from
                                    (
                                    select newid() FID, FCreateCarDate,FCardTypeId,FCardTypeName,count(1) FcreateNum,sum(Month1) unum1
                                    ,sum(Month2) unum2,sum(Month3) unum3,sum(Month4) unum4,sum(Month5) unum5,sum(Month6) unum6,sum(Month7) unum7,sum(Month8) unum8,sum(Month9) unum9
                                    ,sum(Month10) unum10,sum(Month11) unum11,sum(Month12) unum12
                                    from
                                    (
                                    SELECT 
									t.fguestid as FGuestId			--客户id
									, t.FCardTypeId					--卡类别
									, ad2.FDATAVALUE as FCardTypeName --卡类别名称
									, left(CONVERT(varchar(100), t.FCreateDate, 23),7)  as FCreateCarDate  --开卡时间
									,t.FID
                                    --第1月是否有消费							                                    
                                    ,(SELECT  count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), T.FCreateDate, 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month1
                                    --第2月是否有消费
                                    ,(SELECT  count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,1,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month2
                                     --第3月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,2,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month3
                                    --第4月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,3,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month4
                                    --第5月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,4,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month5
                                    --第6月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,5,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month6
                                    --第7月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,6,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month7
                                    --第8月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,7,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month8
                                    --第9月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,8,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month9
                                    --第10月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,9,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month10
                                    --第11月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE  FOPTYPE='B' --消费类别
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,10,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month11
                                    --第12月是否有消费
                                    ,(SELECT count(distinct FGUESTCARDID) FROM T_CRM_CARDJOURNALACCOUNT 
                                    WHERE FOPTYPE='B' --消费类别
                                    --FOPTYPE IN ('A','B','E') --消费类别储值、消费、冲销
                                    and left(CONVERT(varchar(100), fdate, 23),7)=left(CONVERT(varchar(100), dateadd(mm,11,T.FCreateDate), 23),7) --消费时间范围
                                    and FGUESTCARDID = t.FID --开卡
                                    ) Month12

									FROM
									(select 
                                    fguestid,FID
                                    ,FCARDTYPEID
                                    ,FCreateDate
									 from T_CRM_GUESTCARD where 
									FDOCUMENTSTATUS='C'  --审核状态
									--and FFORBIDSTATUS <>'B' --
									--AND FRPTLOSTSTATUS<>'B' --挂失
									--and FFREEZESTATUS<>'B' --冻结
                                    {2}
									 )T
									LEFT JOIN T_CRM_GUEST G ON G.FID=T.FGUESTID
									LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad on ad.FENTRYID=g.FLEVELID AND ad.FLOCALEID=2052
									LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad2 on ad2.FENTRYID=t.FCARDTYPEID AND ad2.FLOCALEID=2052										                                    										                                    
            ) a group by  FCreateCarDate,FCardTypeId,FCardTypeName										                                    										                                    
            ) b ) c {3} ", seq, tableName, this.BuildFilters(filter, paramList), this.getAdvancedWhere(filter));

            // Runs the select-into that creates and fills tableName with the parameter values
            // collected above. The returned rows are not used; the temp table is the result.
            DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, paramList.ToArray());
        }

        /// <summary>
        /// 获取高级查询where条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns>返回高级查询where条件</returns>
        private string getAdvancedWhere(IRptParams filter)
        {
            // A blank or all-whitespace filter string yields "", which makes the {3} slot in the
            // report SQL disappear. Otherwise " where " is added in front of the trimmed string.
            string advanceWhere = "";
            advanceWhere = filter.FilterParameter.FilterString.Trim();
            if (!string.IsNullOrEmpty(advanceWhere))
            {
                advanceWhere = " where " + advanceWhere;
            }
            return advanceWhere;
        }

        #region 取得各类数据、添加执行Sql

        // 取得对象列上的值
        protected string GetDataByKey(DynamicObject dy, string key)
        {
            // Returns the field's text, or "" when the object is null, the value is null or
            // whitespace, or the indexer throws (for example, when the key is absent). Callers
            // test Length > 0 to decide whether a filter field was filled in.
            string strResult = string.Empty;
            try
            {
                if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
                {
                    strResult = dy[key].ToString();
                }
            }
            catch
            {
                strResult = string.Empty;
            }

            return strResult;
        }

        // 组装sql
        private string BuildFilters(IRptParams filter, List<SqlParam> paramList)
        {
            // Every condition starts with AND because the result is appended after
            // FDOCUMENTSTATUS='C' inside the card subquery's WHERE. An empty string means no extra
            // conditions.
            string strResult = string.Empty;
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;

            //开卡日期 开始时间：
            if (GetDataByKey(customFilter, "FBeginDate").Length > 0)
            {
                // The start date is inclusive. It is compared against the raw FCreateDate of each
                // card.
                strResult += " AND FCreateDate >= @FBeginDate";
                paramList.Add(new SqlParam("@FBeginDate", KDDbType.DateTime, Convert.ToDateTime(customFilter["FBeginDate"])));
            }

            //开卡日期 结束时间
            if (GetDataByKey(customFilter, "FEndDate").Length > 0)
            {
                // Uses < end date + 1 day so the whole end day is included. An end date of day X
                // at 00:00 keeps cards created up to the last moment of day X and excludes day X+1
                // at 00:00.
                strResult += " AND FCreateDate < DATEADD(DAY,1,@FEndDate) ";
                paramList.Add(new SqlParam("@FEndDate", KDDbType.DateTime, Convert.ToDateTime(customFilter["FEndDate"])));
            }

            //卡类别
            if (GetDataByKey(customFilter, "FCardType").Length > 0)
            {
                strResult += " AND FCardTypeId = @FCardTypeId ";
                // The card type filter is a referenced object; its Id is passed as a string
                // parameter and compared with FCardTypeId.
                paramList.Add(new SqlParam("@FCardTypeId", KDDbType.String, Convert.ToString((((DynamicObject)customFilter["FCardType"]))["Id"])));
            }
            return strResult;
        }
        #endregion

        /// <summary>
        /// 获取报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            //报表标题
            ReportTitles reportTitles = base.GetReportTitles(filter);

            // The titles echo the custom filter values. If there is no custom filter, the base
            // titles are returned unchanged, possibly null.
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            if (customFilter != null)
            {
                if (reportTitles == null)
                {
                    // The base can return null, so a new collection is created before titles are
                    // added.
                    reportTitles = new ReportTitles();
                }

                // Dates are shown as short date strings. An empty filter field produces an empty
                // title rather than an exception.
                reportTitles.AddTitle("FBeginDate1", GetDataByKey(customFilter, "FBeginDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(customFilter, "FBeginDate")).ToShortDateString() : string.Empty);
                reportTitles.AddTitle("FEndDate1", GetDataByKey(customFilter, "FEndDate").Length > 0 ? Convert.ToDateTime(GetDataByKey(customFilter, "FEndDate")).ToShortDateString() : string.Empty);

                // Only added when a card type was chosen; the shown text is the referenced
                // object's FDataValue.
                if (customFilter["FCardType"] != null)
                {
                    reportTitles.AddTitle("FCardType", ((DynamicObject)customFilter["FCardType"])["FDataValue"].ToString()); //卡类别
                }
            }
            return reportTitles;
        }

        /// <summary>
        /// 获取需要计算合计的列
        /// </summary>
        /// <returns>需要计算合计的列列表</returns>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            // Starts from the base list and adds an AVG entry for each of the twelve month
            // percentage columns. The keys must match the headers and SQL aliases exactly.
            List<SummaryField> lstSummary = base.GetSummaryColumnInfo(filter);
            string[] a= { "FMonth1Per", "FMonth2Per", "FMonth3Per", "FMonth4Per", "FMonth5Per", "FMonth6Per", "FMonth7Per", "FMonth8Per", "FMonth9Per", "FMonth10Per","FMonth11Per", "FMonth12Per" }  ; //需要执行汇总的报表列 
            foreach (string s in a)
            {
                lstSummary.Add(new SummaryField(s, BOSEnums.Enu_SummaryType.AVG));
            }
            return lstSummary;
        }


        
        //根据需要求和的列，判断 
        protected override string GetSummaryColumsSQL(List<SummaryField> summaryFields)
        {
            // Builds a comma-separated select list of aggregate expressions, one for each summary
            // field, according to its type. NONE contributes nothing.
            StringBuilder sql = new StringBuilder();
            foreach (SummaryField current in summaryFields)
            {
                BOSEnums.Enu_SummaryType summaryType = current.SummaryType; //取出汇总类型
                switch (summaryType)
                {
                    //平均值
                    case BOSEnums.Enu_SummaryType.AVG:
                        // The month columns are text with '' for zero, so each value is mapped to
                        // '0' and converted before averaging. Zero months therefore count in the
                        // average: rows '20.00', '' and '10.00' average to (20+0+10)/3 = 10.00.
                        sql.AppendFormat("convert(decimal(18,2),avg(convert(decimal(18,2),case {0} when '' then '0' else {0} end ))) AS {0}", current.Key);
                        sql.Append(",");
                        break;
                    //不统计
                    case BOSEnums.Enu_SummaryType.NONE:
                        break;
                    //求和
                    case BOSEnums.Enu_SummaryType.SUM:
                        sql.AppendFormat("SUM({0}) AS {0}", current.Key);
                        sql.Append(",");
                        break;
                    //统计个数
                    case BOSEnums.Enu_SummaryType.COUNT:
                        sql.AppendFormat("Count(*) AS {0}", current.Key);
                        sql.Append(",");
                        break;
                    //最大值
                    case BOSEnums.Enu_SummaryType.MAX:
                        sql.AppendFormat("MAX({0}) AS {0}", current.Key);
                        sql.Append(",");
                        break;
                    //最小值
                    case BOSEnums.Enu_SummaryType.MIN:
                        sql.AppendFormat("MIN({0}) AS {0}", current.Key);
                        sql.Append(",");
                        break;
                    //计算平均值
                    case BOSEnums.Enu_SummaryType.SQLAVG:
                        // SQLAVG averages the raw column and rounds the result to 10 decimal
                        // places.
                        sql.AppendFormat("ROUND(AVG({0}),10) AS {0}", current.Key);
                        sql.Append(",");
                        break;
                }
            }
            // Drops the trailing comma left by the last appended expression.
            sql.Remove(sql.Length - 1, 1);
            return sql.ToString();
        }

        /// <summary>
        /// 设置需要自定义小数点显示列
        /// </summary>
        protected void SetDecimalControl()
        {
            // For each month percentage column, a DecimalControlField is created whose precision
            // source is FDecimal, the column the report SQL fills with 2.
            List<DecimalControlField> lstDecimalControl = new List<DecimalControlField>();
            DecimalControlField decimalControlFieldName = new DecimalControlField();
            List<string> myList = new List<string>() { "FMonth1Per", "FMonth2Per", "FMonth3Per", "FMonth4Per", "FMonth5Per", "FMonth6Per", "FMonth7Per", "FMonth8Per", "FMonth9Per", "FMonth10Per", "FMonth11Per", "FMonth12Per" } ; //需要显示小数点的列

            foreach (string s in myList)
            {
                decimalControlFieldName = new DecimalControlField();
                decimalControlFieldName.ByDecimalControlFieldName = s;
                decimalControlFieldName.DecimalControlFieldName = "FDecimal";
                lstDecimalControl.Add(decimalControlFieldName);
            }
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override DataTable GetReportData(IRptParams filter)
        {
            // Defers to the base implementation without any changes.
            return base.GetReportData(filter);
        }
        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override DataTable GetReportData(string tablename, IRptParams filter)
        {
            // Defers to the base implementation for the named table without any changes.
            return base.GetReportData(tablename, filter);
        }

    }
}
