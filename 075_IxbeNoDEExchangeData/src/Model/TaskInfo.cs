namespace IxbeNo.DE.ExchangeData.Model
{
    /// <summary>
    /// 交换表的参数，实体类
    /// </summary>
    public class TaskInfo
    {
        /// <summary>
        /// 任务编码
        /// </summary>
        public int FTASK_ID { get; set; }

        /// <summary>
        /// 对象类型
        /// </summary>
        public string FTargetType { get; set; }

        /// <summary>
        /// 目标表
        /// </summary>
        public string FTargetTable { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string FDescription { get; set; }

        /// <summary>
        /// 视图SQL
        /// </summary>
        public string FViewSQL { get; set; }

        /// <summary>
        /// 操作
        /// </summary>
        public string FOperationType { get; set; }

        /// <summary>
        /// 禁用
        /// </summary>
        public bool FIsForbid { get; set; }

        /// <summary>
        /// 主键，多个用逗号分隔
        /// </summary>
        public string FPrimaryKey { get; set; }

        /// <summary>
        /// 执行顺序
        /// </summary>
        public int FTaskSEQ { get; set; }
    }
}
