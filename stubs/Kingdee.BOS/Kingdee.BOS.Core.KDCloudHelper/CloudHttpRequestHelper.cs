// Stand-in for the host platform: requests to the maker's cloud services. The patch service is asked
// at appSettings "KDServicePatchUrl" (this machine), the request's values in the query; the reply's values come back with
// RequestSuccessed true, or RequestSuccessed false when the service can't be reached or answers
// no JSON.
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using Kingdee.BOS.JSON;

namespace Kingdee.BOS.Core.KDCloudHelper
{
    public static class CloudHttpRequestHelper
    {
        private static readonly Random random = new Random();

        /// <summary>A fresh 16-character initialisation vector for a request.</summary>
        public static string GetIvCode()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            lock (random) return new string(Enumerable.Range(0, 16).Select(i => chars[random.Next(chars.Length)]).ToArray());
        }

        public static JSONObject RequestKDServicePatch(JSONObject request, string method, int timeoutSeconds)
        {
            string url = ConfigurationManager.AppSettings["KDServicePatchUrl"];
            JSONObject reply;
            try
            {
                if (string.IsNullOrEmpty(url)) throw new WebException("no KDServicePatchUrl setting");
                string query = string.Join("&", request.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(Convert.ToString(kv.Value))));
                var http = (HttpWebRequest)WebRequest.Create(url + (url.Contains("?") ? "&" : "?") + query);
                http.Method = method;
                http.Timeout = timeoutSeconds * 1000;
                using (var response = http.GetResponse())
                using (var r = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    reply = JSONObject.Parse(r.ReadToEnd());
                }
            }
            catch (Exception e)
            {
                reply = new JSONObject();
                reply["RequestSuccessed"] = false;
                reply["message"] = e.Message;
                return reply;
            }
            reply["RequestSuccessed"] = true;
            return reply;
        }
    }
}
