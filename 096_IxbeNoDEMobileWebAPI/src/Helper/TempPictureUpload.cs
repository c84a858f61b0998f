/*
 * Takes base64 pictures, checks each one and stores it as a temporary file, returning the ids
 * assigned. Execute deserializes posData, rejects batches outside 1 to 9 entries and calls
 * SaveTempPicture. Each entry goes through required-field, extension, leading-byte and size checks
 * before a new TempPictureUploadService saves its bytes. Each check appends its own message to a
 * shared StringBuilder and a failing entry is skipped; success and error flags then choose
 * Success, PartSuccess or CommonError. Exceptions anywhere, including undecodable base64, become
 * one CommonError for the whole batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.App.Mobile.Core.TempPicture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 临时文件-上传
    /// </summary>
    public class TempPictureUpload : MobileApiServiceBase
    {
        /// <summary>
        /// 文件最大大小
        /// </summary>
        private const int MaxFileSize = 10;

        /// <summary>
        /// 允许文件格式HashSet
        /// </summary>
        private HashSet<string> _hsAllow;

        /// <summary>
        /// 禁止文件格式HashSet
        /// </summary>
        private HashSet<string> _hsForbidden;

        /// <summary>
        /// 允许文件格式HashSet
        /// </summary>
        protected HashSet<string> hsAllow
        {
            // Built on first read and reused for this instance; ValidateExtension looks up the
            // lowercased extension here, so "Photo.PNG" passes as ".png".
            get
            {
                if (this._hsAllow != null)
                {
                    return this._hsAllow;
                }
                else
                {
                    this._hsAllow = new HashSet<string>() {
                                             ".png",
                                            ".jpg",
                                            ".jpeg"                        
                                        };
                    return this._hsAllow;
                }
            }
        }

        /// <summary>
        /// 禁止文件格式HashSet
        /// </summary>
        protected HashSet<string> hsForbidden
        {
            // Built on first read like hsAllow; ValidateFileFormat looks up the decimal values of
            // the first two content bytes, joined as text, in this set.
            get
            {
                if (this._hsForbidden != null)
                {
                    return this._hsForbidden;
                }
                else
                {
                    this._hsForbidden = new HashSet<string>() {
                                            "239187",
                                            "7790",
                                            "64101",
                                            "4742",
                                            "10056"
                                        };
                    return this._hsForbidden;
                }
            }
        }

        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            //返回对象
            JSONObject result = new JSONObject();

            try
            {
                var fileSaveArgs = KDObjectConverter.DeserializeObject<List<TempPictureDto>>(posData);

                // The batch must hold 1 to 9 entries; an empty list also gets this message and
                // nothing is saved.
                if (fileSaveArgs.Count < 1 || fileSaveArgs.Count > 9)
                {
                    result = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.InvalidParam, "单次图片上传数量不能大于9张");
                    return result;
                }

                result = SaveTempPicture(BOSContext, fileSaveArgs);
            }
            catch (Exception ex)
            {
                // Ids of entries saved before the exception are not part of this response, because
                // the whole result is replaced by the error.
                result = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// 上传临时文件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="listArg"></param>
        /// <returns></returns>
        private JSONObject SaveTempPicture(Context ctx, List<TempPictureDto> listArg)
        {
            List<TempPictureDto> fileIds = new List<TempPictureDto>();
            StringBuilder sbMsg = new StringBuilder();
            bool bError = false;
            bool bSuccess = false;

            // Checks run in this order and the first failure skips the entry: required fields,
            // base64 decode, extension, leading bytes, size. Decoding comes before the extension
            // check, so invalid base64 in any entry throws out of the loop rather than being
            // logged for that entry.
            for (int i = 0; i < listArg.Count; i++)
            {
                var arg = listArg[i];
                if (!ValidateRequire(arg, ref sbMsg))
                {
                    bError = true;
                    continue;
                }

                byte[] fileContent = ConvertToByteArray(arg.FileContent);

                if (!ValidateExtension(arg.FileFullName, ref sbMsg))
                {
                    bError = true;
                    continue;
                }

                if (!ValidateFileFormat(fileContent, arg.FileFullName, ref sbMsg))
                {
                    bError = true;
                    continue;
                }

                if (!ValidateFileSize(fileContent, arg.FileFullName, ref sbMsg))
                {
                    bError = true;
                    continue;
                }

                var upload = new TempPictureUploadService();
                var result = upload.SaveTempPicture(ctx, arg.FileFullName, fileContent);
                if (result.Success)
                {
                    var filedto = new TempPictureDto();
                    filedto.FileId = result.FileId;
                    // The position in the request lets the client map each returned FileId back to
                    // the picture it sent, even after earlier entries were skipped.
                    filedto.FileIndex = i;
                    fileIds.Add(filedto);
                    sbMsg.AppendLine(string.Format("临时图片{0}上传成功！", arg.FileFullName));
                    bSuccess = true;
                }
                else
                {
                    bError = true;
                    sbMsg.AppendLine(string.Format("临时图片{0}上传失败：{1}！", arg.FileFullName, result.Message));
                }
            }

            // Example: three pictures where the second is named "a.gif" give PartSuccess with two
            // ids at indexes 0 and 2 and a log of two success lines and one rejection. If all
            // three fail the reply is CommonError with an empty array.
            if (bSuccess && !bError)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.Success, fileIds, ResponseMessage.Success);
            }
            else if (bSuccess && bError)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.PartSuccess, fileIds, ResponseMessage.PartSuccess, sbMsg.ToString());
            }
            else
            {
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, sbMsg.ToString());
            }
        }

        /// <summary>
        /// 将 Base64 编码的字符串转换为字节数组
        /// </summary>
        /// <param name="base64">编码了的字符串</param>
        /// <returns></returns>
        private byte[] ConvertToByteArray(string base64)
        {
            // Trims and turns spaces back into '+', as Base64 text looks after URL form decoding;
            // Convert.FromBase64String throws FormatException on anything still invalid, and
            // Execute catches it.
            string fileString = base64.Trim().Replace(" ", "+");
            return Convert.FromBase64String(fileString);
        }

        /// <summary>
        /// 校验文件保存参数
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateRequire(TempPictureDto arg, ref StringBuilder sbMsg)
        {
            // FileFullName is checked first, so an entry missing both fields reports only the name
            // message.
            if (BaseFunc.IsEmptyOrNull(arg.FileFullName))
            {
                sbMsg.AppendLine("文件全名[FileFullName]是必录项，不允许为空！");
                return false;
            }

            if (BaseFunc.IsEmptyOrNull(arg.FileContent))
            {
                sbMsg.AppendLine("文件内容[FileContent]是必录项，不允许为空！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 校验文件扩展名是否允许上传
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateExtension(string fileFullName, ref StringBuilder sbMsg)
        {
            // Path.GetExtension gives "" for a name without an extension, such as "photo", which
            // gets its own message; "Photo.JPG" becomes ".jpg" and is accepted.
            string extension = System.IO.Path.GetExtension(fileFullName).ToLower().Trim();
            if (extension.Equals(""))
            {
                sbMsg.AppendLine(string.Format("附件[{0}]格式无效，不允许上传无效的文件！", fileFullName));
                return false;
            }

            if (this.hsAllow.Contains(extension))
            {
                return true;
            }

            sbMsg.AppendLine(string.Format("附件[{0}]格式无效，不允许上传[{1}]格式的文件！", fileFullName, extension));
            return false;
        }

        /// <summary>
        /// 校验文件格式是否合法
        /// </summary>
        /// <param name="attach"></param>
        /// <param name="fileFullName"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateFileFormat(byte[] attach, string fileFullName, ref StringBuilder sbMsg)
        {
            // Reads the first two bytes and joins their decimal forms without a separator, so
            // bytes 65 and 66 give "6566". Content shorter than two bytes makes ReadByte throw
            // EndOfStreamException, which Execute turns into a CommonError.
            string fileClass = string.Empty;
            using (System.IO.Stream fs = new System.IO.MemoryStream(attach))
            {
                using (System.IO.BinaryReader r = new System.IO.BinaryReader(fs))
                {
                    fileClass = r.ReadByte().ToString();
                    byte buffer = r.ReadByte();
                    fileClass += buffer.ToString();
                }
            }

            if (this.hsForbidden.Contains(fileClass))
            {
                sbMsg.AppendLine(string.Format("附件[{0}]格式非法，不允许上传！", fileFullName));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 校验文件大小是否合法
        /// </summary>
        /// <param name="attach"></param>
        /// <param name="fileFullName"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateFileSize(byte[] attach, string fileFullName, ref StringBuilder sbMsg)
        {
            // A MaxFileSize of zero or less turns the size limit off; with 10 the cap is ten
            // binary megabytes.
            if (MaxFileSize.CompareTo(0) <= 0)
            {
                return true;
            }

            // Bytes are divided by 1024 twice in floating point: 10,485,760 bytes is exactly 10.0
            // and passes, and one more byte fails.
            var fileMb = attach.Length / 1024.0 / 1024;
            if (fileMb.CompareTo(MaxFileSize) <= 0)
            {
                return true;
            }

            sbMsg.AppendLine(string.Format("附件[{0}]超过{1}M，不允许上传！", fileFullName, MaxFileSize));
            return false;
        }
    }
}
