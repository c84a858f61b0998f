/*
 * Builds a per-card summary of opening balance, income, expense and closing balance for principal,
 * gift amount and points over a date range, and runs only on SQL Server.
 * BuilderReportSqlAndTempTable groups the journal rows exposed by ViewTable into a temp table,
 * using the QryString columns and GroupByString. BuildSQLArray then appends statements that
 * overwrite each card's opening and closing balances from its first and last qualifying journal
 * rows. It can also insert zero-movement rows for cards with no activity in the period, and it
 * rebuilds the row order last. GetReportHeaders, GetReportTitles and GetSummaryColumnInfo describe
 * the columns, title lines and totals shown over that table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Report;

namespace IxbeNo.DE.App.CRM.Report
{
    [Description("会员卡余额汇总报表")]
    public class CardBalanceSummaryRpt : CardJournalRpt
    {
        /// <summary>
        /// Inserts cards that are not yet in temp table {0}, were activated before {1} (end date
        /// plus one day), and have a qualifying row dated on or after {1}. Each card's earliest
        /// such row (minRecord) is used, and its FLAST* balances, which are the balance just before
        /// that later row, become both the opening and the closing figures. Movement columns are
        /// zero and FCURRENTBALANCE is principal plus gift. The select list has no column names, so
        /// its order must match the temp table built from QryString, with the trailing 0 in the
        /// FIDENTITYID position.
        /// </summary>
        const string NOBIZOUCCER = @"/*dialect*/insert into {0}
								select newid() FROWID, GC.FID FGUESTCARDID,   FCardNo,FCardSeriNo ,gc.FAPPNAME,FGUESTID,  FGuestNo, GC.FGuestName, FGuestLevelName,FGuestCardTypeName,  
								GC.FSTARTTIME, GC.FENDTIME,  FCreatorOrgName,   gc.FACTIVEDATE, gc.FCARDTYPEID   ,
								FLASTPRINCIPALBALANCE, 
								FLASTPRESENTBALANCE, 
								FLASTUSABLETOTALSCORE, 
								0 FREALFILLINGAMOUNT   , 
								0 FPRESENTAMOUNT, 
								0 FPOINTDECIMAL   , 
								0 FRELCONSUMEAMOUNT, 
								0 FPRESENTCONSUMEAMOUNT   , 
								0 FDEDUCTIONDECIMAL   , 
								FLASTPRINCIPALBALANCE + FLASTPRESENTBALANCE as FCURRENTBALANCE   , 
								CF.FLASTPRINCIPALBALANCE   , 
								CF.FLASTPRESENTBALANCE   , 
								CF.FLASTUSABLETOTALSCORE   , 
									2 FDecimal , 0  
								from T_CRM_CARDJOURNALACCOUNT CF
                                left join  T_BD_SETTLETYPE tbs on tbs.FID=CF.FRECEIPTID 
								inner join (select  tc.FGUESTCARDID, MIN(FDATE) minFDate from T_CRM_CARDJOURNALACCOUNT tc
                                            left join  T_BD_SETTLETYPE ab on ab.FID=tc.FRECEIPTID
                                            where tc.FDATE >= '{1}' and tc.FDOCUMENTSTATUS='C' and ((ab.FSETTLECATEGORY=49 and tc.FOPTYPE='B') 
                                            or tc.FOPTYPE!='B')  group by tc.FGUESTCARDID                                            
                                            ) minRecord on minRecord.FGUESTCARDID = CF.FGUESTCARDID and minRecord.minFDate = CF.FDATE
								inner join (
										 select gc.FID ,gcl.FAPPNAME, gc.FCREATEORGID,gc.FDOCUMENTSTATUS,gc.FFORBIDSTATUS, gc.FRPTLOSTSTATUS,gc.FFREEZESTATUS, gc.FSTARTTIME, GC.FENDTIME,gc.FCARDTYPEID,gc.FCREATEDATE FCardCreateDate, gc.FCREATEDATE, gc.FACTIVEDATE,orgl.FNAME FCreatorOrgName
										, gc.FNUMBER, gc.FNUMBER FCardNo, gcl.FNAME FCardSeriNO, g.FNUMBER FGuestNo, gl.FNAME FGuestName, bd1.FDATAVALUE FGuestCardTypeName, bd2.FDATAVALUE FGuestLevelName,FCurrentBalance
										from T_CRM_GUESTCARD gc 
										inner join T_CRM_GUESTCARD_L gcl on gcl.FID = gc.FID and gcl.FLOCALEID=2052
										left join T_CRM_GUEST g  on g.FID = gc.FGUESTID
										left join T_CRM_GUEST_l gl on gl.FID = gc.FGUESTID and gl.FLOCALEID=2052
										inner join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = gc.FCREATEORGID and orgl.FLOCALEID=2052
										left join T_BAS_ASSISTANTDATAENTRY_L bd1 on bd1.FENTRYID = gc.FCARDTYPEID and bd1.FLOCALEID=2052
										left join T_BAS_ASSISTANTDATAENTRY_L bd2 on bd2.FENTRYID = g.FLevelID and bd2.FLOCALEID=2052
										where not exists (select 1 from {0} where FGUESTCARDID = gc.FID)  
										and gc.FACTIVEDATE < '{1}'
								)gc on gc.FID = cf.FGUESTCARDID
								inner join T_CRM_GUESTCARD_L gcl on gcl.FID = gc.FID and gcl.FLOCALEID=2052
								where ((tbs.FSETTLECATEGORY=49 and CF.FOPTYPE='B') or CF.FOPTYPE!='B') and FDATE >= '{1}'
								and {2}
									;";

        /// <summary>
        /// Runs after NOBIZOUCCER and inserts the cards still missing from {0} that were activated
        /// before {1}. It reads balances straight from the card record, copying the current
        /// principal, gift and points into both the opening and the closing columns, with zero
        /// movement. Because of the not-exists check, a card already added by the grouped query or
        /// by NOBIZOUCCER is never inserted twice. As with NOBIZOUCCER, the values are positional
        /// and must follow the QryString column order.
        /// </summary>
        const string NOBIZAFTERBEGIN = @"/*dialect*/insert into {0}
								 select newid() FROWID, GC.FID FGUESTCARDID, gc.FNUMBER FCardNo,gcl.FNAME FCardSeriNo,gcl.FAPPNAME ,FGUESTID, FGuestNo, gt.FNAME FGuestName, 
								  FGuestLevelName, FGuestCardTypeName, GC.FSTARTTIME, GC.FENDTIME, orgl.FNAME  FCreatorOrgName,   gc.FACTIVEDATE, gc.FCARDTYPEID   ,
								FPRINCIPALBALANCE FLASTPRINCIPALBALANCE, 
								FPRESENTBALANCE FLASTPRESENTBALANCE, 
								FUSABLETOTALSCORE FLASTUSABLETOTALSCORE, 
								0 FREALFILLINGAMOUNT   , 
								0 FPRESENTAMOUNT, 
								0 FPOINTDECIMAL   , 
								0 FRELCONSUMEAMOUNT, 
								0 FPRESENTCONSUMEAMOUNT   , 
								0 FDEDUCTIONDECIMAL   , 
								FCURRENTBALANCE   , 
								FPRINCIPALBALANCE , 
								FPRESENTBALANCE , 
								FUSABLETOTALSCORE , 
									2 FDecimal , 0 
								from T_CRM_GUESTCARD gc 
								inner join T_CRM_GUESTCARD_L gcl on gcl.FID = gc.FID and gcl.FLOCALEID=2052
								left join (SELECT g.FID, gl.FNAME, g.FNUMBER FGuestNo, g.FLEVELID, bd2.FDATAVALUE FGuestLevelName
											from T_CRM_GUEST g 
											inner join T_CRM_GUEST_L gl on gl.FID = g.FID and gl.FLOCALEID=2052
											left join T_BAS_ASSISTANTDATAENTRY_L bd2 on bd2.FENTRYID = g.FLevelID and bd2.FLOCALEID=2052
								) gt on gt.FID = gc.FGUESTID
								inner join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = gc.FCREATEORGID and orgl.FLOCALEID=2052
								left join (select e.FENTRYID, bd1.FDATAVALUE FGuestCardTypeName  from T_BAS_ASSISTANTDATAENTRY e inner join  T_BAS_ASSISTANTDATAENTRY_L bd1 on bd1.FENTRYID =e.FENTRYID and bd1.FLOCALEID=2052
											) ct on ct.FENTRYID= gc.FCARDTYPEID 
								where not exists (select 1 from {0} where FGUESTCARDID = gc.FID)  
								and gc.FACTIVEDATE < '{1}'
								and {2}
								;";

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The report caption is loaded through ResManager, so it follows the user's language
        /// resources.
        /// </summary>
        protected override string Caption => ResManager.LoadKDString("会员卡余额汇总报表","016024000000463",SubSystemType.CRM);

        /// <summary>
        /// The key field is the card id, so each report row identifies one member card.
        /// </summary>
        protected override string BillKeyFieldName => "FGUESTCARDID";

        /// <summary>
        /// Returns a format template rather than finished SQL. {0} takes the condition from
        /// GetFilterString and {1} takes the end date, and both are filled in
        /// BuilderReportSqlAndTempTable.
        /// </summary>
        protected override string ViewTable
        {
            get
            {
                // Keeps only journal rows whose status is 'C', and keeps operation type 'B' rows
                // only when their settlement type's category is 49. Adjustment columns (FMODU*)
                // are split by sign: a positive adjustment becomes income and a negative one
                // becomes expense with its sign flipped. For example, FMODUPRINCIPALAMT = -30
                // gives FRELCONSUMEAMOUNT 30, while FREALFILLINGAMOUNT falls back to the row's own
                // filling amount. When the adjustment is zero, principal expense is the
                // consumption amount plus FACTUALREFUNDAMOUNT. The condition DATEADD(DAY,1,end)
                // keeps cards activated at any time on the end day itself.
                string view = @"
							SELECT FGUESTCARDID, FCardNo, FCardSeriNo, FCARDNUMBER,gc.FAPPNAME,  FCARDTYPEID,  gc.FGUESTID,  FGuestNo, gc.FGuestName, FGuestLevelName, FGuestCardTypeName,
							gc.FCREATEORGID,  FSTARTTIME,  FENDTIME,  FACTIVEDATE, FCreatorOrgName, FDATE, 
							CF.FLASTPRINCIPALBALANCE,CF.FLASTPRESENTBALANCE,CF.FLASTUSABLETOTALSCORE, 
							case when FMODUPRINCIPALAMT>0 then FMODUPRINCIPALAMT else CF.FREALFILLINGAMOUNT end FREALFILLINGAMOUNT, 
							case when FMODUPRESENTAMT>0 then FMODUPRESENTAMT else CF.FPRESENTAMOUNT end FPRESENTAMOUNT, 
							case when FMODUSCORE>0 then FMODUSCORE else CF.FPOINTDECIMAL end FPOINTDECIMAL, 
							case when FMODUPRINCIPALAMT<0 then -FMODUPRINCIPALAMT else CF.FRELCONSUMEAMOUNT+CF.FACTUALREFUNDAMOUNT end FRELCONSUMEAMOUNT, 
							case when FMODUPRESENTAMT<0 then -FMODUPRESENTAMT else CF.FPRESENTCONSUMEAMOUNT end FPRESENTCONSUMEAMOUNT, 
							case when FMODUSCORE<0 then -FMODUSCORE else CF.FDEDUCTIONDECIMAL end FDEDUCTIONDECIMAL,
							CF.FCURRENTBALANCE,CF.FPRINCIPALBALANCE,CF.FPRESENTBALANCE,CF.FUSABLETOTALSCORE,2 FDecimal  
							FROM T_CRM_CARDJOURNALACCOUNT CF                            
							INNER JOIN ( select gc.FID ,gc.FNUMBER ,gc.FNUMBER FCardNo,gcl.FAPPNAME,gcl.FNAME FCardSeriNO, g.FID FGuestID, g.FNUMBER FGuestNo, gl.FNAME FGuestName, bd1.FDATAVALUE FGuestCardTypeName, bd2.FDATAVALUE FGuestLevelName,
							gc.FSTARTTIME, GC.FENDTIME, gc.FCREATEORGID,orgl.FNAME FCreatorOrgName, gc.FACTIVEDATE, gc.FCARDTYPEID,
							gc.FDOCUMENTSTATUS,gc.FFORBIDSTATUS, gc.FRPTLOSTSTATUS,gc.FCREATEDATE FCardCreateDate, gc.FFREEZESTATUS
										from T_CRM_GUESTCARD gc 
										inner join T_CRM_GUESTCARD_L gcl on gcl.FID = gc.FID and gcl.FLOCALEID=2052
										left join T_CRM_GUEST g  on g.FID = gc.FGUESTID
										left join T_CRM_GUEST_l gl on gl.FID = gc.FGUESTID and gl.FLOCALEID=2052
										inner join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = gc.FCREATEORGID and orgl.FLOCALEID=2052
										left join T_BAS_ASSISTANTDATAENTRY_L bd1 on bd1.FENTRYID = gc.FCARDTYPEID and bd1.FLOCALEID=2052
										left join T_BAS_ASSISTANTDATAENTRY_L bd2 on bd2.FENTRYID = g.FLevelID and bd2.FLOCALEID=2052
								) gc on gc.FID = CF.FGUESTCARDID
							left join T_BD_SETTLETYPE ts on ts.FID=CF.FRECEIPTID
							WHERE CF.FDOCUMENTSTATUS='C' and gc.FACTIVEDATE <DATEADD(DAY,1,'{1}') and {0} and 
                            ((CF.FOPTYPE='B' and ts.FSETTLECATEGORY=49) or CF.FOPTYPE!='B') ";
                // The alias is required because the view is used as a derived table in the FROM
                // clause of the SELECT ... INTO statement.
                return $"({view}) tmpTbl";
            }
        }

        #region SQL 无业务发生科目金额数据

        /// <summary>
        /// 获取过滤条件转换
        /// </summary>
        private string GetNoBizOccurFilterString(IRptParams filter)
        {
            #region 过滤条件
            // Maps filter fields for the no-activity inserts. The three lists are matched by
            // index, so each has 15 entries and an entry added to one list must be added at the
            // same position in the other two. There are no date fields here, because the period
            // limit is written into the insert templates as '{1}'.
            List<string> fileds = new List<string>() { "FCreatorOrgId", "FBeginCardNo,Number", "FEndCardNo,Number",
                    "FBeginGuestNo,GuestNo", "FEndGuestNo,GuestNo", "FNoCurrentBalance", "FCurrentAmt", "FCardState", "FGuestCardForbidState",
                    "FCardRptLostState", "FFreezeCardState", "FCardNo", "FCardSeriNo", "FGuestCardTypeName", "FCardCreateDate"
            };
            // 无业务发生过滤条件用到的字段
            List<string> alias = new List<string>() { "gc.FCreateOrgId", "gc.FNUMBER", "gc.FNUMBER",
                            "FGuestNo", "FGuestNo","GC.FCurrentBalance" ,"FREALFILLINGAMOUNT,FPRESENTAMOUNT,FPOINTDECIMAL,FRELCONSUMEAMOUNT,FPRESENTCONSUMEAMOUNT,FDEDUCTIONDECIMAL",
                            "gc.FDOCUMENTSTATUS", "gc.FFORBIDSTATUS", "gc.FRPTLOSTSTATUS", "gc.FFREEZESTATUS",
                            "gc.FNUMBER", "gcl.FNAME", "FGuestCardTypeName" , "gc.FCREATEDATE"

            };
            // The types tell the shared GetFilterString helper how to turn each field into a
            // condition: a plain id, the start or end of a range, a number, or a string.
            List<FieldType> fieldtypes = new List<FieldType>() { FieldType.Long, FieldType.BeginRange, FieldType.EndRange, FieldType.BeginRange, FieldType.EndRange, FieldType.Number, FieldType.Number, FieldType.String, FieldType.String,
            FieldType.String, FieldType.String, FieldType.String, FieldType.String, FieldType.String, FieldType.String};
            // The final argument is false here and true in the GetFilterString override, and this
            // is the only difference between the two calls.
            return this.GetFilterString(filter, fileds, alias, fieldtypes, false);
            #endregion
        }

        /// <summary>
        /// 会员卡卡余额明细表查询，插入指定会员卡的余额
        /// </summary>
        private string GetNoBizOccurSql(string tableName, IRptParams filter)
        {
            // Builds both no-activity inserts as a single batch entry. The order of the two
            // statements matters, because the second one relies on the not-exists check to skip
            // cards the first one has already inserted.
            StringBuilder sb = new StringBuilder();
            DynamicObject filterObj = filter.FilterParameter.CustomFilter;
            // Convert.ToDateTime returns DateTime.MinValue for a null object, so a missing end
            // date does not throw here.
            DateTime endDate = Convert.ToDateTime(filterObj["FEndDate"]);

            // Adding one day to the end date makes '{1}' the first instant after the end day. As a
            // result, "activated before {1}" includes the whole end day, and "dated on or after
            // {1}" means strictly after the period.
            sb.AppendLine(string.Format(NOBIZOUCCER, tableName, endDate.AddDays(1), GetNoBizOccurFilterString(filter)));
            sb.AppendLine(string.Format(NOBIZAFTERBEGIN, tableName, endDate.AddDays(1), GetNoBizOccurFilterString(filter)));
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Runs after the base list, which is built from the SELECT ... INTO template passed in as
        /// sql. Every statement added here updates or inserts into tableName, so each depends on
        /// that table already existing when it runs.
        /// </summary>
        protected override List<string> BuildSQLArray(IRptParams filter, string tableName, string sql = "")
        {
            List<string> sArray = base.BuildSQLArray(filter, tableName, sql);
            // Sets the opening balance for each card. It takes the card's earliest qualifying
            // journal row that passes the FBeginDate condition on FDate (top 1 ordered by FDATE
            // ascending) and copies that row's FLAST* balances, which are the balances before that
            // row. This replaces the SUM values from the grouped query.
            sArray.Add(string.Format(
                @"/*dialect*/ UPDATE {0} SET {0}.FLASTPRINCIPALBALANCE=lt.FLASTPRINCIPALBALANCE,{0}.FLASTPRESENTBALANCE=lt.FLASTPRESENTBALANCE,{0}.FLASTUSABLETOTALSCORE=lt.FLASTUSABLETOTALSCORE
                FROM {1} lt WHERE lt.FGUESTCARDID={0}.FGUESTCARDID AND lt.FID=
                (SELECT top 1 tcc.FID FROM {1} tcc left join  T_BD_SETTLETYPE aa on aa.FID=tcc.FRECEIPTID WHERE tcc.FDOCUMENTSTATUS='C' and
                 ((aa.FSETTLECATEGORY=49 and tcc.FOPTYPE='B') 
                or tcc.FOPTYPE!='B') and FGUESTCARDID={0}.FGUESTCARDID AND {2} order by tcc.FDATE) ;"
                , tableName
                , "T_CRM_CARDJOURNALACCOUNT"
                , this.GetFilterString(filter, "FBeginDate", "FDate", FieldType.BeginDate)
            ));
            // Sets the closing balance for each card. It takes the card's latest qualifying row
            // that passes the FEndDate condition (ordered by FDATE descending) and copies its
            // current principal, gift, points and total balance, replacing the summed values.
            sArray.Add(string.Format(
                @"/*dialect*/ UPDATE {0} SET {0}.FCURRENTBALANCE=cur.FCURRENTBALANCE,{0}.FPRINCIPALBALANCE=cur.FPRINCIPALBALANCE,{0}.FPRESENTBALANCE=cur.FPRESENTBALANCE,{0}.FUSABLETOTALSCORE=cur.FUSABLETOTALSCORE
                FROM {1} cur WHERE cur.FGUESTCARDID={0}.FGUESTCARDID AND cur.FID=
                (SELECT top 1 tcc.FID FROM {1} tcc left join  T_BD_SETTLETYPE ab on ab.FID=tcc.FRECEIPTID WHERE  ((ab.FSETTLECATEGORY=49 and tcc.FOPTYPE='B') 
                or tcc.FOPTYPE!='B') and tcc.FDOCUMENTSTATUS='C' and tcc.FGUESTCARDID={0}.FGUESTCARDID AND {2} order by tcc.FDATE desc);"
                , tableName
                , "T_CRM_CARDJOURNALACCOUNT"
                , this.GetFilterString(filter, "FEndDate", "FDate", FieldType.EndDate)
            ));

            // Zero-movement rows are added only when the quick filter does not already ask for
            // non-zero income. If it does, those rows would all have zero income and would be
            // filtered out anyway.
            if (!HideNoneBizData(filter.FilterParameter.QuickFilterString))
            {
                sArray.Add(GetNoBizOccurSql(tableName, filter));
            }

            // Added last so that it runs after every insert, including rows that carry 0 as their
            // sequence value. It receives the same ROW_NUMBER expression that was used when the
            // table was created.
            sArray.Add(this.GetRebuildOrderString(tableName, KSQL_SEQ));
            return sArray;
        }

        /// <summary>
        /// Checks for an exact text match inside the quick filter, so a condition written in any
        /// other form or order is not recognised. The method expects a non-null string.
        /// </summary>
        private bool HideNoneBizData(string filterStr) 
        {
            return filterStr.IndexOf("FREALFILLINGAMOUNT<>0 or FPRESENTAMOUNT<>0 or FPOINTDECIMAL<>0") >= 0;
        }
        /// <summary>
        /// Selects one row per card group. The descriptive card and guest columns are plain, and
        /// every amount is a SUM. The column order fixes the temp table layout that the positional
        /// inserts in NOBIZOUCCER and NOBIZAFTERBEGIN must follow.
        /// </summary>
        protected override string QryString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("FGUESTCARDID");
                sb.Append(",FCardNo");
                sb.Append(",FCardSeriNo");
                sb.Append(",FAPPNAME");
                sb.Append(",FGUESTID");
                sb.Append(",FGuestNo");
                sb.Append(",FGuestName");
                sb.Append(",FGuestLevelName");
                sb.Append(",FGuestCardTypeName");
                sb.Append(",FSTARTTIME");
                sb.Append(",FENDTIME");
                sb.Append(",FCreatorOrgName");
                sb.Append(",FACTIVEDATE");
                sb.Append(",FCARDTYPEID");
                // The opening and closing balance sums are placeholders: the updates in
                // BuildSQLArray overwrite them for each card with values from a single journal
                // row.
                sb.Append(",SUM(FLASTPRINCIPALBALANCE) FLASTPRINCIPALBALANCE");
                sb.Append(",SUM(FLASTPRESENTBALANCE) FLASTPRESENTBALANCE");
                sb.Append(",SUM(FLASTUSABLETOTALSCORE) FLASTUSABLETOTALSCORE");
                sb.Append(",SUM(FREALFILLINGAMOUNT) FREALFILLINGAMOUNT");
                sb.Append(",SUM(FPRESENTAMOUNT) FPRESENTAMOUNT");
                sb.Append(",SUM(FPOINTDECIMAL) FPOINTDECIMAL");
                sb.Append(",SUM(FRELCONSUMEAMOUNT) FRELCONSUMEAMOUNT");
                sb.Append(",SUM(FPRESENTCONSUMEAMOUNT) FPRESENTCONSUMEAMOUNT");
                sb.Append(",SUM(FDEDUCTIONDECIMAL) FDEDUCTIONDECIMAL");
                sb.Append(",SUM(FCURRENTBALANCE) FCURRENTBALANCE");
                sb.Append(",SUM(FPRINCIPALBALANCE) FPRINCIPALBALANCE");
                sb.Append(",SUM(FPRESENTBALANCE) FPRESENTBALANCE");
                sb.Append(",SUM(FUSABLETOTALSCORE) FUSABLETOTALSCORE");
                sb.Append(",FDecimal");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Must list every non-aggregated column in QryString, otherwise SQL Server rejects the
        /// grouped query. Because FGUESTCARDID is included, each card produces at most one row
        /// unless its descriptive columns differ.
        /// </summary>
        protected override string GroupByString => "GROUP BY FGUESTCARDID,FCardNo,FCardSeriNo,FAPPNAME,FGUESTID,FCARDTYPEID,FGuestNo,FGuestName,FGuestLevelName,FGuestCardTypeName,FSTARTTIME,FENDTIME,FCreatorOrgName,FACTIVEDATE,FDecimal";

        /// <summary>
        /// Builds the condition placed into ViewTable's {0}. Unlike the no-activity filter, this
        /// one includes FBeginDate and FEndDate mapped to the journal's FDATE, so only rows inside
        /// the period are grouped.
        /// </summary>
        protected override string GetFilterString(IRptParams filter)
        {
            #region 过滤条件

            // The field, alias and type lists are matched by index and each has 13 entries.
            // Current balance is read from the journal row (CF.FCurrentBalance) here, but from the
            // card record in the no-activity filter.
            List<string> fileds = new List<string>() { "FCreatorOrgId", "FBeginDate", "FEndDate", "FBeginCardNo,Number", "FEndCardNo,Number",
                    "FBeginGuestNo,GuestNo", "FEndGuestNo,GuestNo", "FNoCurrentBalance", "FCurrentAmt", "FCardState", "FGuestCardForbidState",
                    "FCardRptLostState", "FFreezeCardState"
            };
            // 过滤条件用到的字段
            List<string> alias = new List<string>() { "gc.FCreateOrgId", "FDATE", "FDATE",
                             "gc.FNUMBER", "gc.FNUMBER", "FGuestNo", "FGuestNo","CF.FCurrentBalance" ,"FREALFILLINGAMOUNT,FPRESENTAMOUNT,FPOINTDECIMAL,FRELCONSUMEAMOUNT,FPRESENTCONSUMEAMOUNT,FDEDUCTIONDECIMAL",
                            "gc.FDOCUMENTSTATUS", "gc.FFORBIDSTATUS", "gc.FRPTLOSTSTATUS", "gc.FFREEZESTATUS",

            };
            List<FieldType> fieldtypes = new List<FieldType>() { FieldType.Long, FieldType.BeginDate, FieldType.EndDate, FieldType.BeginRange, FieldType.EndRange, FieldType.BeginRange, FieldType.EndRange, FieldType.Number, FieldType.Number,
            FieldType.String, FieldType.String, FieldType.String, FieldType.String};
            return this.GetFilterString(filter, fileds, alias, fieldtypes, true);

            #endregion
        }
        /// <summary>
        /// On any database other than SQL Server nothing is executed, because the statements use
        /// SQL Server syntax such as newid, SELECT ... INTO, TOP and DATEADD.
        /// </summary>
        public override void BuilderReportSqlAndTempTable(IRptParams filter, string tableName)
        {
            bool isSqlServerDB = this.Context.DatabaseType == DatabaseType.MS_SQL_Server;
            if (isSqlServerDB)
            {
                FilterParameter fitler = filter.FilterParameter;
                // Stores the filter's group-by string on the instance, where later base-class code
                // can read it.
                this.AdvGroupByString = fitler.GroupbyString;

                this.GetPayWayStyle(filter);
                string sqlTemplte = @"/*dialect*/ SELECT *,{2} into {3} from (SELECT newid() {0},{1} FROM {4} {5}) tmp;";
                // Uses the user's sort string when there is one, and falls back to DefaultOrder
                // when the string is empty.
                string stroder = string.Format("order by {0}", fitler.SortString.Length > 0 ? fitler.SortString : this.DefaultOrder);
                // KSQL_SEQ is stored on the instance because the same ROW_NUMBER expression is
                // used twice: as FIDENTITYID when creating the table, and again later by
                // GetRebuildOrderString.
                this.KSQL_SEQ = string.Format("ROW_NUMBER() OVER({0}) FIDENTITYID", stroder);
                DateTime endDate = Convert.ToDateTime(filter.FilterParameter.CustomFilter["FEndDate"]);

                // Fills the template in this order: FROWID, then the QryString columns, then the
                // sequence column, then the target table. The source is ViewTable formatted with
                // the period filter and the end date, followed by GroupByString, which produces a
                // statement of the form SELECT *, seq INTO table FROM (grouped select) tmp.
                sqlTemplte = string.Format(sqlTemplte, "FROWID", QryString, KSQL_SEQ, tableName, string.Format(ViewTable, this.GetFilterString(filter), endDate), GroupByString);

                // The whole list, from table creation through the balance updates, the optional
                // inserts and the reordering, is executed as a single batch in list order.
                DBUtils.ExecuteBatchWithTime(this.Context, this.BuildSQLArray(filter, tableName, sqlTemplte), 1, 600);
            }
        }

        public override ReportTitles GetReportTitles(IRptParams filter)
        {
            DynamicObject customFilter = filter.FilterParameter.CustomFilter;
            // When no creating organisation is chosen, titles come from the base class. Otherwise
            // this method builds its own titles: the date range plus the card and guest number
            // ranges.
            if (customFilter["FCreatorOrgId"] == null || string.IsNullOrWhiteSpace(customFilter["FCreatorOrgId"].ToString()))
            {
                return base.GetReportTitles(filter);
            }
            else
            {
                ReportTitles titles = new ReportTitles();
                // Each date title is added only when its filter value is present, and it is shown
                // as a short date in the current culture.
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FBeginDate")))
                {
                    titles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FBeginDate")).ToShortDateString());
                }
                if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "FEndDate")))
                {
                    titles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "FEndDate")).ToShortDateString());
                }
                // The card and guest ranges are always added, built from the begin and end filter
                // objects using their "Number"/"GuestNo" and "Name" properties.
                titles.AddTitle("FCardRange", this.GetObjRange(customFilter, "FBeginCardNo", "FEndCardNo", "Number", "Name"));
                titles.AddTitle("FGuestRange", this.GetObjRange(customFilter, "FBeginGuestNo", "FEndGuestNo", "GuestNo", "Name"));
                return titles;
            }
        }

        public override ReportHeader GetReportHeaders(IRptParams filter)
        {
            ReportHeader header = new ReportHeader();
            var columnInfos = filter.FilterParameter.ColumnInfo;

            // Adds the descriptive card and guest columns one level deep. Their keys must match
            // the column names of the temp table built from QryString.
            header.AddChild("FCardNo", new LocaleValue(ResManager.LoadKDString("会员卡号","016024000000465",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FCardSeriNo", new LocaleValue(ResManager.LoadKDString("卡身编号","016024000000466",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true); 
            // Unlike the other captions, this one is a literal rather than a ResManager resource,
            // so it shows the same text in every language.
            header.AddChild("FAPPNAME", new LocaleValue("开卡公众号", base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FGuestNo", new LocaleValue(ResManager.LoadKDString("会员编码","016024000000468",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FGuestName", new LocaleValue(ResManager.LoadKDString("会员名称","016024000000469",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.Sqlvarchar, true);
            header.AddChild("FGuestLevelName",  new LocaleValue(ResManager.LoadKDString("会员级别","016024000000470",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FGuestCardTypeName", new LocaleValue(ResManager.LoadKDString("卡类别","016024000000471",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FSTARTTIME", new LocaleValue(ResManager.LoadKDString("有效期从","016024000000473",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDatetime, true);
            header.AddChild("FENDTIME", new LocaleValue(ResManager.LoadKDString("有效期至","016024000000474",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            header.AddChild("FCreatorOrgName", new LocaleValue(ResManager.LoadKDString("开卡组织","016024000000475",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.Sqlvarchar, true);
            header.AddChild("FACTIVEDATE", new LocaleValue(ResManager.LoadKDString("开卡日期","016024000000476",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDatetime, true);
            // Adds an unnamed parent column whose caption groups the three opening-balance columns
            // (principal, gift, points) beneath it. The same pattern repeats for income, expense
            // and closing balance.
            var openingBalanceHeader = header.AddChild();
            openingBalanceHeader.Caption = new LocaleValue(ResManager.LoadKDString("期初余额","016024000000478",SubSystemType.CRM), base.Context.UserLocale.LCID);
            openingBalanceHeader.AddChild("FLASTPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("本金","016024000000479",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);
            openingBalanceHeader.AddChild("FLASTPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("赠送","016024000000480",SubSystemType.CRM), base.Context.UserLocale.LCID), SqlStorageType.SqlDecimal, true);
            openingBalanceHeader.AddChild("FLASTUSABLETOTALSCORE", new LocaleValue(ResManager.LoadKDString("积分","016024000000481",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);

            var incomeHeader = header.AddChild();
            incomeHeader.Caption = new LocaleValue(ResManager.LoadKDString("本期收入","016024000000482",SubSystemType.CRM), base.Context.UserLocale.LCID);
            incomeHeader.AddChild("FREALFILLINGAMOUNT", new LocaleValue(ResManager.LoadKDString("本金","016024000000479",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);
            incomeHeader.AddChild("FPRESENTAMOUNT", new LocaleValue(ResManager.LoadKDString("赠送","016024000000480",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);
            incomeHeader.AddChild("FPOINTDECIMAL", new LocaleValue(ResManager.LoadKDString("积分","016024000000481",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);

            var expenseHeader = header.AddChild();
            expenseHeader.Caption = new LocaleValue(ResManager.LoadKDString("本期支出","016024000000483",SubSystemType.CRM), base.Context.UserLocale.LCID);
            expenseHeader.AddChild("FRELCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("本金","016024000000479",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);
            expenseHeader.AddChild("FPRESENTCONSUMEAMOUNT", new LocaleValue(ResManager.LoadKDString("赠送","016024000000480",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);
            expenseHeader.AddChild("FDEDUCTIONDECIMAL", new LocaleValue(ResManager.LoadKDString("积分","016024000000481",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);

            // The closing group has four children, because it includes the total card balance in
            // addition to principal, gift and points.
            var closingBalanceHeader = header.AddChild();
            closingBalanceHeader.Caption = new LocaleValue(ResManager.LoadKDString("期末结余","016024000000485",SubSystemType.CRM), base.Context.UserLocale.LCID);
            closingBalanceHeader.AddChild("FCURRENTBALANCE", new LocaleValue(ResManager.LoadKDString("卡余额","016024000000486",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);
            closingBalanceHeader.AddChild("FPRINCIPALBALANCE", new LocaleValue(ResManager.LoadKDString("本金","016024000000479",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);
            closingBalanceHeader.AddChild("FPRESENTBALANCE", new LocaleValue(ResManager.LoadKDString("赠送","016024000000480",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);
            closingBalanceHeader.AddChild("FUSABLETOTALSCORE", new LocaleValue(ResManager.LoadKDString("积分","016024000000481",SubSystemType.CRM), base.Context.UserLocale.LCID),  SqlStorageType.SqlDecimal, true);

            return header;
        }

        /// <summary>
        /// Starts from the base summary list and adds a SUM total for each of the seven opening and
        /// closing balance columns.
        /// </summary>
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> result = base.GetSummaryColumnInfo(filter);

            string[] keys = new string[7] { "FLASTPRINCIPALBALANCE", "FLASTPRESENTBALANCE", "FLASTUSABLETOTALSCORE", "FCURRENTBALANCE","FPRINCIPALBALANCE","FPRESENTBALANCE","FUSABLETOTALSCORE"
            };

            SummaryField summaryField = null;

            foreach (var key in keys)
            {
                summaryField = new SummaryField(key, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                result.Add(summaryField);
            }

            return result;
        }
    }
}
