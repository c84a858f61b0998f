/*
 * Loads temporary pictures by id. Execute deserializes posData into TempPictureDto entries and
 * LoadTempPicture checks each FileId. It asks a new TempPictureLoadService for each picture and
 * collects the successful ones, with content and extension, into the response list. A failed entry
 * does not stop the loop: it sets an error flag and adds a line to the message log, and the
 * success and error flags choose the response code. Exceptions are caught in Execute and returned
 * as CommonError with the message and stack trace.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.App.Mobile.Core.TempPicture;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 文件服务-加载
    /// </summary>
    public class TempPictureLoad : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            //返回对象
            JSONObject result = new JSONObject();

            try
            {
                var fileLoadArgs = KDObjectConverter.DeserializeObject<List<TempPictureDto>>(posData);
                result = LoadTempPicture(BOSContext, fileLoadArgs);
            }
            catch (Exception ex)
            {
                result = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// 加载临时文件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="listArg"></param>
        /// <returns></returns>
        private JSONObject LoadTempPicture(Context ctx, List<TempPictureDto> listArg)
        {
            List<TempPictureDto> fileIds = new List<TempPictureDto>();
            StringBuilder sbMsg = new StringBuilder();
            bool bError = false;
            bool bSuccess = false;

            // FileIndex records the entry's position in the request, so the client can match
            // results when failures leave gaps; with ids A, blank, C the results carry indexes 0
            // and 2.
            for (int i = 0; i < listArg.Count; i++)
            {
                var arg = listArg[i];
                if (!ValidateRequire(arg, ref sbMsg))
                {
                    bError = true;
                    continue;
                }

                var upload = new TempPictureLoadService();
                var result = upload.LoadTempPicture(ctx, arg.FileId);
                if (result.Success)
                {
                    var filedto = new TempPictureDto();
                    filedto.FileId = arg.FileId;
                    filedto.FileIndex = i;
                    filedto.FileContent = result.FileContent;
                    filedto.FileExtension = result.FileExtension;
                    filedto.Success = true;
                    fileIds.Add(filedto);
                    sbMsg.AppendLine(string.Format("临时图片Id{0}加载成功！", arg.FileId));
                    bSuccess = true;
                }
                else
                {
                    sbMsg.AppendLine(string.Format("临时图片Id{0}加载失败：{1}！", arg.FileId, result.Message));
                    bError = true;
                }
            }

            // Success requires at least one load and no failure. PartSuccess returns the loaded
            // items with the full log, success lines included. Anything else is CommonError with
            // null data, and an empty request list sets neither flag, so it ends there with an
            // empty message.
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
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError, sbMsg.ToString());
            }
        }

        /// <summary>
        /// 校验文件加载参数
        /// </summary>
        /// <param name="tempPictureDto"></param>
        /// <param name="sbMsg"></param>
        /// <returns></returns>
        private bool ValidateRequire(TempPictureDto tempPictureDto, ref StringBuilder sbMsg)
        {
            if (BaseFunc.IsEmptyOrNull(tempPictureDto.FileId))
            {
                sbMsg.AppendLine("文件Id[FileId]是必录项，不允许为空！");
                return false;
            }

            return true;
        }
    }
}
