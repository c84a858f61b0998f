/*
 * Receives exception-log rows from clients as a DataTable and validates the request and its
 * connection the same way as the upload endpoint. It then writes the rows directly through
 * ExchangeExceptionLog_Oper.BulkAddLog instead of queueing them. Once the connection check passes,
 * the connection ID is returned to the pool in a finally block, and every return is logged and
 * serialized by GetJsonResult.
 */
using System;
using System.Text;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Utils;
using IxbeNo.DE.Exchange.RequestPool;
using System.Data;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.Area.Base;

namespace IxbeNo.DE.Exchange.Area.DataUpLoad
{
    /// <summary>
    /// 数据交换日志上传服务Api
    /// </summary>
    public class UpLoadExchangeLogController : BaseController
    {
        /// <summary>
        /// 上传数据服务
        /// </summary>
        /// <param name="requestConId">请示的链接ID</param>
        /// <returns></returns>
        public string UpExchangeExceptionLog(string requestConId)
        {
            string postdata = base.GetRequestBody(Encoding.UTF8);
            StringBuilder logText = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}",requestConId, postdata));

           
             ResponseMessage response = new ResponseMessage();

            if (string.IsNullOrEmpty(postdata))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "没有请求内容";
                return GetJsonResult(response, logText);
            }

            RequestMessage<DataTable> requestMessage = null;
            // The same exact-substring removal of ,"data":null is applied, so a null table is left
            // absent rather than passed to the DataTable deserializer.
            string antiText = postdata.Replace(",\"data\":null", "");
            try
            {
               requestMessage = JSONHelper.DeserializeObject<RequestMessage<DataTable>>(antiText);
            }
            catch
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求数据反序列号错误";
                return GetJsonResult(response, logText);
            }
            if (string.IsNullOrEmpty(requestConId) || string.IsNullOrEmpty(requestMessage.UserKey) || string.IsNullOrEmpty(requestMessage.requestType) || ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求参数错误";
                if ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType)
                {
                    response.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(response, logText);
            }

            // The connection ID is returned to the pool only after this check passes; the earlier
            // rejections return without touching the pool.
            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref response.ReturnCode, ref response.Message))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "上传连接验证失败";
                return GetJsonResult(response, logText);   
            }

       
            try
            {
                //1.传输数据
                
                response.ReturnCode = ExchangeExceptionLog_Oper.BulkAddLog(requestMessage.CloudDBId, requestMessage.Data);
                // Only Exchange_RightLess gets its own message; other codes keep whatever
                // CheckRequestConnect wrote into Message through ref.
                if (response.ReturnCode == ExchangeReturnCode.Exchange_RightLess)
                {
                     response.Message = "服务已经关闭异常日志上传";
                }
            }
            catch(Exception ex){
                LogHelper.WriteErrorLog("UpLoadExchangeLogController", ex.ToString());
                response.ReturnCode = ExchangeReturnCode.Exchange_Error;
                response.Message = "服务器内部异常";
                   
            }
            finally
            {
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }


            return GetJsonResult(response, logText);
        }

      
   
        /// <summary>
        /// This is the same logging and serialization as the upload controller, but it logs under
        /// the "UpLoadV2" category.
        /// </summary>
        private string GetJsonResult(ResponseMessage response, StringBuilder sb)
        {
            sb.AppendFormat("{0},{1}",response.ReturnCode,response.Message);
             LogHelper.WriteInfoLog("UpLoadV2",sb.ToString());
            return JSONHelper.Serialize(response);
        }
    }

}
