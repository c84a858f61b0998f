using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System;
using System.Text;

namespace IxbeNo.DE.HttpOper
{
    /// <summary>
    /// Plain HTTP calls to the patch platform; each returns the reply body as text. Connection
    /// failures and error status codes throw WebException to the caller.
    /// </summary>
    public class HttpManage
    {
        public static string Get(string url)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            return ReadResponse(request);
        }

        /// <summary>
        /// Posts the pairs as a form (application/x-www-form-urlencoded, UTF-8). Encoded with
        /// Uri.EscapeDataString: on Mono, System.Web's HttpUtility swaps the process's config for
        /// the web one, after which the "constr" connection string can't be read.
        /// </summary>
        public static string Post(string url, Dictionary<string, string> paramDict)
        {
            string body = string.Join("&", paramDict.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            byte[] data = Encoding.UTF8.GetBytes(body);
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            return ReadResponse(request);
        }

        private static string ReadResponse(HttpWebRequest request)
        {
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
