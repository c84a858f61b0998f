/*
 * Scheduled job that moves member cards between card types according to the enabled level rules in
 * T_CRM_CARDLVLUP and T_CRM_CARDLVLUPDETAIL. For one direction value at a time, it loads the rules
 * and fills a temporary table with every card that meets each rule over that rule's look-back
 * window of journal entries. It then keeps one rule level per card, rewrites the card's
 * FCARDTYPEID and appends rows to t_Crm_CardLvlUpLog. Direction 1 is processed completely before
 * direction 0, so the second pass reads card types already changed by the first.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 会员卡等级自动升降级
    /// </summary>
    public class AutoCardLevelUpgradSchedule : Kingdee.BOS.Contracts.IScheduleService
    {
        /// <summary>
        /// The two passes share no in-memory state; the only thing the second pass sees from the
        /// first is the updated rows in T_CRM_GUESTCARD.
        /// </summary>
        public void Run(Context ctx, Schedule schedule)
        {
            ExecuteSchedule(ctx, 1);//升级
            ExecuteSchedule(ctx, 0);//降级
        }
        /// <summary>
        /// 执行计划
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="upDown">0:降级 &nbsp; 1:升级 </param>
        private void ExecuteSchedule(Context ctx, int upDown)
        {
            // This is null when no rules exist for the direction, and it may also be empty; in
            // both cases nothing is updated.
            DynamicObjectCollection tempDyns = GetExecuteCardDatas(ctx, upDown);
            if (tempDyns != null && tempDyns.Count > 0)
            {
                long iFCardID = 0;
                long iLevel = 0;
                long iUpDown = 0;
                string strFCurCardTypeId = string.Empty;
                string strFUpCardTypeId = string.Empty;
                StringBuilder str = new StringBuilder();

                IDBService DBService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
                // Rows arrive ordered by direction and then card id. Each row is applied on its
                // own, so an update that touches no row skips only that row's log insert.
                foreach (DynamicObject Card in tempDyns)
                {
                    iFCardID = Convert.ToInt64(Card["FCardID"]);
                    strFCurCardTypeId = Convert.ToString(Card["FCurCardTypeId"]);
                    strFUpCardTypeId = Convert.ToString(Card["FUpCardTypeId"]);
                    iLevel = Convert.ToInt64(Card["FLevel"]);
                    iUpDown = Convert.ToInt64(Card["FUpDownType"]);
                    ITimeService timeService = ServiceFactory.GetTimeService(ctx);
                    DateTime dtime = timeService.GetSystemDateTime(ctx);
                    str.Clear();
                    // Sets the card to the rule's target type taken from the temporary table. Both
                    // values are formatted directly into the statement text.
                    str.AppendLine(string.Format("UPDATE T_CRM_GUESTCARD SET FCARDTYPEID = '{0}' WHERE FID = {1} ", strFUpCardTypeId, iFCardID));
                    // The log insert runs only when the card row was actually updated.
                    if (DBUtils.Execute(ctx, str.ToString()) > 0)
                    {
                        str.Clear();
                        str.AppendLine("INSERT INTO t_Crm_CardLvlUpLog (FGUESTCARDID,FOLDCARDTYPEID,FNEWCARDTYPEID,FDATE,FBILLID,FNUMBER,FUPDOWNTYPE,FLVLTYPE,FTOTALSCORE,FLEVEL,FTOTALDAYS,FNOTE) ");
                        // Builds the log row by re-reading the rule tables with the same filters,
                        // direction and level, so each matching rule detail row at that level adds
                        // one log row for this card. FOLDCARDTYPEID is the type the card had
                        // before the update, and FDATE is the time-service time taken for this
                        // card.
                        str.AppendLine(string.Format(@" SELECT {0}, '{1}', '{2}', '{3}', T.FID, T.FNUMBER, T.FUPDOWNTYPE, D.FLVLTYPE, D.FTOTALSCORE, D.FLEVEL, D.FTOTALDAYS, '会员卡自动升降级'
                                                        FROM	T_CRM_CARDLVLUP T
                                                        LEFT JOIN T_CRM_CARDLVLUPDETAIL D ON T.FID = D.FID
                                                        WHERE	T.FDOCUMENTSTATUS = 'C' AND T.FFORBIDSTATUS = 'A' AND
		                                                T.FENABLE = 1 AND T.FUPDOWNTYPE = {4} AND D.FLEVEL = {5} ", iFCardID, strFCurCardTypeId, strFUpCardTypeId, dtime, iUpDown, iLevel));
                        DBUtils.Execute(ctx, str.ToString());
                    }
                }
            }

        }
        /// <summary>
        /// 执行的会员卡数据集
        /// </summary>
        /// <param name="upDown">1：升级  0：降级</param>
        /// <returns></returns>
        private DynamicObjectCollection GetExecuteCardDatas(Context ctx, int upDown)
        {
            // Stays null when no rule matches the direction; otherwise it holds the selected rows,
            // which may be empty.
            DynamicObjectCollection expCardDatas = null;
            //升降级计划会计算同升降级的所有规则的会员卡，关联出来的积分和购进，可能都不是因为同一笔业务产生的，或销售产生的。
            //需求让每次执行升降级计划，会员卡都能升降一级，如果循环升降级的话，等到下次执行后，就可以隔一次升级，降级同理
            //根据需求，修改SQL，首先查到该类型会员卡最近达到标准的规则，在进行操作。
            string strSql = string.Format(@" SELECT  T.FID, T.FNUMBER, D.FCARDTYPEID, D.FLVLTYPE, D.FTOTALSCORE, D.FTOTALDAYS, D.FLEVEL, T.FUPDOWNTYPE
                            FROM	T_CRM_CARDLVLUP T
                            LEFT JOIN T_CRM_CARDLVLUPDETAIL D ON T.FID = D.FID
                            WHERE	T.FDOCUMENTSTATUS = 'C' AND T.FFORBIDSTATUS = 'A' AND
		                            T.FENABLE = 1  and  T.FUPDOWNTYPE={0}
                            ORDER BY T.FUPDOWNTYPE DESC, D.FLEVEL ", upDown);
            DynamicObjectCollection listRules = DBUtils.ExecuteDynamicObject(ctx, strSql);
            if (listRules != null && listRules.Count > 0)
            {
                IDBService dbService = ServiceFactory.GetService<IDBService>(ctx);
                // Requests one temporary table name from the platform. The table itself is created
                // here with DDL, and the name is released once the result has been read.
                string[] strTempTables = dbService.CreateTemporaryTableName(ctx, 1);
                StringBuilder sbSql = new StringBuilder();
                sbSql.Clear();
                // FCurCardTypeId holds the card's type when it was selected, FUpCardTypeId the
                // rule's target type, FLevel the rule level and FCardLevel the level that
                // V_CRM_CardUpDown gives the card's current type.
                sbSql.AppendLine(string.Format("CREATE TABLE {0} ( ", strTempTables[0]));
                sbSql.AppendLine(" FCardID          BIGINT             DEFAULT 0  NOT NULL,");
                sbSql.AppendLine(" FCurCardTypeId   VARCHAR(80)        DEFAULT ''  NOT NULL,");
                sbSql.AppendLine(" FUpCardTypeId    VARCHAR(80)        DEFAULT ''  NOT NULL,");
                sbSql.AppendLine(" FLevel           BIGINT             DEFAULT 0  NOT NULL,");
                sbSql.AppendLine(" FUpDownType      BIGINT             DEFAULT 0  NOT NULL, ");
                sbSql.AppendLine(" FCardLevel       BIGINT             DEFAULT 0  NOT NULL ");
                sbSql.AppendLine(") ");
                DBUtils.Execute(ctx, sbSql.ToString());
                // Each rule inserts its own rows, so a card that meets several rules appears once
                // per rule.
                foreach (DynamicObject objRule in listRules)
                {
                    InsertContentCardDownTemmp(ctx, strTempTables, objRule);
                }

                sbSql.Clear();
                sbSql.AppendLine(string.Format("SELECT t1.FCardID, t1.FCurCardTypeId, t1.FUpCardTypeId, t1.FLevel, t1.FUpDownType FROM {0} t1 INNER JOIN ( ", strTempTables[0]));
                // Reduces the candidates to one level per card and current type: the lowest
                // matching rule level for direction 0, the highest otherwise. For example, a card
                // meeting rules at levels 2 and 3 keeps only the level 3 row in direction 1 and
                // only the level 2 row in direction 0.
                if (upDown == 0)
                {//降级
                    sbSql.AppendLine(string.Format("    SELECT FCardID, FCurCardTypeId, FUpDownType, MIN(FLevel) AS FLevel FROM {0} GROUP BY FCardID, FCurCardTypeId, FUpDownType ", strTempTables[0]));
                }
                else
                {
                    sbSql.AppendLine(string.Format("    SELECT FCardID, FCurCardTypeId, FUpDownType, MAX(FLevel) AS FLevel FROM {0} GROUP BY FCardID, FCurCardTypeId, FUpDownType ", strTempTables[0]));
                }
                // The groups are joined back on level, so if two rules with the same level both
                // match a card, both rows come back. The card is then updated twice, and the ORDER
                // BY does not fix which of the two comes last.
                sbSql.AppendLine(" ) t2 ON t1.FCardID = t2.FCardID AND t1.FCurCardTypeId = t2.FCurCardTypeId AND t1.FUpDownType = t2.FUpDownType AND t1.FLevel = t2.FLevel order by t1.FUpDownType desc , t1.FCardID ");
              
                expCardDatas = DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());
                // The name is released only after the result has been read into memory, so the
                // returned collection no longer depends on the temporary table.
                dbService.DeleteTemporaryTableName(ctx, strTempTables);

            }
            return expCardDatas;
        }
        /// <summary>
        /// 插入临时表（升）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="strTempTables"></param>
        /// <param name="objRule"></param>
        private void InsertContentCardTemmp(Context ctx, string[] strTempTables, DynamicObject objRule)
        {
            string strRuleNumber = string.Empty;
            string strWhere = string.Empty;
            StringBuilder sbSql = new StringBuilder();
            //积分、消费、购进金额
            long iFID = Convert.ToInt64(objRule["FID"]);
            string strFCARDTYPEID = Convert.ToString(objRule["FCARDTYPEID"]);
            long iFLVLTYPE = Convert.ToInt64(objRule["FLVLTYPE"]);
            decimal dFTOTALSCORE = Convert.ToDecimal(objRule["FTOTALSCORE"]);
            int iFTOTALDAYS = Convert.ToInt32(objRule["FTOTALDAYS"]);
            int iFLevel = Convert.ToInt32(objRule["FLEVEL"]);
            int iFUpDownType = Convert.ToInt32(objRule["FUPDOWNTYPE"]);

            string strDateStart = string.Empty;
            string strDateEnd = string.Empty;
            ITimeService timeService = ServiceFactory.GetTimeService(ctx);
            DateTime dtSystemDate = timeService.GetSystemDateTime(ctx);
            DateTime dtEndDate = dtSystemDate.AddDays(0).Date; //执行升降级计划日期
            strDateEnd = dtEndDate.ToString("yyyy-MM-dd");
            strDateStart = dtEndDate.AddDays(-iFTOTALDAYS).ToString("yyyy-MM-dd");//结束日期往后推最近多少天

            sbSql.AppendLine(string.Format("INSERT INTO {0} (FCardID, FCurCardTypeId, FUpCardTypeId ,FCardLevel, FLevel, FUpDownType)  ", strTempTables[0]));
            sbSql.AppendLine(string.Format(@"SELECT t.FID, t.FCARDTYPEID, '{0}',a.FLEVEL, {1}, {2} FROM T_CRM_GUESTCARD t 
inner join V_CRM_CardUpDown a on t.FCARDTYPEID=a.FCARDTYPEID and a.FUPDOWNTYPE=0 
WHERE t.FDOCUMENTSTATUS = 'C' AND t.FFORBIDSTATUS = 'A' and a.FLEVEL>{1}", strFCARDTYPEID, iFLevel, iFUpDownType));
            sbSql.AppendLine(" AND ( ");
            if (Convert.ToString(objRule["FLVLTYPE"]) == "1")
            {
                if (iFUpDownType == 0)
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}'
                            GROUP BY FGUESTCARDID HAVING SUM(FPOINTDECIMAL) >= {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);//升级
                    //具体执行时，需要考虑到券的使用的情况（只考虑到会员卡为主要主体）
                }
                else
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}'
                            GROUP BY FGUESTCARDID HAVING SUM(FPOINTDECIMAL) < {2} )) 
                            OR (NOT EXISTS(SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}'))", strDateStart, strDateEnd, dFTOTALSCORE);////积分不满足的会员卡和从未积分的会员卡，一样要降级
                }
                sbSql.AppendLine(strWhere);
            }
            if (Convert.ToString(objRule["FLVLTYPE"]) == "2")
            {//实赊金额
                if (iFUpDownType == 0)
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}' 
                        GROUP BY FGUESTCARDID HAVING SUM(FREALFILLINGAMOUNT) >= {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);//升级
                    //具体执行时，需要考虑到券的使用的情况（只考虑到会员卡为主要主体）
                }
                else
                {//降级
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}' 
                        GROUP BY FGUESTCARDID HAVING SUM(FREALFILLINGAMOUNT) < {2} )) 
                        OR (NOT EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}' ))", strDateStart, strDateEnd, dFTOTALSCORE);////降级规则不满足的会员卡和从未积分的会员卡，一样要降级
                }
                sbSql.AppendLine(strWhere);
            }
            if (Convert.ToString(objRule["FLVLTYPE"]) == "3")
            {
                if (iFUpDownType == 0)
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE ='B' AND FDATE >= '{0}' AND FDATE < '{1}' 
                        GROUP BY FGUESTCARDID HAVING SUM(FCONSUMEAMOUNT) >= {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);//升级
                    //具体执行时，需要考虑到券的使用的情况（只考虑到会员卡为主要主体）
                }
                else
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}' 
                        GROUP BY FGUESTCARDID HAVING SUM(FCONSUMEAMOUNT) < {2} )) 
                        OR (NOT EXISTS(SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}'))", strDateStart, strDateEnd, dFTOTALSCORE);////降级规则不满足的会员卡和从未积分的会员卡，一样要降级
                }
                sbSql.AppendLine(strWhere);
            }
            sbSql.AppendLine(" ) ");
            Logger.Info("CY_AutoCardLevelUpgradSchedule", sbSql.ToString());
            DBUtils.Execute(ctx, sbSql.ToString());
        }
        /// <summary>
        /// 插入临时表（降）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="strTempTables"></param>
        /// <param name="objRule"></param>
        private void InsertContentCardDownTemmp(Context ctx, string[] strTempTables, DynamicObject objRule)
        {
            string strRuleNumber = string.Empty;
            string strWhere = string.Empty;
            StringBuilder sbSql = new StringBuilder();
            //积分、消费、购进金额
            long iFID = Convert.ToInt64(objRule["FID"]);
            string strFCARDTYPEID = Convert.ToString(objRule["FCARDTYPEID"]);
            long iFLVLTYPE = Convert.ToInt64(objRule["FLVLTYPE"]);
            decimal dFTOTALSCORE = Convert.ToDecimal(objRule["FTOTALSCORE"]);
            int iFTOTALDAYS = Convert.ToInt32(objRule["FTOTALDAYS"]);
            int iFLevel = Convert.ToInt32(objRule["FLEVEL"]);
            int iFUpDownType = Convert.ToInt32(objRule["FUPDOWNTYPE"]);

            string strDateStart = string.Empty;
            string strDateEnd = string.Empty;
            ITimeService timeService = ServiceFactory.GetTimeService(ctx);
            DateTime dtSystemDate = timeService.GetSystemDateTime(ctx);
            DateTime dtEndDate = dtSystemDate.AddDays(0).Date; //执行升降级计划日期
            strDateEnd = dtEndDate.ToString("yyyy-MM-dd");
            // The window ends at midnight of the job's day and reaches back FTOTALDAYS days.
            // Because FDATE must be before the end date, entries from the run day are left out.
            // For example, FTOTALDAYS 30 on day D covers D-30 up to and including D-1.
            strDateStart = dtEndDate.AddDays(-iFTOTALDAYS).ToString("yyyy-MM-dd");//结束日期往后推最近多少天

            sbSql.AppendLine(string.Format("INSERT INTO {0} (FCardID, FCurCardTypeId, FUpCardTypeId ,FCardLevel, FLevel, FUpDownType)  ", strTempTables[0]));
            // A direction 0 rule picks cards whose current type has a level above the rule level
            // in the view's type 0 rows. Any other direction picks cards whose type level is below
            // the rule level in the type 1 rows. For example, a direction 1 rule at level 3
            // considers cards whose type sits at level 1 or 2 there.
            if (iFUpDownType == 0)
            {
                // FISANNUITY <> '1' leaves out cards still flagged as annual-fee cards, which the
                // annual-fee job changes back to '0'. A NULL flag also fails this SQL test, so
                // such cards are skipped as well.
                sbSql.AppendLine(string.Format(@"SELECT t.FID, t.FCARDTYPEID, '{0}',a.FLEVEL, {1}, {2} FROM T_CRM_GUESTCARD t 
inner join V_CRM_CardUpDown a on t.FCARDTYPEID=a.FCARDTYPEID and a.FUPDOWNTYPE=0 
WHERE t.FDOCUMENTSTATUS = 'C' AND t.FFORBIDSTATUS = 'A' and FISANNUITY <>'1' and a.FLEVEL>{1}", strFCARDTYPEID, iFLevel, iFUpDownType));
            }
            else
            {
                sbSql.AppendLine(string.Format(@"SELECT t.FID, t.FCARDTYPEID, '{0}',a.FLEVEL, {1}, {2} FROM T_CRM_GUESTCARD t 
inner join V_CRM_CardUpDown a on t.FCARDTYPEID=a.FCARDTYPEID and a.FUPDOWNTYPE=1 
WHERE t.FDOCUMENTSTATUS = 'C' AND t.FFORBIDSTATUS = 'A' and FISANNUITY <>'1' and a.FLEVEL<{1}", strFCARDTYPEID, iFLevel, iFUpDownType));
            }
            // For FLVLTYPE 1, 2 or 3 the matching branch fills these parentheses: 1 sums
            // FPOINTDECIMAL, 2 sums FREALFILLINGAMOUNT and 3 sums FCONSUMEAMOUNT over the window.
            sbSql.AppendLine(" AND ( ");
            if (Convert.ToString(objRule["FLVLTYPE"]) == "1")
            {
                // Direction 0 requires the window sum to reach FTOTALSCORE; any other direction
                // requires it to stay below. Both forms use EXISTS over a GROUP BY, so a card with
                // no qualifying journal rows in the window matches neither. For example, with
                // threshold 500, entries of 300 and 250 sum to 550 and match direction 0 only.
                if (iFUpDownType == 0)
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}'
                            GROUP BY FGUESTCARDID HAVING SUM(FPOINTDECIMAL) >= {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);//升级
                                                                                                                                //具体执行时，需要考虑到券的使用的情况（只考虑到会员卡为主要主体）
                }
                else
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}'
                            GROUP BY FGUESTCARDID HAVING SUM(FPOINTDECIMAL) < {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);//降级
                }
                sbSql.AppendLine(strWhere);
            }
            if (Convert.ToString(objRule["FLVLTYPE"]) == "2")
            {//实赊金额
                if (iFUpDownType == 0)
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}' 
                        GROUP BY FGUESTCARDID HAVING SUM(FREALFILLINGAMOUNT) >= {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);//升级
                                                                                                                                  //具体执行时，需要考虑到券的使用的情况（只考虑到会员卡为主要主体）
                }
                else
                {//降级
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE IN ('A','B','E') AND FDATE >= '{0}' AND FDATE < '{1}' 
                        GROUP BY FGUESTCARDID HAVING SUM(FREALFILLINGAMOUNT) < {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);
                }
                sbSql.AppendLine(strWhere);
            }
            if (Convert.ToString(objRule["FLVLTYPE"]) == "3")
            {//消费金额                
                // This rule type counts only operation type 'B' entries in both directions, while
                // the other two rule types count 'A', 'B' and 'E'.
                if (iFUpDownType == 0)
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE ='B' AND FDATE >= '{0}' AND FDATE < '{1}' 
                        GROUP BY FGUESTCARDID HAVING SUM(FCONSUMEAMOUNT) >= {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);//升级
                                                                                                                               //具体执行时，需要考虑到券的使用的情况（只考虑到会员卡为主要主体）
                }
                else
                {
                    strWhere = string.Format(@" (EXISTS (SELECT 1 FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID = t.FID AND FOPTYPE ='B' AND FDATE >= '{0}' AND FDATE < '{1}' 
                        GROUP BY FGUESTCARDID HAVING SUM(FCONSUMEAMOUNT) < {2} )) ", strDateStart, strDateEnd, dFTOTALSCORE);//降级
                }
                sbSql.AppendLine(strWhere);
            }
            sbSql.AppendLine(" ) ");
            // The full statement is logged before it runs, giving one log entry per rule detail
            // row.
            Logger.Info("CY_AutoCardLevelUpgradSchedule", sbSql.ToString());
            // Rows go straight into the temporary table and nothing is returned; the caller reads
            // the table afterwards.
            DBUtils.Execute(ctx, sbSql.ToString());
        }
        /// <summary>
        /// 临时表操作语句
        /// 上层管理会员卡升、降级，总共需要操作会员卡数量，其数量 =  会员卡类型数量
        /// 依次遍历该集合，循环升降规则数量，插入数据临时表，遍历完升降级规则，在从临时表查需要操作的会员卡，取出来的业务是临时表中数量最少的（针对升级，最多的只是当前等级本身）
        /// 最后，升级或降级会员，根据该会员操作产生升降级日志
        /// </summary>
        private string sqlTemp = @"/*dialect*/if exists(select * from tempdb..sysobjects where id=object_id('tempdb..#T_CRM_CardVLUPRule'))
begin
drop  table #T_CRM_CardVLUPRule;
end
SELECT  T.FID, T.FNUMBER, D.FCARDTYPEID, D.FLVLTYPE, D.FTOTALSCORE, D.FTOTALDAYS, D.FLEVEL, T.FUPDOWNTYPE
into #T_CRM_CardVLUPRule
FROM	T_CRM_CARDLVLUP T
LEFT JOIN T_CRM_CARDLVLUPDETAIL D ON T.FID = D.FID
WHERE	T.FDOCUMENTSTATUS = 'C' AND T.FFORBIDSTATUS = 'A' AND T.FENABLE = 1 
ORDER BY T.FUPDOWNTYPE DESC, D.FLEVEL;";
        //清空表语句
        private string sqlDrop = @"/*dialect*/if exists(select * from tempdb..sysobjects where id=object_id('tempdb..#T_CRM_CardVLUPRule'))
begin
drop  table #T_CRM_CardVLUPRule;
end";
    }
}
