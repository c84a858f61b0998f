using System;
using System.Collections.Generic;

namespace IxbeNo.DE.BossReport.DataClear.Model
{
    /// <summary>
    /// 任务对象
    /// </summary>
    public class TaskInfo
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public int Task_ID;
        /// <summary>
        /// 任务编号
        /// </summary>
        public int TaskNo;
        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName;
        /// <summary>
        /// 任务类型
        /// </summary>
        public byte TaskType;
        /// <summary>
        /// 任务是否有效
        /// </summary>
        public bool TaskIsEActive;
        /// <summary>
        /// 开始执行时间
        /// </summary>
        public DateTime TaskBeginDate;
        /// <summary>
        /// 到期执行时间
        /// </summary>
        public DateTime TaskEndDate;
        /// <summary>
        /// 任务指定时间点
        /// </summary>
        public string TaskSpecTime;
        /// <summary>
        /// 任务执行时间间隔（分钟）
        /// </summary>
        public string TaskIntervalTime;
        /// <summary>
        /// 任务执行时间类型
        /// </summary>
        public byte Task_TimeType;
        /// <summary>
        /// 开始执行时间参数值
        /// </summary>
        public string Parm_StartDate;
        /// <summary>
        /// 执行日期跨度参数
        /// </summary>
        public int Parm_RunDateNum;
        /// <summary>
        /// 开始执行时间存储过程名
        /// </summary>
        public string Parm_StartDateExecName;
        /// <summary>
        /// 结束执行时间存储过程名
        /// </summary>
        public string Parm_EndDateExecName;
        /// <summary>
        /// 执行参数是否有效
        /// </summary>
        public bool ParmIsEActive;
        /// <summary>
        /// 传输时间
        /// </summary>
        public TranTime _TranTime;
        /// <summary>
        /// 任务执行参数列表（主要是针对存储过程）
        /// </summary>
        public List<TaskParm> TaskParms;
        /// <summary>
        /// 模块文件名
        /// </summary>
        public string ModuleFileName;
        /// <summary>
        /// 模块实例名
        /// </summary>
        public string ModuleInstanceName;
        /// <summary>
        /// 执行存储名称
        /// </summary>
        public string ExecProcedureName;
    }

    /// <summary>
    /// 任务参数
    /// </summary>
    public class TaskParm
    {
        /// <summary>
        /// Parameter row as used by a task's stored procedure; Parm_Name and Parm_ExecName stay as
        /// stored.
        /// </summary>
        public int Parm_Id;
        public string Parm_Name;
        /// <summary>
        /// 参数值
        /// </summary>
        public string Parm_Value;
        /// <summary>
        /// Paired with Parm_Value when the procedure is called; no shown code reads it.
        /// </summary>
        public string Parm_ExecName;
        /// <summary>
        /// Number of the task this parameter belongs to; it matches TaskInfo.TaskNo rather than
        /// Task_ID.
        /// </summary>
        public int Task_No;    
    }
}
