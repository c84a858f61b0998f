namespace IxbeNo.DE.ExchangeData.Model
{
    public class ActionIn
    {
        /// <summary>
        /// Defaults to T_DE_ExchangeDataDTS until a value is set.
        /// </summary>
        private string _FDTSTable = "T_DE_ExchangeDataDTS";
        /// <summary>
        /// 数据集成的表
        /// </summary>
        public string FDTSTable { get { return _FDTSTable; } set { _FDTSTable = value; } }

        /// <summary>
        /// 存储路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 转换的连接
        /// </summary>
        public string FConnectionString { get; set; }

        /// <summary>
        /// 接收方的OrgID
        /// </summary>
        public int UseOrgID { get; set; }

        /// <summary>
        /// 属性类型
        /// </summary>
        public string TargetType { get; set; }
        /// <summary>
        /// 数据接收方使用的版本号
        /// </summary>
        public long RowVersion { get; set; }

        /// <summary>
        /// 存储附加参数信息
        /// </summary>
        public TransFileInfo FileParam { get; set; }

    }
}
