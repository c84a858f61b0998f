/*
 * Handles a download request along the same path as DownloadController, but loads task definitions
 * through ExchangeDataDTS_OperV2. When request and server tasks do not match, it also lists the
 * unmatched request entries in the message. The flow reads the UTF-8 body, validates fields,
 * checks the connection id with the request pool, fetches tasks, clamps the page size and runs
 * Download_Oper.Download. All returns go through GetJsonResult, which logs under DownloadV2 and
 * serializes to JSON. After the task lookup, the connection id is pushed back to the pool on every
 * path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxbeNo.DE.Exchange.Area.Base;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Exchange.RequestPool;
using IxbeNo.DE.Utils;

namespace IxbeNo.DE.Exchange.Area.DataDownLoad
{
    public class DownloadV2Controller : BaseController
    {
        public string DownloadInfo(string requestConId)
        {
            var requestJson = GetRequestBody(Encoding.UTF8);
            var response = new ResponseMessage<DownloadData>();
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

            // A CloudDBId is demanded only when GlobalParam.DBConnetionType is true; that case
            // also gets its own configuration message below instead of the generic parameter
            // error.
            if (string.IsNullOrEmpty(requestConId) ||
                string.IsNullOrEmpty(request.UserKey) ||
                string.IsNullOrEmpty(request.requestType) ||
                request.Data == null ||
                request.Data.Count <= 0 ||
                (string.IsNullOrEmpty(request.CloudDBId)&&GlobalParam.DBConnetionType)
                )
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求参数错误";
                if (string.IsNullOrEmpty(request.CloudDBId) && GlobalParam.DBConnetionType)
                {
                    response.Message = "数据交换服务端在使用非数据库直连模式，请打开“服务端配置程序”修改“金蝶云食神餐饮云登入配置 业务中心ID”并保存。";
                }
                return GetJsonResult(response, sb);
            }

            // Any code and message written by CheckRequestConnect are overwritten with the generic
            // connection-check failure.
            if (
                !RequestConnectFactory.CheckRequestConnect(requestConId,
                    request.UserKey, request.requestType, ref response.ReturnCode,
                    ref response.Message))
            {
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "下载连接验证失败";
                return GetJsonResult(response, sb);
            }

            // Server tasks for the database and task id; Download later walks them in this list
            // order.
            var dts = ExchangeDataDTS_OperV2.Get_TaskSeq_ExchangeDataDTSs(ExchangeDataDTS_OperV2.GetDic_TaskId_ExchangeDataDTSs(request.CloudDBId),request.CloudDBId, request.task_Id);
            if (dts.Count <= 0 || request.Data.Count>dts.Count)
            {
                LogHelper.WriteInfoLog("DownloadV2",dts.Count+":"+ request.Data.Count);
                response.ReturnCode = ExchangeReturnCode.Exchange_Parameter_Error;
                response.Message = "请求任务和服务器任务匹配失败";
                // Request entries whose task_seq matches no server Ftask_Seq, e.g. request seqs 1,
                // 2, 7 against server seqs 1, 2 leaves only 7. If the mismatch comes only from the
                // count, such as a request repeating seq 1 against a single server task, this list
                // is empty and nothing is appended.
                var unmatched = request.Data.Where(p => !dts.Exists(b => b.Ftask_Seq == p.task_seq));
                if (unmatched != null)
                {
                    var str = string.Empty;
                    // Each unmatched entry adds its sequence, table and action, ended by a '|'
                    // separator, to the message.
                    unmatched.ToList()
                        .ForEach(p => str += string.Format("序号:{0},表名:{1},操作:{2}|", p.task_seq, p.task_Table, p.task_Action));
                    response.Message += str;
                }
                RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
                return GetJsonResult(response, sb);
            }
            
                try
                {
                    
                    // Clamps pageSize into the MinRowCount to MaxRowCount range; the maximum check
                    // runs last, so it wins if the bounds overlap.
                    if (request.pageSize < GlobalParam.MinRowCount)
                    {
                        request.pageSize = GlobalParam.MinRowCount;
                    }
                    if (request.pageSize > GlobalParam.MaxRowCount)
                    {
                        request.pageSize = GlobalParam.MaxRowCount;
                    }
                    // An error code keeps its own message; otherwise the code depends only on
                    // whether any table was added: OK if so, Empty if not.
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
                    // Returns the connection id to the pool even when Download throws.
                    RequestConnectFactory.ConPool.PushRequestConnect(requestConId);
                }
            return GetJsonResult(response, sb);
        }

        /// <summary>
        /// Appends code and message to the request log text, logs it under DownloadV2, and
        /// serializes the response.
        /// </summary>
        private string GetJsonResult(ResponseMessage<DownloadData> response, StringBuilder sb)
        {
            sb.AppendFormat("{0},{1}", response.ReturnCode, response.Message);
            LogHelper.WriteInfoLog("DownloadV2", sb.ToString());
            return JSONHelper.Serialize(response);
        }
    }
}
