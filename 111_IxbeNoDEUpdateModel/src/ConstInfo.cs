/*
 * Names lowercase string values for update direction, command kind and operation kind as static
 * fields, so every caller refers to one shared spelling of each value instead of repeating the
 * literals.
 */
namespace IxbeNo.DE.Update.Model
{
    /// <summary>
    /// 指令类型
    /// </summary>
    public class ConstInfo
    {
        /// <summary>
        /// 更新
        /// </summary>
        public static string Up = "up";
        /// <summary>
        /// 回滚
        /// </summary>
        public static string Down = "down";

        public static string Command_Text = "text";

        public static string Command_ProceDure = "procedure";
        public static string Operation_Delete = "delete";
        public static string Operation_Update = "update";
        public static string Operation_Insert = "insert";

        public static string Operation_Other = "other";//其他操作

        /// <summary>
        /// The cloud variants use hyphenated values, unlike the single-word operations above.
        /// </summary>
        public static string Operation_Del_Cloud = "del-cloud";

        public static string Operation_Upd_Cloud = "upd-cloud";
    }
}
