namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 接口返回的错误码（与 MessageHelper 的编码一致）
    /// </summary>
    public enum ResponseErrorCode
    {
        /// <summary>
        /// 参数错误
        /// </summary>
        ParameterError = MessageHelper.ERROR_INVALIDPARAMS,
    }
}
