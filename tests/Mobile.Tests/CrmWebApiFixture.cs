/*
 * Creates a throwaway database and fills it from SQL scripts and inserts, copies the platform web
 * site into a temporary root, and starts WebHost under mono on a free loopback port, blocking
 * until that port accepts connections. Tests talk to the site through Post, which sends JSON to
 * CRM action URLs, and sign in through Login or LoginBody, which depend on the Database, User,
 * Password, AppId and AppSecret values seeded here. Dispose stops the server, deletes the root and
 * drops the database, and each step swallows its own failure so that the next step still runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mobile.Tests
{
    /// <summary>
    /// Makes a data centre database of this run (053's schema, a user demo/888888, the application
    /// crmapp with its secret, 014's membership tables with a card's transfer), copies the platform's
    /// web site (stubs/PlatformWeb) to a temporary root and serves it on 127.0.0.1 at a free port
    /// through stubs/WebHost.
    /// </summary>
    public class CrmWebApiFixture : IDisposable
    {
        /// <summary>
        /// Static, so every fixture instance and test class in this process shares one database
        /// name; twelve hex characters of a new GUID keep separate runs apart.
        /// </summary>
        public static readonly string Database = "ixbeno_crmweb_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public const string AppId = "crmapp", AppSecret = "s3cret", User = "demo", Password = "888888";

        public readonly string BaseUrl;
        private readonly string m_Root;
        private readonly Process m_Server;
        private readonly HttpClient m_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };

        public CrmWebApiFixture()
        {
            // Uses a context with no DBId because the database does not exist yet; every later
            // statement goes through ctx, which is bound to it.
            DBUtils.Execute(new Context(), "DROP DATABASE IF EXISTS " + Database + "; CREATE DATABASE " + Database);
            var ctx = new Context { DBId = Database };
            DBUtils.Execute(ctx, File.ReadAllText("sql/openapi_tables.sql"));
            // The password is stored as the Base64 of its SHA-256 digest, computed in SQL, so a
            // successful Login shows that the site hashes a posted password the same way.
            DBUtils.Execute(ctx, string.Format("INSERT INTO T_SEC_USER (FUSERID, FNAME, FPASSWORD) VALUES (100001, '{0}', TO_BASE64(UNHEX(SHA2('{1}', 256))))", User, Password));
            DBUtils.Execute(ctx, string.Format("INSERT INTO openapiauthinfo VALUES ('{0}', '{1}')", AppId, AppSecret));
            // 014's membership tables, a card and one pledge transfer of it.
            DBUtils.Execute(ctx, File.ReadAllText("sql/crm_membership.sql"));
            // Seeds organization 1 named Demo shop, card 100001 with number 8800001, and one
            // transfer of 50 on that card; the membership tests read back exactly these values.
            DBUtils.Execute(ctx, "INSERT INTO T_ORG_ORGANIZATIONS_L (FORGID, FLOCALEID, FNAME) VALUES (1, 2052, 'Demo shop'); INSERT INTO T_CRM_GUESTCARD (FID, FNUMBER) VALUES (100001, '8800001');"
                + " INSERT INTO T_CRM_PLEDGEBALANCETRANS (FID, FORGID, FGUESTCARDID, FGUESTCARDNO, FDIRECTION, FAMOUNT, FPLEDGEAMOUNT, FDATE) VALUES (100001, 1, 100001, '8800001', 1, 50, 50, '2024-01-05')");

            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "IxbeNoDE.slnx"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            string site = Path.Combine(repo, "stubs", "PlatformWeb");
            m_Root = Path.Combine(Path.GetTempPath(), "platformweb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(m_Root, "bin"));
            // Only bin, Web.config and the .svc files are copied into the served root.
            foreach (string f in Directory.GetFiles(Path.Combine(site, "bin"))) File.Copy(f, Path.Combine(m_Root, "bin", Path.GetFileName(f)));
            File.Copy(Path.Combine(site, "Web.config"), Path.Combine(m_Root, "Web.config"));
            foreach (string f in Directory.GetFiles(site, "*.svc")) File.Copy(f, Path.Combine(m_Root, Path.GetFileName(f)));

            // Binding port 0 lets the operating system pick a free port, and the listener is
            // stopped straight away so WebHost can bind the same port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            string host = Path.Combine(repo, "stubs", "WebHost", "bin", "Debug", "WebHost.exe");
            var psi = new ProcessStartInfo("mono", string.Format("\"{0}\" --root \"{1}\" --address 127.0.0.1 --port {2}", host, m_Root, port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // MONO_IOMAP=all makes mono's file lookups tolerant of case and path separator
            // differences.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            m_Server = Process.Start(psi);
            // The child's output and error are read asynchronously into empty handlers, which
            // keeps its pipes drained so it does not stall on a full buffer.
            m_Server.OutputDataReceived += (s, e) => { };
            m_Server.ErrorDataReceived += (s, e) => { };
            m_Server.BeginOutputReadLine();
            m_Server.BeginErrorReadLine();
            // Polls the port every 200 ms and gives up after about a hundred tries (roughly 20
            // seconds) or as soon as the server exits, rethrowing the last connection error.
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { if (i > 100 || m_Server.HasExited) throw; System.Threading.Thread.Sleep(200); }
            }
        }

        /// <summary>Posts the JSON body to CRM/ACTION.json and reads the answer.</summary>
        public JObject Post(string action, object body)
        {
            // The action becomes the file part of the URL, so LOGIN posts to CRM/LOGIN.json;
            // .Result blocks until the reply arrives, and Parse throws if the body is not a JSON
            // object.
            var resp = m_Client.PostAsync(BaseUrl + "CRM/" + action + ".json", new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(resp.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A sign-in request of the application, signed as the API asks (upper-case MD5 of the
        /// data centre, user, password and the application's secret).</summary>
        public static object LoginBody(string password, string appId = AppId, string secret = AppSecret)
        {
            // The signed text joins the four values with these keys in this order; passing a
            // different secret gives a signature that does not match the server's.
            string raw = string.Format("AccountID={0}&UserName={1}&Password={2}&AppSecret={3}", Database, User, password, secret);
            string sign;
            // BitConverter writes hex bytes in upper case separated by hyphens, and removing the
            // hyphens leaves 32 upper-case hex characters.
            using (var md5 = MD5.Create()) sign = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(raw))).Replace("-", "");
            // appId and the secret used for signing vary independently, so a test can send a known
            // app with a wrong signature or an unknown app with a right one.
            return new { AppId = appId, AppSign = sign, PostData = new { AccountID = Database, UserName = User, Password = password } };
        }

        public string Login()
        {
            // A refused sign-in fails the calling test and shows the whole answer; otherwise
            // ReturnValue is the session token that later requests send as UserToken.
            JObject r = Post("LOGIN", LoginBody(Password));
            Assert.True((bool)r["Result"], r.ToString());
            return (string)r["ReturnValue"];
        }

        public void Dispose()
        {
            // Kills the server if it is still running, then waits up to five seconds for it to
            // exit before the root it serves is deleted.
            try { if (!m_Server.HasExited) m_Server.Kill(); m_Server.WaitForExit(5000); } catch { }
            try { Directory.Delete(m_Root, true); } catch { }
            try { DBUtils.Execute(new Context(), "DROP DATABASE IF EXISTS " + Database); } catch { }
        }
    }
}
