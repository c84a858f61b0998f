// Stand-in for the patch platform (the vendor's cloud service the update server manager calls
// over HTTP), which can't be had here. It serves the three routes the update BLL calls, from its
// own data file, on a loopback address:
//   GET  /Patch/Select?search=&orgId=&cloudVer=   patches of a cloud version for an enabled group
//   GET  /Patch/GetPatchAppIdAndName              application id -> name map
//   POST /GroupRegister/RegisterOrgId (orgId)     a group's name and status
// Replies are JSON {result, data} or {result, message}, result 1 = success.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PatchPlatform
{
    public class PatchPlatformServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JObject data;
        private Thread thread;

        /// <param name="prefix">e.g. http://127.0.0.1:8091/</param>
        /// <param name="dataFile">platform.json: orgs, apps, patches</param>
        public PatchPlatformServer(string prefix, string dataFile)
        {
            data = JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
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
                catch (Exception ex) { Reply(context, 500, new JObject { ["result"] = -1, ["message"] = ex.Message }); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.PathAndQuery);
            if (request.HttpMethod == "GET" && path.Equals("/Patch/Select", StringComparison.OrdinalIgnoreCase))
                Reply(context, 200, SelectPatches(request.QueryString));
            else if (request.HttpMethod == "GET" && path.Equals("/Patch/GetPatchAppIdAndName", StringComparison.OrdinalIgnoreCase))
                Reply(context, 200, new JObject { ["result"] = 1, ["data"] = data["apps"] ?? new JArray() });
            else if (request.HttpMethod == "POST" && path.Equals("/GroupRegister/RegisterOrgId", StringComparison.OrdinalIgnoreCase))
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                Reply(context, 200, RegisterOrgId(ParseForm(body)["orgId"]));
            }
            else
                Reply(context, 404, new JObject { ["result"] = -1, ["message"] = "not found: " + path });
        }

        /// <summary>
        /// A form body (a=1&amp;b=2, percent-encoded, + for space) as name/value pairs.
        /// </summary>
        private static NameValueCollection ParseForm(string body)
        {
            NameValueCollection form = new NameValueCollection();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : string.Empty;
            }
            return form;
        }

        private JToken FindOrg(string orgId)
        {
            return (data["orgs"] ?? new JArray()).FirstOrDefault(o => (string)o["orgId"] == orgId);
        }

        /// <summary>
        /// The group's name and status ("1" enabled); result -1 with a message for an unknown id.
        /// </summary>
        public JObject RegisterOrgId(string orgId)
        {
            JToken org = FindOrg(orgId);
            if (org == null)
                return new JObject { ["result"] = -1, ["message"] = string.Format("集团组织【{0}】不存在", orgId) };
            return new JObject { ["result"] = 1, ["data"] = new JObject { ["orgName"] = org["orgName"], ["status"] = org["status"] } };
        }

        /// <summary>
        /// Patches of the cloud version whose number or name contains the search text, for an
        /// enabled group; result 0 when none match, -1 for an unknown or disabled group.
        /// </summary>
        public JObject SelectPatches(NameValueCollection query)
        {
            string orgId = query["orgId"] ?? string.Empty;
            string cloudVer = query["cloudVer"] ?? string.Empty;
            string search = (query["search"] ?? string.Empty).Trim();
            JToken org = FindOrg(orgId);
            if (org == null || (string)org["status"] != "1")
                return new JObject { ["result"] = -1, ["message"] = string.Format("集团组织【{0}】未注册或未启用", orgId) };
            List<JObject> patches = (data["patches"] ?? new JArray()).Cast<JObject>()
                .Where(p => (string)p["cloudVer"] == cloudVer)
                .Where(p => search.Length == 0 || ((string)p["patch_no"]).Contains(search) || ((string)p["patch_name"]).Contains(search))
                .Select(p => { JObject c = (JObject)p.DeepClone(); c.Remove("cloudVer"); return c; })
                .ToList();
            if (patches.Count == 0)
                return new JObject { ["result"] = 0, ["message"] = "没有符合条件的补丁", ["data"] = new JArray() };
            return new JObject { ["result"] = 1, ["data"] = new JArray(patches) };
        }

        private static void Reply(HttpListenerContext context, int status, JObject body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }
    }
}
