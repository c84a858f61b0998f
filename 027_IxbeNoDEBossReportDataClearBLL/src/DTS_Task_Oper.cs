/*
 * Turns task rows read by the data layer into TaskInfo models and forwards task updates, inserts
 * and database commands to one DataClear_DTS_Task instance. The read and insert methods pass a
 * DataSet by ref. Only when the data layer returns 1 do they map table 0 as task rows and table 1
 * as parameter rows. Every other method passes the data layer's integer result straight back.
 */
using System;
using System.Data;
using IxbeNo.DE.BossReport.DataClear.Model;
using System.Collections.Generic;
using IxbeNo.DE.BossReport.DataClear.DAL;

namespace IxbeNo.DE.BossReport.DataClear.BLL
{
    public class DTS_Task_Oper
    {
        private DataClear_DTS_Task m_DTS_TaskDAL = new DataClear_DTS_Task();
        /// <summary>
        /// Fills taskInfos with every task row only when the data layer returns 1. On any other
        /// result taskInfos stays null, so callers must check the return value before using the
        /// list.
        /// </summary>
        public int SelectTask(out List<TaskInfo> taskInfos)
        {
            DataSet ds = null;
            taskInfos = null;
            int retValue = 0;
            if (
                (retValue = m_DTS_TaskDAL.SelectTask(ref ds)) == 1
                )
                taskInfos = DataSetToModel(ds);
            return retValue;
        }

        /// <summary>
        /// Maps only the first task row, so a result of 1 relies on table 0 holding at least one
        /// row. On any other result taskInfo stays null.
        /// </summary>
        public int SelectTask(int taskNo, out TaskInfo taskInfo)
        {
            DataSet ds = null;
            taskInfo = null;
            int retValue = 0;
            if ((retValue = m_DTS_TaskDAL.SelectTask(taskNo, ref ds)) == 1)
                taskInfo = DataRowToModel(ds.Tables[0].Rows[0], ds.Tables[1]);
            return retValue;
        }

        public int UadateTaskRunDate(int taskId, DateTime beginDate, DateTime endDate)
        {
            return m_DTS_TaskDAL.UadateTaskRunDate(taskId, beginDate, endDate);
        }

        public int UpdateTaskActive(int taskId, int isEActive)
        {
            return m_DTS_TaskDAL.UpdateTaskActive(taskId, isEActive);
        }

        public int UpdateTaskParm(int taskId, string parm_StartDate, int parm_RunDateNum, string parm_StartDateExecName, string parm_EndDateExecName, bool parmIsEActive)
        {
            return m_DTS_TaskDAL.UpdateTaskParm(taskId, parm_StartDate, parm_RunDateNum, parm_StartDateExecName, parm_EndDateExecName, parmIsEActive);
        }

        public int ModifyTaskTime(int taskId, string task_SpecTime, string task_IntervalTime, byte task_TimeType)
        {
            return m_DTS_TaskDAL.ModifyTaskTime(taskId, task_SpecTime, task_IntervalTime, task_TimeType);
        }

        public int GetNewTaskNo(out int taskNo)
        {
            return m_DTS_TaskDAL.GetNewTaskNo(out taskNo);
        }

        /// <summary>
        /// Inserts a task and, on a result of 1, builds the model from the DataSet the insert
        /// fills, using its first task row and its parameter table.
        /// </summary>
        public int InsertTask(int taskNo, string taskName, byte taskType, string moduleFileName, string moduleInstanceName, string execProcedureName, out TaskInfo taskInfo)
        {
            DataSet ds = null;
            taskInfo = null;
            int retValue = 0;
            if ((retValue = m_DTS_TaskDAL.InsertTask(taskNo, taskName, taskType, moduleFileName, moduleInstanceName, execProcedureName, ref ds)) == 1)
                taskInfo = DataRowToModel(ds.Tables[0].Rows[0], ds.Tables[1]);
            return retValue;
        }

        /// <summary>
        /// Table 1 is passed whole to each row's mapping, which filters it per task, so all tasks
        /// draw their parameters from one shared table.
        /// </summary>
        private List<TaskInfo> DataSetToModel(DataSet ds)
        {
            DataTable dtTask = ds.Tables[0];
            DataTable dtParm = ds.Tables[1];
            List<TaskInfo> taskInfos = new List<TaskInfo>();
            foreach (DataRow row in dtTask.Rows)
               taskInfos.Add(DataRowToModel(row, dtParm));
            return taskInfos;
        }

        /// <summary>
        /// Numeric, date and boolean columns go through Convert, which throws on DBNull. Plain
        /// string columns use ToString, which gives an empty string for DBNull.
        /// </summary>
        private TaskInfo DataRowToModel(DataRow dr, DataTable dtParm)
        {
            TaskInfo taskInfo = new TaskInfo();
            taskInfo.Task_ID = Convert.ToInt32(dr["Task_ID"]);
            taskInfo.TaskName = dr["TaskName"].ToString();
            taskInfo.TaskType = Convert.ToByte(dr["TaskType"]);
            taskInfo.TaskBeginDate = Convert.ToDateTime(dr["TaskBeginDate"]);
            taskInfo.TaskEndDate = Convert.ToDateTime(dr["TaskEndDate"]);
            taskInfo.Task_TimeType = Convert.ToByte(dr["Task_TimeType"]);
            taskInfo.TaskSpecTime = dr["Task_SpecTime"].ToString();
            taskInfo.TaskIntervalTime = dr["Task_IntervalTime"].ToString();
            taskInfo.TaskNo = Convert.ToInt32(dr["Task_No"]);
            taskInfo.TaskIsEActive = Convert.ToBoolean(dr["TaskIsEActive"]);
            taskInfo.Parm_StartDate = dr["Parm_StartDate"].ToString();
            taskInfo.Parm_RunDateNum = Convert.ToInt32(dr["Parm_RunDateNum"]);
            taskInfo.Parm_StartDateExecName = dr["Parm_StartDateExecName"].ToString();
            taskInfo.Parm_EndDateExecName = dr["Parm_EndDateExecName"].ToString();
            taskInfo.ParmIsEActive = Convert.ToBoolean(dr["ParmIsEActive"]);
            // These three module columns are mapped to string.Empty explicitly when they hold
            // DBNull.
            taskInfo.ModuleFileName = (dr["ModuleFileName"] == DBNull.Value) ? string.Empty : dr["ModuleFileName"].ToString();
            taskInfo.ModuleInstanceName = (dr["ModuleInstanceName"] == DBNull.Value) ? string.Empty : dr["ModuleInstanceName"].ToString();
            taskInfo.ExecProcedureName = (dr["ExecProcedureName"] == DBNull.Value) ? string.Empty : dr["ExecProcedureName"].ToString();
            taskInfo.TaskParms = new List<TaskParm>();
            // Parameters are matched on Task_No, not Task_ID. For TaskNo 7 the filter text is
            // "Task_No=7", which picks every parameter row carrying that number.
            DataRow[] dtp = dtParm.Select(string.Format("Task_No={0}", taskInfo.TaskNo));
            if (dtParm != null)
            {
                foreach (DataRow taskRow in dtp)
                {
                    taskInfo.TaskParms.Add(new TaskParm() { Parm_Id = Convert.ToInt32(taskRow["Parm_Id"]), Parm_Name = taskRow["Parm_Name"].ToString(), Parm_Value = taskRow["Parm_Value"].ToString(), Parm_ExecName = taskRow["Parm_ExecName"].ToString(), Task_No = Convert.ToInt32(taskRow["Task_No"]) });
                }
            }
            // Built last, so the TranTime constructor receives the task with all its fields and
            // its parameter list already set.
            taskInfo._TranTime = new TranTime(taskInfo);
            return taskInfo;
        }

        public int ExistDataBase(string dataBaseName)
        {
            return m_DTS_TaskDAL.ExistDataBase(dataBaseName);
        }
        /// <summary>
        /// Passes both SQL strings unchanged to the data layer and returns its result.
        /// </summary>
        public int Exec(string Createsql, string sql)
        {
            return m_DTS_TaskDAL.Exec(Createsql, sql);
        }
    }

}
