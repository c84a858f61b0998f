/*
 * Deletes the stored temporary picture files for a picture id from the upload folder. The id is
 * checked first so that it can only name files directly in that folder. Any error is logged and
 * reported as false.
 */
using Kingdee.BOS;
using Kingdee.BOS.FileServer.Core;
using Kingdee.BOS.Log;
using System;
using System.IO;

namespace IxbeNo.DE.App.Mobile.Core.TempPicture
{
    /// <summary>
    /// 临时图片删除
    /// </summary>
    public class TempPictureDeleteService
    {
        /// <summary>
        /// 删除临时图片
        /// </summary>
        /// <param name="ctx">BOS上下文</param>
        /// <param name="fileId">图片Id</param>
        /// <returns>是否删除成功</returns>
        public bool DeleteTempPicture(Context ctx, string fileId)
        {
            // An invalid id returns false without touching the file system.
            if (!IsValidFileId(fileId))
            {
                return false;
            }
            try
            {
                var uploadPath = TempPictureUploadCommon.GetUploadPath();
                // The pattern matches the id with any extension, and every match is deleted. When
                // nothing matches, the method still returns true.
                var fileNames = Directory.GetFiles(uploadPath, string.Format("{0}.*", fileId));
                foreach (var fileName in fileNames)
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception e)
            {
                // Any failure while listing or deleting is logged with the id, and the method
                // returns false. Files deleted before the failure stay deleted.
                Logger.Error("JALMEREN.TempPictureUploadService.DeleteTempPicture",
                    string.Format("门店移动订货临时图片删除异常，图片Id【{0}】", fileId), e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 图片Id只能是单个文件名，不含通配符和路径
        /// </summary>
        private static bool IsValidFileId(string fileId)
        {
            // Rejects empty ids, invalid file name characters, wildcards and path separators, and
            // ids made only of dots. For example, "a.b" passes, while "..", "*" and "x/y" fail.
            return !string.IsNullOrEmpty(fileId)
                && fileId.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileId.IndexOfAny(new[] { '*', '?', '/', '\\' }) < 0
                && fileId.Trim('.').Length > 0;
        }
    }
}
