// Stand-in for the host platform: the file server's upload service.
using System;
using Kingdee.BOS.FileServer.Core.Object;

namespace Kingdee.BOS.FileServer.Core
{
    public interface IUpDownloadService
    {
        FileUploadResult UploadAttachment(TFileInfo fileInfo);
    }
}
