/*
 * Manages the platform's attachment records for a bill: it finds attachment ids by bill, form,
 * entry key and entry id, deletes attachments by id, and stores uploaded files. Uploads go to the
 * file server in 4096-byte chunks when one is in use; otherwise the bytes are kept on the
 * attachment record itself. For each file, UploadAttachFile calls UploadAttachmentByFileServer and
 * then saves every successful record in one batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Attachment;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.FileServer.Core;
using Kingdee.BOS.FileServer.Core.Object;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.ServiceHelper.FileServer;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace IxbeNo.DE.Core
{
    public static class ExtendFieldUtil
    {
        /// <summary>
        /// 删除附件
        /// </summary>
        public static IOperationResult DeleteAttachFile(Context ctx, List<string> ids)
        {
            // A null or empty list returns null rather than a result, so callers must check for
            // null before reading the result.
            if (ids != null && ids.Count>0)
            {
                FormMetadata bosAttachmentMeta = (FormMetadata)MetaDataServiceHelper.Load(ctx, "BOS_Attachment", true);
                OperateOption option = OperateOption.Create();
                // Warnings and scope validation are both switched off so the delete runs without
                // interactive confirmation.
                OperateOptionUtils.SetIgnoreWarning(option, true);
                OperateOptionUtils.SetIgnoreScopeValidateFlag(option, true);
                var res = BusinessDataServiceHelper.Delete(ctx, bosAttachmentMeta.BusinessInfo, ids.Select(x => Convert.ToString(x)).ToArray(), option, "");
                return res;
            }
            return null;
        }

        /// <summary>
        /// 获取单据附件列表
        /// </summary>
        public static List<string> GetBillAttachFile(Context ctx, string interId, string formId, string entryId, string entryInterId = "-1")
        {
            // The four values are embedded directly in the filter text, so each one goes through
            // QuoteLiteral. An empty entryId becomes a single space so that it matches head-level
            // attachments. For example, entryId "" with the default entryInterId gives FENTRYKEY =
            // ' ' AND FENTRYINTERID = '-1'.
            OQLFilter filter = OQLFilter.CreateHeadEntityFilter(string.Format("FInterID = '{0}' AND FBILLTYPE = '{1}' AND FENTRYKEY = '{2}' AND FENTRYINTERID = '{3}'", QuoteLiteral(interId), QuoteLiteral(formId), QuoteLiteral(entryId == "" ? " " : entryId), QuoteLiteral(entryInterId)));
            DynamicObject[] attachmentObjects = BusinessDataServiceHelper.Load(ctx, "BOS_Attachment", null, filter);

            List<string> attachFileIds = new List<string>();
            if (attachmentObjects != null && attachmentObjects.Any())
            {
                foreach (DynamicObject attachObject in attachmentObjects)
                {
                    // Only the Id of each record is returned. When nothing matches, the result is
                    // an empty list, not null.
                    attachFileIds.Add(Convert.ToString(attachObject["Id"]));
                }
            }
            return attachFileIds;
        }

        /// <summary>
        /// Doubles each single quote, so O'Neil becomes O''Neil. A null value stays null.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static void UploadAttachFile(Context ctx, Dictionary<string, byte[]> files, AttachmentKey attachmentKey, Dictionary<string, string> newNameOldNameMap = null)
        {
            FormMetadata bosAttachmentMeta = (FormMetadata)MetaDataServiceHelper.Load(ctx, "BOS_Attachment", true);
            List<DynamicObject> fileObjects = new List<DynamicObject>();
            StringBuilder sb = new StringBuilder();
            // The storage mode is read once, before the loop, so every file in one call uses the
            // same mode.
            bool usedFileServer = FileServerHelper.UsedFileServer(ctx);
            int fileStorgaeType = FileServerHelper.GetFileStorgaeType(ctx);
            foreach (var sFile in files)
            {
                byte[] buff = sFile.Value;
                DynamicObject attachObject = new DynamicObject(bosAttachmentMeta.BusinessInfo.GetDynamicObjectType());
                string fileName = sFile.Key;

                if (!string.IsNullOrEmpty(fileName) && fileName.IndexOf("=?GB2312?B?") > -1)
                {
                    try
                    {
                        // Removes the 11-character "=?GB2312?B?" marker and the final two
                        // characters, then decodes the rest as Base64 text. If decoding fails, the
                        // error is logged and the raw name is kept.
                        fileName = Encoding.Default.GetString(Convert.FromBase64String(fileName.Substring(11, fileName.Length - 13)));
                    }
                    catch (Exception e)
                    {
                        Logger.Error("ExtendFieldUtil", "上传文件，文件名解析失败fileName=" + fileName, e);
                    }
                }
                //使用新文件名 用于匹配上前端
                if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(newNameOldNameMap))
                {
                    // When a map is supplied, every file name must be one of its keys. A missing
                    // key makes the indexer throw.
                    fileName = newNameOldNameMap[fileName];
                }
                if (usedFileServer)
                {
                    FileUploadResult uploadResult = UploadAttachmentByFileServer(ctx, fileName, buff);
                    if (uploadResult.Success == false)
                    {
                        sb.AppendLine(string.Format(ResManager.LoadKDString("附件：{0}，上传失败：{1}", "004113000037460", SubSystemType.BASE), fileName, uploadResult.Message));
                        // The failed file gets no record. Its message is collected and only logged
                        // after the loop, so the caller gets no exception and no failure signal.
                        continue;
                    }
                    attachObject["FileId"] = uploadResult.FileId;
                    // The storage type read from the server configuration is stored as a string.
                    attachObject["FileStorage"] = Convert.ToString(fileStorgaeType); //FS附件
                }
                else
                {
                    attachObject["Attachment"] = buff;
                    // Without a file server, the bytes live on the record, and FileStorage takes
                    // the value '0'.
                    attachObject["FileStorage"] = '0'; //二进制附件
                }
                attachObject["AttachmentName"] = fileName;
                // The size is in kilobytes, rounded to two decimals. For example, 1536 bytes gives
                // 1.5.
                attachObject["AttachmentSize"] = Math.Round(buff.Length / 1024.0, 2);
                attachObject["ExtName"] = Path.GetExtension(fileName);  //文件后缀
                attachObject["BillType"] = attachmentKey.BillType;
                attachObject["BillNo"] = attachmentKey.BillNo; //单据编号			
                attachObject["InterID"] = attachmentKey.BillInterID;
                attachObject["EntryKey"] = attachmentKey.EntryKey;
                attachObject["EntryInterID"] = attachmentKey.EntryInterID;
                attachObject["CreateMen_Id"] = Convert.ToInt64(ctx.UserId);  //创建人
                // Both timestamps come from one call to the server time, so they are equal on
                // creation.
                attachObject["CreateTime"] = attachObject["ModifyTime"] = TimeServiceHelper.GetSystemDateTime(ctx);
                fileObjects.Add(attachObject);
            }

            if (fileObjects.Count > 0)
            {
                // All records are saved in one batch, and the save result is not inspected.
                BusinessDataServiceHelper.Save(ctx, fileObjects.ToArray());
            }
            string exMessage = sb.ToString();
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(exMessage))
            {
                Logger.Info("Scm_Mob", exMessage);
            }

        }

        public static FileUploadResult UploadAttachmentByFileServer(Context ctx, string fileName, byte[] dataBuff)
        {
            IUpDownloadService downloadService = FileServiceContainer.GetUpDownloadService();
            // 文件分块大小（单块文件传输大小），可以按照业务需要进行替换
            int byteIndex = 0;
            int byteSize = 0;
            string fileId = null;  // 新增的附件，Id为空
            byte[] newReadBuff = null;

            // An empty buffer skips the loop, so the method returns Success with a null FileId.
            while (byteIndex < dataBuff.Length)
            {
                // Each chunk is at most 4096 bytes. For example, 10000 bytes are sent as 4096,
                // 4096 and 1808, and only the third chunk has Last set to true.
                byteSize = dataBuff.Length - byteIndex >= 4096 ? 4096 : dataBuff.Length - byteIndex;
                newReadBuff = new byte[byteSize];
                Array.Copy(dataBuff, byteIndex, newReadBuff, 0, byteSize);
                byteIndex += byteSize;

                using (MemoryStream ms = new MemoryStream(newReadBuff))
                {
                    // The first chunk goes out with a null FileId. The id the server returns is
                    // then passed with every later chunk so that they join the same file.
                    TFileInfo uploadParam = new TFileInfo()
                    {
                        FileId = fileId,
                        FileName = fileName,
                        CTX = ctx,
                        Last = (byteIndex >= dataBuff.Length), // 当前文件传输块是否是最后一块
                        Stream = ms
                    };
                    FileUploadResult uploadResult = downloadService.UploadAttachment(uploadParam);
                    fileId = uploadResult.FileId;
                    // A missing id throws, which happens before Success is checked. A failure that
                    // still returns an id is passed back to the caller instead.
                    if (string.IsNullOrEmpty(fileId))
                    {
                        throw new Exception("文件上传失败(fileId=null)，请检查文件服务器配置");
                    }
                    if (uploadResult.Success == false)
                    {
                        return uploadResult;
                    }
                }
            }
            return new FileUploadResult { Success = true, FileId = fileId };
        }
    }
}
