/*
 * Runs the scheduled unfreezing of frozen fund details. It accepts only schedules measured in
 * months. It calls CommonServiceHelper.UnFreeze and writes one log row with the outcome. When
 * anything fails, it logs the error, records a failed log row with the exception message, and
 * rethrows so the scheduler sees the failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CRM.ServiceHelper;

namespace IxbeNo.DE.CRM.App.Core
{
    [Description("冻结明细解冻定时任务服务")]
    public class UnFreezeFundsScheduleService: IScheduleService
    {
        public void Run(Context ctx, Schedule schedule)
        {
            Contracts.ResInfo res = new Contracts.ResInfo()
            {
                Result = false,
                ReturnValue = "初始化"
            }; 

            // Read before the try, so both the success log and the failure log record the same run
            // time.
            var sysDate = Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetUserDateTime(ctx);

            try
            {
                // This throws into the catch below. A wrongly configured schedule is therefore
                // logged as a failed run and then rethrown.
                if (schedule.ExecuteIntervalUnit != ExecuteIntervalUnit.Month)
                    throw new Exception("执行间隔单位必须为‘月’！");

                res = CommonServiceHelper.UnFreeze(ctx);
                SaveLog(ctx, res, sysDate);
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error(this.GetType().Name, "冻结明细解冻", ex);
                res.Result = false;
                res.ReturnValue = ex.Message;
                SaveLog(ctx, res, sysDate);
                // A bare throw keeps the original stack trace for the scheduler.
                throw;
            }

        }

        private void SaveLog(Context ctx, Contracts.ResInfo res, DateTime sysDate)
        {
            var dbService = ServiceFactory.GetService<IDBService>(ctx);
            // Takes the single reserved id for this log row.
            var logId = dbService.GetSequenceInt64(ctx, "T_CRM_UnFreezeFundsLog", 1).ToList()[0];

            List<string> Sqls = new List<string>();

            // The status is "1" for success and "0" for failure.
            var status = (res.Result) ? "1" : "0";

            var description = res.ReturnValue == null ? "" : res.ReturnValue.ToString();
            // Single quotes are stripped, and the text is cut to 2000 characters. For example, a
            // 2500-character message keeps its first 2000 characters.
            description = description.Replace("'", "");
            description = (description.Length >= 2000) ? description.Substring(0, 2000) : description;

            var logSql = @" insert into T_CRM_UnFreezeFundsLog(FID, FEXECUTETIME, FSTATUS, FDESCRIPTION) values (@fid, @fexecutetime,@fstatus, @fdescription); "; 

            Sqls.Add(logSql);

            var param = new[] {
                new SqlParam("@fid", KDDbType.Int64, logId),
                new SqlParam("@fexecutetime", KDDbType.DateTime, sysDate),
                new SqlParam("@fstatus", KDDbType.String, status),
                new SqlParam("@fdescription", KDDbType.String, description),
            };

            DBUtils.Execute(ctx, logSql, param);

            return;
        }
    }
}
