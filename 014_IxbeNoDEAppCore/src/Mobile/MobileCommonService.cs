/*
 * Builds the code/msg/data JSON envelopes used across the mobile services. It also sends plain
 * HTTP GET and POST requests that return the response body as a UTF-8 string. WrapSuccess defaults
 * code to 0 and WrapError to 1, and callers such as BaseWeChatService compare GetInt("code") with
 * 0, so a custom error code must stay non-zero. Both request methods append URL-encoded query
 * pairs, block until the whole response is read and leave exceptions to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Kingdee.BOS.JSON;
using System.Net;
using System.IO;
using Kingdee.BOS.Log;
using Kingdee.BOS;

namespace IxbeNo.DE.App.Core.Mobile
{
    public class MobileCommonService
    {
        /// <summary>
        /// 构建错误的返回值
        /// </summary>
        /// <param name="errMsg"></param>
        /// <param name="code"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static JSONObject WrapError(string errMsg, int code = 1, object data = null)
        {
            JSONObject obj = new JSONObject();
            obj.Add("code", code);
            obj.Add("msg", errMsg);
            obj.Add("data", data);
            return obj;
        }

        /// <summary>
        /// 成功的返回值
        /// </summary>
        /// <param name="data"></param>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static JSONObject WrapSuccess(object data, int code = 0, string msg = "")
        {
            JSONObject obj = new JSONObject();
            obj.Add("code", code);
            obj.Add("msg", msg);
            obj.Add("data", data);
            return obj;
        }

        /// <summary>
        /// 通过POST方式请求一个URL
        /// </summary>
        /// <param name="url"></param>
        /// <param name="query"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string HttpPost(string url, Dictionary<string, object> query = null, Dictionary<string, object> param = null)
        {
            // Query keys and values are URL-encoded before being joined into the query string.
            if (query != null && query.Count > 0)
            {
                // Appends with '?', so url is expected to carry no query string of its own.
                // Example: a query of {a: "x y"} appends ?a=x%20y.
                url += '?' + string.Join("&", query.Select(s => String.Format("{0}={1}", Uri.EscapeDataString(s.Key), Uri.EscapeDataString(Convert.ToString(s.Value)))));
            }
            //创建httpWebRequest 对象
            var httpRequest = (HttpWebRequest)WebRequest.Create(url);
            //设置httpWebRequest基本信息
            httpRequest.ContentType = "application/json";
            // The body is the JSON serialization of param, matching the application/json content
            // type; with a null or empty param no body is written.
            httpRequest.Method = "post";

            //写入body数据
            if (param != null && param.Count > 0)
            {
                //Dictionary<string, string> 填入POST 数据
                string body = JsonConvert.SerializeObject(param);
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(body);
                // ContentLength is the UTF-8 byte count, not the string length, so multi-byte
                // characters are counted in full.
                httpRequest.ContentLength = buffer.Length;
                using (var webStream = httpRequest.GetRequestStream())
                {
                    webStream.Write(buffer, 0, buffer.Length);
                    webStream.Close();
                }
            }
            //获取http响应信息
            var response = httpRequest.GetResponse();
            // GetResponse throws WebException for error status codes and network failures, so
            // callers such as GetBaseAccessToken catch it themselves.
            var responseStream = response.GetResponseStream();
            string strResult = string.Empty;
            using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8))
            {
                strResult = sr.ReadToEnd();
                sr.Close();
            }
            response.Close();
            return strResult;
        }
        /// <summary>
        /// 通过GET方式请求一个URL
        /// </summary>
        /// <param name="url"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static string HttpGet(string url, Dictionary<string, object> query = null)
        {
            // The token request passes the secret in this query string, URL-encoded like
            // HttpPost.
            if (query != null && query.Count > 0)
            {
                // Pairs are joined in the dictionary's enumeration order. Example: {appid: "a",
                // grant_type: "client_credential"} appends ?appid=a&grant_type=client_credential.
                url += '?' + string.Join("&", query.Select(s => String.Format("{0}={1}", Uri.EscapeDataString(s.Key), Uri.EscapeDataString(Convert.ToString(s.Value)))));
            }
            //创建httpWebRequest 对象
            var httpRequest = (HttpWebRequest)WebRequest.Create(url);
            //设置httpWebRequest基本信息
            httpRequest.Method = "get";

            //获取http响应信息
            var response = httpRequest.GetResponse();
            // As in HttpPost, an error status makes GetResponse throw WebException before any body
            // is read.
            var responseStream = response.GetResponseStream();
            string strResult = string.Empty;
            using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8))
            {
                strResult = sr.ReadToEnd();
                sr.Close();
            }
            response.Close();
            return strResult;
        }

    }
}
