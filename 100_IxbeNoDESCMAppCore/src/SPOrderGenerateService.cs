/*
 * Scheduled job that rebuilds the replenishment calendar in T_CD_OrderScheduling from approved
 * rules. It deletes rows dated today or later and reads the last past date per distribute org and
 * receiving org. It then sets the window end to the schedule's next run date plus six days.
 * Fixed-date rules (type 4) are inserted directly by SQL. The other rules are read and expanded
 * day by day into an in-memory table, by cycle, odd or even day, or weekday, and that table is
 * bulk inserted at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.SCM.App.Core
{
    public class SPOrderGenerateService : IScheduleService
    {
        private Context ctx;

        public void Run(Context ctx, Schedule schedule)
        {
            this.ctx = ctx;
            SPOrderGenerate(schedule);
        }

        /// <summary>
        /// The delete must run before GetRecentDayInfo and before any insert; otherwise old future
        /// rows would stay beside the new ones and duplicate them. The delete and the fixed-date
        /// insert are written before the loop starts, while the generated rows reach the database
        /// only through the final SaveData.
        /// </summary>
        protected void SPOrderGenerate(Schedule schedule)
        {
            //系统日期及之后的数据删除（防止因特殊情况在此之后插入的数据被遗留）
            DeleteAfterTodayData();
            //组织日期最大值
            DynamicObjectCollection dyColRecentDay = GetRecentDayInfo();
            //系统日期
            DateTime sysDate = Convert.ToDateTime(TimeServiceHelper.GetSystemDateTime(ctx).ToShortDateString());
            //计算预约补货日上限值
            DateTime dtLimitDay = GetLimitDay(sysDate, schedule);
            //补货至本次计算截止日往后六天（集采7天）
            DateTime dtReplenishEndDay = dtLimitDay.AddDays(-1).AddDays(7);
            //先插入审核状态的补货规则单中首次开始题补货的部分数据
            InsertValidApplyDayInfo(sysDate, dtReplenishEndDay);
            //根据补货规则单，获取所需数据
            DynamicObjectCollection dyColValidRule = GetValidRuleInfo(sysDate, dtReplenishEndDay);
            //创建日期插入表
            DataTable insertDateTable = CreateInsertDateTable("T_CD_OrderScheduling");
            // Window example: a daily schedule with interval 1 run on the 10th gives a limit of
            // the 11th and an end day of the 17th. Each rule therefore fills dates up to the 17th
            // or its expiry date, whichever comes first.
            foreach (var dyRule in dyColValidRule)
            {
                //使用补货组织
                long out_org_id = CommonExpand.GetDynamicValue<long>(dyRule, "FORGID");
                //收货组织
                long org_id = CommonExpand.GetDynamicValue<long>(dyRule, "FSTORE");
                //生效日期
                DateTime dtEffectiveDate = CommonExpand.GetDynamicValue<DateTime>(dyRule, "FEFFECTIVEDATE");
                //失效日期
                DateTime dtEXpiryDate = CommonExpand.GetDynamicValue<DateTime>(dyRule, "FEXPIRYDATE");
                //规则类型 1标准周期性补货 2单双日补货 3周补货 4指定日补货 
                string ruleType = CommonExpand.GetDynamicValue<string>(dyRule, "FRULETYPE");
                //第一个预约补货日
                DateTime dtNextStartDay = new DateTime();
                // Each rule row is expanded on its own. Type 4 does not arrive here because
                // GetValidRuleInfo excludes it, and any other type falls to default and adds
                // nothing.
                switch (ruleType)
                {
                    case "1"://标准周期
                        int cycle = CommonExpand.GetDynamicValue<int>(dyRule, "FCYCLE");
                        dtNextStartDay = GetOrgRecentDay(dyColRecentDay, sysDate, out_org_id, org_id, dtEffectiveDate);
                        // Starts from the latest past date for this org pair, or the effective
                        // date, and steps forward by whole cycles until reaching today, which
                        // keeps the existing rhythm. Example: last date the 3rd, cycle 4, today
                        // the 10th gives 3, 7, 11, so the first new date is the 11th.
                        while (dtNextStartDay < sysDate)
                        {//以周期为单位追加
                            dtNextStartDay = dtNextStartDay.AddDays(cycle);
                        }
                        InsertApplyDayInfo(dtReplenishEndDay, insertDateTable, out_org_id, org_id, dtEXpiryDate, dtNextStartDay, cycle);
                        break;
                    case "2"://单双日
                        string singelarOrDouble = CommonExpand.GetDynamicValue<string>(dyRule, "FRULE");
                        // Odd/even and weekday rules ignore history and start from the later of
                        // the effective date and today.
                        dtNextStartDay = dtEffectiveDate >= sysDate ? dtEffectiveDate : sysDate;
                        InsertSingelarOrDoubleDayInfo(dtReplenishEndDay, insertDateTable, out_org_id, org_id, dtEXpiryDate, dtNextStartDay, singelarOrDouble);
                        break;
                    case "3":
                        //星期
                        List<string> weekStr = CommonExpand.GetDynamicValue<string>(dyRule, "FRULE").Split(',').ToList();
                        dtNextStartDay = dtEffectiveDate >= sysDate ? dtEffectiveDate : sysDate;
                        InsertWeekDayInfo(dtReplenishEndDay, insertDateTable, out_org_id, org_id, dtEXpiryDate, dtNextStartDay, weekStr);
                        break;
                    default:
                        break;
                }
            }

            SaveData(ctx, insertDateTable);
        }

        /// <summary>
        /// Adds nextStartDay and every cycle days after it while both the window end and the expiry
        /// date allow it. With the example above and an end day of the 17th, it adds the 11th and
        /// the 15th.
        /// </summary>
        private void InsertApplyDayInfo(DateTime limitDay, DataTable insertDateTable, long outOrgId, long orgId, DateTime expiryDate, DateTime nextStartDay, int cycle)
        {
            //将周期单位从第二个补货日开始添加直到补货日大于截至日或补货规则失效日
            while (nextStartDay <= limitDay && nextStartDay <= expiryDate)
            {
                InsertDataToTable(insertDateTable, outOrgId, orgId, nextStartDay);
                nextStartDay = nextStartDay.AddDays(cycle);
            }
        }

        private void InsertSingelarOrDoubleDayInfo(DateTime limitDay, DataTable insertDateTable, long outOrgId, long orgId, DateTime expiryDate, DateTime nextStartDay, string rule)
        {
            while (nextStartDay <= limitDay && nextStartDay <= expiryDate)
            {
                // The two comparisons are compared with each other, so a rule of '双数日' keeps even
                // days of the month and any other rule text keeps odd days. Parity is taken from
                // the day number alone, so the 31st and the following 1st both count as odd.
                if (nextStartDay.Day % 2 == 0 == (rule == "双数日"))
                {
                    InsertDataToTable(insertDateTable, outOrgId, orgId, nextStartDay);
                }
                nextStartDay = nextStartDay.AddDays(1);
            }
        }

        private void InsertWeekDayInfo(DateTime limitDay, DataTable insertDateTable, long outOrgId, long orgId, DateTime expiryDate, DateTime nextStartDay, List<string> weekStr)
        {
            string[] weekDay = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
            while (nextStartDay <= limitDay && nextStartDay <= expiryDate)
            {
                // DayOfWeek formatted with "d" gives its number, with Sunday as 0, and that number
                // indexes the name array. The names from the rule's comma split are matched
                // exactly, without trimming, so each one must equal one of these names.
                string nextStartDayWeek = weekDay[Convert.ToInt32(nextStartDay.DayOfWeek.ToString("d"))].ToString();
                if (weekStr.Contains(nextStartDayWeek))
                {
                    InsertDataToTable(insertDateTable, outOrgId, orgId, nextStartDay);
                }
                nextStartDay = nextStartDay.AddDays(1);
            }
        }

        /// <summary>
        /// Puts the rule's own org into FDISTRIBUTEORGID and the store into FORGID, the same order
        /// the fixed-date SQL insert uses.
        /// </summary>
        private static void InsertDataToTable(DataTable insertDateTable, long outOrgId, long orgId, DateTime nextStartDay)
        {
            DataRow data = insertDateTable.NewRow();
            data["FDISTRIBUTEORGID"] = outOrgId;
            data["FORGID"] = orgId;
            data["FDATE"] = nextStartDay;
            insertDateTable.Rows.Add(data);
        }

        /// <summary>
        /// 获取对应组织上一补货日
        /// </summary>
        /// <param name="dyColRecentDay"></param>
        /// <param name="sysDate"></param>
        /// <param name="outOrgId"></param>
        /// <param name="orgId"></param>
        /// <param name="effextiveDate"></param>
        /// <returns></returns>
        private DateTime GetOrgRecentDay(DynamicObjectCollection dyColRecentDay, DateTime sysDate, long outOrgId, long orgId, DateTime effextiveDate)
        {
            DateTime nextStartDay = effextiveDate;
            // History is needed only when the effective date is already past; a future effective
            // date is used unchanged as the start.
            if (effextiveDate < sysDate && dyColRecentDay.Count > 0)
            {
                //存在过去的补货日（预约补货组织补货为0补货/补货不存在超期天数的情况无需计算）
                var datas = dyColRecentDay.Where(p => Convert.ToInt64(p["FDISTRIBUTEORGID"]) == outOrgId && Convert.ToInt64(p["FORGID"]) == orgId);
                if (datas.Count() > 0)
                {
                    // GetRecentDayInfo groups by the org pair, so at most one row can match.
                    var data = datas.First();
                    //需要补货的行业务日
                    nextStartDay = Convert.ToDateTime(data["FLASTDATE"]);
                    //过去补货日小于生效日时，取生效日
                    nextStartDay = nextStartDay > effextiveDate ? nextStartDay : effextiveDate;
                }
            }
            return nextStartDay;
        }

        /// <summary>
        /// 计算预约补货上限业务日
        /// </summary>
        /// <param name="sysDate">系统日期</param>
        /// <param name="schedule">执行计划</param>
        /// <returns></returns>
        private DateTime GetLimitDay(DateTime sysDate, Schedule schedule)
        {
            DateTime limitDay = sysDate;
            // Moves today forward by one execution interval of the schedule; an unhandled unit
            // leaves the limit at today.
            switch (schedule.ExecuteIntervalUnit)
            {
                case ExecuteIntervalUnit.Day:
                    limitDay = sysDate.AddDays(schedule.ExecuteInterval);
                    break;
                case ExecuteIntervalUnit.Week:
                    limitDay = sysDate.AddDays(schedule.ExecuteInterval * 7);
                    break;
                case ExecuteIntervalUnit.Month:
                    limitDay = sysDate.AddMonths(schedule.ExecuteInterval);
                    break;
                case ExecuteIntervalUnit.Year:
                    limitDay = sysDate.AddYears(schedule.ExecuteInterval);
                    break;
                default:
                    break;
            }
            return limitDay;
        }

        /// <summary>
        /// 创建业务日期插入表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateInsertDateTable(string tableName)
        {
            // Column names and types must match T_CD_OrderScheduling for the bulk insert in
            // SaveData.
            DataTable data = new DataTable(tableName);
            DataColumn dc = new DataColumn("FDISTRIBUTEORGID", typeof(long));
            var orgIdColumn = new DataColumn("FORGID", typeof(long));
            var dateColumn = new DataColumn("FDATE", typeof(DateTime));
            data.Columns.Add(dc);
            data.Columns.Add(orgIdColumn);
            data.Columns.Add(dateColumn);
            return data;
        }

        /// <summary>
        /// 执行计划执行时系统日期及之后的记录需清空
        /// </summary>
        private void DeleteAfterTodayData()
        {
            // Uses the database server's clock, converted with style 23 to a date without a time,
            // so rows for today itself are also removed and rebuilt.
            var strSql = $@"/*dialect*/ DELETE T_CD_OrderScheduling WHERE FDATE >= CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23));";
            DBUtils.Execute(ctx, strSql);
        }

        /// <summary>
        /// 获得每个预约组织/补货组织的收货日的最大补货日（仅在执行插入的历史日之前的）
        /// </summary>
        private DynamicObjectCollection GetRecentDayInfo()
        {
            // Only dates strictly before today count, matching the delete, so FLASTDATE is the
            // last date that survived it.
            var strSql = $@"/*dialect*/ SELECT FDISTRIBUTEORGID,FORGID,MAX(FDATE) FLASTDATE FROM T_CD_OrderScheduling WHERE  FDATE < CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) GROUP BY FDISTRIBUTEORGID,FORGID ;";
            return DBUtils.ExecuteDynamicObject(this.ctx, strSql);
        }

        /// <summary>
        /// 集采:根据补货规则将首次开始从系统日期继续补货的数据
        /// </summary>
        private void InsertValidApplyDayInfo(DateTime sysdate, DateTime limitDate)
        {
            // For fixed-date rules the effective date is the delivery date itself, and every rule
            // whose date falls between today and the window limit adds a row.
            var strSql = $@"/*dialect*/INSERT INTO T_CD_OrderScheduling(FDISTRIBUTEORGID,FORGID,FDATE)
            SELECT FORGID,FSTORE,FEFFECTIVEDATE
            FROM T_SCMS_ApplyRule TSAR
            INNER JOIN T_SCMS_ApplyRuleEntry TSARE ON TSARE.FID = TSAR.FID AND FEXPIRYDATE >= @SysDate AND FEFFECTIVEDATE <= @LimitDate
            INNER JOIN T_SCMS_ApplyRuleSubEntry TSARSE ON TSARSE.FEntryID = TSARE.FEntryID
            WHERE TSAR.FDOCUMENTSTATUS = 'C' AND FRULETYPE = 4 AND FEFFECTIVEDATE >= @SysDate;";
            var parameter = new List<SqlParam>()
            {
                new SqlParam("@SysDate", KDDbType.DateTime, sysdate),
                new SqlParam("@LimitDate", KDDbType.DateTime, limitDate)
            };
            DBUtils.Execute(ctx, strSql, parameter);
        }

        /// <summary>
        /// 获得审核状态的补货规则的主要数据(集采补货生成、拆分以及状态矫正在备货单中执行)
        /// </summary>
        private DynamicObjectCollection GetValidRuleInfo(DateTime sysdate, DateTime limitDate)
        {
            // The sub-entry join returns one row per rule entry and store. The date filters keep
            // only rules that overlap the span from today to the window end passed in.
            var strSql = $@"/*dialect*/ SELECT FORGID,FRULETYPE,FRULE,FSTORE,FCYCLE,FEXPIRYDATE,FEFFECTIVEDATE
            FROM T_SCMS_ApplyRule TSAR
            INNER JOIN T_SCMS_ApplyRuleEntry TSARE ON TSARE.FID = TSAR.FID AND FEXPIRYDATE >= @SysDate AND FEFFECTIVEDATE <= @LimitDate
            INNER JOIN T_SCMS_ApplyRuleSubEntry TSARSE ON TSARSE.FEntryID = TSARE.FEntryID
            WHERE TSAR.FDOCUMENTSTATUS = 'C' AND FRULETYPE <> 4;";
            var parameter = new List<SqlParam>()
            {
                new SqlParam("@SysDate", KDDbType.DateTime, sysdate),
                new SqlParam("@LimitDate", KDDbType.DateTime, limitDate)
            };
            return DBUtils.ExecuteDynamicObject(this.ctx, strSql, null, null, CommandType.Text, parameter.ToArray());
        }

        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dts"></param>
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            // Each table passed in is bulk inserted in turn.
            foreach (var dt in dts)
            {
                DBUtils.BulkInserts(ctx, dt);
            }
        }

        /// <summary>
        /// Holds four string values given to its constructor.
        /// </summary>
        private class insertData
        {
            public insertData(string orgId, string date, string outStockLine, string outOrgId)
            {
                OrgId = orgId;
                Date = date;
                OutStockLine = outStockLine;
                OutOrgId = outOrgId;
            }

            public string OrgId { get; set; }

            public string Date { get; set; }

            public string OutStockLine { get; set; }

            public string OutOrgId { get; set; }
        }
    }
}
