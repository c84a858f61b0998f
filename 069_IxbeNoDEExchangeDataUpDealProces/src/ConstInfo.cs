namespace IxbeNo.DE.Exchange.Data.UpDeal_Process
{
    /// <summary>
    /// String constants that callers compare against with ==, so the exact spellings matter;
    /// "other" makes the batch writer insert missing rows and update existing ones.
    /// </summary>
    public class ConstInfo
    {
        /// <summary>
        /// 数据交换方向上行
        /// </summary>
        public static string Up = "up";
        /// <summary>
        /// 数据交换方向下行
        /// </summary>
        public static string Down = "down";
        /// <summary>
        /// 语法类型文本
        /// </summary>
        public static string Command_Text = "text";
        /// <summary>
        /// 语法类型存储过程
        /// </summary>
        public static string Command_ProceDure = "procedure";
        /// <summary>
        /// 删除操作类型
        /// </summary>
        public static string Operation_Delete = "delete";
        /// <summary>
        /// 更新操作类型
        /// </summary>
        public static string Operation_Update = "update";
        /// <summary>
        /// 插入操作类型
        /// </summary>
        public static string Operation_Insert = "insert";
        /// <summary>
        /// 其他操作类型
        /// </summary>
        public static string Operation_Other = "other";
        /// <summary>
        /// 是否为同步删除
        /// </summary>
        public static string Operation_Del_Cloud = "del-cloud";
        /// <summary>
        /// 操作类型--更新
        /// </summary>
        public static string Operation_Upd_Cloud = "upd-cloud";
    }
}
