/*
 * Builds a day-by-day scheme calendar for each scheme center record the operation processed,
 * writing it in one SQL Server batch after the transaction ends. OnPreparePropertys loads the date
 * range and use organization. EndOperationTransaction skips records the helper reports as already
 * having a calendar, draws header and locale keys through GetFid, and expands the range into one
 * entry per day by matching the center's rule entries. Each outcome goes through AddMsgResult into
 * operateResultCollection, which EndOperationTransaction creates and
 * AfterExecuteOperationTransaction hands to the operation result for display, so those calls must
 * happen in that order. Databases other than SQL Server get a NotImplementedException.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Globalization;

namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    /// 生成日历操作插件
    /// </summary>
    [Description("生成日历操作插件")]
    public class CreateCalendar : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Created anew in EndOperationTransaction, filled by AddMsgResult, then published in
        /// AfterExecuteOperationTransaction; AddMsgResult would dereference null if it ran before
        /// EndOperationTransaction created it.
        /// </summary>
        private OperateResultCollection operateResultCollection;
        /// <summary>开启事务调用</summary>
        /// <remarks>基类先开启事务,然后调用此方法</remarks>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
        }
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Loads the effective date, expiry date and use organization into each entity so
            // EndOperationTransaction can read EffectDate, ExpireDate and UseOrgId; the calendar
            // range and the message text depend on them.
            e.FieldKeys.Add("FEffectDate");
            e.FieldKeys.Add("FExpireDate");
            e.FieldKeys.Add("FUseOrgId");
        }
        /// <summary>结束事务,提交数据库后调用</summary>
        /// <remarks> 基类如果开启了事务,则会在体事务后,调用此方法</remarks>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // A fresh collection per call, so results of an earlier run are not carried over.
            operateResultCollection = new OperateResultCollection();
            StringBuilder sbSQL;

            e.DataEntitys.ToList().ForEach(obj =>
            {
                sbSQL = new StringBuilder();
                // orgID holds the processed record's Id, that is, the scheme center whose rule
                // entries are expanded; it is also written as FSRCID on each generated entry and
                // used to flag the center at the end.
                int orgID = Convert.ToInt32(obj["Id"]);
                string number = obj["NUMBER"].ToString();
                // GetFid returns a new key on every call, one for the calendar header and one for
                // its locale row; both are drawn before the already-generated check below.
                int tmpSchemeFID = GetFid("Z_CRM_SchemeCalendar");
                int tmpSchemeLFID = GetFid("Z_CRM_SchemeCalendar_L");
                // Finds an existing calendar whose entries came from this center; 0 when there is
                // none, in which case the DELETE below removes nothing.
                int calendarFID = GetCalendarID(orgID);
                // Used only in the message text; UseOrgId is present because OnPreparePropertys
                // requested it.
                string useOrg = (obj["UseOrgId"] as DynamicObject)["Name"].ToString();

                // 判断方案是否已经生成过日历,并且不允许重新生成
                if (SchemeServiceHelper.IsCreatedCalendar(this.Context, orgID))
                {
                    // A failed result is recorded for this record and the lambda returns, so the
                    // remaining records are still processed.
                    AddMsgResult(string.Format("生成日历:{0}", number),
                        string.Format("{1}-工作日历已生成,不能再次生成!", number, useOrg), false);
                    return;
                }

                // Only SQL Server is handled, since the batch relies on a recursive CTE with
                // OPTION(MAXRECURSION), temp tables, ISNULL and GETDATE; any other database type
                // throws.
                if (Context.DatabaseType == DatabaseType.MS_SQL_Server)
                {
                    // Clears the entries of a calendar previously built from this center, as found
                    // by GetCalendarID.
                    sbSQL.AppendLine(String.Format("/*dialect*/ DELETE FROM T_CRM_SchemeCalendarEntry WHERE FID = {0};", calendarFID));
                    // The recursive CTE yields one row per day: the anchor is EffectDate at
                    // midnight, and each step adds a day while the previous date is before
                    // ExpireDate, so both ends are included; an effective day D and expiry D+2
                    // give D, D+1 and D+2.
                    sbSQL.AppendLine("WITH tmp");
                    sbSQL.AppendLine(" AS");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(String.Format(" 	SELECT CONVERT(DATETIME, CONVERT(VARCHAR(10), '{0}', 121)) FDATE", Convert.ToDateTime(obj["EffectDate"]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
                    sbSQL.AppendLine(" 	UNION All");
                    sbSQL.AppendLine(String.Format(" 	SELECT DateAdd(day,1,FDATE) FROM tmp WHERE FDATE<'{0}'", obj["ExpireDate"].ToString()));
                    sbSQL.AppendLine(" )");
                    // Month, weekday and day of month are derived for rule matching; the weekday
                    // number follows the session's DATEFIRST setting, so FWEEKID values must use
                    // the same numbering.
                    sbSQL.AppendLine(" SELECT FDATE, DATEPART(M, FDATE) AS FMONTHID, DATEPART(weekday, FDATE) AS FWEEKDAYID, DATEPART(D, FDATE) AS FDAYID");
                    sbSQL.AppendLine(" INTO #TmpScheme ");
                    // MAXRECURSION 10000 limits the range to 10001 days; a longer range makes the
                    // statement fail.
                    sbSQL.AppendLine(" FROM tmp OPTION(MAXRECURSION 10000);");
                    // Each day is left-joined to every rule entry of this center that applies to
                    // it and whose begin and end dates contain it; a day with no match still gets
                    // one row with NULL scheme columns. fidentityid numbers rows by date and then
                    // FPRIORITYID ascending, so within a day the row with the largest FPRIORITYID
                    // gets the largest fidentityid.
                    sbSQL.AppendLine(String.Format(" SELECT TS.FDATE, TSE.FPRIORITYID, {0} AS FID, TSE.FENTRYID, TSE.FISENABLE, TSE.FDATESTYLE,", orgID));
                    sbSQL.AppendLine(" TSE.FFOODPRICESCHEME, TSE.FSTORESCHEME, TSE.FCONSUMESCHEME, TSE.FDISCOUNTSCHEME, TSE.FMARKETINGSCHEME, TSE.FCONVERTINTEGRALSCHEME, ");
                    sbSQL.AppendLine(" TSE.FNORMALDISCPREFSCHEME, TSE.FBUYTAKESENDSCHEME, TSE.FGIFTFOODSCHEME, TSE.FGIFTCOUPONSCHEME,  ");
                    sbSQL.AppendLine(" ROW_NUMBER() OVER( ORDER BY FDATE, FPRIORITYID ASC) fidentityid ");
                    sbSQL.AppendLine(" INTO #TmpSchemeCenter");
                    sbSQL.AppendLine(" FROM #TmpScheme TS");
                    sbSQL.AppendLine(" LEFT JOIN T_CRM_SchemeCenterEntry TSE ");
                    sbSQL.AppendLine(" ON (");
                    // Rule types: 1 matches the weekday, 2 the day of month, 3 the month, 4 every
                    // day, 9 one fixed date; one day can match several entries.
                    sbSQL.AppendLine(" (TSE.FRULETYPE = 1 AND TS.FWEEKDAYID = TSE.FWEEKID)");
                    sbSQL.AppendLine(" OR (TSE.FRULETYPE = 2 AND TS.FDAYID = TSE.FDAYID)");
                    sbSQL.AppendLine(" OR (TSE.FRULETYPE = 3 AND TS.FMONTHID = TSE.FMONTHID)");
                    sbSQL.AppendLine(" OR (TSE.FRULETYPE = 4)");
                    sbSQL.AppendLine(" OR (TSE.FRULETYPE = 9 AND TS.FDATE = TSE.FFIXDATE)");
                    sbSQL.AppendLine(" )");
                    // These filters sit inside the ON clause, so they restrict which entries join
                    // without dropping days that match none.
                    sbSQL.AppendLine(String.Format(" AND TSE.FID = {0} AND TS.FDATE BETWEEN TSE.FBEGINDATE AND TSE.FENDDATE;", orgID));
                    sbSQL.AppendLine(" INSERT INTO T_CRM_SchemeCalendar");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" 	FID,FMasterId,FCREATEORGID,FUSEORGID,FUSEORGIDGROUP,FNUMBER,FSCHEMECALRULEID,");
                    sbSQL.AppendLine(" 	FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,");
                    sbSQL.AppendLine(" 	FFORBIDDERID,FFORBIDDATE,FFORBIDSTATUS,FDOCUMENTSTATUS");
                    sbSQL.AppendLine(" )");
                    // One header row per run: FID and FMasterId both take the GetFid key,
                    // FSCHEMECALRULEID takes the center's FID (columns bind by position, so the
                    // alias FWORKCALRULEID has no effect), and the creator is copied into modifier
                    // and approver with status values 'A' and 'C'.
                    sbSQL.AppendLine(String.Format(" SELECT {0} AS FID, {0} AS FMASTERID, FCREATEORGID, FUSEORGID, FUSEORGID, ", tmpSchemeFID));
                    // Next number: the last six characters of the largest FNUMBER plus 1000001,
                    // keeping the last six digits; after FARL000041 this gives 1000042, hence
                    // FARL000042, and FARL000001 when the table is empty.
                    sbSQL.AppendLine(" (SELECT CASE WHEN MAX(FNUMBER) IS NULL THEN 'FARL000001' ELSE 'FARL' + CONVERT(VARCHAR(6), RIGHT(RIGHT(MAX(FNUMBER), 6) + 1000001, 6)) END FROM T_CRM_SchemeCalendar)  AS FNUMBER, ");
                    sbSQL.AppendLine(" FID AS FWORKCALRULEID,");
                    sbSQL.AppendLine(" FCREATORID, GETDATE() AS FCREATEDATE, FCREATORID AS FMODIFIERID, GETDATE() AS FMODIFYDATE, ");
                    sbSQL.AppendLine(" FCREATORID AS FAPPROVERID, GETDATE() AS FAPPROVEDATE,");
                    sbSQL.AppendLine(" 0 AS FFORBIDDERID, NULL AS FFORBIDDATE, 'A' AS FFORBIDSTATUS, 'C' AS FDOCUMENTSTATUS");
                    sbSQL.AppendLine(" FROM T_CRM_SchemeCenter");
                    // If no center row has this FID, no header is inserted, yet the later
                    // statements of the batch still run.
                    sbSQL.AppendLine(String.Format("  WHERE FID = {0};", orgID));
                    sbSQL.AppendLine(" INSERT INTO T_CRM_SchemeCalendar_L(FPKID, FID, FLOCALEID, FNAME, FDESCRIPTION)");
                    // The locale row uses LCID 2052 and the center's name plus a localized suffix;
                    // its key comes from the second GetFid call.
                    sbSQL.AppendLine(string.Format("SELECT {0} AS FPKID, {1} AS FID, 2052 AS FLOCALEID, FNAME+'{3}', '' AS FDESCRIPTION FROM T_CRM_SchemeCenter_L WHERE FID = {2}", tmpSchemeLFID, tmpSchemeFID, orgID, ResManager.LoadKDString("生成日历", "016025000000426")));
                    sbSQL.AppendLine(" INSERT INTO T_CRM_SchemeCalendarEntry");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" 	FID,FEntryID,FSeq,FDATE,FISENABLE,FDATESTYLE,");
                    sbSQL.AppendLine(" 	FFOODPRICESCHEME,FSTORESCHEME,FCONSUMESCHEME,FDISCOUNTSCHEME,FMARKETINGSCHEME,FCONVERTINTEGRALSCHEME,");
                    sbSQL.AppendLine("  FNORMALDISCPREFSCHEME, FBUYTAKESENDSCHEME, FGIFTFOODSCHEME, FGIFTCOUPONSCHEME, ");
                    sbSQL.AppendLine(" 	FSRCID, FSRCENTRYID");
                    sbSQL.AppendLine(" )");
                    sbSQL.AppendLine(String.Format(" SELECT {0} AS FID, ", tmpSchemeFID));
                    // FENTRYID continues from the largest entry id across all calendars (100000
                    // when there is none or it is 0) plus the day's position, while FSEQ restarts
                    // at 1 for this calendar; a largest id of 100500 and a three-day range give
                    // 100501 to 100503.
                    sbSQL.AppendLine(" (SELECT CASE WHEN ISNULL(MAX(FENTRYID),0) = 0 THEN 100000 ELSE MAX(FENTRYID) END AS FID FROM T_CRM_SchemeCalendarEntry) + ROW_NUMBER() OVER(ORDER BY FDATE ASC) AS FENTRYID, ");
                    sbSQL.AppendLine(" ROW_NUMBER() OVER(ORDER BY FDATE ASC) AS FSEQ,");
                    // Days without a matching rule are stored with 0 in every flag and scheme
                    // column.
                    sbSQL.AppendLine(" FDATE, ISNULL(FISENABLE,0), ISNULL(FDATESTYLE, 0),");
                    sbSQL.AppendLine(" ISNULL(FFOODPRICESCHEME,0), ISNULL(FSTORESCHEME,0), ISNULL(FCONSUMESCHEME,0), ISNULL(FDISCOUNTSCHEME,0), ISNULL(FMARKETINGSCHEME,0), ISNULL(FCONVERTINTEGRALSCHEME, 0),");
                    sbSQL.AppendLine(" ISNULL(FNORMALDISCPREFSCHEME,0), ISNULL(FBUYTAKESENDSCHEME,0), ISNULL(FGIFTFOODSCHEME,0),ISNULL(FGIFTCOUPONSCHEME,0), ");
                    sbSQL.AppendLine(" FID AS FSRCID, FENTRYID AS FSRCENTRYID ");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter");
                    // Per day only the row with the largest fidentityid is inserted, that is, the
                    // matching entry with the highest FPRIORITYID.
                    sbSQL.AppendLine(" WHERE fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter GROUP BY FDATE );");
                    sbSQL.AppendLine(" SELECT FDATE, fidentityid");
                    // Records which row was used for each day so the fill-in updates below can
                    // take the next one.
                    sbSQL.AppendLine(" INTO #TmpSchemeCenterLeave");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter");
                    sbSQL.AppendLine(" WHERE fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter GROUP BY FDATE );");
                    // Each of the ten updates that follow fills one scheme column still 0 on an
                    // entry of this calendar, taking it per day from the row with the largest
                    // fidentityid left after the chosen one, and only if that value is non-zero.
                    // Example: a day matched by priorities 1, 2 and 3 takes priority 3; a zero
                    // FFOODPRICESCHEME there is filled from priority 2 if non-zero, otherwise it
                    // stays 0, because priority 1 is never consulted.
                    sbSQL.AppendLine(" UPDATE A SET FFOODPRICESCHEME = B.FFOODPRICESCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, FFOODPRICESCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FFOODPRICESCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FFOODPRICESCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FSTORESCHEME = B.FSTORESCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, FSTORESCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FSTORESCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FSTORESCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FCONSUMESCHEME = B.FCONSUMESCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, FCONSUMESCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FCONSUMESCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FCONSUMESCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FDISCOUNTSCHEME = B.FDISCOUNTSCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    // The extra fidentityid column in B does not change which values are copied.
                    sbSQL.AppendLine(" SELECT FDATE, fidentityid, FDISCOUNTSCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FDISCOUNTSCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FDISCOUNTSCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FMARKETINGSCHEME = B.FMARKETINGSCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, fidentityid, FMARKETINGSCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FMARKETINGSCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FMARKETINGSCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FCONVERTINTEGRALSCHEME = B.FCONVERTINTEGRALSCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, fidentityid, FCONVERTINTEGRALSCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FCONVERTINTEGRALSCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FCONVERTINTEGRALSCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FNORMALDISCPREFSCHEME = B.FNORMALDISCPREFSCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, FNORMALDISCPREFSCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FNORMALDISCPREFSCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FNORMALDISCPREFSCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FBUYTAKESENDSCHEME = B.FBUYTAKESENDSCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, FBUYTAKESENDSCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FBUYTAKESENDSCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FBUYTAKESENDSCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FGIFTFOODSCHEME = B.FGIFTFOODSCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, FGIFTFOODSCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FGIFTFOODSCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FGIFTFOODSCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    sbSQL.AppendLine(" UPDATE A SET FGIFTCOUPONSCHEME = B.FGIFTCOUPONSCHEME");
                    sbSQL.AppendLine(" FROM ");
                    sbSQL.AppendLine(" (");
                    sbSQL.AppendLine(" SELECT FDATE, FGIFTCOUPONSCHEME");
                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                    sbSQL.AppendLine(" WHERE FGIFTCOUPONSCHEME <> 0");
                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                    sbSQL.AppendLine(String.Format(" WHERE A.FDATE = B.FDATE AND A.FGIFTCOUPONSCHEME = 0 AND A.FID = {0};", tmpSchemeFID));
                    // Local temp tables last for the session, so they are dropped inside the
                    // batch.
                    sbSQL.AppendLine(" DROP TABLE #TmpScheme;");
                    sbSQL.AppendLine(" DROP TABLE #TmpSchemeCenter;");
                    sbSQL.AppendLine(" DROP TABLE #TmpSchemeCenterLeave");
                    // The center is flagged as the last statement, after its entries have been
                    // written.
                    sbSQL.AppendLine(string.Format(" UPDATE T_CRM_SchemeCenter SET FIsCreatedCalendar = 1 WHERE FID = {0}", orgID));
                    // The whole script runs as one batch; if the call throws, the exception leaves
                    // the ForEach and the remaining records are not processed.
                    DBUtils.Execute(this.Context, sbSQL.ToString());
                    AddMsgResult(string.Format("生成日历:{0}", number),
                        string.Format("{1}-编码为{0}的方案日历模板,生成日历成功!", number, useOrg), true);
                }
                else
                    throw new NotImplementedException(ResManager.LoadKDString("Oracle 语法暂不支持", "016025000000412"));
            });
        }

        /// <summary>
        /// 获取表主键ID
        /// </summary>
        /// <returns>表主键</returns>
        /// <remarks>字段名称必须为Id,类型为int</remarks>
        private int GetFid(string tableName)
        {
            // Draws one key from an identity counter table named after tableName: the table is
            // created on first use with an identity starting at 100001, a row is inserted, its
            // SCOPE_IDENTITY is selected as the first result, and the rows are deleted again.
            // DELETE does not reset the identity, so calls return 100001, 100002 and so on;
            // ExecuteScalar falls back to 0.
            StringBuilder sqlMax = new StringBuilder();

            // 创建临时表
            sqlMax.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') ", tableName));
            sqlMax.AppendLine(string.Format("CREATE TABLE {0}(", tableName));
            sqlMax.AppendLine("           	Id int IDENTITY(100001,1) NOT NULL,");
            sqlMax.AppendLine("             Column1 int NOT NULL");
            sqlMax.AppendLine(")");
            // The primary key is named 'P' plus the table name and is added only when the catalog
            // has no constraint of that name.
            sqlMax.AppendLine(string.Format("IF NOT EXISTS (SELECT 1 FROM KSQL_CONSTRAINTS WHERE KSQL_CONS_NAME = '{1}') ALTER TABLE {0}  ADD CONSTRAINT {1} PRIMARY KEY CLUSTERED  (Id); ", tableName, "P" + tableName));

            sqlMax.AppendLine("exec sp_executesql N'  ");
            sqlMax.AppendLine("SET FMTONLY OFF; SET NO_BROWSETABLE ON;  ");
            sqlMax.AppendLine("	DECLARE @icount INT ");
            sqlMax.AppendLine("    SET NOCOUNT ON ");
            sqlMax.AppendLine("    SET @icount=0 ");
            sqlMax.AppendLine("    DECLARE @OutIdTable TABLE (Id INT) ");
            sqlMax.AppendLine("    DECLARE @lastValue INT ");
            sqlMax.AppendLine("    WHILE @icount<@count ");
            sqlMax.AppendLine("    BEGIN ");
            sqlMax.AppendLine(string.Format("        INSERT INTO {0} ", tableName));
            sqlMax.AppendLine("                ( Column1 ) ");
            sqlMax.AppendLine("        VALUES  ( 0 ); ");
            sqlMax.AppendLine("        INSERT INTO @OutIdTable ");
            sqlMax.AppendLine("                ( Id ) ");
            sqlMax.AppendLine("        VALUES  (SCOPE_IDENTITY()); ");
            sqlMax.AppendLine("        SET @icount=@icount + 1 ");
            sqlMax.AppendLine("    END ");
            sqlMax.AppendLine("    SELECT id FROM @OutIdTable ");
            // @count is passed as 1, so the loop inserts one row and one id is returned.
            sqlMax.AppendLine("',N'@count int',@count=1 ");
            // Emptying the table keeps it small while the identity counter keeps its value.
            sqlMax.AppendLine(string.Format(" DELETE FROM {0} ", tableName));

            return DBUtils.ExecuteScalar<int>(this.Context, sqlMax.ToString(), 0);
        }

        /// <summary>
        /// 获取日历ID
        /// </summary>
        /// <param name="centerID">方案中心ID</param>
        /// <returns></returns>
        private int GetCalendarID(int centerID)
        {
            StringBuilder sbSQL = new StringBuilder();
            // Generated entries carry the center's Id in FSRCID, so the FID of any such entry
            // identifies a calendar built from centerID; 0 is returned when none exists.
            sbSQL.AppendFormat(" SELECT TOP 1 FID FROM T_CRM_SchemeCalendarEntry WHERE FSRCID = {0} ", centerID);
            return DBUtils.ExecuteScalar<int>(this.Context, sbSQL.ToString(), 0);
        }

        /// <summary>成功完成操作后调用</summary>
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Hands the collected results to the operation and turns on message display; relies on
            // EndOperationTransaction having created the collection.
            this.OperationResult.OperateResult = operateResultCollection;
            this.OperationResult.IsShowMessage = true;
            base.AfterExecuteOperationTransaction(e);
        }

        /// <summary>
        /// 添加操作结果信息
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="message">信息</param>
        /// <param name="SuccessStauts">是否成功</param>
        /// <param name="pkValue">主键值</param>
        private void AddMsgResult(string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
        {
            // No caller passes pkValue, so every result carries the default string.
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = SuccessStauts;
            operateResult.PKValue = pkValue;
            this.operateResultCollection.Add(operateResult);
        }
    }
}
