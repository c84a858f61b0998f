// Stand-in for the host platform: what the file server answers to an upload.
using System;

namespace Kingdee.BOS.FileServer.Core
{
    public class FileUploadResult : FileServiceResult
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
    }
}
