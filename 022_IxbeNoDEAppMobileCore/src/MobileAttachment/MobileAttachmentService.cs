/*
 * Fetches media files from a mobile platform by media id, stores each one as a bill attachment,
 * and lists or deletes a bill's attachments. Subclasses supply the download URL and, where the
 * platform needs one, an access token. Upload assigns the inherited ctx and appId fields first,
 * then fetches the token once. For each id it builds the URL, downloads the file and saves it
 * through CommAttachUploadService, stopping at the first failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Mobile.Common.BusinessEntity;

namespace IxbeNo.DE.App.Mobile.Core.MobileAttachment
{
    /// <summary>
    /// 移动端附件服务：从移动平台下载媒体文件存为单据附件，查询、删除单据附件
    /// </summary>
    public abstract class MobileAttachmentService : BaseWeChatService
    {
        /// <summary>
        /// 媒体文件在移动平台的下载地址
        /// </summary>
        protected abstract string GetMobilePlatformUrl(Context ctx, string accessToken, string mediaId);

        /// <summary>
        /// 下载地址用的应用访问令牌；云之家、企业微信的地址不用
        /// </summary>
        protected virtual string GetAccessToken()
        {
            // The base returns an empty token, which GetMobilePlatformUrl receives unchanged.
            return string.Empty;
        }

        /// <summary>
        /// 把移动平台的媒体文件逐个下载，存为单据附件；失败时message为原因
        /// </summary>
        public bool Upload(Context ctx, string appId, List<string> mediaIdList, AttachmentInfo info, ref string message)
        {
            this.ctx = ctx;
            this.appId = appId;
            var uploadService = new CommAttachUploadService();
            try
            {
                string accessToken = GetAccessToken();
                // A null list counts as empty, so Upload returns true without saving anything;
                // files saved before a later failure stay saved.
                foreach (string mediaId in mediaIdList ?? new List<string>())
                {
                    string fileName;
                    // Download throws when the platform replies with JSON or plain text, and the
                    // catch below turns that reply into message.
                    byte[] buffer = Download(GetMobilePlatformUrl(ctx, accessToken, mediaId), mediaId, out fileName);
                    if (!uploadService.SaveAttachData(ctx, info, fileName, buffer, ref message))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 单据的附件内码
        /// </summary>
        public List<string> GetAttachFileId(Context ctx, string formId, string billId)
        {
            string sql = "SELECT FID FROM T_BAS_ATTACHMENT WHERE FBILLTYPE = @FormId AND FINTERID = @BillId ORDER BY FID";
            var rows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text,
                new SqlParam("@FormId", KDDbType.String, formId), new SqlParam("@BillId", KDDbType.String, billId));
            // Ids are returned as strings in FID order; a bill with no attachments gives an empty
            // list.
            return rows.Select(row => Convert.ToString(row["FID"])).ToList();
        }

        /// <summary>
        /// 删除附件（附件内码）
        /// </summary>
        public IOperationResult Delete(Context ctx, List<string> fileList)
        {
            FormMetadata meta = (FormMetadata)MetaDataServiceHelper.Load(ctx, "BOS_Attachment");
            // A null list becomes an empty key array; the attachment form's metadata is loaded
            // again on every call.
            return BusinessDataServiceHelper.Delete(ctx, meta.BusinessInfo, (fileList ?? new List<string>()).ToArray<object>());
        }

        /// <summary>
        /// 下载媒体文件；平台以JSON答复的是错误（如令牌失效），作为异常抛出
        /// </summary>
        private static byte[] Download(string url, string mediaId, out string fileName)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                string contentType = response.ContentType ?? string.Empty;
                // Matching by prefix means "application/json; charset=utf-8" also counts as an
                // error reply, and the whole body, decoded as UTF-8, becomes the exception text.
                if (contentType.StartsWith("application/json") || contentType.StartsWith("text/plain"))
                {
                    throw new Exception(Encoding.UTF8.GetString(buffer.ToArray()));
                }
                string disposition = response.Headers["Content-Disposition"];
                // With no Content-Disposition header the media id is the file name; otherwise the
                // header's file name is used with surrounding quotes removed.
                fileName = string.IsNullOrEmpty(disposition) ? mediaId : new ContentDisposition(disposition).FileName.Trim('"');
                return buffer.ToArray();
            }
        }
    }
}
