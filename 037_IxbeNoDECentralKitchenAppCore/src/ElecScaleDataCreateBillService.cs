/*
 * Runs as a scheduled job that turns pending electronic scale records into bills, unless another
 * run is already generating them. Each record goes to the helper's CreateBill, and the outcome is
 * collected into an in-memory log list. That outcome is either one entry per returned operation
 * result, or one error entry if CreateBill throws. Once all records are processed, the list is
 * written to the log table in a single batch of inserts.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App;

namespace IxbeNo.DE.CentralKitchen.App.Core
{
    public class ElecScaleDataCreateBillService : IScheduleService
    {
        /// <summary>
        /// 计划任务
        /// </summary>
        public void Run(Context ctx, Schedule schedule)
        {
            // 判断是否有单据正在生成
            if (ElecScaleDataServiceHelper.HasElecScaleDataExecuting(ctx, "", ""))
            {
                // An overlapping run exits here without writing any log.
                return;
            }
            // 获取电子秤数据
            var eleScaleData = ElecScaleDataServiceHelper.GetEleScaleData(ctx, "", "");
            // Null or empty data means there is nothing to generate, so no log is written either.
            if (eleScaleData == null || eleScaleData.Count == 0)
            {
                return;
            }
            List<TakeAwayResponseInfo> logList = new List<TakeAwayResponseInfo>();
            OperateResultCollection result = null;
            foreach (DynamicObject obj in eleScaleData)
            {
                try
                {
                    // 生成并提交单据
                    result = ElecScaleDataServiceHelper.CreateBill(ctx, obj);
                    foreach (OperateResult errorInfo in result)
                    {
                        // Each OperateResult becomes one log row with org ID 0, so a bill
                        // operation can add several rows.
                        logList.Add(NewTakeAwayResponseInfo(ctx, 0, Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx), errorInfo.Message, errorInfo.SuccessStatus));
                    }                    
                }
                catch (Exception ex)
                {
                    // 更新执行状态为失败
                    ElecScaleDataServiceHelper.UpdateExecuteStatus(ctx, "0", "2");
                    // The record's FInteBillNo is put in the message, and the loop moves on so one
                    // failing record does not stop the rest.
                    logList.Add(NewTakeAwayResponseInfo(ctx, 0, Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx), string.Format("电子秤数据{0}生成单据报错，错误：{1}", obj["FInteBillNo"].ToString(), ex.Message), false));
                    continue;
                }
            }
            //保存日志
            if (logList.Count > 0)
            {
                SaveLog(ctx, logList);
            }
        }
        /// <summary>
        /// 创建对象
        /// </summary>
        private TakeAwayResponseInfo NewTakeAwayResponseInfo(Context ctx, long orgId, DateTime date, string message, bool status)
        {
            // Execution time is read from the system clock again here, separately from the date
            // passed in.
            return new TakeAwayResponseInfo()
            {
                FOrgID = orgId,
                FExecuteTime = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx),
                FDate = date,
                FStatus = status,
                FMessage = message,
            };
        }
        /// <summary>
        /// 保存日志
        /// </summary>
        private void SaveLog(Context ctx, List<TakeAwayResponseInfo> logList)
        {
            IDBService dbService = ServiceFactory.GetService<IDBService>(ctx);
            // One sequence ID is reserved per log entry, so ids and logList line up index by
            // index.
            List<long> ids = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_ElecCreateBillLog", logList.Count).ToList();
            List<string> sqlList = new List<string>();
            for (int i = 0; i < ids.Count; i++)
            {
                // Single quotes are stripped before the length check, so a 2,500-character message
                // is stored as its first 2,000 characters.
                var message = logList[i].FMessage.Replace("'", "").Length >= 2000 ? logList[i].FMessage.Replace("'", "").Substring(0, 2000) : logList[i].FMessage.Replace("'", "");
                string strSql = string.Format(@" insert into T_TALNOVEL_ElecCreateBillLog(FID, FOrgID, FExecuteTime, FDate, FStatus, FDESCRIPTION) values ({0}, {1}, '{2}', '{3}', '{4}', '{5}') ",
                    ids[i], logList[i].FOrgID, logList[i].FExecuteTime, logList[i].FDate, logList[i].FStatus ? 1 : 0, message);
                sqlList.Add(strSql);
            }
            // All inserts run together in one batch call with a timeout value of 1800.
            DBUtils.ExecuteBatchWithTime(ctx, sqlList, sqlList.Count, 1800);
        }
    }
}
