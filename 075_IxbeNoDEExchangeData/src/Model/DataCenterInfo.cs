namespace IxbeNo.DE.ExchangeData.Model
{
    /// <summary>
    /// 数据中心参数
    /// </summary>
    public class DataCenterInfo
    {
        /// <summary>
        /// 数据中心ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 数据中心名称
        /// </summary>
        public string Name { get; set; }
    }
}
