namespace IxbeNo.DE.Contracts
{
    /// <summary>
    /// 返回信息
    /// </summary>
    public class ResponseInfo
    {
        /// <summary>
        /// 结果
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 返回值
        /// </summary>
        public object ReturnValue { get; set; }

        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 返回接口传输类型V2版本
    /// </summary>
    public class ResponseInfoV2 : ResponseInfo
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
    }
}
