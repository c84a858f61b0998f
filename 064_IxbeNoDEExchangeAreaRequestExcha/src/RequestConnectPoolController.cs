/*
 * Hands out a request connection from a shared pool after checking the caller's userKey. Get
 * rejects empty arguments, then runs the token check, then takes a connection of the requested
 * type from RequestConnectFactory.ConPool. The connection details are returned in Message rather
 * than Data. Every path, including an exception, ends with a log entry and a JSON-serialized
 * ResponseMessage.
 */
using IxbeNo.DE.Exchange.Area.Base;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Exchange.RequestPool;
using IxbeNo.DE.Utils;
using System;

namespace IxbeNo.DE.Exchange.Area.RequestExchange
{
    /// <summary>
    /// 请求链接池
    /// 相当于一个类型且被锁定了的账套
    /// </summary>
    public class RequestConnectPoolController : BaseController
    {
        /// <summary>
        /// 取请求连接
        /// </summary>
        /// <param name="userKey">用户Key</param>
        /// <param name="requestType">Junior、Senior、Platinum</param>
        /// <param name="dbId">账套</param>
        /// <returns></returns>
        public string Get(string userKey, string requestType, string dbId)
        {
            ResponseMessage responseMessage = new ResponseMessage();
            try
            {
                // If either argument is empty the request stops here, before the token check.
                if (String.IsNullOrEmpty(userKey) || string.IsNullOrEmpty(requestType))
                {
                    responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                    responseMessage.Message = "userKey或requestType为空";
                }
                else
                {
                    // A non-OK token result is passed back as the response code, so the caller
                    // sees the check's own failure code.
                    int tokenFlag = Token_Oper.Exchange_TokenCheck(userKey);
                    if (tokenFlag != ExchangeReturnCode.Exchange_OK)
                    {
                        responseMessage.ReturnCode = tokenFlag;
                        responseMessage.Message = "userKey验证失败";
                    }
                    else
                    {
                        // A null or empty result from the pool means there is no idle connection
                        // of this type, and the reply becomes Exchange_Not_Idle_Con.
                        string reuqestConnectInfo = RequestConnectFactory.ConPool.PopRequestConnect(userKey, requestType);
                        if (string.IsNullOrEmpty(reuqestConnectInfo))
                        {
                            responseMessage.ReturnCode = ExchangeReturnCode.Exchange_Not_Idle_Con;
                            responseMessage.Message = "服务繁忙中,没有空闲连接,请稍后重试";
                        }
                        else
                        {
                            responseMessage.ReturnCode = ExchangeReturnCode.Exchange_OK;
                            // On success the connection string travels in Message, which is also
                            // what the log line below records.
                            responseMessage.Message = reuqestConnectInfo;
                        }
                    }
                }
                LogHelper.WriteInfoLog("RequestConnect", string.Format("Get,userKey:{0},requestType:{1},ReturnCode{2},Message:{3}", userKey, requestType, responseMessage.ReturnCode, responseMessage.Message));
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the exception in place of Message and are not
                // rethrown, so the caller still gets JSON holding whatever ReturnCode was set
                // before the failure.
                LogHelper.WriteInfoLog("RequestConnect", string.Format("Get,userKey:{0},requestType:{1},ReturnCode{2},Message:{3}", userKey, requestType, responseMessage.ReturnCode, ex));
            }
            return JSONHelper.Serialize(responseMessage);
        }
    }
}
