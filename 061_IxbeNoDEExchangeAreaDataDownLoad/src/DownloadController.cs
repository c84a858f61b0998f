/*
 * Serves a download request identified by a connection id. It reads the UTF-8 JSON body, validates
 * it, and checks the connection against the request pool. It then loads the server's task
 * definitions for the cloud database and task id, and hands them to Download_Oper.Download to
 * collect result tables. Every exit path returns through GetJsonResult, which logs the request
 * text with the final code and message and serializes the response. Once the task lookup has run,
 * the connection id is pushed back to the pool however the method ends.
 */
using System.Collections.Generic;
using System.Text;
using IxbeNo.DE.Exchange.Area.Base;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Exchange.RequestPool;
using IxbeNo.DE.Utils;

namespace IxbeNo.DE.Exchange.Area.DataDownLoad
{
    public class DownloadController : BaseController
    {
        public string DownloadInfo(string requestConId)
        {
            var requestJson = GetRequestBody(Encoding.UTF8);

            var response = new ResponseMessage<DownloadData>();

            // The log text starts with the connection id and raw body, so the outcome appended by
            // GetJsonResult is always logged next to the input that produced it.
            var sb = new StringBuilder(
                string.Format(
                    "requestConId:{0},requestJson:{1}",
                    requestConId, requestJson));

            if (string.IsNullOrEmpty(requestJson))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "没有请求内容";
                return GetJsonResult(response, sb);
            }

            var request = JSONHelper.DeserializeObject<RequestMessage<List<DownloadDataRequest>>>(requestJson);

            // CloudDBId is required only when GlobalParam.DBConnetionType is true; && binds
            // tighter than ||, so that last clause is tested as one condition.
            if (string.IsNullOrEmpty(requestConId) ||
                string.IsNullOrEmpty(request.UserKey) ||
                string.IsNullOrEmpty(request.requestType) ||
                request.Data == null ||
                request.Data.Count <= 0 ||
                string.IsNullOrEmpty(request.CloudDBId) && GlobalParam.DBConnetionType)
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求参数错误";
                if (string.IsNullOrEmpty(request.CloudDBId) && GlobalParam.DBConnetionType)
                {
                    response.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(response, sb);
            }

            // CheckRequestConnect may write its own code and message through the ref arguments,
            // but on failure both are replaced with the generic connection-check error.
            if (
                !RequestConnectFactory.CheckRequestConnect(requestConId,
                    request.UserKey, request.requestType, ref response.ReturnCode,
                    ref response.Message))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "下载连接验证失败";
                return GetJsonResult(response, sb);
            }

            // The request is rejected when the server has no tasks or when the request lists more
            // entries than the server has tasks, e.g. 3 requested entries against 2 server tasks
            // fails here.
            var dts = ExchangeDataDTS_Oper.Get_TaskSeq_ExchangeDataDTSs(ExchangeDataDTS_Oper.GetDic_TaskId_ExchangeDataDTSs(request.CloudDBId),request.CloudDBId, request.task_Id);
            if (dts.Count <= 0 || request.Data.Count>dts.Count)
            {
                LogHelper.WriteInfoLog("Download",dts.Count+":"+ request.Data.Count);
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求任务和服务器任务匹配失败";
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
                return GetJsonResult(response, sb);
            }
            
            try
            {
                // Clamps pageSize into the MinRowCount to MaxRowCount range; the minimum is
                // applied first, so if the minimum were larger than the maximum, the maximum would
                // win.
                if (request.pageSize < GlobalParam.MinRowCount)
                {
                    request.pageSize = GlobalParam.MinRowCount;
                }
                if (request.pageSize > GlobalParam.MaxRowCount)
                {
                    request.pageSize = GlobalParam.MaxRowCount;
                }
                // Unless Download reports an error, the code is recomputed from whether any table
                // was added, so a run that produced no rows reports Exchange_Empty.
                var code = response.ReturnCode = Download_Oper.Download(dts, request, ref response);
                if (code == ExchangeReturnCode.Exchange_Error)
                {
                    response.Message = "服务器内部错误，下载失败";
                }

                else if (response.Data.Count > 0)
                {
                    response.ReturnCode = ExchangeReturnCode.Exchange_OK;
                }
                else
                {
                    response.ReturnCode = ExchangeReturnCode.Exchange_Empty;
                }
            }
            finally
            {
                // Runs even if Download throws, so an exception during the download still returns
                // the connection id to the pool.
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
            }
            return GetJsonResult(response, sb);
        }

        /// <summary>
        /// Appends code and message to the request log text, writes it under the Download category,
        /// and returns the response as JSON.
        /// </summary>
        private string GetJsonResult(ResponseMessage<DownloadData> response, StringBuilder sb)
        {
            sb.AppendFormat("{0},{1}", response.ReturnCode, response.Message);
            LogHelper.WriteInfoLog("Download",sb.ToString());
            return JSONHelper.Serialize(response);
        }
    }
}
