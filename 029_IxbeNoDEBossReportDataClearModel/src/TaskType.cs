namespace IxbeNo.DE.BossReport.DataClear.Model
{
    /// <summary>
    /// 任务类型(TaskInfo.TaskType 的取值)
    /// </summary>
    public static class TaskType
    {
        /// <summary>
        /// DLL模块任务
        /// </summary>
        public const byte DLL = 0;
        /// <summary>
        /// 脚本(存储过程)任务
        /// </summary>
        public const byte Script = 1;
    }
}
