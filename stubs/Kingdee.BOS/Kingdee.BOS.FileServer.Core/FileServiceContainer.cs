// Stand-in for the host platform: gives the file server's services. The stand-in's file server
// appends each block to a file named by its id in the folder FileServerPath.
using System;
using System.Configuration;
using System.IO;
using Kingdee.BOS.FileServer.Core.Object;

namespace Kingdee.BOS.FileServer.Core
{
    public static class FileServiceContainer
    {
        public static IUpDownloadService GetUpDownloadService()
        {
            return new FolderUpDownloadService(ConfigurationManager.AppSettings["FileServerPath"]);
        }

        private class FolderUpDownloadService : IUpDownloadService
        {
            private readonly string folder;

            public FolderUpDownloadService(string folder)
            {
                this.folder = folder;
            }

            public FileUploadResult UploadAttachment(TFileInfo fileInfo)
            {
                if (string.IsNullOrEmpty(folder))
                {
                    return new FileUploadResult { Success = false, Message = "no FileServerPath in the host settings" };
                }
                Directory.CreateDirectory(folder);
                string id = string.IsNullOrEmpty(fileInfo.FileId) ? Guid.NewGuid().ToString("N") : fileInfo.FileId;
                using (var f = new FileStream(Path.Combine(folder, id), FileMode.Append))
                {
                    fileInfo.Stream.CopyTo(f);
                }
                return new FileUploadResult { Success = true, FileId = id };
            }
        }
    }
}
