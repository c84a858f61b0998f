/*
 * Runs each exchange service job through the shared "web" collection fixture, which sends GET,
 * form and JSON requests and hands out connection ids, and compares each answer's ReturnCode and
 * Message with the service's numeric codes. Every test except the clock check writes state and
 * then reads it back through the matching route, so the read depends on the write having run first
 * in the same test. The tests use different user keys (201, 301, 302, 401) on data centre cloud1,
 * which keeps state written by one test out of another's checks.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ExchangeWeb.Tests
{
    /// <summary>
    /// Each job of the exchange web service, asked over HTTP on 127.0.0.1 through the application's
    /// own routes and controllers, as a POS client asks.
    /// </summary>
    [Collection("web")]
    public class ExchangeWebTests
    {
        /// <summary>
        /// Return codes as the answers carry them: OK on success, Empty when an accepted request
        /// has nothing to return, ParameterError for refused input, and NotExist when a Get finds
        /// no stored row.
        /// </summary>
        const int OK = 10200, Empty = 10400, ParameterError = 10401, NotExist = 10404;
        /// <summary>
        /// xUnit injects this from the "web" collection, so one fixture instance, and the service
        /// state behind it, is shared by every test in that collection.
        /// </summary>
        private readonly ExchangeWebFixture web;

        public ExchangeWebTests(ExchangeWebFixture fixture)
        {
            web = fixture;
        }

        [Fact]
        public void ServerTime_IsTheServersClock()
        {
            var text = web.Get("OpenHelp/Time/ServerTime");
            // The body is a JSON string, so it is deserialized first to strip the quotes and then
            // parsed in the exact millisecond format; InvariantCulture makes the parse independent
            // of the machine's locale.
            var time = DateTime.ParseExact(JsonConvert.DeserializeObject<string>(text), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // One minute of drift is allowed either way, and the raw text is the failure message,
            // so a failed check shows what the server answered.
            Assert.True(Math.Abs((time - DateTime.Now).TotalMinutes) < 1, text);
        }

        [Fact]
        public void RequestConnectPool_Get_HandsOutAnIdOnlyForThatUserAndType()
        {
            string conId = web.RequestConId("201", "Junior");
            // The id must be exactly 32 upper-case hexadecimal characters with nothing else around
            // them.
            Assert.Matches("^[0-9A-F]{32}$", conId);

            // The id is bound to its user key and request type: another user's request is refused
            // before its body is looked at any further.
            var r = web.PostJson("DataUpLoad/UpLoadV2/GetExchangeRetrans?requestConId=" + conId, ExchangeWebFixture.Body("202", "Junior", null));
            Assert.Equal(ParameterError, (int)r["ReturnCode"]);
            Assert.Equal("上传连接验证失败", (string)r["Message"]);
            // The refusal leaves the id with its owner, who can still use it.
            r = web.PostJson("DataUpLoad/UpLoadV2/GetExchangeRetrans?requestConId=" + conId, ExchangeWebFixture.Body("201", "Junior", null));
            // Empty rather than ParameterError shows that the owner's request passed the
            // connection check even though its body carries no data.
            Assert.Equal(Empty, (int)r["ReturnCode"]);

            // An empty requestType is refused as a parameter error instead of producing an id.
            var missing = JObject.Parse(web.Get("RequestExchange/RequestConnectPool/Get?userKey=201&requestType=&dbId="));
            Assert.Equal(ParameterError, (int)missing["ReturnCode"]);
        }

        [Fact]
        public void ExchangeState_SetThenGet_GivesTheRowVersionsPerTaskSequence()
        {
            // taskSeqs and rowVersions are repeated form keys that are read as parallel lists, so
            // sequence 1 pairs with version 100 and sequence 2 pairs with 200.
            var set = web.PostForm("RequestExchange/ExchangeState/Set",
                "appkey=YOUR_APP_KEY&dbId=cloud1&userKey=301&taskNo=5&taskSeqs=1&taskSeqs=2&rowVersions=100&rowVersions=200");
            Assert.Equal(OK, (int)set["ReturnCode"]);

            var get = JObject.Parse(web.Get("RequestExchange/ExchangeState/Get?dbId=cloud1&userKey=301&taskNo=5"));
            Assert.Equal(OK, (int)get["ReturnCode"]);
            // The test expects one row per pair in sequence order, so index 1 must carry TaskSeq 2
            // and RowVersion 200.
            var rows = (JArray)get["Data"];
            Assert.Equal(2, rows.Count);
            Assert.Equal(200L, (long)rows[1]["RowVersion"]);
            Assert.Equal(2, (int)rows[1]["TaskSeq"]);
        }

        [Fact]
        public void ExchangeState_Set_RefusesAWrongAppKeyAndUnpairedLists()
        {
            // The form has the same shape as a valid Set but carries appkey "other", and the
            // service must refuse it.
            var wrongKey = web.PostForm("RequestExchange/ExchangeState/Set",
                "appkey=other&dbId=cloud1&userKey=302&taskNo=5&taskSeqs=1&rowVersions=100");
            Assert.Equal(ParameterError, (int)wrongKey["ReturnCode"]);
            // Two sequences arrive with only one version, so the lists cannot be paired and the
            // request is refused with the mismatch message.
            var unpaired = web.PostForm("RequestExchange/ExchangeState/Set",
                "appkey=YOUR_APP_KEY&dbId=cloud1&userKey=302&taskNo=5&taskSeqs=1&taskSeqs=2&rowVersions=100");
            Assert.Equal("序号和时间戳对应不上", (string)unpaired["Message"]);

            // Nothing was stored for that user and task.
            var get = JObject.Parse(web.Get("RequestExchange/ExchangeState/Get?dbId=cloud1&userKey=302&taskNo=5"));
            Assert.Equal(NotExist, (int)get["ReturnCode"]);
        }

        [Fact]
        public void BillExchangeState_SetBillThenGetBill_GivesTheAskedBills()
        {
            // Two bills for user 401: bill 7 with status 0, and bill 8 with status -1 and a
            // message that the read-back uses to identify it.
            var body = JsonConvert.SerializeObject(new
            {
                appkey = "YOUR_APP_KEY",
                dbId = "cloud1",
                userKey = "401",
                billExchangeStates = new[]
                {
                    new { BillID = 7L, ShopDay = new DateTime(2026, 12, 1), BillMD5 = "a1", SeqUID = "s7", Status = 0, Msg = "" },
                    new { BillID = 8L, ShopDay = new DateTime(2026, 12, 1), BillMD5 = "a2", SeqUID = "s8", Status = -1, Msg = "调整" },
                }
            });
            var set = web.PostJson("RequestExchange/BillExchangeState/SetBill", body);
            Assert.Equal(OK, (int)set["ReturnCode"]);

            // Bills 8 and 9 are asked for, but only 8 was stored, so exactly one row comes back,
            // and its Msg confirms that it is bill 8.
            var get = JObject.Parse(web.Get("RequestExchange/BillExchangeState/GetBill?dbId=cloud1&userKey=401&billIds=8&billIds=9"));
            Assert.Equal(OK, (int)get["ReturnCode"]);
            var bills = (JArray)get["Data"];
            Assert.Single(bills);
            Assert.Equal("调整", (string)bills[0]["Msg"]);

            // A request that names only an unstored id gets NotExist instead of OK with an empty
            // list.
            var none = JObject.Parse(web.Get("RequestExchange/BillExchangeState/GetBill?dbId=cloud1&userKey=401&billIds=9"));
            Assert.Equal(NotExist, (int)none["ReturnCode"]);
        }
    }
}
