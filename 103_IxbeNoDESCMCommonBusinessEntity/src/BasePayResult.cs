namespace IxbeNo.DE.SCM.Common.BusinessEntity
{
    /// <summary> 支付接口结果基类：是否成功与返回信息 </summary>
    public class BasePayResult
    {
        /// <summary>
        /// Defaults to false, so a result never set reads as a failure.
        /// </summary>
        public bool IsSuccess { get; set; }

        public string Message { get; set; }
    }
}
