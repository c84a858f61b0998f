/*
 * Serves five HTTP endpoints that each read a UTF-8 JSON body and deserialize it into a request
 * envelope. Each then checks the connection ID, user key and request type, plus CloudDBId when
 * GlobalParam.DBConnetionType is set, and verifies the connection through RequestConnectFactory
 * before doing any work. UpLoadInfo does not store data itself: after a count check it puts the
 * body on a per-database message queue, and it refuses the upload when that queue's backlog is
 * full. The other four pass the request to business classes that change the business day, query
 * bill data or check encryption-card logs. Once the connection check passes, every method hands
 * the connection ID back to ConPool, and every return goes through GetJsonResult, which logs the
 * request with its outcome and serializes the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Utils;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.RequestPool;
using IxbeNo.DE.Exchange.Area.Base;

namespace IxbeNo.DE.Exchange.Area.DataUpLoad
{
    /// <summary>
    /// 数据上传服务Api
    /// </summary>
    public class UpLoadController : BaseController
    {
        /// <summary>
        /// 上传数据服务
        /// </summary>
        /// <param name="requestConId">请示的链接ID</param>
        /// <returns></returns>
        public string UpLoadInfo(string requestConId)
        {
            string postdata = base.GetRequestBody(Encoding.UTF8);
            // The log text keeps the raw body, not the stripped text used below, so logs show
            // exactly what the client sent.
            StringBuilder logText = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}",requestConId, postdata));

           
             ResponseMessage response = new ResponseMessage();

            // An empty body is rejected before any parsing, and the connection ID is not checked
            // or returned to the pool on this path.
            if (string.IsNullOrEmpty(postdata))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "没有请求内容";
                return GetJsonResult(response, logText);
            }

            RequestMessage<List<ExchangeData>> requestMessage = null;
            // Only the exact substring ,"data":null (no spaces) is removed, so
            // {"userKey":"1","data":null} becomes {"userKey":"1"} and Data is simply absent; this
            // stripped text is also what gets queued below.
            string antiText = postdata.Replace(",\"data\":null", "");  
            try
            {
               requestMessage = JSONHelper.DeserializeObject<RequestMessage<List<ExchangeData>>>(antiText);
            }
            catch
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求数据反序列号错误";
                return GetJsonResult(response, logText);
            }
            // The checks short-circuit left to right, so requestConId is tested first. CloudDBId
            // is required only when GlobalParam.DBConnetionType is true; in that case the message
            // is replaced with the more specific configuration hint.
            if (string.IsNullOrEmpty(requestConId) || string.IsNullOrEmpty(requestMessage.UserKey) || string.IsNullOrEmpty(requestMessage.requestType) || ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType ))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求参数错误";
                if ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType)
                {
                    response.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(response, logText);
            }

            // CheckRequestConnect fills ReturnCode and Message through its ref parameters, but on
            // failure both are overwritten with a fixed parameter error.
            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref response.ReturnCode, ref response.Message))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "上传连接验证失败";
                return GetJsonResult(response, logText);   
            }


            // The item count passed in is 0 when Data is null. DataValidate reports its failure
            // code and message through the ref fields, and this early return sits outside the
            // try/finally, so the connection ID has to be pushed back explicitly here.
            if (!DataValidate_Oper.DataValidate(requestMessage.UserKey, requestMessage.Data==null?0:requestMessage.Data.Count,
                                                ref response.ReturnCode, ref response.Message))
            {  
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
                return GetJsonResult(response, logText);
            }

            
            DBCmdPool dbcmd = null;
            try
            {
                //1.传输数据
                
               dbcmd = DBCmdPoolFactory.GetDBCmdPool(requestMessage.CloudDBId);
               // The queue name is built as DBId_DBNumber_suffix. For example, DBId "A1" with
               // DBNumber 3 gives "A1_3_" followed by MQConstant.Exchange_Suffix.
               string exchangeQueue = string.Format("{0}_{1}_{2}", dbcmd.DBId, dbcmd.DBNumber, MQConstant.Exchange_Suffix);
               //未处理的队列中的数量
               if (GlobalParam.MaxMQWaitProcessNumber > 0 && MQ_Oper.GetExchangeWaitProcessCount(exchangeQueue) < GlobalParam.MaxMQWaitProcessNumber)
               {
                   // The queued message is the literal prefix "UpLoadInfo|" followed by the
                   // stripped JSON. Only Exchange_Error sets a message; any other code leaves
                   // Message as CheckRequestConnect or DataValidate left it through ref.
                   response.ReturnCode = MQ_Oper.Send(exchangeQueue, "UpLoadInfo|" + antiText);
                   if (response.ReturnCode == ExchangeReturnCode.Exchange_Error)
                   {
                       response.Message = "消息队列失败";
                   }
               }
               else
               {
                   response.ReturnCode = ExchangeReturnCode.Exchange_Task_NotDeal;
                   response.Message = string.Format("服务繁忙中,消息队列等待容量已经达到最大值{0},请稍后再上传", GlobalParam.MaxMQWaitProcessNumber);
               }

            }
            catch(Exception ex){
                // The full exception is written only to the error log; the client gets a fixed
                // code and message.
                LogHelper.WriteErrorLog("UpLoadController", ex.ToString());
                response.ReturnCode = ExchangeReturnCode.Exchange_Error;
                response.Message = "服务器内部异常";
                   
            }
            finally
            {
                // The connection ID goes back to the pool on every path after validation passes,
                // including the busy and error paths.
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }


            return GetJsonResult(response, logText);
        }


        /// <summary>
        /// Post行为 如：修改营业日
        /// </summary>
        /// <param name="requestConId">请示的链接ID</param>
        /// <returns></returns>
        public string PostAction(string requestConId)
        {
            string postdata = base.GetRequestBody(Encoding.UTF8);
            StringBuilder logText = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}", requestConId, postdata));
           

            ResponseMessage response = new ResponseMessage();
         
            if (string.IsNullOrEmpty(postdata))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "没有请求内容";
                return GetJsonResult(response, logText);
            }

            PostRequest requestMessage = null;

            // PostAction deserializes the raw body without the null-data stripping or the catch
            // that UpLoadInfo uses.
            requestMessage = JSONHelper.DeserializeObject<PostRequest>(postdata);

            if (string.IsNullOrEmpty(requestConId) || string.IsNullOrEmpty(requestMessage.UserKey)
                || string.IsNullOrEmpty(requestMessage.requestType) || ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求参数错误";
                if ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType)
                {
                    response.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(response, logText);
            }

            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref response.ReturnCode, ref response.Message))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "Post连接验证失败";
                return GetJsonResult(response, logText);
            }

            try
            {
                // Matching is case-insensitive through ToUpper. POS_BILL_UP and unknown types
                // change nothing, so the response keeps its initial code and whatever
                // CheckRequestConnect wrote through ref.
                switch (requestMessage.requestType.ToUpper())
                {
                    case "POS_BILL_UP":
                        break;
                    case "POS_SYSSET_UP":
                        // UserKey must parse as an integer and Data as a date. If either
                        // conversion throws, the exception leaves the method after the finally
                        // block has pushed the connection ID back.
                        response.ReturnCode = BLL.Pos_ShopdayTableCard_Oper.UpdateShopDay(
                            requestMessage.CloudDBId, Convert.ToInt32(requestMessage.UserKey),
                            Convert.ToDateTime(requestMessage.Data));
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }
            
            return GetJsonResult(response, logText);
        }


        /// <summary>
        /// pos营业数据查询
        /// </summary>
        /// <param name="requestConId">请示的链接ID</param>
        /// <returns></returns>
        public string GetEndDayPosData(string requestConId)
        { 
            string postdata = base.GetRequestBody(Encoding.UTF8);
            StringBuilder logText = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}", requestConId, postdata));
            ResponseMessage response = new ResponseMessage();
         
            if (string.IsNullOrEmpty(postdata))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "没有请求内容";
                return GetJsonResult(response, logText);
            }

            RequestMessage<List<PosData>> requestMessage = null;

            requestMessage = JSONHelper.DeserializeObject<RequestMessage<List<PosData>>>(postdata);

            if (string.IsNullOrEmpty(requestConId) || string.IsNullOrEmpty(requestMessage.UserKey)
                || string.IsNullOrEmpty(requestMessage.requestType) || ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求参数错误";
                if ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType)
                {
                    response.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(response, logText);
            }

            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref response.ReturnCode, ref response.Message))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "Post连接验证失败";
                return GetJsonResult(response, logText);
            }

            try
            {
                // The BLL fills this response (its data, or the message for bad input), and the
                // returned code is then written onto it.
                response.ReturnCode = BLL.Pos_ShopdayTableCard_Oper.GetEndDayPosData(
                            requestMessage.CloudDBId, requestMessage.Data, ref response);
            }
            finally
            {
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }

            return GetJsonResult(response, logText);
        }



        /// <summary>
        /// 检查加密卡是否安全
        /// </summary>
        /// <param name="requestConId">请示的链接ID</param>
        /// <returns></returns>
        public string EncryptSafeCheck(string requestConId)
        { 
            string postdata = base.GetRequestBody(Encoding.UTF8);
            StringBuilder logText = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}", requestConId, postdata));
          
             ResponseMessage response = new ResponseMessage();
         
            if (string.IsNullOrEmpty(postdata))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "没有请求内容";
                return GetJsonResult(response, logText);
            }

            RequestMessage<List<EncryptLog>> requestMessage = null;

            requestMessage = JSONHelper.DeserializeObject<RequestMessage<List<EncryptLog>>>(postdata);

            if (string.IsNullOrEmpty(requestConId) || string.IsNullOrEmpty(requestMessage.UserKey)
                || string.IsNullOrEmpty(requestMessage.requestType) || ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求参数错误";
                if ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType)
                {
                    response.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(response, logText);
            }

            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref response.ReturnCode, ref response.Message))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "Post连接验证失败";
                return GetJsonResult(response, logText);
            }

            try
            {
                // The business call returns a whole new ResponseMessage, so anything
                // CheckRequestConnect wrote into the old one is discarded. UserKey is parsed as an
                // integer here.
                response = BLL.EncryptLog_Oper.EncryptSafeCheck(
                            requestMessage.CloudDBId, requestMessage.Data, requestMessage.postTime, Convert.ToInt32(requestMessage.UserKey));
            }
            finally
            {
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }

            return GetJsonResult(response, logText);
        }


        /// <summary>
        /// 获取删除账单
        /// </summary>
        /// <param name="requestConId">请示的链接ID</param>
        /// <returns></returns>
        public string GetDeletePosData(string requestConId)
        { 
            string postdata = base.GetRequestBody(Encoding.UTF8);
            StringBuilder logText = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}", requestConId, postdata));
           

            ResponseMessage response = new ResponseMessage();
           
            if (string.IsNullOrEmpty(postdata))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "没有请求内容";
                return GetJsonResult(response, logText);
            }

            RequestMessage<List<PosData>> requestMessage = null;

            requestMessage = JSONHelper.DeserializeObject<RequestMessage<List<PosData>>>(postdata);

            if (string.IsNullOrEmpty(requestConId) || string.IsNullOrEmpty(requestMessage.UserKey)
                || string.IsNullOrEmpty(requestMessage.requestType) || ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求参数错误";
                if ((string.IsNullOrEmpty(requestMessage.CloudDBId)) && GlobalParam.DBConnetionType)
                {
                    response.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(response, logText);
            }

            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref response.ReturnCode, ref response.Message))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "Post连接验证失败";
                return GetJsonResult(response, logText);
            }

            try
            {
                // Same as GetEndDayPosData: the BLL fills this response, which is what gets
                // serialized.
                response.ReturnCode = BLL.Pos_ShopdayTableCard_Oper.GetDeletePosData(
                            requestMessage.CloudDBId, requestMessage.Data, ref response);
            }
            finally
            {
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }

            return GetJsonResult(response, logText);
        }
      
   
        /// <summary>
        /// The code and message are appended straight after the request JSON with only a comma
        /// between them, written as one info line under the "UpLoad" category. The serialized
        /// response is what the endpoint returns.
        /// </summary>
        private string GetJsonResult(ResponseMessage response, StringBuilder sb)
        {
            sb.AppendFormat("{0},{1}",response.ReturnCode,response.Message);
             LogHelper.WriteInfoLog("UpLoad",sb.ToString());
            return JSONHelper.Serialize(response);
        }
    }

}
