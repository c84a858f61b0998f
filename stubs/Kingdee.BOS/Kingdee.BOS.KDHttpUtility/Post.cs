// Stand-in for the host platform: the platform's HTTP helper: a form POST whose JSON reply is read
// into T.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Newtonsoft.Json;
using System.Net;
using System.Text;

namespace Kingdee.BOS.KDHttpUtility
{
    public static class Post
    {
        public static T PostGetJson<T>(string url, Dictionary<string, string> parameters, Dictionary<string, string> headers = null, string contentType = null, int timeout = 30000)
        {
            return JsonConvert.DeserializeObject<T>(PostGetString(url, parameters, headers, contentType, timeout));
        }

        /// <summary>The same POST; the reply as text.</summary>
        public static string PostGetString(string url, Dictionary<string, string> parameters, Dictionary<string, string> headers = null, string contentType = null, int timeout = 30000)
        {
            using (var client = new TimeoutWebClient(timeout))
            {
                client.Encoding = Encoding.UTF8;
                if (headers != null) foreach (var h in headers) client.Headers[h.Key] = h.Value;
                var form = new NameValueCollection();
                if (parameters != null) foreach (var p in parameters) form[p.Key] = p.Value;
                byte[] reply = client.UploadValues(url, "POST", form);
                return Encoding.UTF8.GetString(reply);
            }
        }
    }
}
