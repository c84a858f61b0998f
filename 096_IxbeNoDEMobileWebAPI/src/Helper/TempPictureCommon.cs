namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// Holds the DTO shared by the upload, load and delete endpoints.
    /// </summary>
    public class TempPictureCommon
    {
    }

    /// <summary>
    /// One entry of a picture request or reply. Upload uses FileFullName and FileContent, while
    /// load and delete use FileId.
    /// </summary>
    public class TempPictureDto
    {
        /// <summary>
        /// 文件Id
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 文件序号
        /// </summary>
        public int FileIndex { get; set; }

        /// <summary>
        /// 文件全名
        /// </summary>
        public string FileFullName { get; set; }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        /// 文件内容
        /// </summary>
        public string FileContent { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }
    }
}
