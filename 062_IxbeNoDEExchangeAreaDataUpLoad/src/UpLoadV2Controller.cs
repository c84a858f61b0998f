/*
 * Takes upload requests, checks them and hands the JSON to a per-database message queue instead of
 * processing it inline; a third action answers retransmission queries directly. Each action reads
 * the body, deserializes it, checks required fields and verifies the connection id through
 * RequestConnectFactory before queueing or fetching anything. Once that connection check passes,
 * the id is pushed back into ConPool on every later exit, either explicitly or in a finally block.
 * Every response, success or failure, goes out through GetJsonResult, which adds the outcome to
 * the request's log line and serializes the ResponseMessage.
 */
using IxbeNo.DE.Exchange.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxbeNo.DE.Exchange.RequestPool;
using IxbeNo.DE.Utils;
using IxbeNo.DE.Exchange.DBAdapter;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.Area.DataUpLoad.BLL;

namespace IxbeNo.DE.Exchange.Area.DataUpLoad
{
    /// <summary>
    /// Declares no fields. The state each action relies on is reached through
    /// RequestConnectFactory, DBCmdPoolFactory, MQ_Oper and GlobalParam.
    /// </summary>
    public class UpLoadV2Controller : IxbeNo.DE.Exchange.Area.Base.BaseController
    {
        /// <summary>
        /// 上传单据数据
        /// </summary>
        /// <returns></returns>
        public string UpBillData(string requestConId)
        {
            // The body is read once as UTF-8. The same text is logged, and an edited form of it is
            // what gets queued.
            string requestJson = GetRequestBody(Encoding.UTF8);
            //增加日志记录功能
            StringBuilder sbLog = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}", requestConId, requestJson));
            ResponseMessage responseMessage = new ResponseMessage();
            // This exit comes before the connection check, so ConPool is not touched.
            if (string.IsNullOrEmpty(requestJson))
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "没有请求内容";
                return GetJsonResult(responseMessage, sbLog);
            }

            RequestMessage<List<PosBillData>> requestMessage = null;

            // Removes the exact text ,"data":null so a null data member is dropped;
            // {"UserKey":"7","data":null} becomes {"UserKey":"7"}. Only that exact spacing
            // matches. The edited text, not the raw body, is both deserialized and sent to the
            // queue.
            string messageData = requestJson.Replace(",\"data\":null", "");

            try
            {
                // Any deserialization exception is turned into a parameter error, and the
                // exception itself is not logged.
                requestMessage = JSONHelper.DeserializeObject<RequestMessage<List<PosBillData>>>(messageData);

            }
            catch
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "请求数据反序列号错误";
                return GetJsonResult(responseMessage, sbLog);
            }
            // CloudDBId is required only when GlobalParam.DBConnetionType is true; otherwise an
            // empty id passes this check.
            if (string.IsNullOrEmpty(requestConId)
                || string.IsNullOrEmpty(requestMessage.UserKey)
                || string.IsNullOrEmpty(requestMessage.requestType)
                || (string.IsNullOrEmpty(requestMessage.CloudDBId) && GlobalParam.DBConnetionType))
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "请求参数错误";

                // The same condition is tested again so the configuration hint replaces the
                // generic text. If UserKey and CloudDBId are both empty in that mode, the hint is
                // what the client sees.
                if (string.IsNullOrEmpty(requestMessage.CloudDBId) && GlobalParam.DBConnetionType)
                {
                    responseMessage.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }

                return GetJsonResult(responseMessage, sbLog);
            }

            // The check fills ReturnCode and Message through ref parameters; on failure both are
            // overwritten with a fixed parameter error, so its own code and message never reach
            // the client.
            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref responseMessage.ReturnCode, ref responseMessage.Message))
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "上传连接验证失败";
                return GetJsonResult(responseMessage, sbLog);
            }

            // A missing data list is counted as 0, so it is checked as an empty batch. On refusal,
            // the code and message DataValidate wrote through ref go out unchanged, unlike the
            // connection check above.
            if (!DataValidate_Oper.DataValidate(requestMessage.UserKey, requestMessage.Data == null ? 0 : requestMessage.Data.Count, ref responseMessage.ReturnCode, ref responseMessage.Message))
            {//当前数据交换不可用
                // This exit lies outside the try below, so its finally would not return the
                // connection.
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
                return GetJsonResult(responseMessage, sbLog);
            }

            try
            {
                #region 放入消息队列

                // The queue name joins the pool's DBId and DBNumber with the suffix: DBId "A" and
                // DBNumber 3 give "A_3_" followed by the suffix.
                DBCmdPool dBCmdPool = DBCmdPoolFactory.GetDBCmdPool(requestMessage.CloudDBId);
                string queue_prefix = String.Format("{0}_{1}_{2}", dBCmdPool.DBId, dBCmdPool.DBNumber, MQConstant.Exchange_Suffix);

                //当前使用消息队列来进行数据交换，
                //如果消息队列堆积多余 GlobalParam.MaxMQWaitProcessNumber,则不放入消息队列
                //0则不做判断
                if (GlobalParam.MaxMQWaitProcessNumber == 0
                   || (GlobalParam.MaxMQWaitProcessNumber > 0
                   && MQ_Oper.GetExchangeWaitProcessCount(queue_prefix) < GlobalParam.MaxMQWaitProcessNumber))
                {
                    // Reached when the limit is 0 or the waiting count is strictly below it. With
                    // a limit of 100, 99 waiting messages still send and 100 are refused. A
                    // negative limit never reaches here. The "UpBillDataV2|" prefix marks the
                    // message type for whatever reads the queue.
                    responseMessage.ReturnCode = MQ_Oper.Send(queue_prefix, "UpBillDataV2|"+ messageData);
                    // Send's code becomes the response code directly. Only Exchange_Error gets its
                    // own message; other codes go out with whatever Message the earlier ref calls
                    // left.
                    if (responseMessage.ReturnCode == ExchangeReturnCode.Exchange_Error)
                    {
                        responseMessage.Message = "消息队列失败";
                    }
                }
                else
                {
                    // A full queue gets a code separate from Exchange_Error, and the message text
                    // reports the configured limit.
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Task_NotDeal;
                    responseMessage.Message = string.Format("服务繁忙中,消息队列等待容量已经达到最大值{0},请稍后再上传", GlobalParam.MaxMQWaitProcessNumber);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // The full exception text goes only to the error log; the client gets a fixed
                // message.
                LogHelper.WriteErrorLog("UpLoadController", ex.ToString());
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Error;
                responseMessage.Message = "服务器内部异常";
            }
            finally
            {
                // Runs on every path through the try, so the connection is handed back after a
                // successful send, a queue-full refusal or an exception. A refused volume hands it
                // back before this try; bad parameters or a failed connection check never hold it.
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }

            return GetJsonResult(responseMessage, sbLog);


        }

        /// <summary>
        /// 上传基础资料数据
        /// </summary>
        /// <param name="requestConId"></param>
        /// <returns></returns>
        public string UpLoadInfo(string requestConId)
        {
            string requestJson = GetRequestBody(Encoding.UTF8);
            //增加日志记录功能
            StringBuilder sbLog = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}", requestConId, requestJson));
            ResponseMessage responseMessage = new Model.ResponseMessage();
            if (string.IsNullOrEmpty(requestJson))
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "没有请求内容";
                return GetJsonResult(responseMessage, sbLog);
            }

            // Items stay untyped objects here; this action uses only their count before queueing
            // the text.
            RequestMessage<List<object>> requestMessage = null;

            // Same edit as for bills. The queued text, not the deserialized object, carries the
            // data on.
            string messageData = requestJson.Replace(",\"data\":null", ""); 
            try
            {
                requestMessage = JSONHelper.DeserializeObject<RequestMessage<List<object>>>(messageData);
            }
            catch
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "请求数据反序列号错误";
                return GetJsonResult(responseMessage, sbLog);
            }

            if (string.IsNullOrEmpty(requestConId)
                || string.IsNullOrEmpty(requestMessage.UserKey)
                || string.IsNullOrEmpty(requestMessage.requestType)
                || (string.IsNullOrEmpty(requestMessage.CloudDBId) && GlobalParam.DBConnetionType))
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "请求参数错误";
                if (string.IsNullOrEmpty(requestMessage.CloudDBId) && GlobalParam.DBConnetionType)
                {
                    responseMessage.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(responseMessage, sbLog);
            }

            // On failure, any code or message the check wrote is overwritten by the fixed
            // parameter error below.
            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref responseMessage.ReturnCode, ref responseMessage.Message))
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "上传连接验证失败";
                return GetJsonResult(responseMessage, sbLog);
            }

            if (!DataValidate_Oper.DataValidate(requestMessage.UserKey, requestMessage.Data == null ? 0 : requestMessage.Data.Count, ref responseMessage.ReturnCode, ref responseMessage.Message))
            {//当前数据交换不可用
                // Returned here because the try/finally below has not been entered yet.
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
                return GetJsonResult(responseMessage, sbLog);
            }

            try
            {

                #region 放入消息队列

                DBCmdPool dBCmdPool = DBCmdPoolFactory.GetDBCmdPool(requestMessage.CloudDBId);
                string queue_prefix = String.Format("{0}_{1}_{2}", dBCmdPool.DBId, dBCmdPool.DBNumber, MQConstant.Exchange_Suffix);

                //当前使用消息队列来进行数据交换，
                //如果消息队列堆积多余 GlobalParam.MaxMQWaitProcessNumber,则不放入消息队列
                //0则不做判断
                if (GlobalParam.MaxMQWaitProcessNumber == 0
                   || (GlobalParam.MaxMQWaitProcessNumber > 0
                   && MQ_Oper.GetExchangeWaitProcessCount(queue_prefix) < GlobalParam.MaxMQWaitProcessNumber))
                {
                    // The "UpLoadInfoV2|" prefix separates these messages from bill uploads, which
                    // go to the same queue name for a given database.
                    responseMessage.ReturnCode = MQ_Oper.Send(queue_prefix, "UpLoadInfoV2|" + messageData);
                    if (responseMessage.ReturnCode == ExchangeReturnCode.Exchange_Error)
                    {
                        responseMessage.Message = "消息队列失败";
                    }
                }
                else
                {
                    // Same refusal as for bills, with the configured limit in the text.
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Task_NotDeal;
                    responseMessage.Message = string.Format("服务繁忙中,消息队列等待容量已经达到最大值{0},请稍后再上传", GlobalParam.MaxMQWaitProcessNumber);
                }

                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("UpLoadController", ex.ToString());
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Error;
                responseMessage.Message = "服务器内部异常";
            }
            finally
            {

                // Runs after a send, a refusal or an exception, like the bill upload's finally.
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }

            return GetJsonResult(responseMessage, sbLog);


        }

        /// <summary>
        /// 获取同步重传数据
        /// </summary>
        /// <param name="requestConId"></param>
        /// <returns></returns>
        public string GetExchangeRetrans(string requestConId)
        {
            string requestJson = GetRequestBody(Encoding.UTF8);
            //增加日志记录功能
            StringBuilder sbLog = new StringBuilder(string.Format("requestConId:{0},requestJson:{1}", requestConId, requestJson));
            ResponseMessage responseMessage = new Model.ResponseMessage();
            if (string.IsNullOrEmpty(requestJson))
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "没有请求内容";
                return GetJsonResult(responseMessage, sbLog);
            }

            RequestMessage<object> requestMessage = null;
                       
            try
            {
                // The raw body is deserialized without the data:null edit used by the upload
                // actions.
                requestMessage = JSONHelper.DeserializeObject<RequestMessage<object>>(requestJson);
            }
            catch
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "请求数据反序列号错误";
                return GetJsonResult(responseMessage, sbLog);
            }

            // Here the connection check comes before the field checks, so the parameter-error
            // return below is inside the try and its finally still hands back the connection.
            if (!RequestConnectFactory.CheckRequestConnect(requestConId, requestMessage.UserKey, requestMessage.requestType, ref responseMessage.ReturnCode, ref responseMessage.Message))
            {
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                responseMessage.Message = "上传连接验证失败";
                return GetJsonResult(responseMessage, sbLog);
            }

            try
            {

                // CloudDBId is required in every mode here, not only when DBConnetionType is true.
                // The third test only picks the configuration hint as the message.
                if (string.IsNullOrEmpty(requestMessage.CloudDBId)
                    || string.IsNullOrEmpty(requestMessage.UserKey)
                    || (string.IsNullOrEmpty(requestMessage.CloudDBId) && GlobalParam.DBConnetionType))
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                    responseMessage.Message = "请求参数错误";
                    if (string.IsNullOrEmpty(requestMessage.CloudDBId) && GlobalParam.DBConnetionType)
                    {
                        responseMessage.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                    }
                    return GetJsonResult(responseMessage, sbLog);
                }


                // The whole response is replaced by the operation's result. UserKey must parse as
                // an int: "12" works, while "abc" throws FormatException and "99999999999" throws
                // OverflowException, and both become the internal-error response below.
                responseMessage = ExchangeDataReset_Oper.GetExchangeDataReset(requestMessage.CloudDBId, Convert.ToInt32(requestMessage.UserKey));

                
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("UpLoadController", ex.ToString());
                responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Error;
                responseMessage.Message = "服务器内部异常";
            }
            finally
            {
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }

            return GetJsonResult(responseMessage, sbLog);


        }

        /// <summary>
        /// 获取输出JSON文本
        /// </summary>
        /// <param name="response"></param>
        /// <param name="sb"></param>
        /// <returns></returns>
        private string GetJsonResult(ResponseMessage response, StringBuilder sb)
        {
            // Code and message are appended directly after the body text with no separator, and
            // the whole line is written as an info log.
            sb.AppendFormat("{0},{1}", response.ReturnCode, response.Message);
            LogHelper.WriteInfoLog("UpLoadV2", sb.ToString());
            // The log holds code and message only; the serialized JSON returned to the client is
            // not logged.
            return JSONHelper.Serialize(response);

        }


    }
}
