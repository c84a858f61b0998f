// Stand-in for the host platform: tells whether attachments go to a file server. The stand-in's
// file server is a folder (appSettings "FileServerPath"); without that setting attachments are kept in
// the database.
using System;
using System.Configuration;

namespace Kingdee.BOS.ServiceHelper.FileServer
{
    public static class FileServerHelper
    {
        public static bool UsedFileServer(Context ctx)
        {
            return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["FileServerPath"]);
        }

        public static int GetFileStorgaeType(Context ctx)
        {
            return UsedFileServer(ctx) ? 1 : 0;
        }
    }
}
