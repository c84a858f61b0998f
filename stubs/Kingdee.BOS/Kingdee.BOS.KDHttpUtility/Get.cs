// Stand-in for the host platform: the platform's HTTP helper: a GET that reads the JSON reply into
// T.
using System;
using Newtonsoft.Json;
using System.Net;
using System.Text;

namespace Kingdee.BOS.KDHttpUtility
{
    public static class Get
    {
        public static T GetJson<T>(string url, int timeout = 30000)
        {
            using (var client = new TimeoutWebClient(timeout))
            {
                client.Encoding = Encoding.UTF8;
                return JsonConvert.DeserializeObject<T>(client.DownloadString(url));
            }
        }
    }
}
