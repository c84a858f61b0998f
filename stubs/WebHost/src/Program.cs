// Stand-in for the front end of Debian's xsp4. xsp4 4.2's Server class no longer loads on Mono 6.8
// (the TLS types it names left Mono.Security), so this short program serves the same kind of
// folder (Global.asax, Web.config, bin/) the way xsp4 does: ASP.NET's own hosting
// (System.Web.Hosting.ApplicationHost) runs the application in its own domain, and an HttpListener
// on the given address and port hands it each request.
// Usage: mono WebHost.exe --root DIR [--address 127.0.0.1] [--port 8080]
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web.Hosting;

namespace WebHost
{
    public static class Program
    {
        static RequestHost s_Host;
        static string s_Root;

        public static int Main(string[] args)
        {
            string address = "127.0.0.1", root = ".";
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--root": root = args[i + 1]; break;
                    case "--address": address = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            s_Root = Path.GetFullPath(root).TrimEnd('/') + "/";
            // The application's domain loads the host type from its own bin/.
            string self = typeof(Program).Assembly.Location;
            string inBin = Path.Combine(s_Root, "bin", Path.GetFileName(self));
            if (Path.GetFullPath(self) != Path.GetFullPath(inBin)) File.Copy(self, inBin, true);

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
            listener.Start();
            Console.WriteLine("Listening on http://{0}:{1}/ root {2}", address, port, s_Root);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static RequestHost Host(bool renew)
        {
            lock (typeof(Program))
            {
                if (s_Host == null || renew)
                    s_Host = (RequestHost)ApplicationHost.CreateApplicationHost(typeof(RequestHost), "/", s_Root);
                return s_Host;
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            try
            {
                var req = ctx.Request;
                byte[] body;
                using (var ms = new MemoryStream())
                {
                    req.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                string[] headers = new string[req.Headers.Count * 2];
                for (int i = 0; i < req.Headers.Count; i++)
                {
                    headers[2 * i] = req.Headers.GetKey(i);
                    headers[2 * i + 1] = req.Headers.Get(i);
                }
                string path = req.Url.AbsolutePath, query = req.Url.Query.TrimStart('?');
                string remote = req.RemoteEndPoint.Address.ToString();
                HostResponse res;
                try
                {
                    res = Host(false).Process(req.HttpMethod, path, query, headers, body, remote, req.LocalEndPoint.Port);
                }
                catch (AppDomainUnloadedException)
                {
                    // The application restarted (Web.config or bin/ changed): host it anew.
                    res = Host(true).Process(req.HttpMethod, path, query, headers, body, remote, req.LocalEndPoint.Port);
                }
                var resp = ctx.Response;
                resp.StatusCode = res.Status;
                for (int i = 0; i + 1 < res.Headers.Count; i += 2)
                {
                    string name = res.Headers[i], value = res.Headers[i + 1];
                    if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
                        || name.Equals("Connection", StringComparison.OrdinalIgnoreCase) || name.Equals("Keep-Alive", StringComparison.OrdinalIgnoreCase)) continue;
                    if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) resp.ContentType = value;
                    else resp.AddHeader(name, value);
                }
                resp.ContentLength64 = res.Body.Length;
                resp.OutputStream.Write(res.Body, 0, res.Body.Length);
                resp.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
            }
        }
    }
}
