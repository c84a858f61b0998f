/*
 * Saves an uploaded picture's bytes into a temp folder under the application base directory, under
 * a fresh unique name, and reports the outcome in a FileUploadResult. TempPictureUploadCommon
 * supplies the folder, creating it on demand; TempPictureUploadService checks the extension
 * against an allow list, writes the bytes, and returns the generated id with the caller's original
 * name. Exceptions are caught and turned into a failed result instead of being thrown.
 */
using Kingdee.BOS;
using Kingdee.BOS.FileServer.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace IxbeNo.DE.App.Mobile.Core.TempPicture
{
    /// <summary>
    /// 临时文件保存目录
    /// </summary>
    public class TempPictureUploadCommon
    {
        /// <summary>
        /// Computed once when the class is first used, so every save goes to the same folder.
        /// </summary>
        private static string UploadPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileUpLoadServices", "UploadFiles", "CYMobileOrder", "TempPicture");

        public static string GetUploadPath()
        {
            if (!Directory.Exists(UploadPath))
            {
                Directory.CreateDirectory(UploadPath);
            }
            return UploadPath;
        }
    }
    /// <summary>
    /// 临时文件上传服务
    /// </summary>
    public class TempPictureUploadService
    {
        /// <summary>
        /// Case-insensitive, so ".JPG" also matches.
        /// </summary>
        private static readonly HashSet<string> AllowedPictureExts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic"
        };

        /// <summary>
        /// 保存临时文件，返回临时文件Id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fileName"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public FileUploadResult SaveTempPicture(Context ctx, string fileName, byte[] buffer)
        {
            FileUploadResult result = new FileUploadResult();
            try
            {
                string uploadPath = TempPictureUploadCommon.GetUploadPath();

                // Only the last dot segment counts, e.g. "a.b.PNG" gives ".png"; a null name makes
                // Trim throw, which the catch reports as a failure.
                string upFileExt = Path.GetExtension(fileName).Trim().ToLower();
                if (!AllowedPictureExts.Contains(upFileExt))
                {
                    result.Success = false;
                    result.Message = "不支持的文件类型";
                    return result;
                }
                // The returned id has no extension, while the file on disk is id plus extension,
                // e.g. "t_<guid>.png".
                string fileId = string.Format("t_{0}", Guid.NewGuid().ToString()); //重命名文件
                string fullName = string.Format("{0}{1}", fileId, upFileExt); //替换文件名
                string fullPath = Path.Combine(uploadPath, fullName); //全路径名称
                using (MemoryStream ms = new MemoryStream(buffer))
                {
                    using (FileStream fileStream = new FileStream(fullPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        ms.CopyTo(fileStream);
                    }
                }
                
                result.FileId = fileId;
                result.FileName = fileName;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                // Both the exception message and its stack trace go back to the caller.
                result.Message = string.Format("{0},{1}", ex.Message, ex.StackTrace);
            }

            return result;
        }
    }
}
