/*
 * Sets up one running copy of the exchange web service for the whole test collection and tears it
 * down afterwards. The constructor creates a database for this run and runs the schema scripts
 * found in the numbered source folders. It then copies the web bin folder, Global.asax and a
 * rewritten Web.config to a temporary root, starts the host under mono, and waits until its port
 * accepts connections. Tests use Exec and Scalar for direct SQL and Get, Post and the helpers for
 * HTTP. Dispose kills the host and removes the folder and the database.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ExchangeWeb.Tests
{
    /// <summary>
    /// Makes the test database from the shipped schema files, copies the exchange web folder to a
    /// temporary root with its Web.config pointed at that database, and serves it on 127.0.0.1 at
    /// a free port through stubs/WebHost (Debian's xsp4 front end does not load on this Mono).
    /// </summary>
    public class ExchangeWebFixture : IDisposable
    {
        // A database of this run only, dropped at the end.
        public static readonly string Database = "ixbeno_exweb_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// Has no Database part, so it is used to create and drop this run's database.
        /// </summary>
        public const string ServerConn = "Server=127.0.0.1;Port=3306;Uid=ixbeno;Pwd=ixbeno;SslMode=None;AllowPublicKeyRetrieval=true;CharSet=utf8mb4";
        public static readonly string DbConn = ServerConn + ";Database=" + Database;

        public readonly string RepoRoot;
        public readonly string WebRoot;
        public readonly string BaseUrl;
        private readonly Process m_Server;
        /// <summary>
        /// One client serves all calls. Its 120-second timeout bounds each request, and every call
        /// blocks on .Result.
        /// </summary>
        private readonly HttpClient m_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };

        public ExchangeWebFixture()
        {
            RepoRoot = FindRepoRoot();
            using (var conn = new MySqlConnection(ServerConn))
            {
                conn.Open();
                new MySqlCommand("DROP DATABASE IF EXISTS " + Database + "; CREATE DATABASE " + Database + " CHARACTER SET utf8mb4;", conn).ExecuteNonQuery();
            }
            // Every .sql file under the repository is listed, but only some are run.
            foreach (var sql in Directory.GetFiles(RepoRoot, "*.sql", SearchOption.AllDirectories))
            {
                // Backslashes become slashes first, so the pattern also matches Windows paths.
                // Only files in a src folder of a directory numbered 060 to 074 are run. For
                // example, 067_x/src/a.sql runs, while 075_x/src/a.sql and 067_x/a.sql are
                // skipped.
                if (!Regex.IsMatch(sql.Replace('\\', '/'), "/0(6[0-9]|7[0-4])_[^/]+/src/")) continue;
                Exec(File.ReadAllText(sql));
            }

            WebRoot = Path.Combine(Path.GetTempPath(), "exchangeweb-" + Guid.NewGuid().ToString("N"));
            string web = Path.Combine(RepoRoot, "IxbeNo.DE.Exchange.Web");
            CopyDir(Path.Combine(web, "bin"), Path.Combine(WebRoot, "bin"));
            File.Copy(Path.Combine(web, "Global.asax"), Path.Combine(WebRoot, "Global.asax"));
            // The port is found free by briefly binding to port 0, and it is released again before
            // the host binds it.
            int port = FreePort();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            string config = File.ReadAllText(Path.Combine(web, "Web.config"));
            // Every Database= value in the config now names this run's database, and every
            // loopback URL with a port now points at this host, so calls the service makes to
            // those URLs reach this instance.
            config = Regex.Replace(config, "Database=[^;\"]*", "Database=" + Database);
            config = Regex.Replace(config, "http://127.0.0.1:[0-9]+/", BaseUrl);
            File.WriteAllText(Path.Combine(WebRoot, "Web.config"), config);

            string host = Path.Combine(RepoRoot, "stubs", "WebHost", "bin", "Debug", "WebHost.exe");
            var psi = new ProcessStartInfo("mono", string.Format("\"{0}\" --root \"{1}\" --address 127.0.0.1 --port {2}", host, WebRoot, port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // With MONO_IOMAP=all, Mono treats file paths case-insensitively and accepts
            // backslashes in them.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The queue's folder (stubs/Mono.Messaging.RabbitMQ), of this run only.
            psi.EnvironmentVariables["FILEQUEUE_ROOT"] = Path.Combine(WebRoot, "queue");
            m_Server = Process.Start(psi);
            // Both output streams are redirected and read asynchronously. Standard output is
            // dropped, and error lines are echoed with a [web] prefix.
            m_Server.OutputDataReceived += (s, e) => { };
            m_Server.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("[web] " + e.Data); };
            m_Server.BeginOutputReadLine();
            m_Server.BeginErrorReadLine();
            // Tries the port every 200 ms. After more than 100 failed tries, or once the host has
            // exited, the last SocketException is rethrown and the fixture fails.
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { if (i > 100 || m_Server.HasExited) throw; System.Threading.Thread.Sleep(200); }
            }
        }

        public void Exec(string sql)
        {
            using (var conn = new MySqlConnection(DbConn))
            {
                conn.Open();
                new MySqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public object Scalar(string sql)
        {
            using (var conn = new MySqlConnection(DbConn))
            {
                conn.Open();
                return new MySqlCommand(sql, conn).ExecuteScalar();
            }
        }

        public string Get(string path)
        {
            // GetStringAsync throws on a non-success status, unlike Post below.
            return m_Client.GetStringAsync(BaseUrl + path).Result;
        }

        public string Post(string path, string body, string contentType = "application/json")
        {
            // A null body is sent as an empty string. The answer text is returned whatever the
            // status code.
            var resp = m_Client.PostAsync(BaseUrl + path, new StringContent(body ?? "", Encoding.UTF8, contentType)).Result;
            return resp.Content.ReadAsStringAsync().Result;
        }

        public JObject PostJson(string path, string body)
        {
            return JObject.Parse(Post(path, body));
        }

        public JObject PostForm(string path, string form)
        {
            return JObject.Parse(Post(path, form, "application/x-www-form-urlencoded"));
        }

        /// <summary>
        /// A request body as a POS client posts it, for the database cloud1.
        /// </summary>
        public static string Body(string userKey, string requestType, object data, object extra = null)
        {
            // postTime is fixed, so a body built from the same arguments is the same on every run;
            // CloudDBId is always cloud1.
            var o = JObject.FromObject(new { UserKey = userKey, requestType = requestType, CloudDBId = "cloud1", postTime = new DateTime(2026, 12, 1, 9, 0, 0) });
            if (data != null) o["Data"] = JToken.FromObject(data);
            // Extra properties are copied onto the top level and overwrite any property of the
            // same name, such as task_Id.
            if (extra != null) foreach (var p in JObject.FromObject(extra).Properties()) o[p.Name] = p.Value;
            return o.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Asks the pool for a request connection id, as a client does before each exchange.
        /// </summary>
        public string RequestConId(string userKey, string requestType)
        {
            // dbId is left empty. The connection id comes back in Message, and any code other than
            // 10200 fails the calling test.
            var r = JObject.Parse(Get(string.Format("RequestExchange/RequestConnectPool/Get?userKey={0}&requestType={1}&dbId=", userKey, requestType)));
            Assert.Equal(10200, (int)r["ReturnCode"]);
            return (string)r["Message"];
        }

        public void Dispose()
        {
            // Each cleanup step has its own catch, so a failure in one does not skip the others.
            try { if (!m_Server.HasExited) m_Server.Kill(); m_Server.WaitForExit(5000); } catch { }
            try { Directory.Delete(WebRoot, true); } catch { }
            try
            {
                using (var conn = new MySqlConnection(ServerConn))
                {
                    conn.Open();
                    new MySqlCommand("DROP DATABASE IF EXISTS " + Database, conn).ExecuteNonQuery();
                }
            }
            catch { }
        }

        private static string FindRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "IxbeNoDE.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            // Copies folders recursively. File.Copy throws if a target file already exists, so the
            // copy runs into a newly made temporary root.
            foreach (var d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }

    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<ExchangeWebFixture> { }
}
