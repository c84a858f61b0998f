// Stand-in for the Yun Dian Tong POS online platform (an outside service the product's TALNOVEL
// services post POS base data to), which can't be had here. On a loopback address it serves:
//   POST /portal/out/auth/token.action, /CY-PosOnlineOpenApi/privateCloud/getToken.action
//        {AppId, Token}: a merchant of the merchants file gets an access token
//   POST /CY-PosOnlineOpenApi/CloudBasicDataApi/NAME.action?access_token=T
//        {data_Type, data_Name, data_CompanyId, data_info: [...]}: the rows are received
// Replies are JSON {KdCode, message, data}; KdCode "200" is success.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PosOnlinePlatform
{
    public class PosOnlinePlatformServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JArray merchants;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private Thread thread;

        /// <summary>What the platform received: the data type and the rows, in order.</summary>
        public List<KeyValuePair<string, JArray>> Received { get; } = new List<KeyValuePair<string, JArray>>();

        public PosOnlinePlatformServer(string prefix, string merchantsFile)
        {
            merchants = JArray.Parse(File.ReadAllText(merchantsFile, Encoding.UTF8));
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception ex) { Reply(context, "500", ex.Message, null); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.PathAndQuery);
            JObject o = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            if (path.EndsWith("/auth/token.action") || path.EndsWith("/privateCloud/getToken.action"))
            {
                bool known = merchants.Any(m => (string)m["AppId"] == (string)o["AppId"] && (string)m["Token"] == (string)o["Token"]);
                if (!known)
                {
                    Reply(context, "401", "AppId或Token错误", null);
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                lock (tokens) tokens.Add(token);
                Reply(context, "200", "", new JObject { ["token"] = token });
                return;
            }
            if (path.StartsWith("/CY-PosOnlineOpenApi/CloudBasicDataApi/") && path.EndsWith(".action"))
            {
                bool valid;
                lock (tokens) valid = tokens.Contains(request.QueryString["access_token"] ?? string.Empty);
                if (!valid)
                {
                    Reply(context, "401", "access_token无效", null);
                    return;
                }
                var rows = o["data_info"] as JArray ?? new JArray();
                lock (Received) Received.Add(new KeyValuePair<string, JArray>((string)o["data_Type"], rows));
                Console.WriteLine("received {0} {1}: {2}", rows.Count, o["data_Type"], rows.ToString(Newtonsoft.Json.Formatting.None));
                Reply(context, "200", string.Format("已接收{0}条{1}", rows.Count, o["data_Name"]), null);
                return;
            }
            Reply(context, "404", "no such route: " + path, null);
        }

        private static void Reply(HttpListenerContext context, string code, string message, JToken data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(new JObject { ["KdCode"] = code, ["message"] = message, ["data"] = data }.ToString());
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }
    }
}
