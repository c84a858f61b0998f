// Stand-in for the host platform: one block of a file being sent to the file server.
using System;
using System.IO;

namespace Kingdee.BOS.FileServer.Core.Object
{
    public class TFileInfo
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public Context CTX { get; set; }
        public bool Last { get; set; }
        public Stream Stream { get; set; }
    }
}
