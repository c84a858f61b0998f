/*
 * Saves an uploaded file as a BOS attachment record linked to a bill and, when the context uses a
 * file server, to an entry row. With a file server, the bytes are uploaded first and only the
 * returned file id is stored, and a failed upload saves nothing and returns the upload's message.
 * Otherwise, the bytes are stored in the record itself. In both cases the name, size, extension,
 * bill links and creator are filled in and the record is saved.
 */
using System;
using System.IO;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Mobile.Common.BusinessEntity;
using Kingdee.BOS.ServiceHelper.FileServer;
using Kingdee.BOS.FileServer.Core;
using Kingdee.BOS.FileServer.Core.Object;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.App.Mobile.Core.MobileAttachment
{
    /// <summary>
    /// 门店移动版附件上传
    /// </summary>
    public class CommAttachUploadService
    {
        /// <summary>
        /// 保存附件数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="attachmentInfo"></param>
        /// <param name="fileName"></param>
        /// <param name="buffer"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SaveAttachData(Context ctx, AttachmentInfo attachmentInfo, string fileName, byte[] buffer, ref string message)
        {
            // Builds an empty object from the attachment form's own type, so the property names
            // set below must exist in that metadata.
            FormMetadata meta = (FormMetadata)MetaDataServiceHelper.Load(ctx, "BOS_Attachment");
            DynamicObject dyAttach = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());

            bool isUsedFileServer = FileServerHelper.UsedFileServer(ctx);
            //BOS存储类型+启用文件服务器标记
            int fileStorageType = FileServerHelper.GetFileStorgaeType(ctx);
            if (isUsedFileServer)
            {
                // The upload happens before anything is saved, so a failure leaves no attachment
                // record behind.
                FileUploadResult result = UploadAttachmentToCloud(ctx, fileName, buffer);
                if (result.Success)
                {
                    dyAttach["FileId"] = result.FileId;
                    dyAttach["FileStorage"] = Convert.ToString(fileStorageType);
                }
                else
                {
                    // Passes the upload's message back through the ref parameter, and the method
                    // returns false.
                    message = result.Message;
                    return false;
                }
            }
            else
            {
                // Without a file server, the raw bytes are kept in the record itself.
                dyAttach["Attachment"] = buffer;
                dyAttach["FileStorage"] = '0';
            }
            dyAttach["AttachmentName"] = fileName;
            // The size is stored in KB with two decimals. For example, 1536 bytes gives 1.5.
            dyAttach["AttachmentSize"] = Math.Round(buffer.Length / 1024.0, 2);
            // Path.GetExtension includes the leading dot and gives an empty string when the name
            // has no extension.
            dyAttach["ExtName"] = Path.GetExtension(fileName);
            dyAttach["BillType"] = attachmentInfo.FormId;
            dyAttach["BillNo"] = attachmentInfo.BillNO;
            dyAttach["InterID"] = attachmentInfo.BillId;
            dyAttach["EntryKey"] = attachmentInfo.BillEntryKey;
            dyAttach["EntryInterID"] = attachmentInfo.BillEntryId;
            dyAttach["CreateMen_Id"] = Convert.ToInt64(ctx.UserId);
            // The creation and modification times get the same server time value.
            dyAttach["ModifyTime"] = dyAttach["CreateTime"] = TimeServiceHelper.GetSystemDateTime(ctx);

            // 保存对象    
            BusinessDataServiceHelper.Save(ctx, dyAttach);
            return true;
        }

        private FileUploadResult UploadAttachmentToCloud(Context ctx, string fileName, byte[] bufferData)
        {
            string fileId = null;
            IUpDownloadService updateService = FileServiceContainer.GetUpDownloadService();
            // The stream wraps the buffer and is disposed after UploadAttachment returns.
            using (MemoryStream stream = new MemoryStream(bufferData))
            {
                TFileInfo info = new TFileInfo()
                {
                    FileId = fileId,
                    FileName = fileName,
                    CTX = ctx,
                    Last = true,
                    Stream = stream
                };
                return updateService.UploadAttachment(info);
            }
        }
        
    }
}
