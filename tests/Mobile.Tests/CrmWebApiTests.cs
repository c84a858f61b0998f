/*
 * Tests the served site through one CrmWebApiFixture shared by this class. One test reads the
 * seeded card's transfer through the POSTDATA action, one sends a hundred quick requests to an
 * unknown operation, and one checks the message and false Result of each refused sign-in and
 * session case. Each test signs in for itself, so no test depends on another test's token.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mobile.Tests
{
    public class CrmWebApiTests : IClassFixture<CrmWebApiFixture>
    {
        private readonly CrmWebApiFixture web;

        public CrmWebApiTests(CrmWebApiFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void SignedInApplicationReadsACardsTransfersThroughTheMembershipOperation()
        {
            string token = web.Login();

            // ActionName names the operation to run, and FGuestCardId picks card 100001, which the
            // fixture seeded.
            JObject membership = web.Post("POSTDATA", new { ActionName = "Membership/gettransinfo", UserToken = token, PostData = new { FGuestCardId = 100001 } });

            Assert.True((bool)membership["Result"], membership.ToString());
            // Assert.Single returns the one transfer and fails if there are none or several; the
            // fixture seeded exactly one.
            var transfer = (JObject)Assert.Single((JArray)membership["ReturnValue"]);
            Assert.Equal("8800001", (string)transfer["FGuestCardNo"]);
            Assert.Equal("Demo shop", (string)transfer["FOrgName"]);
            Assert.Equal(50m, (decimal)transfer["FPledgeAmount"]);
        }

        [Fact]
        public void EveryQuickRequestToAnOperationIsAnswered()
        {
            string token = web.Login();

            // the operation's Response.End() on its own thread left some of these unanswered
            for (int i = 0; i < 100; i++)
            {
                JObject r = web.Post("POSTDATA", new { ActionName = "Membership/nosuch", UserToken = token, PostData = new { } });
                // ErrorCode 303 answers an operation name the site does not know, and each of the
                // hundred calls has to get it back.
                Assert.Equal("303", (string)r["ReturnValue"]["ErrorCode"]);
            }
        }

        [Fact]
        public void SignInAndSessionsRefuseWhatTheyCannotVouchFor()
        {
            JObject wrongPassword = web.Post("LOGIN", CrmWebApiFixture.LoginBody("bad"));
            // Each call changes one input of LoginBody: first the secret used for the signature,
            // then the app id while the signature stays correct, and each gets its own message.
            JObject wrongSign = web.Post("LOGIN", CrmWebApiFixture.LoginBody(CrmWebApiFixture.Password, secret: "other"));
            JObject unknownApp = web.Post("LOGIN", CrmWebApiFixture.LoginBody(CrmWebApiFixture.Password, appId: "nosuchapp"));
            JObject noSession = web.Post("POSTDATA", new { ActionName = "membership/get", UserToken = "nosuchtoken" });
            // DELETE is not an action the site serves, and it is refused even with a valid token.
            JObject unknownAction = web.Post("DELETE", new { ActionName = "coupon/get", UserToken = web.Login() });

            Assert.Equal("用户名或密码错误！", (string)wrongPassword["ReturnValue"]);
            Assert.Equal("参数签名错误！", (string)wrongSign["ReturnValue"]);
            Assert.Equal("appId错误！", (string)unknownApp["ReturnValue"]);
            // Error code 101 answers a session token the site does not hold.
            Assert.Equal("101", (string)noSession["ReturnValue"]["ErrorCode"]);
            Assert.Equal("未知请求！", (string)unknownAction["ReturnValue"]);
            foreach (JObject r in new[] { wrongPassword, wrongSign, unknownApp, noSession, unknownAction }) Assert.False((bool)r["Result"]);
        }
    }
}
