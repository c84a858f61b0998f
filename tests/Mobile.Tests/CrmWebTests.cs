/*
 * Drives the site's .galvivio handler and its two SOAP services through the shared
 * CrmWebApiFixture, with 099's POS tables added to the fixture's database. Requests go through the
 * local Post overloads, tokens come from Token, and results are checked in the answer and in the
 * database through DayCount and PayAmt, which write and read the same POS_TrunEndDataCount fields.
 * Each test that stores a count uses its own shop day (2024-03-01, 2024-03-03, 2024-03-04), so
 * their rows stay apart under the table's key. FoodsServiceHelper is also called in-process
 * against the same database.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.POS.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mobile.Tests
{
    /// <summary>
    /// 052's CRM handler (X.galvivio) and 099's WCF services (PosService.svc, FoodsService.svc) on the
    /// platform's web site, served by the same fixture as 053 with 099's POS tables in its data centre.
    /// </summary>
    public class CrmWebTests : IClassFixture<CrmWebApiFixture>
    {
        private readonly CrmWebApiFixture web;
        /// <summary>
        /// Bound to the fixture's database, so direct reads and writes here see what the served
        /// site stored.
        /// </summary>
        private readonly Context ctx = new Context { DBId = CrmWebApiFixture.Database };
        /// <summary>
        /// Static, so all tests in the class share one client and its connections.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };

        public CrmWebTests(CrmWebApiFixture web)
        {
            this.web = web;
            // xUnit builds a new instance for every test, so the POS script runs again before each
            // test on the same database.
            DBUtils.Execute(ctx, File.ReadAllText("sql/pos_tables.sql"));
        }

        private string Post(string file, string body)
        {
            // Returns the raw body regardless of status code, because some refusals come back as
            // plain text rather than JSON.
            var resp = client.PostAsync(web.BaseUrl + file, new StringContent(body, Encoding.UTF8, "application/json")).Result;
            return resp.Content.ReadAsStringAsync().Result;
        }

        private JObject Post(string file, object body)
        {
            // Parse throws on a non-JSON answer, so the string overload is used where plain text
            // is expected.
            return JObject.Parse(Post(file, JObject.FromObject(body).ToString()));
        }

        private JObject Login(string password)
        {
            // This handler's sign-in sends only PostData, with no AppId or signature, unlike the
            // CRM/LOGIN.json request built by LoginBody.
            return Post("LOGIN.galvivio", new { PostData = new { AccountID = CrmWebApiFixture.Database, UserName = CrmWebApiFixture.User, Password = password } });
        }

        private string Token()
        {
            JObject r = Login(CrmWebApiFixture.Password);
            Assert.True((bool)r["Result"], r.ToString());
            return (string)r["ReturnValue"];
        }

        private static object DayCount(string day, string station, decimal amount)
        {
            // One end-of-day count for shop 1 in which the paid amount equals the bill amount and
            // service, discount and kind amounts are zero; for example, DayCount("2024-03-01",
            // "01", 120.5m) stores FPayAmt 120.5 operated at "2024-03-01 22:00".
            return new { FShopID = "1", FShopDay = day, FStationNo = station, FMorecont = 1, FIsEndDay = "1", FBillAmt = amount, FServerAmt = 0, FDiscAmt = 0, FKindAmt = 0, FPayAmt = amount, FOperateDate = day + " 22:00" };
        }

        private decimal PayAmt(string day, string station)
        {
            // Reads the paid amount for one shop day and station, passing both as parameters.
            return DBUtils.ExecuteScalar<decimal>(ctx, "SELECT FPayAmt FROM POS_TrunEndDataCount WHERE FShopDay = @d AND FStationNo = @s", -1,
                new SqlParam("@d", KDDbType.String, day), new SqlParam("@s", KDDbType.String, station));
        }

        [Fact]
        public void SignedInClientChangesACardsPointsThroughTheV1Membership()
        {
            // Both score fields are reset first, so the later check of 30 does not depend on
            // earlier runs against this database.
            DBUtils.Execute(ctx, "UPDATE T_CRM_GUESTCARD SET FUSABLETOTALSCORE = 0, FTOTALSCORE = 0 WHERE FID = 100001");

            JObject r = Post("V1.galvivio", new { ActionName = "membership/guestcardpointchange", UserToken = Token(), PostData = new { FGuestCardId = 100001, FPoint = 30 } });

            Assert.True((bool)r["Result"], r.ToString());
            // ReturnValue is the card's score after the change: 0 plus 30 gives 30, the same value
            // as the stored FUSABLETOTALSCORE.
            Assert.Equal(30m, (decimal)r["ReturnValue"]);
            Assert.Equal(30m, DBUtils.ExecuteScalar<decimal>(ctx, "SELECT FUSABLETOTALSCORE FROM T_CRM_GUESTCARD WHERE FID = 100001", -1));
        }

        [Fact]
        public void PosRequestWritesAWorkstationsClearMachineCounts()
        {
            // The POS handler takes the count in PostData and stores it under shop day 2024-03-01,
            // station 01.
            JObject r = Post("POS.galvivio", new { ActionName = "posdata/inserttrunenddata", UserToken = Token(), PostData = DayCount("2024-03-01", "01", 120.5m) });

            Assert.Equal("插入数据成功！", (string)r["ReturnValue"]);
            Assert.Equal(120.5m, PayAmt("2024-03-01", "01"));
        }

        /// <summary>Posts 099's request file of the service's GetData (README) with this run's data centre; the answer's Result and ReturnValue.</summary>
        private Tuple<bool, string> Soap(string service)
        {
            // The data centre name in the request file is replaced with this run's database, so
            // the service writes where PayAmt reads.
            string envelope = File.ReadAllText("requests/" + service + ".GetData.xml").Replace("ixbeno_galvivio", CrmWebApiFixture.Database);
            var req = new HttpRequestMessage(HttpMethod.Post, web.BaseUrl + service + ".svc") { Content = new StringContent(envelope, Encoding.UTF8, "text/xml") };
            // The SOAPAction header selects the GetData operation of the I-prefixed contract for
            // the named service.
            req.Headers.Add("SOAPAction", "\"http://tempuri.org/I" + service + "/GetData\"");
            XDocument answer = XDocument.Parse(client.SendAsync(req).Result.Content.ReadAsStringAsync().Result);
            XNamespace c = "http://schemas.datacontract.org/2004/07/IxbeNo.DE.Contracts";
            // Result and ReturnValue are found by their data contract namespace anywhere in the
            // envelope; a missing Result fails the test and shows the whole answer.
            XElement result = answer.Descendants(c + "Result").FirstOrDefault();
            Assert.True(result != null, answer.ToString());
            return Tuple.Create((bool)result, (string)answer.Descendants(c + "ReturnValue").Single());
        }

        [Fact]
        public void WcfServicesAnswerTheRequestFilesInTheSite()
        {
            // Order matters here: the second FoodsService call sends the same record again, so it
            // has to come after the first call has stored it.
            var stored = Soap("FoodsService");
            var again = Soap("FoodsService");
            var posAnswer = Soap("PosService");

            Assert.True(stored.Item1);
            Assert.Equal("插入数据成功！", stored.Item2);
            // 66 is the pay amount the FoodsService request file stores for day 2024-03-04,
            // station 01.
            Assert.Equal(66m, PayAmt("2024-03-04", "01"));
            // the same shop, day, station and shift again: the key refuses the row
            Assert.False(again.Item1);
            Assert.Equal("插入数据失败！请检查数据格式是否正确，是否主键重复！", again.Item2);
            Assert.True(posAnswer.Item1);
        }

        [Fact]
        public void FoodsServiceHelperReachesFoodsServiceThroughTheContractsMap()
        {
            // Called in-process with ctx instead of over HTTP; the TRUNENDDATA action carries
            // DayCount's JSON to FoodsService, which stores the row for 2024-03-03.
            ResponseInfo r = FoodsServiceHelper.GetData(ctx, new ContactInfo { ActionName = "TRUNENDDATA", PostData = JObject.FromObject(DayCount("2024-03-03", "01", 42m)).ToString() });

            Assert.True(r.Result);
            Assert.Equal(42m, PayAmt("2024-03-03", "01"));
        }

        [Fact]
        public void HandlerRefusesWhatItCannotServe()
        {
            // The token is taken first and reused by every later call; the logout comes second to
            // last, so all the earlier uses still find the session open.
            string token = Token();
            JObject wrongPassword = Login("bad");
            // Sent as raw text and read as a string, because an unknown file name is answered with
            // plain text instead of JSON.
            string unknownFile = Post("DELETE.galvivio", JObject.FromObject(new { ActionName = "x", UserToken = token }).ToString());
            JObject notJson = JObject.Parse(Post("V1.galvivio", "not json"));
            JObject noSession = Post("V1.galvivio", new { ActionName = "membership/get", UserToken = "nosuchtoken" });
            JObject unknownController = Post("V1.galvivio", new { ActionName = "nosuch/get", UserToken = token });
            // An ActionName with no slash has no method part, so it is refused for its format.
            JObject noMethod = Post("POS.galvivio", new { ActionName = "posdata", UserToken = token });
            JObject loggedOut = Post("LOGOUT.galvivio", new { UserToken = token });
            // The same token used after LOGOUT is answered like an unknown session.
            JObject afterLogout = Post("V1.galvivio", new { ActionName = "membership/get", UserToken = token });

            Assert.Equal("用户名或密码错误！", (string)wrongPassword["ReturnValue"]);
            Assert.Equal("error action name", unknownFile);
            Assert.Equal("请求数据为空或不是有效的JSON格式", (string)notJson["ReturnValue"]);
            Assert.Equal("101", (string)noSession["ReturnValue"]["ErrorCode"]);
            Assert.Equal("无对应方法", (string)unknownController["ReturnValue"]);
            Assert.StartsWith("ActionName格式错误", (string)noMethod["ReturnValue"]);
            Assert.True((bool)loggedOut["Result"]);
            Assert.Equal("101", (string)afterLogout["ReturnValue"]["ErrorCode"]);
            // unknownFile is left out because its answer is plain text with no Result field.
            foreach (JObject r in new[] { wrongPassword, notJson, noSession, unknownController, noMethod, afterLogout }) Assert.False((bool)r["Result"]);
        }
    }
}
