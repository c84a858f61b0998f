namespace IxbeNo.DE.Common.BusinessEntity.SysOption
{
    /// <summary>
    /// One general parameter (SYS_OPTION) of an organisation: its number and the stored text.
    /// </summary>
    public class SysOption
    {
        public int Id { get; set; }

        /// <summary>
        /// 参数编码
        /// </summary>
        public string OptionNo { get; set; }

        /// <summary>
        /// 参数值（文本）
        /// </summary>
        public string StringValue { get; set; }

        public int TypeId { get; set; }

        /// <summary>
        /// 参数值类型
        /// </summary>
        public SysOptionValueType ValueType { get; set; }
    }
}
