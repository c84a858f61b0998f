// Stand-in for the host platform: what the file server answers: success, or its message.
using System;

namespace Kingdee.BOS.FileServer.Core
{
    public class FileServiceResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
