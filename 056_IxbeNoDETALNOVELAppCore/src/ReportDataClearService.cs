/*
 * A scheduled job that runs a configured stored procedure over a date range. Run fills in the
 * schedule type if it is missing, then reads the row for that type from
 * T_TALNOVEL_SCHEDULEDATACLEAR to get a start-date code, a day count and a procedure name. It
 * works out the range, applies any override from the schedule's Parameters, and
 * UPLoadBossReportData then calls the procedure with both dates.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    public class ReportDataClearService : IScheduleService
    {
        /// <summary>
        /// Holds only the name of the stored procedure to run; Run puts exactly one of these in the
        /// list.
        /// </summary>
        internal class TaskModule
        {
            internal string dataKind=string.Empty;
        }

        public void Run(Context ctx, Schedule schedule)
        {
            //获取方案
            try
            {
                List<TaskModule> list_TaskModules = new List<TaskModule>();
                list_TaskModules.Clear();

                // When the schedule passed in has no type id, it is copied from the schedule
                // fetched by ScheduleId; this changes the caller's object.
                if (string.IsNullOrWhiteSpace(schedule.ScheduleTypeId))
                {
                    Schedule cloudSchedule = ServiceFactory.GetScheduleBusinessService(ctx).GetSchedule(ctx, schedule.ScheduleId);
                    //云端的定时方案
                    schedule.ScheduleTypeId = cloudSchedule.ScheduleTypeId;

                }

                DynamicObjectCollection bossReportUploadInfo = GetScheduleBossReportUploadInfo(ctx, schedule.ScheduleTypeId);
                // Missing configuration throws, and if several rows share the id only the first is
                // used.
                if (bossReportUploadInfo == null || bossReportUploadInfo.Count < 1)
                {
                    throw new Exception("根据任务编号获取任务信息失败");
                }
                string fStartDate = bossReportUploadInfo[0]["FSTARTDATE"].ToString(); //开始日期 今天、昨天、最近N天
                int fRunDay = Convert.ToInt32(bossReportUploadInfo[0]["FRUNDAY"]);    //执行天数
                string dataKind = bossReportUploadInfo[0]["FExecProcedureName"].ToString();    //数据种类
                list_TaskModules.Add(new TaskModule() { dataKind = dataKind });

                DateTime startDate = DateTime.Now.Date;
                // Code "1" means today, "2" yesterday and "3" two days ago; any other code keeps
                // today.
                switch (fStartDate)
                {
                    case "1":
                        startDate = DateTime.Now.Date;
                        break;
                    case "2":
                        startDate = DateTime.Now.Date.AddDays(-1);
                        break;
                    case "3":
                        startDate = DateTime.Now.Date.AddDays(-2);
                        break;
                }
                // The range covers FRUNDAY days counted from the start. For example, code "2" with
                // FRUNDAY 3 runs from yesterday through tomorrow, and FRUNDAY 1 gives a single
                // day.
                DateTime endDate = startDate.AddDays(fRunDay - 1);
                
                //如果定时上传逻辑配置项中 日期段不能为空
                if (!string.IsNullOrWhiteSpace(schedule.Parameters))
                {
                    string[] dates = schedule.Parameters.Split('|');
                    DateTime paraStartDate = DateTime.Now;
                    DateTime paraEndDate = DateTime.Now;
                    // The override applies only when Parameters holds exactly two parts separated
                    // by '|' and both parse as dates; otherwise the computed range stays.
                    if (dates.Length == 2 && DateTime.TryParse(dates[0], out paraStartDate) && DateTime.TryParse(dates[1], out paraEndDate))
                    {
                        startDate = paraStartDate;
                        endDate = paraEndDate;
                    }
                }

                //调用执行方法
                UPLoadBossReportData(list_TaskModules, ctx, startDate, endDate);
            }
            catch (Exception ex)
            {
                Logger.Error("ReportDataClearService", "报表数据清洗", ex);
                // The exception is rethrown after logging so the scheduler sees that the run
                // failed.
                throw;
            }
        }

        #region 数仓清洗
        private void UPLoadBossReportData(List<TaskModule> list_TaskModules, Context ctx, 
            DateTime startDate, DateTime endDate)
        {
            foreach (TaskModule taskModule in list_TaskModules)
            {
                List<SqlParam> paramList = new List<SqlParam>();
                // Dates are passed as yyyy-MM-dd text, so any time of day from the Parameters
                // override is dropped.
                paramList.Add(new SqlParam("@BeginDate", KDDbType.Date, startDate.ToString("yyyy-MM-dd")));
                paramList.Add(new SqlParam("@EndDate", KDDbType.Date, endDate.ToString("yyyy-MM-dd")));
                // The FExecProcedureName value from the configuration row is used directly as the
                // procedure name.
                DBUtils.ExecuteStoreProcedure(ctx, taskModule.dataKind, paramList);
            };

        }
        /// <summary>
        /// 获取报表中心定时方案
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="scheduleTypeId"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetScheduleBossReportUploadInfo(Context ctx, string scheduleTypeId)
        {
            string strSql = @"SELECT FID,FSCHEDULEID,FSTARTDATE,FRUNDAY,FExecProcedureName FROM T_TALNOVEL_SCHEDULEDATACLEAR WHERE FSCHEDULEID=@scheduleTypeId";
            return DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, new SqlParam("@scheduleTypeId", KDDbType.String, scheduleTypeId));
        }

        #endregion //数仓清洗
    }
}
