/*
 * Rebuilds the day-by-day scheme calendar entries for each scheme center record processed by an
 * operation, with one SQL Server batch run per record. OnPreparePropertys asks for the effect
 * date, expiry date and use-org fields that EndOperationTransaction later reads from each entity.
 * EndOperationTransaction creates the shared result collection, finds the record's calendar
 * through GetCalendarID, syncs status, and optionally regenerates future entries, adding messages
 * through AddMsgResult. AfterExecuteOperationTransaction then hands that collection to the
 * framework for display, so it relies on EndOperationTransaction having run first in the same
 * operation.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using System.ComponentModel;

/// <summary>
/// 更新日历插件
/// </summary>
namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    /// Operation service plug-in; the Description text is what the framework shows when the plug-in
    /// is registered on an operation.
    /// </summary>
    [Description("更新日历操作插件")]
    public class UpdateCalendar : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 操作结果集对象
        /// </summary>
        private OperateResultCollection operateResultCollection;
   
        #region 事件
        /// <summary>
        /// Only defers to the base class; all of the work is done after the transaction's data has
        /// been saved, in EndOperationTransaction.
        /// </summary>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
           
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // The base call runs first, and the result collection is created fresh here.
            // AddMsgResult and AfterExecuteOperationTransaction both depend on it existing, so it
            // must be created before the loop.
            base.EndOperationTransaction(e);
            // 操作结果集定义
            this.operateResultCollection = new OperateResultCollection();
            StringBuilder sbSQL = new StringBuilder();
            // Counts the entities in the operation. A missing calendar is only reported when more
            // than one record is processed at once.
            int eCount = e.DataEntitys.ToList().Count;
            e.DataEntitys.ToList().ForEach(obj =>
            {
                // Each record gets a new builder, so every record's statements form a separate
                // batch that is executed on its own.
                sbSQL = new StringBuilder();
                int FID = Convert.ToInt32(obj["Id"]);//方案日历ID
                string FNumber = obj["NUMBER"].ToString();//方案中心单据编码
                // Zero means no calendar entry yet points back to this scheme center, so there is
                // no calendar to update.
                int CalendarID = GetCalendarID(FID);//工作日历ID
                DynamicObject useorgObj = obj["UseOrgId"] as DynamicObject; //组织
                string OrgName = useorgObj["Name"].ToString();//使用组织名称

                // With several records, a record without a calendar gets a failure message and is
                // skipped. With a single record and no calendar, nothing runs and no message is
                // added.
                if (eCount>1 && CalendarID == 0)
                {
                    // The message format uses only placeholder {1}, so only the organisation name
                    // appears in the text; the number appears in the result name.
                    AddMsgResult("更新日历:" + string.Format("{0}", FNumber), string.Format("{1}-工作日历未生成,请先生成!", FNumber, OrgName), false);
                    return;
                }
                // Everything below runs only for a record whose calendar already exists.
                if (CalendarID != 0)
                {
                    // Any exception raised inside, including the one for non-SQL Server databases,
                    // is replaced by the single generic update-failed exception from the catch,
                    // which aborts the whole operation.
                    try
                    {
                        if (base.Context.DatabaseType == DatabaseType.MS_SQL_Server)
                        {
                            
                            // 判断是否审核
                            bool isAuditing = false;
                            // The operation code is upper-cased, so the match ignores case. Only
                            // these two codes regenerate entries. Any other operation only copies
                            // the status fields in the first statement.
                            switch (base.FormOperation.Operation.ToUpper())
                            {
                               
                                case "AUDIT":
                                case "UPDATECALENDAR":
                                     isAuditing = true;
                                    break;
                            }
                           
                        
                            // Always part of the batch: copies the scheme center's document status
                            // and forbid status onto the calendar headers whose rule ID is this
                            // scheme center.
                            sbSQL.AppendLine("/*dialect*/ UPDATE A SET FDOCUMENTSTATUS = B.FDOCUMENTSTATUS, FFORBIDSTATUS = B.FFORBIDSTATUS FROM T_CRM_SchemeCalendar A");
                            sbSQL.AppendLine(string.Format(" INNER JOIN T_CRM_SchemeCenter B ON A.FSCHEMECALRULEID = B.FID WHERE B.FID = {0}", FID));
                            // 1.生日期表 
                            if (isAuditing == true)
                            {
                                // Entries are rebuilt only while the scheme has not expired. Once
                                // today reaches the expiry date, only the status sync runs.
                                if (DateTime.Now.Date < Convert.ToDateTime(obj["ExpireDate"]))
                                {


                                    // Clears this calendar's entries from today onward. Style 121
                                    // gives a yyyy-mm-dd string, so the comparison starts at
                                    // today's midnight and past days are kept.
                                    sbSQL.AppendLine(string.Format("/*dialect*/ DELETE FROM T_CRM_SchemeCalendarEntry WHERE FID = {0} AND FDATE >= CONVERT(VARCHAR(10), GETDATE(), 121) ;", CalendarID));
                                    // A recursive CTE lists one row per day. The anchor (below) is
                                    // today if the effect date has already passed, otherwise the
                                    // effect date. Each step adds a day while the previous date is
                                    // before the expiry date, so the expiry date itself is
                                    // included. Example: effect day 1, expiry day 3, today before
                                    // both: rows for days 1, 2 and 3.
                                    sbSQL.AppendLine("WITH tmp");
                                    sbSQL.AppendLine(" AS");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(string.Format(" 	SELECT  case when GETDATE()>='{0}' then CONVERT(DATETIME, CONVERT(VARCHAR(10), GETDATE(), 121)) else CONVERT(DATETIME, '{0}',121)  end  FDATE", obj["EffectDate"].ToString()));
                                    sbSQL.AppendLine(" 	UNION All");
                                    sbSQL.AppendLine(string.Format(" 	SELECT DateAdd(day,1,FDATE) FROM tmp WHERE FDATE<'{0}'", obj["ExpireDate"].ToString()));
                                    sbSQL.AppendLine(" )");
                                    // Splits each date into month, weekday and day-of-month for
                                    // rule matching. The weekday number depends on the session's
                                    // DATEFIRST setting.
                                    sbSQL.AppendLine(" SELECT FDATE, DATEPART(M, FDATE) AS FMONTHID, DATEPART(weekday, FDATE) AS FWEEKDAYID, DATEPART(D, FDATE) AS FDAYID");
                                    sbSQL.AppendLine(" INTO #TmpScheme ");
                                    // Raises the recursion cap from SQL Server's default of 100 to
                                    // 10000 steps, so the range can span about 10000 days before
                                    // the query fails.
                                    sbSQL.AppendLine(" FROM tmp OPTION(MAXRECURSION 10000);");

                                    // 2.根据展开的日期找出方案中心对应的方案,赋值ID，实体ID
                                    sbSQL.AppendLine(string.Format(" SELECT TS.FDATE, TSE.FPRIORITYID, {0} AS FID, TSE.FENTRYID, TSE.FISENABLE, TSE.FDATESTYLE,", FID));
                                    // For each date, every scheme center entry whose rule matches
                                    // becomes a row. Because of the left join, a date with no
                                    // match still gets one row with null entry columns.
                                    sbSQL.AppendLine(" TSE.FFOODPRICESCHEME, TSE.FSTORESCHEME, TSE.FCONSUMESCHEME, TSE.FDISCOUNTSCHEME, TSE.FMARKETINGSCHEME,TSE.FCONVERTINTEGRALSCHEME,");
                                    sbSQL.AppendLine(" TSE.FNORMALDISCPREFSCHEME, TSE.FBUYTAKESENDSCHEME, TSE.FGIFTFOODSCHEME,TSE.FGIFTCOUPONSCHEME,  ");
                                    // Numbers the rows by date, then by priority ascending. Within
                                    // a date, the row with the largest number is the one with the
                                    // highest priority value. Example: priorities 1, 2 and 3 on
                                    // one date take consecutive numbers, and priority 3 is last.
                                    sbSQL.AppendLine(" ROW_NUMBER() OVER( ORDER BY FDATE, FPRIORITYID ASC) fidentityid ");
                                    sbSQL.AppendLine(" INTO #TmpSchemeCenter");
                                    sbSQL.AppendLine(" FROM #TmpScheme TS");
                                    sbSQL.AppendLine(" LEFT JOIN T_CRM_SchemeCenterEntry TSE ");
                                    // Rule types 1, 2, 3 and 9 match weekday, day of month, month
                                    // or exact fixed date. Type 4 matches every date.
                                    sbSQL.AppendLine(" ON (");
                                    // 按周
                                    sbSQL.AppendLine(" (TSE.FRULETYPE = 1 AND TS.FWEEKDAYID = TSE.FWEEKID)");
                                    // 按日
                                    sbSQL.AppendLine(" OR (TSE.FRULETYPE = 2 AND TS.FDAYID = TSE.FDAYID)");
                                    // 按月
                                    sbSQL.AppendLine(" OR (TSE.FRULETYPE = 3 AND TS.FMONTHID = TSE.FMONTHID)");
                                    // 整体
                                    sbSQL.AppendLine(" OR (TSE.FRULETYPE = 4)");
                                    // 按日期
                                    sbSQL.AppendLine(" OR (TSE.FRULETYPE = 9 AND TS.FDATE = TSE.FFIXDATE)");
                                    sbSQL.AppendLine(" )");
                                    // These conditions are still part of the ON clause, not a
                                    // WHERE. Entries from other scheme centers, or dates outside
                                    // an entry's begin/end range, leave the date unmatched but
                                    // keep the date row.
                                    sbSQL.AppendLine(string.Format(" AND TSE.FID = {0} AND TS.FDATE BETWEEN TSE.FBEGINDATE AND TSE.FENDDATE;", FID));
                                    // 3.数据入库工作方案日历分录表
                                    sbSQL.AppendLine(" INSERT INTO T_CRM_SchemeCalendarEntry");
                                    // The target columns must stay in the same order as the SELECT
                                    // list below.
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" 	FID,FEntryID,FSeq,FDATE,FISENABLE,FDATESTYLE,");
                                    sbSQL.AppendLine(" 	FFOODPRICESCHEME,FSTORESCHEME,FCONSUMESCHEME,FDISCOUNTSCHEME,FMARKETINGSCHEME,FCONVERTINTEGRALSCHEME, ");
                                    sbSQL.AppendLine("  FNORMALDISCPREFSCHEME, FBUYTAKESENDSCHEME, FGIFTFOODSCHEME, FGIFTCOUPONSCHEME, ");
                                    sbSQL.AppendLine(" 	FSRCID, FSRCENTRYID");
                                    sbSQL.AppendLine(" )");
                                    // 填充费策略方案
                                    sbSQL.AppendLine(string.Format(" SELECT {0} AS FID, ", CalendarID));
                                    // New entry IDs continue after the largest entry ID in the
                                    // whole table, not just this calendar. An empty table starts
                                    // at 100000, so the first rows get 100001, 100002 and so on,
                                    // numbered by date.
                                    sbSQL.AppendLine(" (SELECT CASE WHEN ISNULL(MAX(FENTRYID),0) = 0 THEN 100000 ELSE MAX(FENTRYID) END AS FID FROM T_CRM_SchemeCalendarEntry) + ROW_NUMBER() OVER(ORDER BY FDATE ASC) AS FENTRYID, ");
                                    // Sequence numbers continue after the table-wide largest FSEQ
                                    // in the same date order. An empty table gives 1, 2, 3 and so
                                    // on.
                                    sbSQL.AppendLine(" (SELECT ISNULL(MAX(FSEQ),0) AS FSEQ FROM T_CRM_SchemeCalendarEntry) + ROW_NUMBER() OVER(ORDER BY FDATE ASC) AS FSEQ,");
                                    // Dates with no matching rule are inserted with zero for every
                                    // flag and scheme column, so every date in the range gets
                                    // exactly one entry.
                                    sbSQL.AppendLine(" FDATE, ISNULL(FISENABLE,0), ISNULL(FDATESTYLE, 0),");
                                    sbSQL.AppendLine(" ISNULL(FFOODPRICESCHEME,0), ISNULL(FSTORESCHEME,0), ISNULL(FCONSUMESCHEME,0), ISNULL(FDISCOUNTSCHEME,0), ISNULL(FMARKETINGSCHEME,0), ISNULL(FCONVERTINTEGRALSCHEME, 0), ");
                                    sbSQL.AppendLine(" ISNULL(FNORMALDISCPREFSCHEME,0), ISNULL(FBUYTAKESENDSCHEME,0), ISNULL(FGIFTFOODSCHEME,0), ISNULL(FGIFTCOUPONSCHEME,0), ");
                                    // The source ID is the scheme center ID from the constant
                                    // column above. GetCalendarID later finds this calendar
                                    // through that value.
                                    sbSQL.AppendLine(" FID AS FSRCID, FENTRYID AS FSRCENTRYID ");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter");
                                    // Only the last-numbered row per date, which is the highest
                                    // priority, is inserted.
                                    sbSQL.AppendLine(" WHERE fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter GROUP BY FDATE );");

                                    // Keeps the IDs of the rows just inserted, so the fill-in
                                    // updates below can exclude them.
                                    sbSQL.AppendLine(" SELECT FDATE, fidentityid");
                                    sbSQL.AppendLine(" INTO #TmpSchemeCenterLeave");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter");
                                    sbSQL.AppendLine(" WHERE fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter GROUP BY FDATE );"); 
                                 
                                    //方案内容为0时用优先级第二高的覆盖

                                    //菜价方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FFOODPRICESCHEME = B.FFOODPRICESCHEME");
                                    // Each of the following updates handles one scheme column. A
                                    // zero in the inserted entry is filled from the next-highest
                                    // priority row of the same date, the largest number left after
                                    // excluding the inserted rows. Only that one row is checked:
                                    // if its value is also zero, the entry stays zero. Example:
                                    // with priorities 1, 2 and 3, only priority 2 can fill gaps,
                                    // never priority 1.
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, FFOODPRICESCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FFOODPRICESCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    // Limited to this calendar's entries, so other calendars with
                                    // the same dates are untouched.
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FFOODPRICESCHEME = 0;", CalendarID));
                                    //门店方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FSTORESCHEME = B.FSTORESCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, FSTORESCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FSTORESCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FSTORESCHEME = 0;", CalendarID));
                                    //消费排斥方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FCONSUMESCHEME = B.FCONSUMESCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, FCONSUMESCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FCONSUMESCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FCONSUMESCHEME = 0;", CalendarID));
                                    //折扣方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FDISCOUNTSCHEME = B.FDISCOUNTSCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, fidentityid, FDISCOUNTSCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FDISCOUNTSCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FDISCOUNTSCHEME = 0;", CalendarID));
                                    //营销折扣方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FMARKETINGSCHEME = B.FMARKETINGSCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, fidentityid, FMARKETINGSCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FMARKETINGSCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FMARKETINGSCHEME = 0;", CalendarID));
                                    //积分兑换方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FCONVERTINTEGRALSCHEME = B.FCONVERTINTEGRALSCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, fidentityid, FCONVERTINTEGRALSCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FCONVERTINTEGRALSCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FCONVERTINTEGRALSCHEME = 0;", CalendarID));
                                    //正常折扣偏好会员折扣
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FNORMALDISCPREFSCHEME = B.FNORMALDISCPREFSCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, FNORMALDISCPREFSCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FNORMALDISCPREFSCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FNORMALDISCPREFSCHEME = 0;", CalendarID));
                                    //买送方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FBUYTAKESENDSCHEME = B.FBUYTAKESENDSCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, FBUYTAKESENDSCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FBUYTAKESENDSCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FBUYTAKESENDSCHEME = 0;", CalendarID));
                                    //赠菜方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FGIFTFOODSCHEME = B.FGIFTFOODSCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, FGIFTFOODSCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FGIFTFOODSCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FGIFTFOODSCHEME = 0;", CalendarID));
                                    //赠券方案
                                    sbSQL.AppendLine(" UPDATE T_CRM_SchemeCalendarEntry SET FGIFTCOUPONSCHEME = B.FGIFTCOUPONSCHEME");
                                    sbSQL.AppendLine(" FROM ");
                                    sbSQL.AppendLine(" (");
                                    sbSQL.AppendLine(" SELECT FDATE, FGIFTCOUPONSCHEME");
                                    sbSQL.AppendLine(" FROM #TmpSchemeCenter ");
                                    sbSQL.AppendLine(" WHERE FGIFTCOUPONSCHEME <> 0");
                                    sbSQL.AppendLine(" AND fidentityid IN ( SELECT MAX(fidentityid) FROM #TmpSchemeCenter WHERE fidentityid NOT IN (SELECT fidentityid FROM #TmpSchemeCenterLeave) GROUP BY FDATE )");
                                    sbSQL.AppendLine(" ) B, T_CRM_SchemeCalendarEntry A");
                                    sbSQL.AppendLine(string.Format(" WHERE A.FDATE = B.FDATE AND A.FID = {0} AND A.FGIFTCOUPONSCHEME = 0;", CalendarID));
                                    // 释放临时表
                                    sbSQL.AppendLine(" DROP TABLE #TmpScheme;");
                                    // The temporary tables are dropped before the batch ends,
                                    // because the same session may run the next record's batch,
                                    // which creates tables with the same names.
                                    sbSQL.AppendLine(" DROP TABLE #TmpSchemeCenter;");
                                    sbSQL.AppendLine(" DROP TABLE #TmpSchemeCenterLeave");
                                        // Marks the scheme center as having a generated calendar.
                                        // This happens only when entries were regenerated in this
                                        // batch.
                                        sbSQL.AppendLine(string.Format(" UPDATE T_CRM_SchemeCenter SET FIsCreatedCalendar = 1 WHERE FID = {0}", FID));


                                        

                                }
                            
                            }
                            
                            // All statements collected for this record run in one call. Any
                            // database error is handled by the catch below.
                            DBUtils.Execute(this.Context, sbSQL.ToString());
                            // Added for every record that has a calendar, whether it only had its
                            // status synced or had its entries rebuilt. Placeholder {0} is the
                            // number and {1} is the organisation name.
                            AddMsgResult("更新日历:" + string.Format("{0}", FNumber), string.Format("{1}-编码为{0}方案日历模板,更新成功!", FNumber, OrgName), true);
                        }
                        else
                        {
                            // Other database types are rejected here, but the catch below turns
                            // this into its own generic message.
                            throw new NotImplementedException(ResManager.LoadKDString("Oracle 语法暂不支持", "016025000000412",SubSystemType.MFG));
                        }
                    }
                    catch
                    {
                        throw new NotImplementedException(ResManager.LoadKDString("对应工作日历更新不成功！", "016025000000416", SubSystemType.MFG));
                    }
                }
            });

         
        }
        #endregion

        #region 准备业务字段

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These keys load the effect date, expiry date and use organisation onto each entity,
            // which EndOperationTransaction reads by property name.
            e.FieldKeys.Add("FEffectDate");
            e.FieldKeys.Add("FExpireDate");
            e.FieldKeys.Add("FUseOrgId");
        }
        #endregion
        /// <summary>
        /// 获取方案日历的第一条ID
        /// </summary>
        /// <param name="centerID"></param>
        /// <returns></returns>
        private int GetCalendarID(int centerID)
        {
            // Any calendar entry whose source ID is the scheme center gives the calendar header
            // ID.
            var tempHeadSql = new StringBuilder();
            tempHeadSql.AppendFormat(" SELECT TOP 1 FID FROM T_CRM_SchemeCalendarEntry WHERE FSRCID = {0} ", centerID);
            // When there is no row, the result is the default 0, which the caller treats as no
            // calendar.
            return DBUtils.ExecuteScalar<int>(this.Context, tempHeadSql.ToString(), 0);
        }


        #region 编辑执行行结束后
        //BOS框架中会有一个OperateResultCollection类的变量operateResultCollection,需要返回界面提示信息
        //通过operateResult对象的对应属性存储业务处理结果并添加到operateResultCollection中
        //OperateResult对象不仅可以保存信息内容（操作是否成功、提示信息内容、失败信息要条件的字段的页面边际，即highlightedCondition)
        //OperateResult对象还可以保存日志信息(成功或提示信息对应的显示功能，OrmLogEntity,SimpleLogEntity,MultiLanguageLogEntity等各种日志对象)
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Hands the collection filled in EndOperationTransaction to the operation result and
            // turns on the message display. If nothing was added, the collection is empty.
            this.OperationResult.OperateResult = this.operateResultCollection;
            this.OperationResult.IsShowMessage = true;
            base.AfterExecuteOperationTransaction(e);
        }

        /// <summary>
        /// 添加Message至操作结果
        /// </summary>
        /// <param name="name"></param>
        /// <param name="message"></param>
        private void AddMsgResult(string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
        {
            // Builds one result row per call. When pkValue is not supplied, the fixed default
            // string is used as the primary key value.
            var result = new Kingdee.BOS.Core.DynamicForm.OperateResult();
            result.Message = message;
            result.Name = name;
            result.SuccessStatus = SuccessStauts;
            result.PKValue = pkValue;
            // The collection must already exist, so this only works after EndOperationTransaction
            // has created it.
            this.operateResultCollection.Add(result);
        }
        #endregion
    }
}
