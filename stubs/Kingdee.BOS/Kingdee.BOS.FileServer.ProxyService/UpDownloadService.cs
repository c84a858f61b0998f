// Stand-in for the host platform: the client's proxy of the file server: a file's bytes by its id. The
// stand-in's file server is the folder FileServerPath (see FileServiceContainer), a file named by its id;
// null when there is no such file.
using System;
using System.Configuration;
using System.IO;
using Kingdee.BOS.FileServer.Core.Object;

namespace Kingdee.BOS.FileServer.ProxyService
{
    public class UpDownloadService
    {
        public byte[] GetFileData(TFileInfo fileInfo)
        {
            string file = Path.Combine(ConfigurationManager.AppSettings["FileServerPath"] ?? string.Empty, fileInfo.FileId ?? string.Empty);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
    }
}
