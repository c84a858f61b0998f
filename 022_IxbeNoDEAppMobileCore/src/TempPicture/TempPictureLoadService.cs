/*
 * Reads the first stored temporary picture that matches a picture id and returns it as base64 with
 * its extension. An invalid id, no matching file or any error gives a result with Success false
 * and a message. The id check is the same as in the delete service, so only files directly in the
 * upload folder can be read.
 */
using Kingdee.BOS;
using Kingdee.BOS.FileServer.Core;
using Kingdee.BOS.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxbeNo.DE.App.Mobile.Core.TempPicture
{
    /// <summary>
    /// 临时图片加载
    /// </summary>
    public class TempPictureLoadService
    {
        /// <summary>
        /// 加载临时图片
        /// </summary>
        /// <param name="ctx">BOS上下文</param>
        /// <param name="fileId">图片Id</param>
        /// <returns>图片加载结果</returns>
        public FileLoadResult LoadTempPicture(Context ctx, string fileId)
        {
            var result = new FileLoadResult();
            // Success stays false unless a file is found and read, so every other path returns a
            // failure result.
            result.Success = false;
            if (!IsValidFileId(fileId))
            {
                result.Message = string.Format("未获取到图片Id[{0}]对应的图片数据", fileId);
                return result;
            }
            try
            {
                var uploadPath = TempPictureUploadCommon.GetUploadPath();
                // Matches the id with any extension. When several files match, only the first one
                // in the returned array is read.
                var fileNames = Directory.GetFiles(uploadPath, string.Format("{0}.*", fileId));
                if (fileNames.Length > 0)
                {
                    var bytes = new List<byte>();
                    // FileShare.Delete lets the file be deleted while it is being read here.
                    using (FileStream reader = new FileStream(fileNames[0], FileMode.Open, FileAccess.Read, FileShare.Delete))
                    {
                        int b = -1;
                        // Reads byte by byte until ReadByte returns -1 at the end of the file.
                        while((b = reader.ReadByte()) >= 0)
                        {
                            bytes.Add((byte)b);
                        }
                    }
                    result.Success = true;
                    // The whole file is encoded as one base64 string.
                    result.FileContent = Convert.ToBase64String(bytes.ToArray(), 0, bytes.Count);
                    result.FileExtension = Path.GetExtension(fileNames[0]);
                }
                else
                {
                    result.Message = string.Format("未获取到图片Id[{0}]对应的图片数据", fileId);
                }
            }
            catch (Exception e)
            {
                // Errors are logged with the id, and a failure message is set on the result.
                Logger.Error("JALMEREN.TempPictureUploadService.DeleteTempPicture",
                    string.Format("门店移动订货临时图片获取异常，图片Id[{0}]", fileId), e);
                result.Message = string.Format("获取到图片数据异常，图片Id[{0}]", fileId);
            }
            return result;
        }

        /// <summary>
        /// 图片Id只能是单个文件名，不含通配符和路径
        /// </summary>
        private static bool IsValidFileId(string fileId)
        {
            return !string.IsNullOrEmpty(fileId)
                && fileId.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileId.IndexOfAny(new[] { '*', '?', '/', '\\' }) < 0
                && fileId.Trim('.').Length > 0;
        }
    }

    /// <summary>
    /// 文件获取结果
    /// </summary>
    public class FileLoadResult : FileServiceResult
    {
        /// <summary>
        /// 文件base64内容
        /// </summary>
        public string FileContent { get; set; }

        /// <summary>
        /// 文件拓展名
        /// </summary>
        public string FileExtension { get; set; }
    }
}
