namespace IxbeNo.DE.Mobile.Common.Core
{
    /// <summary>
    /// 附件存储方式
    /// </summary>
    public enum AttachStorageType
    {
        /// <summary>
        /// 存储在DataBase
        /// </summary>
        DataBase,
        /// <summary>
        /// 存储在FileServer
        /// </summary>
        FileServer
    }
}
