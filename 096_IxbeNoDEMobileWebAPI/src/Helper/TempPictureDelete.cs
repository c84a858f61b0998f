/*
 * Deletes temporary pictures listed in posData, a JSON list of TempPictureDto of which only FileId
 * is read. Execute deserializes the list and calls DeleteTempPicture. That method sends each entry
 * with a FileId to a new TempPictureDeleteService and skips entries without one. An exception from
 * deserializing or from any delete call is caught in Execute and returned as CommonError with the
 * message and stack trace.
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
    /// 删除临时文件
    /// </summary>
    public class TempPictureDelete : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            //返回对象
            JSONObject result = new JSONObject();

            try
            {
                var fileSaveArgs = KDObjectConverter.DeserializeObject<List<TempPictureDto>>(posData);
                result = DeleteTempPicture(BOSContext, fileSaveArgs);
            }
            catch (Exception ex)
            {
                // Entries before the failing one have already been passed to the delete service
                // when this response is built.
                result = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// 删除临时文件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="listArg"></param>
        /// <returns></returns>
        private JSONObject DeleteTempPicture(Context ctx, List<TempPictureDto> listArg)
        {
            StringBuilder sbMsg = new StringBuilder();
            bool bCanDelete = true;

            // Once the loop finishes the reply is Success with an empty array, however many
            // entries were skipped; an empty list deletes nothing and also returns Success.
            for (int i = 0; i < listArg.Count; i++)
            {
                var arg = listArg[i];
                bCanDelete = ValidateRequire(arg, ref sbMsg);
                if (bCanDelete)
                {
                    var delete = new TempPictureDeleteService();
                    delete.DeleteTempPicture(ctx, arg.FileId);
                }
            }

            return BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.Success);
        }

        /// <summary>
        /// 校验文件删除参数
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
