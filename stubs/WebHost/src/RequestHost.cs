// Stand-in for the front end of Debian's xsp4 (see Program.cs): lives in the application's domain
// and runs one request through ASP.NET's HttpRuntime.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Transactions;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    /// <summary>
    /// Serializable, so Process returns a copy of the response to the calling domain rather than a
    /// proxy into the application's domain.
    /// </summary>
    [Serializable]
    public class HostResponse
    {
        public int Status = 200;
        public List<string> Headers = new List<string>();
        public byte[] Body = new byte[0];
    }

    public class RequestHost : MarshalByRefObject
    {
        /// <summary>
        /// A null lease keeps this cross-domain object alive for the life of its domain. With
        /// MarshalByRefObject's default lease, an idle host would be disconnected after some
        /// minutes and the next call through the proxy would fail.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public HostResponse Process(string verb, string path, string query, string[] headers, byte[] body, string remote, int port)
        {
            // Mono's service host leaves the transaction scope of its channel listener open on the thread
            // that opened it (the first request to a .svc); a request starts with no ambient transaction,
            // or its database work would join that one, which is never committed.
            Transaction.Current = null;
            var wr = new HostWorkerRequest(verb, path, query, headers, body, remote, port);
            HttpRuntime.ProcessRequest(wr);
            // HttpRuntime.ProcessRequest can return before the request is finished. EndOfRequest
            // sets Done, and only after that is Output complete.
            wr.Done.WaitOne();
            wr.Response.Body = wr.Output.ToArray();
            return wr.Response;
        }
    }

    public class HostWorkerRequest : SimpleWorkerRequest
    {
        readonly string m_Verb, m_Path, m_Query, m_Remote;
        readonly int m_Port;
        readonly byte[] m_Body;
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly HostResponse Response = new HostResponse();
        public readonly MemoryStream Output = new MemoryStream();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public HostWorkerRequest(string verb, string path, string query, string[] headers, byte[] body, string remote, int port)
            : base(path.TrimStart('/'), query, TextWriter.Null)
        {
            m_Verb = verb; m_Path = path; m_Query = query; m_Body = body; m_Remote = remote; m_Port = port;
            for (int i = 0; i + 1 < headers.Length; i += 2) m_Headers[headers[i]] = headers[i + 1];
        }

        public override string GetHttpVerbName() { return m_Verb; }
        public override string GetHttpVersion() { return "HTTP/1.1"; }
        public override string GetUriPath() { return m_Path; }
        // The whole path is the file path (SimpleWorkerRequest would take all after its first folder
        // as path info), so a handler mapped by extension under a folder (CRM/X.json) is found.
        public override string GetFilePath() { return m_Path; }
        public override string GetPathInfo() { return string.Empty; }
        public override string GetFilePathTranslated() { return Path.Combine(GetAppPathTranslated(), m_Path.TrimStart('/')); }
        public override string GetQueryString() { return m_Query; }
        public override string GetRawUrl() { return string.IsNullOrEmpty(m_Query) ? m_Path : m_Path + "?" + m_Query; }
        public override string GetRemoteAddress() { return m_Remote; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override int GetLocalPort() { return m_Port; }

        public override string GetKnownRequestHeader(int index)
        {
            string value;
            return m_Headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string value;
            return m_Headers.TryGetValue(name, out value) ? value : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            var list = new List<string[]>();
            foreach (var kv in m_Headers)
                if (GetKnownRequestHeaderIndex(kv.Key) < 0) list.Add(new[] { kv.Key, kv.Value });
            return list.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return m_Body; }
        public override int GetPreloadedEntityBodyLength() { return m_Body.Length; }
        public override int GetTotalEntityBodyLength() { return m_Body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription) { Response.Status = statusCode; }

        public override void SendKnownResponseHeader(int index, string value)
        {
            Response.Headers.Add(GetKnownResponseHeaderName(index));
            Response.Headers.Add(value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Response.Headers.Add(name);
            Response.Headers.Add(value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var fs = File.OpenRead(filename))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                byte[] buf = new byte[length < 0 ? fs.Length - offset : length];
                int n = fs.Read(buf, 0, buf.Length);
                Output.Write(buf, 0, n);
            }
        }

        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { Done.Set(); }
    }
}
