/*
 * Three mobile API handlers delete, list and upload bill attachments through a
 * MobileAttachmentService. Each Execute follows the same path. It rejects a blank posData with
 * InvalidParam and deserializes posData into the handler's own nested RequestPosData. It then
 * turns the MobileAppType string into the enum with Convert.ToInt32, lets MobileAttachmentFactory
 * pick the service, and maps the service outcome into a BaseFunc.GetCommonResponse reply. The
 * formId argument and the HttpContext are not used; the bill identity comes from posData instead.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.DynamicForm;
using System.Collections.Generic;
using System.Web;
using IxbeNo.DE.Mobile.Web.API.MobileApiFactory;
using IxbeNo.DE.App.Mobile.Core.MobileAttachment;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.DE.Mobile.Common.BusinessEntity;


namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 附件删除
    /// </summary>
    class AttachmentDelete : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            //参数校验
            if (string.IsNullOrWhiteSpace(posData))
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format(("参数posData不允许为空")));
            }

            //解析posData数据
            var request = new RequestPosData();
            // The try covers only deserialization, so malformed JSON comes back as a CommonError
            // reply with the exception message appended. A non-numeric MobileAppType still throws
            // FormatException from Convert.ToInt32, because that call sits outside the try.
            try
            {
                request = KDObjectConverter.DeserializeObject<RequestPosData>(posData);
            }
            catch (Exception ex)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError, string.Format("{0}:{1}", ("反序列化posData出错"), ex.Message));
            }

            // 把移动端附件删除服务调用成WebApi调用
            MobileAttachmentService MobileSvc = MobileAttachmentFactory.Create((MobileAppType)Convert.ToInt32(request.MobileAppType));
            // Delete receives the whole FileList in one call, so success or failure is reported
            // for the batch, not per file.
            var Result = MobileSvc.Delete(BOSContext,request.FileList);
            if (Result.IsSuccess)
            {

                return BaseFunc.GetCommonResponse(ResponseCode.Success, null, ResponseMessage.Success, "");
            }
            else
            {
                // Validation errors are merged first. Then every OperateResult message is appended
                // with no separator, so messages "A" and "B" reach the client as "AB".
                Result.MergeValidateErrors();
                StringBuilder errMsg = new StringBuilder();

                foreach (var item in Result.OperateResult)
                {
                    errMsg.Append(item.Message);
                }

                // The interaction prompt's SimpleMessage is used only when no operation message
                // was collected. If both are absent, the client gets CommonError with an empty
                // message.
                if (errMsg.Length <= 0 && Result.InteractionContext != null)
                {
                    errMsg.Append(Result.InteractionContext.SimpleMessage);
                }
                // Here the error text goes in the message slot, whereas the parse-failure reply
                // keeps ResponseMessage.CommonError there and puts its text in the detail slot.
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, errMsg.ToString(), "");

            }
        }

        /// <summary>
        /// Deletion request shape. Each handler declares its own RequestPosData, so the expected
        /// JSON fields differ per endpoint.
        /// </summary>
        class RequestPosData
        {

            /// <summary>
            /// 移动端类型
            /// </summary>
            public string MobileAppType { get; set; }
            /// <summary>
            /// 云之家文件标识列表
            /// </summary>
            public List<string> FileList { get; set; }
        }

    }


    /// <summary>
    /// 附件查询
    /// </summary>
    class AttachmentQuery : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            //参数校验
            if (string.IsNullOrWhiteSpace(posData))
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format(("参数posData不允许为空")));
            }

            //解析posData数据
            var request = new RequestPosData();
            try
            {
                request = KDObjectConverter.DeserializeObject<RequestPosData>(posData);
            }
            catch (Exception ex)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError, string.Format("{0}:{1}", ("反序列化posData出错"), ex.Message));
            }

            // 把移动端附件查询服务调用成WebApi调用
            MobileAttachmentService MobileSvc = MobileAttachmentFactory.Create((MobileAppType)Convert.ToInt32(request.MobileAppType));
            // The attachment ids for one bill are looked up by the FormId and BillId taken from
            // posData, both passed as strings.
            var AttachFileId = MobileSvc.GetAttachFileId(BOSContext, request.FormId, request.BillId);
            // A null or empty result is not treated as an error. It still returns Success, but
            // with an empty JSONArray and the DataNotFound message, so clients can read data as an
            // array in both cases.
            if (AttachFileId !=null && AttachFileId.Count>0)
            {

                return BaseFunc.GetCommonResponse(ResponseCode.Success, AttachFileId, ResponseMessage.Success, "");
            }
            else
            {
                return BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.DataNotFound, "");

            }
        }
        /// <summary>
        /// Query request shape: the bill whose attachments are listed.
        /// </summary>
        class RequestPosData
        {
            /// <summary>
            /// 移动端类型
            /// </summary>
            public string MobileAppType { get;set; }
            /// <summary>
            /// 表申报类型
            /// </summary>
            public string FormId { get; set; }
            /// <summary>
            /// 表申报内码
            /// </summary>
            public string BillId { get; set; }

        }



    }

    /// <summary>
    /// 附件上传
    /// </summary>
    class AttachmentUpload : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            //参数校验
            if (string.IsNullOrWhiteSpace(posData)) {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format(("参数posData不允许为空")));
            }

            //解析posData数据
            var request = new RequestPosData();
            try
            {
                request = KDObjectConverter.DeserializeObject<RequestPosData>(posData);
            }
            catch(Exception ex) {
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError, string.Format("{0}:{1}", ("反序列化posData出错"), ex.Message));
            }

            //前端参数赋值
            var Info = new AttachmentInfo();
            // Only the bill identity from posData goes into AttachmentInfo; the AppId and media
            // ids are passed to Upload as separate arguments.
            Info.FormId = request.FormId;
            Info.BillId = request.BillId;
            Info.BillNO = request.BillNO;
            // 把移动端附件上传服务调用成WebApi调用
            MobileAttachmentService MobileSvc = MobileAttachmentFactory.Create((MobileAppType)Convert.ToInt32(request.MobileAppType));
            // message starts empty and Upload may fill it through ref. It is returned as the
            // detail only on failure; on success it is discarded.
            string message = string.Empty;
            bool IsSucess = MobileSvc.Upload(BOSContext, request.AppId, request.MediaIdList, Info, ref message);
            if (IsSucess == true)
            {
               
                return BaseFunc.GetCommonResponse(ResponseCode.Success, null, ResponseMessage.Success, "");
            }
            else
            {

                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError, message);
            }
        }


        /// <summary>
        /// Upload request shape. AppId and MediaIdList name the files to upload, and BillId, BillNO
        /// and FormId name the bill they attach to.
        /// </summary>
        class RequestPosData
        {

            /// <summary>
            /// 移动端类型
            /// </summary>
            public string MobileAppType { get; set; }
            /// <summary>
            /// 移动端平台Id
            /// </summary>
            public string AppId { get; set; }
            /// <summary>
            /// 媒体文件Id列表
            /// </summary>
            public List<string> MediaIdList { get; set; }
            /// <summary>
            /// 单据Id
            /// </summary>
            public string BillId { get; set; }
            /// <summary>
            /// 单据编号
            /// </summary>
            public string BillNO { get; set; }
            /// <summary>
            /// 类型
            /// </summary>
            public string FormId { get; set; }

        }
    }
}
