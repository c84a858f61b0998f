/*
 * Each test gets its own database built from sql/attachment.sql, its own platform server on a free
 * loopback port, and a separate AppDomain whose Runner redirects the platforms' origins to that
 * server. Run serializes the action's data, hands it to the runner with the database id, action
 * name and form, and parses the JSON answer; the tests check its code, data and msg and the rows
 * in T_BAS_ATTACHMENT. Dispose unloads the domain, disposes the platform server and drops the
 * database.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using MobilePlatform;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mobile.Tests
{
    /// <summary>
    /// 096's attachment actions (AttachmentUpload, AttachmentQuery, AttachmentDelete) on 022's mobile attachment
    /// services, each helper made by ApiServiceFactory as the business handler makes it (through the site every
    /// action stops at the licence), on a database of their own (022's sql/attachment.sql). The media come from
    /// the mobile platforms' stand-in on a free port, where the helpers' domain sends the platforms' origins.
    /// </summary>
    public class MobileAttachmentTests : IDisposable
    {
        private const string Form = "DE_SCMS_ApplyGools";
        /// <summary>
        /// A new database name for each instance; xUnit builds one instance per test, so every test
        /// starts from freshly created tables.
        /// </summary>
        private readonly Context ctx = new Context { DBId = "ixbeno_mobatt_" + Guid.NewGuid().ToString("N").Substring(0, 12) };
        private readonly MobilePlatformServer platform;
        private readonly AppDomain domain;
        private readonly Runner runner;

        public MobileAttachmentTests()
        {
            DBUtils.Execute(new Context(), "CREATE DATABASE " + ctx.DBId);
            DBUtils.Execute(ctx, File.ReadAllText("sql/attachment.sql"));
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // The listener only reserves a free port to build the origin, and it is stopped so the
            // platform server can bind that port.
            string origin = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // The platform server is fed apps.json and the media folder from the test output
            // directory.
            platform = new MobilePlatformServer(origin, Path.Combine(dir, "apps.json"), Path.Combine(dir, "media"));
            platform.Start();
            var setup = AppDomain.CurrentDomain.SetupInformation;
            // The new domain shares this one's application base and configuration file, while
            // prefixes registered inside it stay in it and go away when Dispose unloads it.
            domain = AppDomain.CreateDomain("attachments", null, new AppDomainSetup { ApplicationBase = setup.ApplicationBase, ConfigurationFile = setup.ConfigurationFile });
            runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
            // Runs before any action, so every platform request the helpers make goes to the local
            // server.
            runner.SendPlatformsTo(origin);
        }

        public void Dispose()
        {
            // The domain is unloaded first, so the helpers stop using the platform server and the
            // database before either is removed.
            AppDomain.Unload(domain);
            platform.Dispose();
            DBUtils.Execute(new Context(), "DROP DATABASE IF EXISTS " + ctx.DBId);
        }

        public class Runner : MobileFormOperationTests.HelperRunner
        {
            public void SendPlatformsTo(string origin)
            {
                // Each listed origin is registered with a PlatformRequestCreator for origin, so
                // web requests whose URLs start with it are created by that creator.
                foreach (string p in new[] { "https://yunzhijia.com", "https://api.weixin.qq.com", "https://qyapi.weixin.qq.com" })
                    WebRequest.RegisterPrefix(p, new PlatformRequestCreator(origin));
            }
        }

        private JToken Run(string action, object posData)
        {
            // The runner returns text, which is parsed here so the tests can index code, data and
            // msg.
            return JToken.Parse(runner.Run(ctx.DBId, action, Form, JToken.FromObject(posData).ToString()));
        }

        [Fact]
        public void TheJsSdkConfigIsSignedWithThePublicAccountsTicket()
        {
            // Stores public account wx0001 with its secret; the config request below names that
            // account.
            DBUtils.Execute(ctx, "INSERT INTO T_BAS_WXOFFICIALACC VALUES (1, @id, @secret)", new System.Collections.Generic.List<SqlParam> {
                new SqlParam("@id", KDDbType.String, "wx0001"), new SqlParam("@secret", KDDbType.String, "wxsecret") });
            JToken config = Run("GetJssdkConfig", new { MobileAppType = 6, OrgId = 101, AppId = "wx0001", PageUrl = "http://127.0.0.1/m" });

            Assert.Equal(0, (int)config["code"]);
            Assert.Equal("wx0001", (string)config["data"]["appId"]);
            // The signature must be 40 upper-case hex characters, the length of a SHA-1 digest
            // written in hex.
            Assert.Matches("^[0-9A-F]{40}$", (string)config["data"]["signature"]);
        }

        [Fact]
        public void ACloudHubMediumIsKeptAsTheBillsAttachmentFoundAndDeleted()
        {
            // Uploads medium m001 for bill 100001 with app type 2; the next lines read the stored
            // name and then query, delete and query again in that order.
            JToken upload = Run("AttachmentUpload", new { MobileAppType = "2", MediaIdList = new[] { "m001" }, FormId = Form, BillId = "100001", BillNO = "YH0101" });
            string name = DBUtils.ExecuteScalar<string>(ctx, "SELECT FATTACHMENTNAME FROM T_BAS_ATTACHMENT WHERE FINTERID = '100001'", null);
            JToken query = Run("AttachmentQuery", new { MobileAppType = "2", FormId = Form, BillId = "100001" });
            JToken delete = Run("AttachmentDelete", new { MobileAppType = "2", FileList = query["data"] });
            JToken after = Run("AttachmentQuery", new { MobileAppType = "2", FormId = Form, BillId = "100001" });

            Assert.Equal(0, (int)upload["code"]);
            // The stored name is the medium id followed by a .gif extension.
            Assert.Equal("m001.gif", name);
            // The query's data, a one-element array, is passed unchanged to the delete as its
            // FileList.
            Assert.Equal(new JArray("100001").ToString(), query["data"].ToString());
            Assert.Equal(0, (int)delete["code"]);
            // After the delete, the same query finds no attachment for the bill.
            Assert.Equal(0, ((JArray)after["data"]).Count);
        }

        [Fact]
        public void AWeChatMediumIsFetchedWithTheTokenOfThePublicAccountsSecret()
        {
            DBUtils.Execute(ctx, "INSERT INTO T_BAS_WXOFFICIALACC VALUES (1, 'wx0001', 'wxsecret')");
            JToken upload = Run("AttachmentUpload", new { MobileAppType = "1", AppId = "wx0001", MediaIdList = new[] { "m001" }, FormId = Form, BillId = "100002" });
            // The same upload with an account id that is not in T_BAS_WXOFFICIALACC is refused
            // with the configuration message.
            JToken noAccount = Run("AttachmentUpload", new { MobileAppType = "1", AppId = "wx0404", MediaIdList = new[] { "m001" }, FormId = Form, BillId = "100002" });

            Assert.Equal(0, (int)upload["code"]);
            // The successful upload stores exactly one row for bill 100002, so the refused one
            // added nothing.
            Assert.Equal(1L, DBUtils.ExecuteScalar<long>(ctx, "SELECT COUNT(*) FROM T_BAS_ATTACHMENT WHERE FINTERID = '100002'", 0L));
            Assert.EndsWith("请在业务云平台-微信公众号中配置当前公众号的信息", (string)noAccount["msg"]);
        }

        [Fact]
        public void APlatformRefusalAndAMissingTokenAreTheUploadsMessage()
        {
            // m404 is a medium id that the platform server refuses.
            JToken unknown = Run("AttachmentUpload", new { MobileAppType = "2", MediaIdList = new[] { "m404" }, FormId = Form, BillId = "100001" });
            // company WeChat takes the token the platform gave at the user's sign-in, which this context has not
            JToken noToken = Run("AttachmentUpload", new { MobileAppType = "3", MediaIdList = new[] { "m001" }, FormId = Form, BillId = "100001" });

            // The refusal comes back as code 999, with the platform's error text in msg.
            Assert.Equal(999, (int)unknown["code"]);
            Assert.Contains("invalid media_id", (string)unknown["msg"]);
            Assert.EndsWith("ctx.ThirdApp is null", (string)noToken["msg"]);
            // The table starts empty in this test's own database, so a count of 0 shows that
            // neither refused upload stored a row.
            Assert.Equal(0L, DBUtils.ExecuteScalar<long>(ctx, "SELECT COUNT(*) FROM T_BAS_ATTACHMENT", 0L));
        }
    }
}
