namespace IxbeNo.DE.ExchangeData.Model
{
    public class ActionOut
    {
        /// <summary>
        /// Defaults to T_DE_ExchangeDataDTS until a value is set, as in ActionIn.
        /// </summary>
        private string _FDTSTable = "T_DE_ExchangeDataDTS";

        /// <summary>
        /// 数据集成的表
        /// </summary>
        public string FDTSTable { get { return _FDTSTable; } set { _FDTSTable = value; } }

        /// <summary>
        /// 数据集成的序列
        /// </summary>
        public int  FTaskID { get; set; }

        /// <summary>
        /// 存储路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 转换的连接
        /// </summary>
        public string FConnectionString { get; set; }

        /// <summary>
        /// 属性类型
        /// </summary>
        public string TargetType { get; set; }

        /// <summary>
        /// 使用方的组织
        /// </summary>
        public int UseOrgID { get; set; }

        /// <summary>
        /// 本地组织
        /// </summary>
        public int LocalId { get; set; }

        /// <summary>
        /// 数据接收方使用的版本号
        /// </summary>
        public long RowVersion { get; set; }
        
    }
}
