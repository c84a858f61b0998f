/*
 * Runs a named stored procedure as a task and records its state, start time and error text for the
 * status display.
 */
using IxbeNo.DE.BossReport.DataClear.BLL;
using IxbeNo.DE.BossReport.DataClear.Interface;
using IxbeNo.DE.Utils;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.BossReport.DataClear.Core
{
    public class StoredProcedureTask : ITaskEntry
    {
        string ProcedureName;
        string TaskName = string.Empty;
        string State;
        DateTime LastDealTime;
        string LastEx;

        public StoredProcedureTask(string procedureName,string taskName)
        {
            ProcedureName = procedureName;
            TaskName = taskName;
        }

        public void Run(Dictionary<string, object> dicExec_Name_Value)
        {
            // The time is taken before execution, so it marks when the last run began.
            LastDealTime = DateTime.Now;
            int result = ScriptTask_Oper.ExecStoredProcedure(ProcedureName, dicExec_Name_Value);
            LogHelper.WriteInfoLog($"任务：{TaskName},存储过程名：{ProcedureName},运行结果：{result}");
            FrmHelper.TaskLogShow($"任务：{TaskName},存储过程名：{ProcedureName},运行结果：{result}");
            // A result of -1 from ExecStoredProcedure marks failure. On success LastEx keeps any
            // earlier error text, and before the first run both State and LastEx are null.
            if (result == -1)
            {
                State = "脚本异常";
                LastEx = "详情请查看日志";
            }
            else
            {
                State = "运行中";
            }
        }

        /// <summary>
        /// Explicit implementation, reachable only through ITaskEntry; the time is formatted as
        /// yyyy-MM-dd HH:mm:ss, which WorkThrd parses back.
        /// </summary>
        Tuple<string, string, string> ITaskEntry.Get_Sate_LastRunTime_LastEx()
        {
            return new Tuple<string, string, string>(State, LastDealTime.ToString("yyyy-MM-dd HH:mm:ss"), LastEx);
        }
    }
}
