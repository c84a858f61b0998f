// Stand-in for the host platform: what the file server answers to an upload.
using System;

namespace Kingdee.BOS.FileServer.Core
{
    public class FileUploadResult
    {
        public bool Success { get; set; }
        public string FileId { get; set; }
        public string Message { get; set; }
    }
}
