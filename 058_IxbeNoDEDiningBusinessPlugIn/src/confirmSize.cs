namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Size option for a confirmation.
    /// </summary>
    public enum confirmSize
    {
        /// <summary>
        /// Default value (0).
        /// </summary>
        Small,
        /// <summary>
        /// 确认大小 参数为1
        /// </summary>
        Large
    }
}
