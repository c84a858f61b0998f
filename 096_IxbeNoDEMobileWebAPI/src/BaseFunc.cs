/*
 * Shared static helpers for the mobile HTTP handlers: string checks, reading the request body,
 * getting the action name from the request path, and writers that send JSON replies of the shape
 * {code, data, msg}. The failure writers can also log an exception to the platform Logger on a
 * background task. The static bDebug flag is read by several handlers to turn on timing logs.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using System.Reflection;
using System.IO;using System.Text;using System.Threading;using System.Threading.Tasks;using Kingdee.BOS.Util;

namespace IxbeNo.DE.Mobile.Web.API
{
    public static class BaseFunc
    {
        /// <summary>
        /// Read by the business, callback and login handlers. When it is true, they time each
        /// request and write the elapsed milliseconds through DebugLog.
        /// </summary>
        public static bool bDebug = false;
        /// <summary>
        /// 判断非空字符串扩展
        /// </summary>
        public static bool IsEmptyOrNull(this string str)
        {
            // Whitespace-only text counts as empty, so "  " returns true.
            if (str == null || str.Trim().Equals(""))
                return true;
            return false;
        }
        /// <summary>
        /// 判断字符串为空，或字符串装换为Int后为0
        /// </summary>
        public static bool IsEmptyOrZero(this string str)
        {
            // Only the exact text "0" after trimming counts as zero, and nothing is parsed as a
            // number: " 0 " returns true, but "00" or "0.0" return false.
            if (str == null || str.Trim().Equals("") || str.Trim().Equals("0"))
                return true;
            return false;
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        public static void DebugLog(string strMsg)
        {
           Logger.Info(MethodBase.GetCurrentMethod().DeclaringType.Namespace, strMsg);
        }

        /// <summary>
        /// 获取action参数并封装方法名
        /// </summary>
        public static string GetActionMethod(HttpContext context)
        {
            string action = string.Empty;
            // Uses only the file name of the mapped physical path, so ...\mobile.cymapi gives
            // mobile.cymapi, which becomes MOBILE. The extension is removed case-sensitively, so
            // Mobile.CYMAPI ends as MOBILE.CYMAPI.
            string strFilePath = System.IO.Path.GetFileName(context.Request.PhysicalPath);
            if (strFilePath != null)
               action = strFilePath.Replace(".cymapi", "").ToUpper();
           return action;
       }

        /// <summary>
        /// 获取post参数
        /// </summary>      
        public static string GetRequest(HttpContext ctx)
        {
            var request = ctx.Request;
            string postDataStr = string.Empty;
            using (Stream stream = request.InputStream)
            {
                // The whole body is read into one buffer sized from the stream's reported length.
                // A body longer than Int32.MaxValue bytes makes Convert.ToInt32 throw
                // OverflowException.
                int postDataLen = Convert.ToInt32(stream.Length);
                byte[] postData = new byte[postDataLen];
                stream.Read(postData, 0, postDataLen);
                stream.Close();

                // The bytes are decoded as UTF-8. A caller expecting another encoding must decode
                // again, as GalvivioMobileNewHandler does with UrlDecode.
                postDataStr = Encoding.UTF8.GetString(postData);
            }
            return postDataStr;
        }

        /// <summary>
        /// 统一处理返回
        /// </summary>
        public static void ResponeHandler(HttpContext context, Kingdee.BOS.JSON.JSONObject returnJson)
        {
            string returnStr = KDObjectConverter.SerializeObject(returnJson);
            context.Response.ContentType = "application/json";
            context.Response.Write(returnStr);
        }


        /// <summary>
        /// 统一处理接口返回数据
        /// </summary>
        /// <param name="resultObj">插入shoporder的结果</param>
        public static void HandlerCommonResponse(HttpContext context, object resultObj, string postData)
        {
            var returnStr = KDObjectConverter.SerializeObject(resultObj);
            try
            {
                // Expects resultObj to be a dictionary holding Result, then ResponseStatus, then
                // IsSuccess. Only a value whose text is exactly "false" is logged together with
                // the posted JSON. Any other shape makes a cast or key lookup throw, and the catch
                // then writes the same serialized result, so the reply is sent either way.
                if (resultObj != null && ((Dictionary<string, object>)((Dictionary<string, object>)((Dictionary<string, object>)resultObj)["Result"])["ResponseStatus"])["IsSuccess"].ToString() == "false")
                {
                    string strlog = string.Format("传入json为{0},返回结果为{1}", postData, returnStr);
                    Logger.Error(MethodBase.GetCurrentMethod().DeclaringType.Namespace, strlog, new Exception());
                }
            }
            catch
            {
                context.Response.ContentType = "application/json";
                context.Response.Write(returnStr);
                return;
            }

            context.Response.ContentType = "application/json";
            context.Response.Write(returnStr);
        }

        /// <summary>
        /// 处理成功的返回数据，维护JSon对象
        /// </summary>
        /// <param name="context"></param>
        public static void HandlerSuccessRespone(HttpContext context, int code, Kingdee.BOS.JSON.JSONObject result)
        {
            var json = new Kingdee.BOS.JSON.JSONObject();
            json.Add("code", code);
            json.Add("data", result);
            json.Add("msg", "");
            string returnStr = KDObjectConverter.SerializeObject(json);
            context.Response.ContentType = "application/json";
            context.Response.Write(returnStr);
        }

        /// <summary>
        /// 处理失败返回，维护Json对象并返回
        /// </summary>
        /// <param name="context"></param>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        /// <param name="needLog">需要记录日志</param>
        public static void HandlerFailRespone(HttpContext context, int code, string msg, bool needLog = true)
        {
            if (needLog)
            {
                // The new Exception carrying msg is what makes the other overload log, and passing
                // null skips logging. The literal null resolves to the Exception overload because
                // it cannot convert to bool.
                Exception exp = new Exception(msg);
                HandlerFailRespone(context, code, msg, exp);
            }
            else
            {
                HandlerFailRespone(context, code, msg, null);
            }
        }

        /// <summary>
        /// 失败处理返回
        /// </summary>
        /// <param name="context"></param>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        /// <param name="ex"></param>
        public static void HandlerFailRespone(HttpContext context, int code, string msg, Exception ex)
        {
            var json = new Kingdee.BOS.JSON.JSONObject();
            json.Add("code", code);
            json.Add("data", null);
            json.Add("msg", msg);
            string returnStr = KDObjectConverter.SerializeObject(json);
            context.Response.ContentType = "application/json";
            context.Response.Write(returnStr);
            // The reply is written first. Logging then runs on a thread-pool task, so the request
            // does not wait for it.
            if (ex!=null)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() => 
                {
                    Logger.Error(MethodBase.GetCurrentMethod().DeclaringType.Namespace, "",ex);
                });
            }
        }

        public static JSONObject GetCommonResponse(int code, object data, string msg, string msgExtend = "")
        {
            var result = new Kingdee.BOS.JSON.JSONObject();
            result.Add("code", code);
            result.Add("data", data);
            // Appends the extra text after a colon only when it is non-empty. For example, msg
            // "Failed" with msgExtend "timeout" gives "Failed:timeout", and with the default "" it
            // gives just "Failed".
            result.Add("msg", string.Format("{0}{1}", msg, msgExtend == "" ? "" : string.Format(":{0}",msgExtend)));
            return result;
        }
    }
}
