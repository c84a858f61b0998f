/*
 * Takes a JSON list of attachment records from a mobile client, checks each one and saves those
 * that pass to the named bill through CommAttachUploadService. Each record is checked in this
 * order: required fields, base64 decoding, an extension allow-list, a test of its first two bytes
 * against a forbidden set, and a size cap. The first check that fails adds a message to a shared
 * StringBuilder and skips the record. After the loop, the result of the most recent save and
 * whether any record failed decide between a Success, PartSuccess or CommonError response, with
 * the collected messages as detail.
 */
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using IxbeNo.DE.Mobile.Common.BusinessEntity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 通用附件文件上传
    /// </summary>
    [HotUpdate]
    public class CommonAttachUpload : MobileApiServiceBase
    {
        #region 字段

        /// <summary>
        /// 附件上传大小限制单位M（小于等于0时不做限制）
        /// </summary>
        private const int maxFileSize = 10;

        #endregion 字段

        #region 属性
        /// <summary>
        /// 允许的文件格式HashSet
        /// </summary>
        private HashSet<string> _hsAllow = null;

        /// <summary>
        /// 允许的文件格式HashSet
        /// </summary>
        protected HashSet<string> hsAllow
        {
            get
            {
                // The set is built lazily once per instance. Entries are lower-case and start with
                // a dot, matching what ValidateExtension produces, so "Photo.JPG" passes as
                // ".jpg".
                if (_hsAllow == null)
                {
                    _hsAllow = new HashSet<string>
                    {
                        ".png",".jpg",".jpeg",".gif",".bmp",".mp3",".mp4",".amr"
                    };

                    return _hsAllow;
                }
                else
                {
                    return _hsAllow;
                }
            }
        }

        /// <summary>
        /// 禁止的文件格式HashSet
        /// </summary>
        private HashSet<string> _hsForbidden = null;

        /// <summary>
        /// 禁止的文件格式HashSet
        /// </summary>
        protected HashSet<string> hsForbidden
        {
            get
            {
                if (_hsForbidden == null)
                {
                    // Each entry is the decimal values of a file's first two bytes written back to
                    // back, as ValidateFileFormat builds them. Any new entry must use that same
                    // form.
                    _hsForbidden = new HashSet<string>
                    {
                        "239187","7790","64101","4742","10056"/* PE或HTA文件*/
                    };
                    return _hsForbidden;
                }
                else
                {
                    return _hsForbidden;
                }
            }
        }

        #endregion 属性
        /// <summary>
        /// 入口逻辑
        /// </summary>
        /// <param name="formId">表单标识</param>
        /// <param name="posData">请求的数据posData</param>
        /// <param name="BOSContext">BOS上下文环境</param>
        /// <param name="context">HTTP请求上下文环境</param>
        /// <returns>返回统一的返回结构</returns>
        public override JSONObject Execute(string formId, string posData, Kingdee.BOS.Context BOSContext, HttpContext context)
        {
            JSONObject retObj = new JSONObject();
            try
            {
                // posData must be a JSON array of AttachUploadArg; malformed JSON throws and lands
                // in the catch below.
                List<AttachUploadArg> lstArg = KDObjectConverter.DeserializeObject<List<AttachUploadArg>>(posData);
                retObj = this.SaveAttachment(BOSContext, lstArg);
            }
            catch (Exception ex)
            {
                // Any exception here, such as bad JSON, undecodable base64 or a throwing save
                // call, ends the whole batch with CommonError. The response carries the exception
                // message and stack trace, and records saved earlier in the loop stay saved.
                retObj = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError
                    , $"{ex.Message},{ex.StackTrace}");
            }
            return retObj;
        }

        /// <summary>
        /// 保存附件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="listArg"></param>
        /// <returns></returns>
        private JSONObject SaveAttachment(Kingdee.BOS.Context ctx, List<AttachUploadArg> listArg)
        {
            // Gets one line per record: either a success line or the first reason that record was
            // rejected.
            StringBuilder sbMsg = new StringBuilder();
            bool hasFailed = false;
            // IsSuccess holds only the result of the most recent SaveAttachData call. It stays
            // false if no record gets as far as saving, while hasFailed is set by any rejected or
            // unsaved record.
            bool IsSuccess = false;
            foreach (AttachUploadArg arg in listArg)
            {
                //必录校验
                if (ValidateRequire(arg, ref sbMsg) == false)
                {
                    hasFailed = true;
                    continue;
                }

                // Decoding runs before the extension check, so a record with a bad extension and
                // invalid base64 throws rather than being rejected with a message.
                byte[] bAttach = ConvertToByteArray(arg.FileContent);
                byte[] bAttachUnCompress = UnCompress(bAttach);

                //后缀名格式校验
                if (ValidateExtension(arg.FileFullName, ref sbMsg) == false)
                {
                    hasFailed = true;
                    continue;
                }

                //文件内容格式校验（病毒校验）
                if (ValidateFileFormat(bAttachUnCompress, arg.FileFullName, ref sbMsg) == false)
                {
                    hasFailed = true;
                    continue;
                }

                //文件尺寸校验
                if (ValidateFileSize(bAttachUnCompress, arg.FileFullName, ref sbMsg) == false)
                {
                    hasFailed = true;
                    continue;
                }

                // Only the bill's form id, bill id and bill number are copied from the request;
                // the file name and bytes are passed to the save call separately.
                AttachmentInfo attachInfo = new AttachmentInfo();
                attachInfo.FormId = arg.FormId;
                attachInfo.BillId = arg.BillId;
                attachInfo.BillNO = arg.BillNo;
                IxbeNo.DE.App.Mobile.Core.MobileAttachment.CommAttachUploadService service = new IxbeNo.DE.App.Mobile.Core.MobileAttachment.CommAttachUploadService();
                string keyGuid = string.Empty;
                // keyGuid is passed by ref. When the save fails, whatever it holds is written into
                // the failure message as the reason.
                IsSuccess = service.SaveAttachData(ctx, attachInfo, arg.FileFullName, bAttachUnCompress, ref keyGuid);
                if (IsSuccess)
                {
                    sbMsg.AppendLine(string.Format("参数FormId:{0} BillId:{1} BillNo:{2}的记录，附件上传成功！", arg.FormId, arg.BillId, arg.BillNo));
                }
                else
                {
                    hasFailed = true;
                    sbMsg.AppendLine(string.Format("参数FormId:{0} BillId:{1} BillNo:{2}的记录，附件保存失败：{3}！", arg.FormId, arg.BillId, arg.BillNo, keyGuid));
                    continue;
                }
            }
            // Example: three records, where the first is saved and the other two fail validation,
            // give IsSuccess true and hasFailed true, so PartSuccess with all three lines. An
            // empty list sets neither flag and returns CommonError with an empty message.
            if (IsSuccess && hasFailed == false)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.Success, null, ResponseMessage.Success);
            }
            else if (IsSuccess && hasFailed == true)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.PartSuccess, null, ResponseMessage.PartSuccess, sbMsg.ToString());
            }
            else
            {
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError, sbMsg.ToString());
            }
        }

        #region 校验

        /// <summary>
        /// 必录校验
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateRequire(AttachUploadArg arg, ref StringBuilder sbMsg)
        {
            // Fields are checked in order: FormId, BillId, BillNo, FileFullName, FileContent. Only
            // the first missing one is reported, even if several are missing.
            if (BaseFunc.IsEmptyOrZero(arg.FormId))
            {
                sbMsg.AppendLine(string.Format("参数FormId:{0} BillId:{1} BillNo:{2}的记录，表单标识[FormId]是必录项，不允许为空！", arg.FormId, arg.BillId, arg.BillNo));
                return false;
            }
            if (BaseFunc.IsEmptyOrZero(arg.BillId))
            {
                sbMsg.AppendLine(string.Format("参数FormId:{0} BillId:{1} BillNo:{2}的记录，单据标识[BillId]是必录项，不允许为空！", arg.FormId, arg.BillId, arg.BillNo));
                return false;
            }
            if (BaseFunc.IsEmptyOrNull(arg.BillNo))
            {
                sbMsg.AppendLine(string.Format("参数FormId:{0} BillId:{1} BillNo:{2}的记录，单据编号[BillNo]是必录项，不允许为空！", arg.FormId, arg.BillId, arg.BillNo));
                return false;
            }
            if (BaseFunc.IsEmptyOrNull(arg.FileFullName))
            {
                sbMsg.AppendLine(string.Format("参数FormId:{0} BillId:{1} BillNo:{2}的记录，文件全名[FileFullName]是必录项，不允许为空！", arg.FormId, arg.BillId, arg.BillNo));
                return false;
            }
            if (BaseFunc.IsEmptyOrNull(arg.FileContent))
            {
                sbMsg.AppendLine(string.Format("参数FormId:{0} BillId:{1} BillNo:{2}的记录，文件内容[FileContent]是必录项，不允许为空！", arg.FormId, arg.BillId, arg.BillNo));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="attach"></param>
        /// <returns></returns>
        private byte[] UnCompress(byte[] attach)
        {
            return attach;
        }

        /// <summary>
        /// 将字符串转成字节数组
        /// </summary>
        /// <param name="base64"></param>
        /// <returns></returns>
        private byte[] ConvertToByteArray(string base64)
        {
            // Spaces are turned back into '+' because URL form decoding turns '+' into a space.
            // Padding then brings the length up to a multiple of 4; for example, a 6-character
            // string gets 6+4-2 = 8, that is, two '=' characters.
            string dataInputStr = base64.Trim().Replace(" ", "+");
            if ((dataInputStr.Length % 4) > 0)
            {
                dataInputStr = dataInputStr.PadRight(dataInputStr.Length + 4 - dataInputStr.Length % 4, '=');
            }
            // Convert.FromBase64String throws FormatException on invalid input; this is not caught
            // here but in Execute.
            return Convert.FromBase64String(dataInputStr);
        }

        /// <summary>
        /// 文件尺寸校验
        /// </summary>
        /// <param name="attach"></param>
        /// <param name="fileFullName"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateFileSize(byte[] attach, string fileFullName, ref StringBuilder sbMsg)
        {
            // A maxFileSize of zero or less turns the size limit off.
            if (maxFileSize.CompareTo(0) <= 0)
            {
                return true;
            }
            // The size is in units of 1024×1024 bytes. 10,485,760 bytes gives exactly 10.0 and
            // passes; one more byte is over 10 and is rejected.
            double fileSize = attach.Length / 1024.00 / 1024.00;
            if (fileSize.CompareTo(maxFileSize) <= 0)
            {
                return true;
            }
            sbMsg.AppendLine(string.Format("附件[{0}]超过{1}M，不允许上传！", fileFullName, maxFileSize));
            return false;
        }

        /// <summary>
        /// 后缀名格式校验
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateExtension(string fileFullName, ref StringBuilder sbMsg)
        {
            // Path.GetExtension takes the text from the last dot, so "a.tar.gz" yields ".gz". A
            // name with no extension yields "" and gets its own message.
            string extension = Path.GetExtension(fileFullName).ToLower().Trim();
            if (extension.Equals(""))
            {
                sbMsg.AppendLine(string.Format("附件[{0}]格式无效，不允许上传无效的文件！", fileFullName));
                return false;
            }
            if (hsAllow.Contains(extension))
            {
                return true;
            }
            sbMsg.AppendLine(string.Format("附件[{0}]格式无效，不允许上传[{1}]格式的文件！", fileFullName, extension));
            return false;
        }

        /// <summary>
        /// 文件内容格式校验（病毒校验）
        /// </summary>
        /// <param name="attach"></param>
        /// <param name="fileFullName"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateFileFormat(byte[] attach, string fileFullName, ref StringBuilder sbMsg)
        {
            // Builds a signature from the first two bytes, each as a decimal string, joined
            // together: bytes 1 and 23 give "123". Content shorter than two bytes makes ReadByte
            // throw EndOfStreamException, which Execute's catch reports.
            string fileClass = string.Empty;
            using (Stream fs = new MemoryStream(attach))
            {
                using (BinaryReader r = new BinaryReader(fs))
                {
                    fileClass = r.ReadByte().ToString();
                    fileClass = fileClass + r.ReadByte().ToString();
                }
            }
            // A signature found in hsForbidden rejects the file whatever its extension.
            if (hsForbidden.Contains(fileClass))
            {
                sbMsg.AppendLine(string.Format("附件[{0}]格式非法，不允许上传！", fileFullName));
                return false;
            }
            return true;
        }

        #endregion 校验
    }
    /// <summary>
    /// 通用附件文件上传--请求参数
    /// </summary>
    public class AttachUploadArg
    {
        /// <summary>
        /// 表单标识
        /// </summary>
        public string FormId { get; set; }
        /// <summary>
        /// 单据标识
        /// </summary>
        public string BillId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNo { get; set; }
        /// <summary>
        /// 附件全名
        /// </summary>
        public string FileFullName { get; set; }
        /// <summary>
        /// 附件内容（base64） 
        /// </summary>
        public string FileContent { get; set; }
    }
}
