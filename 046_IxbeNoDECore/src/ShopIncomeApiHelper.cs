/*
 * Calls the merchant platform's open interface and describes the receipt records it returns.
 * GetOpenApiData copies the caller's parameters into an ordinally sorted dictionary and adds a
 * timestamp. Sign then hashes the raw name=value pairs with the secret appended, and the result is
 * added as the sign entry. The same sorted pairs, with their values URL-escaped, go into the query
 * string for GET or into a form body for POST. The response body is returned as text, and
 * ShopIncomeResult gives the shape of one receipt with its child orders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 开放接口的请求方式（调用方写法不一，Post 即 POST）
    /// </summary>
    public enum OpenApiHttpMethod
    {
        GET,
        POST,
        /// <summary>
        /// Post has the same value as POST, so either one makes GetOpenApiData take the POST
        /// branch.
        /// </summary>
        Post = POST
    }

    /// <summary>
    /// 食神商户平台开放接口调用
    /// </summary>
    public class ShopIncomeApiHelper
    {
        /// <summary>
        /// 调用开放接口，返回应答文本
        /// <remarks>
        /// 参数加时间戳 timestamp 和签名 sign（参数按名称排序后以 名=值 用 &amp; 相连，末尾接平台秘钥，取 MD5 大写十六进制）；
        /// GET 时参数放在地址后，POST 时作为表单提交
        /// </remarks>
        /// </summary>
        public string GetOpenApiData(string url, Dictionary<string, string> parameters, string secret, OpenApiHttpMethod method)
        {
            // Ordinal sorting puts upper case before lower case, so keys "b", "A" and "timestamp"
            // sign as "A=..&b=..&timestamp=..". The caller's dictionary is left unchanged.
            var signed = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            // A timestamp key passed in by the caller is overwritten here.
            signed["timestamp"] = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The indexer target is evaluated before Sign runs, but the entry is set only after it
            // returns, so the signature covers the parameters and the timestamp but not sign
            // itself.
            signed["sign"] = Sign(signed, secret);
            string query = string.Join("&", signed.Select(kv => kv.Key + "=" + Uri.EscapeDataString(kv.Value ?? string.Empty)));

            HttpWebRequest request;
            // Every value other than GET is sent as POST.
            if (method == OpenApiHttpMethod.GET)
            {
                // If the url already carries a query, the signed pairs are joined on with '&'.
                request = (HttpWebRequest)WebRequest.Create(url + (url.Contains("?") ? "&" : "?") + query);
                request.Method = "GET";
            }
            else
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(query);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            request.Timeout = 30000;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// A null value contributes "name=" with nothing after it, the same as the empty string
        /// that the query uses for it.
        /// </summary>
        private static string Sign(IDictionary<string, string> parameters, string secret)
        {
            string signSource = string.Join("&", parameters.Select(kv => kv.Key + "=" + kv.Value)) + secret;
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(signSource)).Select(b => b.ToString("X2")));
            }
        }
    }

    /// <summary>
    /// 商户平台返回的收款单（回单）
    /// </summary>
    public class ShopIncomeResult
    {
        public string Fid { get; set; }
        public string FCashDate { get; set; }
        public string FCashAmount { get; set; }
        public string FBank { get; set; }
        public string FImage { get; set; }
        public string FSerialNumber { get; set; }
        public string FRemark { get; set; }
        public string mch_status { get; set; }
        public string FShopId { get; set; }
        public string FCreateTime { get; set; }
        public string Ordertype { get; set; }
        public string FBusDate { get; set; }
        /// <summary>子单</summary>
        public List<ShopIncomeResult> childOrder { get; set; } = new List<ShopIncomeResult>();
    }
}
