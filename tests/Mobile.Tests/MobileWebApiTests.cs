/*
 * Tests the mobile API over HTTP against the site that CrmWebApiFixture serves, and also calls
 * helpers directly. Client makes an HttpClient with its own cookie container, so a login's session
 * cookie goes with that client's later posts, while a new client starts with no session. Post
 * sends a JSON body to a path under the fixture's BaseUrl and parses the reply. Action and Login
 * wrap an action name with its PosData. Run builds a helper from the prefix plus the action name
 * and calls it with a Context on the fixture's database and no HttpContext, and Data picks the
 * data member out of its answer.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Web.API.MobileApiFactory;
using IxbeNo.DE.Mobile.Web.API.MobileApiInterface;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mobile.Tests
{
    /// <summary>
    /// 096's mobile web API (Mobile.cymapi) on the platform's web site, served by the 053 fixture; the
    /// stock parameters its helpers read are this assembly's settings. A client keeps the session cookie.
    /// </summary>
    public class MobileWebApiTests : IClassFixture<CrmWebApiFixture>
    {
        private const string Helper = "IxbeNo.DE.Mobile.Web.API.Helper.", Assembly = "IxbeNo.DE.Mobile.Web.API";
        private readonly CrmWebApiFixture web;

        public MobileWebApiTests(CrmWebApiFixture web)
        {
            this.web = web;
        }

        private static HttpClient Client()
        {
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(120) };
        }

        private JObject Post(HttpClient client, string file, string body)
        {
            // .Result blocks on the asynchronous calls. The body is parsed whatever the HTTP
            // status, so refusals are checked by their code and msg.
            var resp = client.PostAsync(web.BaseUrl + file, new StringContent(body, Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(resp.Content.ReadAsStringAsync().Result);
        }

        private JObject Action(HttpClient client, string action, object posData)
        {
            // PosData is serialised twice, first to a JSON string and then as a string value in
            // the body, for example {"Action":"SYSTEMPARAMSERVICE","PosData":"{\"OrgId\":101}"}.
            return Post(client, "Mobile.cymapi", JObject.FromObject(new { Action = action, PosData = JObject.FromObject(posData).ToString() }).ToString());
        }

        private JObject Login(HttpClient client, string password)
        {
            // Unlike Action, this puts PosData in the body as a nested object rather than a
            // string, and the handler still accepts it.
            return Post(client, "Mobile.cymapi", JObject.FromObject(new { Action = "LOGIN", PosData = new { AcctId = CrmWebApiFixture.Database, UserName = CrmWebApiFixture.User, Password = password } }).ToString());
        }

        private static JSONObject Run(string action, string formId, object posData)
        {
            IApiServiceExecute helper = ApiServiceFactory.CreateInstance<IApiServiceExecute>(Helper + action, Assembly);
            // The helper gets only a Context carrying the fixture's database name and a null
            // HttpContext, so no session or login is involved.
            return helper.Execute(formId, JObject.FromObject(posData).ToString(), new Context { DBId = CrmWebApiFixture.Database }, null);
        }

        private static JToken Data(JSONObject answer)
        {
            return JObject.Parse(KDObjectConverter.SerializeObject(answer))["data"];
        }

        [Fact]
        public void MobileLoginSignsTheUserInAndRefusesAWrongPassword()
        {
            // Each login uses a new client, so the wrong password cannot ride on a session cookie
            // from the right one.
            JObject right = Login(Client(), CrmWebApiFixture.Password);
            JObject wrong = Login(Client(), "bad");

            Assert.Equal(0, (int)right["code"]);
            Assert.Equal(5, (int)wrong["code"]);
            Assert.Equal("用户名或密码错误！", (string)wrong["msg"]);
        }

        [Fact]
        public void SignedInActionsStopAtTheMobileOrderLicence()
        {
            HttpClient client = Client();
            // The login answer is ignored; what matters is the session cookie the client now holds
            // for the actions below.
            Login(client, CrmWebApiFixture.Password);

            // no light app edition and no licence in the stand-in host: every action, known or not, is refused
            foreach (string action in new[] { "SYSTEMPARAMSERVICE", "SYSTEMPROFILEQUERY", "CancelOrder", "NOSUCH" })
            {
                // Every action gets code 1 with the licence message, whether or not a helper
                // exists for it, so the licence check comes before the helper lookup.
                JObject r = Action(client, action, new { OrgId = 101 });
                Assert.Equal(1, (int)r["code"]);
                Assert.Equal("版本信息有误，无法占用许可", (string)r["msg"]);
            }
        }

        [Fact]
        public void TheOlderSingleHandlerSignsInAndStopsAtTheLicenceToo()
        {
            HttpClient client = Client();
            // The single handler takes PosData as a JSON string. One client sends the wrong login,
            // then the right one, then CANCELORDER, so the cancel carries the session from the
            // right login.
            JObject wrong = Post(client, "single/Mobile.cymapi", JObject.FromObject(new { Action = "LOGIN", PosData = JObject.FromObject(new { AcctId = CrmWebApiFixture.Database, UserName = CrmWebApiFixture.User, Password = "bad" }).ToString() }).ToString());
            JObject right = Post(client, "single/Mobile.cymapi", JObject.FromObject(new { Action = "LOGIN", PosData = JObject.FromObject(new { AcctId = CrmWebApiFixture.Database, UserName = CrmWebApiFixture.User, Password = CrmWebApiFixture.Password }).ToString() }).ToString());
            JObject cancel = Post(client, "single/Mobile.cymapi", JObject.FromObject(new { Action = "CANCELORDER", PosData = "{\"Numbers\":[\"YH0112\"]}" }).ToString());

            Assert.Equal(5, (int)wrong["code"]);
            Assert.Equal(0, (int)right["code"]);
            Assert.Equal(1, (int)cancel["code"]);
            Assert.Equal("版本信息有误，无法占用许可", (string)cancel["msg"]);
        }

        [Fact]
        public void TheActionPicksItsHelperWhichQueriesTheSystemParameters()
        {
            // SYSTEMPARAMSERVICE, SystemProfileQuery and SYSTEMPROFILEQUERY all resolve a helper,
            // so the factory matches the type name regardless of its case.
            JSONObject param = Run("SYSTEMPARAMSERVICE", null, new { OrgId = 101 });
            JSONObject profile = Run("SystemProfileQuery", "JALMEREN_StockParameter", new { OrgId = 101, Key = "FOrderEndTime" });
            // Without OrgId the helper answers with a msg naming the missing parameter instead of
            // throwing.
            JSONObject noOrg = Run("SYSTEMPROFILEQUERY", "JALMEREN_StockParameter", new { Key = "FOrderEndTime" });

            Assert.Equal(0, param.GetInt("code"));
            Assert.True((bool)Data(param)["FIsMultiUnitCheck"], KDObjectConverter.SerializeObject(param));
            Assert.Equal("17:30", (string)Data(profile)["Value"]);
            Assert.Equal("参数[OrgId]不能为空", noOrg.GetString("msg"));
            // an action naming no helper: the handlers answer ERROR_ACTION with this failure
            Assert.ThrowsAny<TypeLoadException>(() => Run("NOSUCH", null, new { }));
        }

        [Fact]
        public void HandlersRefuseWhatTheyCannotServe()
        {
            HttpClient client = Client();
            // A new client has no session cookie, so even a well-formed action is refused with
            // code 13.
            JObject noSession = Action(client, "SYSTEMPARAMSERVICE", new { OrgId = 101 });
            // Without PosData the body is refused with code 11 before any action is looked up.
            JObject noPosData = Post(client, "Mobile.cymapi", "{\"Action\":\"SYSTEMPARAMSERVICE\"}");
            JObject noAction = Post(client, "Mobile.cymapi", "{\"kdAppId\":\"a\",\"nonce\":\"1\",\"sign\":\"x\"}");

            Assert.Equal(13, (int)noSession["code"]);
            Assert.Equal("上下文为空！", (string)noSession["msg"]);
            Assert.Equal(11, (int)noPosData["code"]);
            Assert.Equal("参数错误，请检查。", (string)noPosData["msg"]);
            // a body without Action goes to the payment callback, which serves only Mobile.cymapi/PayCallBack
            Assert.Equal(10, (int)noAction["code"]);
            Assert.Equal("接口不存在。", (string)noAction["msg"]);
        }
    }
}
