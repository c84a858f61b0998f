/*
 * Runs as a scheduled job that downloads payment transaction statements for collection accounts
 * and logs each outcome. Run first reads the collection accounts of the configured settlement
 * types whose document status is 'C' and whose schedule flag is set. It expands each account into
 * one entry per bill date, with the window set by the schedule's day interval and the account's
 * own lag in days. The entries go to TransactionFlowDownloadServiceHelper.DownloadBillData, and
 * each result entry it returns becomes a row of T_TALNOVEL_TransFlowDownloadLog. Any failure is
 * logged and then rethrown to the scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 交易流水下载服务
    /// </summary>
    public class TransFlowDownloadService : IScheduleService
    {
        /// <summary>
        /// Comma-separated settlement type IDs spliced as they stand into the SQL IN clause of
        /// GetAccountTransInfo; only accounts with one of these types are read.
        /// </summary>
        private string SETTLETYPEID = "30604,30609";

        /// <summary>
        /// 运行方法
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schedule"></param>
        public void Run(Context ctx, Schedule schedule)
        {
            try
            {
                // GetDate treats ExecuteInterval as a count of days, so this check keeps the date
                // window in the unit it was computed in.
                if (schedule.ExecuteIntervalUnit != ExecuteIntervalUnit.Day)
                {
                    throw new Exception("执行间隔单位必须为‘天’！");
                }
                List<AccountTransInfo> accountTransDateList = this.GetAccountTransInfo(ctx, schedule);
                // An empty list means no account passed the query filters; throwing here stops the
                // run before any download or log write.
                if (accountTransDateList.Count == 0)
                {
                    throw new Exception("没有设置收款账户！");
                }
                List<AccountTransInfo> returnAccountTransInfoList = TransactionFlowDownloadServiceHelper.DownloadBillData(ctx, accountTransDateList);
                // The log is written only when entries came back, and SaveLog stores them all in
                // one batch.
                if (returnAccountTransInfoList != null && returnAccountTransInfoList.Count > 0)
                {
                    this.SaveLog(ctx, returnAccountTransInfoList);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("TransFlowDownloadService", "交易流水下载", ex);
                // The rethrow lets the scheduler see the failure after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// 获取交易流水信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schedule"></param>
        private List<AccountTransInfo> GetAccountTransInfo(Context ctx, Schedule schedule)
        {
            List<AccountTransInfo> accountTransDateList = new List<AccountTransInfo>();
            string sql = string.Format(@"select a.FID,b.FNAME FACCOUNTNAME,a.FACCOUNTKEY,FACCOUNTIDENTIFICATION,a.FSETTLETYPE,d.FNAME FSETTLETYPENAME,a.FACCINTERVALDAYS 
            from T_TALNOVEL_CollectionAccount a
            inner join T_TALNOVEL_CollectionAccount_L b on a.FID=b.FID
            inner join T_BD_SETTLETYPE c on a.FSETTLETYPE = c.FID
            inner join T_BD_SETTLETYPE_L d on c.FID = d.FID
            where a.FDocumentStatus='C' and a.FENABLESCHEDULE = '1' and a.FSETTLETYPE in ({0})", SETTLETYPEID);
            DynamicObjectCollection queryResult = DBUtils.ExecuteDynamicObject(ctx, sql);
            foreach (DynamicObject item in queryResult)
            {
                // Each account gets its own window, because FACCINTERVALDAYS shifts its dates back
                // by a per-account number of days.
                Tuple<DateTime, DateTime> searchTimeResult = this.GetDate(ctx, schedule, Convert.ToInt32(item["FACCINTERVALDAYS"]));
                // Both ends share the execution time of day, so the difference is a whole number
                // of days and the loop below is inclusive; e.g. begin D-4 and end D-2 give days =
                // 2 and three entries, for D-4, D-3 and D-2.
                int days = (searchTimeResult.Item2 - searchTimeResult.Item1).Days;
                for (int i = 0; i <= days; i++)
                {
                    // FExecuteTime is fetched from the time service for each entry, and FDate
                    // keeps only the date part by formatting to yyyy-MM-dd and parsing back.
                    AccountTransInfo accountTransInfo = new AccountTransInfo()
                    {
                        FAccountID = Convert.ToInt32(item["FID"]),
                        FACCOUNTNAME = item["FACCOUNTNAME"].ToString(),
                        FACCOUNTKEY = item["FACCOUNTKEY"].ToString(),
                        FACCOUNTIDENTIFICATION = item["FACCOUNTIDENTIFICATION"].ToString(),
                        FSETTLETYPEID = Convert.ToInt32(item["FSETTLETYPE"]),
                        FSETTLETYPENAME = item["FSETTLETYPENAME"].ToString(),
                        FExecuteTime = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx),
                        FDate = Convert.ToDateTime(searchTimeResult.Item1.AddDays(i).ToString("yyyy-MM-dd"))
                    };
                    accountTransDateList.Add(accountTransInfo);
                }
            }
            return accountTransDateList;
        }

        /// <summary>
        /// 获取交易流水账单日期和运行结束日期 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="schedule"></param>
        /// <param name="accInterval"></param>
        private Tuple<DateTime, DateTime> GetDate(Context ctx, Schedule schedule, int accInterval)
        {
            int days = accInterval;
            int interval = schedule.ExecuteInterval;
            DateTime exeTime = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);
            // With execution time T, lag days and interval n, the window runs from T+1-days-n to
            // T-days; e.g. days = 2 and n = 3 give T-4 to T-2, and days = 1 with n = 1 gives the
            // single date T-1.
            DateTime beginTime = exeTime.AddDays(1 - days - interval);
            DateTime endTime = exeTime.AddDays(-days);
            return Tuple.Create(beginTime, endTime);
        }

        /// <summary>
        /// 日志记录
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="acctInfo"></param>
        private void SaveLog(Context ctx, List<AccountTransInfo> acctInfo)
        {
            IDBService dbService = ServiceFactory.GetService<IDBService>(ctx);
            // One sequence ID is reserved per result entry, so ids and acctInfo have equal length
            // and are paired by index.
            List<long> ids = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_TransFlowDownloadLog", acctInfo.Count).ToList();
            List<string> sqlList = new List<string>();
            for (int i = 0; i < ids.Count; i++)
            {
                // Status is stored as 1 or 0, the remark is cut to its first 2000 characters, and
                // single quotes are doubled so the remark fits inside the SQL string literal.
                string sql = string.Format(" insert into T_TALNOVEL_TransFlowDownloadLog(FID, FAccountID, FExecuteTime, FTransDate, FStatus, FDESCRIPTION) values ({0}, {1}, '{2}', '{3}', '{4}', '{5}') ", ids[i], acctInfo[i].FAccountID, acctInfo[i].FExecuteTime, acctInfo[i].FDate, acctInfo[i].SuccessStatus ? 1 : 0, (acctInfo[i].FRemark.Length >= 2000 ? acctInfo[i].FRemark.Substring(0, 2000) : acctInfo[i].FRemark).Replace("'", "''"));
                sqlList.Add(sql);
            }
            // Passing sqlList.Count as the batch size sends all inserts as one batch, with 1800 as
            // the time argument.
            DBUtils.ExecuteBatchWithTime(ctx, sqlList, sqlList.Count, 1800);
        }
    }
}
