/*
 * Reads and writes task rows in DataClear_DTS_Task and their parameter rows in
 * DataClear_Task_Parm, sending each SQL command to DBExchange and returning its integer code
 * unchanged. The select and insert calls return both tables in one DataSet, with the task rows
 * first, because each command runs two queries as one batch. The update methods build a SqlCommand
 * and hand it to DBExchange.IDUCmd. GetNewTaskNo derives the next task number from the current
 * maximum, which is the kind of value InsertTask takes as taskNo. Exec opens its own connection
 * from DBExchange.ConnectString, runs a script in pieces and logs any failure.
 */
using static IxbeNo.DE.DBAdapter.SQLAdapter;
using IxbeNo.DE.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BossReport.DataClear.DAL
{
   public class DataClear_DTS_Task
    {
        #region select

        /// <summary>
        /// 选择任务
        /// </summary>
        public int SelectTask(ref DataSet dsResult)
        {
            // Both statements run in one batch, so Tables[0] receives every task and Tables[1]
            // receives every parameter row.
            string sqlcmd = "select * from DataClear_DTS_Task; Select * from DataClear_Task_Parm";
            // dsResult is filled through the out argument even though the method takes it by ref.
            int returnCode = DBExchange.SelectCmd(sqlcmd, out dsResult);

            return returnCode;
        }

        /// <summary>
        /// 选择任务
        /// </summary>
        public int SelectTask(int taskNo, ref DataSet dsResult)
        {
            // taskNo is an int, so formatting it adds only digits to the text; the same number
            // filters both tables, e.g. 5 gives Task_No = 5 in each query.
            string sqlcmd = string.Format( "select * from DataClear_DTS_Task where Task_No = {0}; Select * from DataClear_Task_Parm where Task_No = {0}",taskNo);
            int returnCode = DBExchange.SelectCmd(sqlcmd, out dsResult);

            return returnCode;
        }
        #endregion

        #region update

        /// <summary>
        /// 更新任务(执行日期)
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        public int UadateTaskRunDate(int taskId,DateTime beginDate,DateTime endDate)
        {
              SqlCommand cmd = new SqlCommand();
              // Rows are matched on TASK_ID, not on the Task_No that the select methods use.
              cmd.CommandText = "update DataClear_DTS_Task set TaskBeginDate=@BeginDate,TaskEndDate=@EndDate where TASK_ID=@TaskId";              
              cmd.Parameters.Add("@BeginDate", SqlDbType.DateTime).Value = beginDate;
              cmd.Parameters.Add("@EndDate", SqlDbType.DateTime).Value =endDate;
              cmd.Parameters.Add("@TaskId", SqlDbType.Int).Value = taskId;
               return DBExchange.IDUCmd(cmd);
        }
        /// <summary>
        /// 更新任务有效性
        /// </summary>
        public int UpdateTaskActive(int taskId,int isEActive)
        {
            SqlCommand cmd = new SqlCommand();
            // isEActive is written exactly as given, with no check on its range.
            cmd.CommandText = string.Format("Update DataClear_DTS_Task set TaskIsEActive={0} where  TASK_ID={1}", isEActive, taskId);
          return DBExchange.IDUCmd(cmd);
        }

        /// <summary>
        /// 更新任务参数
        /// </summary>
        public int UpdateTaskParm(int taskId, string parm_StartDate, int parm_RunDateNum,string parm_StartDateExecName,string parm_EndDateExecName,bool parmIsEActive)
        {
            SqlCommand cmd = new SqlCommand();
            // Convert.ToByte turns parmIsEActive into 0 or 1 before it is formatted into the text;
            // the string values are bound as parameters instead.
            cmd.CommandText = string.Format("Update DataClear_DTS_Task set ParmIsEActive={0}, Parm_StartDate=@Parm_StartDate, Parm_RunDateNum=@Parm_RunDateNum, Parm_StartDateExecName=@Parm_StartDateExecName, Parm_EndDateExecName=@Parm_EndDateExecName where  TASK_ID={1}", Convert.ToByte(parmIsEActive), taskId);
            cmd.Parameters.Add("@Parm_StartDate", SqlDbType.VarChar).Value = parm_StartDate;
            // The int run-day count is bound with a VarChar type, so it goes to the server as
            // text.
            cmd.Parameters.Add("@Parm_RunDateNum", SqlDbType.VarChar).Value = parm_RunDateNum;
            cmd.Parameters.Add("@Parm_StartDateExecName", SqlDbType.VarChar).Value = parm_StartDateExecName;
            cmd.Parameters.Add("@Parm_EndDateExecName", SqlDbType.VarChar).Value = parm_EndDateExecName;
            return DBExchange.IDUCmd(cmd);
        }

        /// <summary>
        /// 更新任务时间
        /// </summary>
        public int ModifyTaskTime(int taskId,  string task_SpecTime,string task_IntervalTime,byte task_TimeType)
        {
            // Returns 0 without touching the database when there is nothing to set: both strings
            // are null or empty and the time type is neither 0 nor 1.
            if (string.IsNullOrEmpty(task_SpecTime) && string.IsNullOrEmpty(task_IntervalTime) && !(task_TimeType == 0 || task_TimeType == 1))
                return 0;

            SqlCommand cmd = new SqlCommand();
            StringBuilder sb = new StringBuilder("update DataClear_DTS_Task set ");
            if (!string.IsNullOrEmpty(task_SpecTime))
            {
                sb.Append(" Task_SpecTime=@Task_SpecTime,");
                cmd.Parameters.Add("@Task_SpecTime", SqlDbType.VarChar).Value = task_SpecTime;
            }

            if (!string.IsNullOrEmpty(task_IntervalTime))
            {
                sb.Append(" TASK_IntervalTime=@TASK_IntervalTime,");
                cmd.Parameters.Add("@TASK_IntervalTime", SqlDbType.VarChar).Value = task_IntervalTime;
            }

            // Only 0 and 1 are written because the parameter is a Bit; any other value leaves
            // Task_TimeType unchanged.
            if (task_TimeType == 0 || task_TimeType == 1)
            {
                sb.Append(" Task_TimeType=@Task_TimeType,");
                cmd.Parameters.Add("@Task_TimeType", SqlDbType.Bit).Value = task_TimeType;
            }
            // Each SET clause ends in a comma, so the last comma is dropped here, and the guard
            // above ensures at least one clause exists. Example: a spec time alone with type 2
            // gives "set  Task_SpecTime=@Task_SpecTime where TASK_ID=@TaskId ".
            sb.Remove(sb.Length - 1, 1);

            sb.Append(" where TASK_ID=@TaskId ");
            cmd.Parameters.Add("@TaskId", SqlDbType.Int).Value = taskId;

            cmd.CommandText = sb.ToString();
 

            return DBExchange.IDUCmd(cmd);
        }

        #endregion
        /// <summary>
        /// 插入一个任务
        /// </summary>
        public int InsertTask(int taskNo, string taskName, byte taskType, string moduleFileName, string moduleInstanceName, string execProcedureName, ref DataSet dsResult)
        {
            // The insert fills the schedule and parameter columns with fixed starting values, with
            // TaskIsEActive and ParmIsEActive set to 0. The quoted '@BeginDate' and '@EndDate' are
            // literal text, not bound parameters. The trailing selects return the new task and its
            // parameter rows by Task_No.
            string sqlcmd = @"            
            Insert DataClear_DTS_Task(Task_No,TaskName,ModuleFileName,ModuleInstanceName,ExecProcedureName,TaskType ,TaskBeginDate ,TaskEndDate ,Task_TimeType ,Task_SpecTime ,Task_IntervalTime ,TaskIsEActive ,Parm_StartDate ,Parm_RunDateNum ,Parm_StartDateExecName ,Parm_EndDateExecName ,ParmIsEActive) 
values (@Task_No, @TaskName, @ModuleFileName, @ModuleInstanceName, @ExecProcedureName, @TaskType ,'1970-01-01' ,'1970-01-01' ,0 ,'00:00-0' ,'00:01-23:59-3600' ,0 ,'昨 天' ,1 ,'@BeginDate' ,'@EndDate' ,0)
            select * from DataClear_DTS_Task where Task_No = @Task_No; Select * from DataClear_Task_Parm where Task_No = @Task_No";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = sqlcmd;
            cmd.Parameters.Add("@Task_No", SqlDbType.Int).Value = taskNo;
            cmd.Parameters.Add("@TaskName", SqlDbType.VarChar).Value = taskName;
            // Null names are stored as empty strings rather than NULL.
            cmd.Parameters.Add("@ModuleFileName", SqlDbType.VarChar).Value = moduleFileName == null? "":moduleFileName;
            cmd.Parameters.Add("@ModuleInstanceName", SqlDbType.VarChar).Value = moduleInstanceName == null ? "" : moduleInstanceName;
            cmd.Parameters.Add("@ExecProcedureName", SqlDbType.VarChar).Value = execProcedureName == null ? "" : execProcedureName;
            // The byte task type is bound with a VarChar type.
            cmd.Parameters.Add("@TaskType", SqlDbType.VarChar).Value = taskType;
 
     
            // SelectCmd is used rather than IDUCmd, so the rows selected after the insert come
            // back in dsResult.
            int returnCode = DBExchange.SelectCmd(cmd, out dsResult);

            return returnCode;
        }

        /// <summary>
        /// 获取新的任务编号
        /// </summary>
        public int GetNewTaskNo(out int taskNo)
        {
            // taskNo stays 0 for any return code other than 1 or 0.
            taskNo = 0;
            string sqlcmd = "Select MAX(Task_No) taskNo from DataClear_DTS_Task";
            DataSet ds = null;
            int returnCode = DBExchange.SelectCmd(sqlcmd, out ds);
            switch (returnCode)
            {
                case 1:
                    // MAX over an empty table yields one row holding NULL, which maps to 1.
                    // Otherwise the result is the maximum plus one, e.g. 7 gives 8.
                    taskNo = ds.Tables[0].Rows[0][0] == DBNull.Value ? 1 : Convert.ToInt32(ds.Tables[0].Rows[0][0])+1;
                    break;
                case 0:
                    // A code of 0 is also treated as having no tasks, which gives 1.
                    taskNo = 1;
                    break;
            }
            return returnCode;
        }

        /// <summary>
        /// 判断数据库是否存在
        /// </summary>
        public int ExistDataBase(string dataBaseName)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "select * From master.dbo.sysdatabases where name=@DataBaseName";
            // A null name is bound as DBNull, and an equality comparison with NULL matches no
            // database row.
            cmd.Parameters.Add("@DataBaseName", SqlDbType.NVarChar).Value = dataBaseName == null ? (object)DBNull.Value : dataBaseName;
            DataSet ds = null;
            // ds is discarded and only SelectCmd's code is returned, so the caller must judge
            // existence from that code.
            int returnCode = DBExchange.SelectCmd(cmd, out ds);

            return returnCode;
        }

        /// <summary>
        /// Runs Createsql, then each piece of sql split on a long dash line, all on one connection.
        /// Returns 1 when every statement succeeds, or -1 after logging the first exception.
        /// </summary>
        public int Exec(string Createsql,string sql)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(DBExchange.ConnectString))
                {
                    conn.Open();

                    using (SqlCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = Createsql;
                        cmd.ExecuteNonQuery();
                        
                        // RemoveEmptyEntries drops empty pieces, such as text before a leading
                        // separator, but pieces made only of whitespace are still executed.
                        string[] sqlArray = sql.Split(new string[] { "-------------------------------------------------------------------------------------" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < sqlArray.Length; i++)
                        {
                            cmd.CommandText = sqlArray[i];
                            // No transaction is opened here, so pieces that ran before a failing
                            // one stay applied.
                            cmd.ExecuteNonQuery();
                        }
                        return 1;
                    }
                }


            }
            catch (Exception ex)
            {
                // The error is shown through FrmHelper and also written to a log named after this
                // class.
                FrmHelper.ErrorLogShow("数据库操作.{0}", ex.Message);
                LogHelper.WriteErrorLog(string.Format("{0}_Error", GetType().Name), "CloseConn," + ex.ToString());
                return -1;
            }
        }
    }
}
