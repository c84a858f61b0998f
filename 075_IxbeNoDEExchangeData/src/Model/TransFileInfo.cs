namespace IxbeNo.DE.ExchangeData.Model
{
    /// <summary>
    /// 传输文件的附加信息
    /// </summary>
    public class TransFileInfo
    {
        /// <summary>
        /// 键
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        public int Seq { get; set; }

        /// <summary>
        /// 变更类型,insert,update,delete,other
        /// </summary>
        public string OperateType { get; set; }

        /// <summary>
        /// 描述信息
        /// </summary>
        public string Description { get; set; }
    }
}
