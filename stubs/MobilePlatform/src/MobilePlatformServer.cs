// Stand-in for the mobile platforms (outside services the product's mobile attachment services download
// media from): WeChat, company WeChat and the cloud hub, which can't be had here. On a loopback address
// it serves:
//   GET /cgi-bin/token?appid=A&secret=S&grant_type=client_credential
//       an app of the apps file gets {access_token, expires_in}
//   GET /cgi-bin/ticket/getticket?access_token=T&type=jsapi   (WeChat: a token it gave)
//       a JS-SDK ticket {errcode 0, errmsg, ticket, expires_in}
//   GET /cgi-bin/media/get?access_token=T&media_id=M   (WeChat, company WeChat: a token it gave)
//   GET /openfile/download/media/M                      (cloud hub: no token)
//       the file M.* of the media folder, with its name in Content-Disposition
// Errors are JSON {errcode, errmsg} as the platforms answer them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace MobilePlatform
{
    public class MobilePlatformServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JArray apps;
        private readonly string mediaFolder;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private Thread thread;

        public MobilePlatformServer(string prefix, string appsFile, string mediaFolder)
        {
            apps = JArray.Parse(File.ReadAllText(appsFile, Encoding.UTF8));
            this.mediaFolder = mediaFolder;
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
                catch (Exception ex) { Error(context, -1, ex.Message); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.PathAndQuery);
            if (path == "/cgi-bin/token")
            {
                if (!apps.Any(a => (string)a["AppId"] == request.QueryString["appid"] && (string)a["Secret"] == request.QueryString["secret"]))
                {
                    Error(context, 40013, "invalid appid or secret");
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                lock (tokens) tokens.Add(token);
                Json(context, new JObject { ["access_token"] = token, ["expires_in"] = 7200 });
                return;
            }
            if (path == "/cgi-bin/ticket/getticket" || path == "/cgi-bin/media/get")
            {
                bool valid;
                lock (tokens) valid = tokens.Contains(request.QueryString["access_token"] ?? string.Empty);
                if (!valid)
                {
                    Error(context, 40001, "invalid credential, access_token is invalid");
                    return;
                }
                if (path == "/cgi-bin/media/get") Media(context, request.QueryString["media_id"]);
                else Json(context, new JObject { ["errcode"] = 0, ["errmsg"] = "ok", ["ticket"] = Guid.NewGuid().ToString("N"), ["expires_in"] = 7200 });
                return;
            }
            if (path.StartsWith("/openfile/download/media/"))
            {
                Media(context, path.Substring("/openfile/download/media/".Length));
                return;
            }
            Error(context, 404, "no such route: " + path);
        }

        /// <summary>Gives a token for an app as the platform does at a user's sign-in (the company WeChat's).</summary>
        public string GiveToken()
        {
            string token = Guid.NewGuid().ToString("N");
            lock (tokens) tokens.Add(token);
            return token;
        }

        private void Media(HttpListenerContext context, string mediaId)
        {
            string file = string.IsNullOrEmpty(mediaId) || mediaId.IndexOfAny(new[] { '/', '\\', '.' }) >= 0 ? null
                : Directory.GetFiles(mediaFolder, mediaId + ".*").FirstOrDefault();
            if (file == null)
            {
                Error(context, 40007, "invalid media_id");
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            context.Response.ContentType = "application/octet-stream";
            context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(file) + "\"");
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static void Error(HttpListenerContext context, int code, string message)
        {
            Json(context, new JObject { ["errcode"] = code, ["errmsg"] = message });
        }

        private static void Json(HttpListenerContext context, JObject o)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(o.ToString(Newtonsoft.Json.Formatting.None));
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
