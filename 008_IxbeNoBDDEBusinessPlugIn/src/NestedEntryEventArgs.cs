namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// Settings for one nested sub-entry: which host entry to scan, which field maps the chosen
    /// object, and the parent and exclusion ids that limit choices.
    /// </summary>
    public class NestedEntryEventArgs
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 主键
        /// </summary>
        public string PrimaryKey { get; set; }
        /// <summary>
        /// 映射字段
        /// </summary>
        public string MapObjKey { get; set; }
        /// <summary>
        /// 父字段
        /// </summary>
        public string ForeignKey { get; set; }
        /// <summary>
        /// 互斥值
        /// </summary>
        public string MutexValue { get; set; }
        /// <summary>
        /// 父字段值
        /// </summary>
        public string ForeignKeyValue { get; set; }
        /// <summary>
        /// 宿主实体
        /// </summary>
        public string HostEntry { get; set; }
        /// <summary>
        /// 获取当前节点主键值
        /// </summary>
        public string CurrentRowKey { get; set; }
    }
}
