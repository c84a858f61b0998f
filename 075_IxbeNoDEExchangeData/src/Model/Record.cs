using System.Collections.Generic;

namespace IxbeNo.DE.ExchangeData.Model
{
    /// <summary>
    /// DBMergeUtils compares operation values with ==, so they are case-sensitive. "del-cloud" and
    /// "upd-cloud" match none of its branches, so there they write nothing.
    /// </summary>
    public class ConstInfo
    {

        /// <summary>
        /// 上行
        /// </summary>
        public const string Up = "up";

        /// <summary>
        /// 返回
        /// </summary>
        public const string Down = "down";


        //-----------Command类型
        /// <summary>
        /// SQL
        /// </summary>
        public const string Command_Text = "text";

        /// <summary>
        /// 存储过程
        /// </summary>
        public const string Command_Procedure = "procedure";


        //--------操作类型
        /// <summary>
        /// 删除
        /// </summary>
        public const string Operation_Delete = "delete";

        /// <summary>
        /// 更新
        /// </summary>
        public const string Operation_Update = "update";

        /// <summary>
        /// 插入
        /// </summary>
        public const string Operation_Insert = "insert";

        /// <summary>
        /// 增量
        /// </summary>
        public const string Operation_Other = "other";
        
        /// <summary>
        /// 只同步本地删除掉，云端存在的
        /// </summary>
        public const string Operation_Del_Cloud = "del-cloud";
        /// <summary>
        /// 只同步本地更新，云端不存在的
        /// </summary>
        public const string Operation_Upd_Cloud = "upd-cloud";

    }
    /// <summary>
    /// 交换后的返回结果
    /// </summary>
    public class ResultInfo
    {
        /// <summary>
        /// 目标类型
        /// </summary>
        public string TargetType { get; set; }

        /// <summary>
        /// 数据接收方使用的版本号
        /// </summary>
        public long RowVersion { get; set; }

        /// <summary>
        /// 额外的返回参数
        /// </summary>
        public List<TransFileInfo> Param { get; set; }
    }
}
