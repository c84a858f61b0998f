/*
 * Exercises the membership and card services of IxbeNo.DE.App.Core against a MariaDB database that
 * Setup builds, and compares the answers and the rows those services leave behind. Most tests go
 * through MembershipServiceHelper.Process with an action name and a JSON body; others call
 * CardJournalService, the sequence helpers or ContactServiceHelper directly. The tests share the
 * one database ixbeno_appcorecrm_test, so each starts by calling Setup, which rewrites the same
 * seed rows to put every test back on the same cards.
 */
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper.CRM;
using Xunit;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// 014's membership service (CRM/) and the VIP platform card service behind it (RETAIL/), called
    /// through 108's helper -> 045's map -> IxbeNo.DE.App.Core, on tables made here (database
    /// ixbeno_appcorecrm_test). The test settings name the development parameter FVipPlatform = 1.
    /// </summary>
    public class AppCoreCrmTests
    {
        private static Context Setup()
        {
            // The fixed database name and user 100001 are shared by all tests, so the seed rows
            // must be rewritten on each run rather than only inserted once.
            var ctx = new Context { DBId = "ixbeno_appcorecrm_test", UserId = 100001 };
            // IF NOT EXISTS lets every test call Setup again on a database an earlier test already
            // made.
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            DBUtils.Execute(ctx, File.ReadAllText("sql/crm_membership.sql"));
            DBUtils.Execute(ctx, File.ReadAllText("sql/retail_vipcard.sql"));
            // REPLACE resets the card rows in place on a reused database; card 300002 differs from
            // 300001 only in FFORBIDSTATUS 'B', which is what the forbidden-card test relies on.
            DBUtils.Execute(ctx, @"DELETE FROM T_ORG_ORGANIZATIONS_L; INSERT INTO T_ORG_ORGANIZATIONS_L (FORGID, FLOCALEID, FNAME) VALUES (1, 2052, 'Demo shop');
                REPLACE INTO T_CRM_PLEDGEBALANCETRANS (FID, FORGID, FGUESTCARDID, FGUESTCARDNO, FDIRECTION, FAMOUNT, FPLEDGEAMOUNT, FDATE)
                  VALUES (100001, 1, 100001, '8800001', 1, 50, 50, '2024-01-05');
                REPLACE INTO T_CRM_GUESTCARD (FID, FNUMBER, FUSABLETOTALSCORE, FTOTALSCORE, FACCUMULATIVETOTALSCORE) VALUES (100001, '8800001', 0, 0, 0);
                REPLACE INTO CMK_T_VIP_CARD (FCardID, FNUMBER, FDOCUMENTSTATUS, FFORBIDSTATUS, FCARDSTATUS) VALUES (300001, 'V8800001', 'A', 'A', 'A'), (300002, 'V8800002', 'A', 'B', 'A')");
            return ctx;
        }

        private static ResponseInfo Membership(Context ctx, string action, string postData)
        {
            // The action is prefixed with "Membership/" so the helper routes it to the membership
            // service.
            return MembershipServiceHelper.Process(ctx, new ContactInfo { ActionName = "Membership/" + action, PostData = postData });
        }

        [Fact]
        public void PledgeTransfersOfACardAreReadWithTheirOrganisation()
        {
            var res = Membership(Setup(), "gettransinfo", "{\"FGuestCardId\":100001}");

            Assert.True(res.Result);
            // Exactly one transfer row is expected for card 100001, joined to organisation 1's
            // name from T_ORG_ORGANIZATIONS_L.
            var row = Assert.Single((DynamicObjectCollection)res.ReturnValue);
            Assert.Equal("Demo shop", row["FOrgName"]);
            Assert.Equal(50m, row["FPledgeAmount"]);
        }

        [Fact]
        public void OnTheVipPlatformAPosCardCheckReadsTheRetailCardAndRefusesAForbiddenOne()
        {
            Context ctx = Setup();

            var usable = Membership(ctx, "checkposcardstatus", "{\"FGuestCardNo\":\"V8800001\"}");
            var forbidden = Membership(ctx, "checkposcardstatus", "{\"FGuestCardNo\":\"V8800002\"}");
            // 8800001 exists only as a CRM guest card, not in CMK_T_VIP_CARD, so on the VIP
            // platform it is treated as unknown and answered with "1".
            var unknown = Membership(ctx, "checkposcardstatus", "{\"FGuestCardNo\":\"8800001\"}");

            Assert.Equal(300001, ((DynamicObject)usable.ReturnValue)["FGuestCardId"]);
            Assert.False(forbidden.Result);
            Assert.Contains("会员卡不是非禁用状态", ((JSONObject)forbidden.ReturnValue)["ErrorMessage"].ToString());
            Assert.Equal("1", unknown.ReturnValue);
        }

        [Fact]
        public void AConsumeRetriedWhileItsFlowIdIsInProgressIsRefusedAndLeavesThatClaim()
        {
            Context ctx = Setup();
            // ConsumeFlowId is static and shared across tests, so the flow id is claimed by hand
            // here and released in the finally block even if an assertion fails.
            IxbeNo.DE.App.Core.CRMCommonService.ConsumeFlowId.Add("F426-INPROGRESS");
            try
            {
                var retry = Membership(ctx, "consume", "{\"FOrgId\":1,\"FPOSFlowId\":\"F426-INPROGRESS\",\"FGuestCardNo\":\"V8800001\"}");

                Assert.False(retry.Result);
                Assert.Equal(426, ((JSONObject)retry.ReturnValue)["ErrorCode"]);
                // The refused retry must not remove the claim that the in-progress consume still
                // holds.
                Assert.Contains("F426-INPROGRESS", IxbeNo.DE.App.Core.CRMCommonService.ConsumeFlowId);
            }
            finally
            {
                IxbeNo.DE.App.Core.CRMCommonService.ConsumeFlowId.Remove("F426-INPROGRESS");
            }
        }

        [Fact]
        public void PointsAreAddedAndDeductedButNeverBelowZero()
        {
            Context ctx = Setup();

            // Trace on card 100001 starting at 0 points: +30 gives 30, -20 gives 10, then -11
            // would give -1 and is refused with 430; card 999 does not exist and gets 401.
            var added = Membership(ctx, "guestcardpointchange", "{\"FGuestCardId\":100001,\"FPoint\":30}");
            var deducted = Membership(ctx, "guestcardpointchange", "{\"FGuestCardId\":100001,\"FPoint\":-20}");
            var tooMany = Membership(ctx, "guestcardpointchange", "{\"FGuestCardId\":100001,\"FPoint\":-11}");
            var noCard = Membership(ctx, "guestcardpointchange", "{\"FGuestCardId\":999,\"FPoint\":5}");

            Assert.Equal(30m, added.ReturnValue);
            Assert.Equal(10m, deducted.ReturnValue);
            Assert.False(tooMany.Result);
            Assert.Equal(430, ((JSONObject)tooMany.ReturnValue)["ErrorCode"]);
            Assert.Equal(401, ((JSONObject)noCard.ReturnValue)["ErrorCode"]);
            // The accumulated score stays at 30 after the deduction, so only the addition counts
            // towards it.
            Assert.Equal(30m, DBUtils.ExecuteScalar(ctx, "SELECT FACCUMULATIVETOTALSCORE FROM T_CRM_GUESTCARD WHERE FID = 100001", 0m));
        }

        /// <summary>Card 100001 with the fund and version columns the card updates write, at principal 70, version 1.</summary>
        private static Context CardWithFundColumns()
        {
            Context ctx = Setup();
            // Adds the fund and version columns the card updates write, then sets principal and
            // current balance to 70 at version 1.
            DBUtils.Execute(ctx, @"ALTER TABLE T_CRM_GUESTCARD ADD COLUMN IF NOT EXISTS FPLEDGEAMOUNT decimal(23,10) DEFAULT 0, ADD COLUMN IF NOT EXISTS FACCUMULATIVEPREPAY decimal(23,10) DEFAULT 0,
                  ADD COLUMN IF NOT EXISTS FACCUMULATIVEPRINCIPALAMOUNT decimal(23,10) DEFAULT 0, ADD COLUMN IF NOT EXISTS FACCUMULATIVEPRESENT decimal(23,10) DEFAULT 0,
                  ADD COLUMN IF NOT EXISTS FUNINVOICEDAMOUNT decimal(23,10) DEFAULT 0, ADD COLUMN IF NOT EXISTS FACCUMULATIVECONSUME decimal(23,10) DEFAULT 0,
                  ADD COLUMN IF NOT EXISTS FINVOICEDAMOUNT decimal(23,10) DEFAULT 0, ADD COLUMN IF NOT EXISTS FVERSION int DEFAULT 0;
                UPDATE T_CRM_GUESTCARD SET FPRINCIPALBALANCE = 70, FCURRENTBALANCE = 70, FVERSION = 1 WHERE FID = 100001");
            return ctx;
        }

        [Fact]
        public void AConsumeWriteOffGivesThePrincipalBackAndKeepsThePledge()
        {
            Context ctx = CardWithFundColumns();
            DBUtils.Execute(ctx, "UPDATE T_CRM_GUESTCARD SET FPLEDGEAMOUNT = 50 WHERE FID = 100001");
            // A consumed line that took the principal from 100 down to 70; writing it off must
            // bring the card back to 100.
            var consumed = DBUtils.ExecuteDynamicObject(ctx, @"SELECT 100001 AS FGuestCardId, 70 AS FPrincipalBalance, 100 AS FLastPrincipalBalance, 0 AS FPresentBalance,
                0 AS FLastPresentBalance, 0 AS FConsumeScore, 0 AS FUsableTotalScore, 0 AS FLastUsableTotalScore").ToList();

            DBUtils.ExecuteBatch(ctx, new IxbeNo.DE.App.Core.CardJournalService().CardWriteOff(ctx, System.DateTime.Now, 100001, new System.Collections.Generic.List<DynamicObject>(), consumed));

            Assert.Equal(100m, DBUtils.ExecuteScalar(ctx, "SELECT FPRINCIPALBALANCE FROM T_CRM_GUESTCARD WHERE FID = 100001", 0m));
            // The pledge of 50 set just before is left untouched by the write-off.
            Assert.Equal(50m, DBUtils.ExecuteScalar(ctx, "SELECT FPLEDGEAMOUNT FROM T_CRM_GUESTCARD WHERE FID = 100001", 0m));
        }

        [Fact]
        public void AnUpdateFromTheCardVersionReadBeforeAWriteOffDoesNotOverwriteTheBalanceItGaveBack()
        {
            Context ctx = CardWithFundColumns();
            var consumed = DBUtils.ExecuteDynamicObject(ctx, @"SELECT 100001 AS FGuestCardId, 70 AS FPrincipalBalance, 100 AS FLastPrincipalBalance, 0 AS FPresentBalance,
                0 AS FLastPresentBalance, 0 AS FConsumeScore, 0 AS FUsableTotalScore, 0 AS FLastUsableTotalScore").ToList();
            var service = new IxbeNo.DE.App.Core.CardJournalService();

            DBUtils.ExecuteBatch(ctx, service.CardWriteOff(ctx, System.DateTime.Now, 100001, new System.Collections.Generic.List<DynamicObject>(), consumed));
            // This update carries version 1, the version read before the write-off, and a balance
            // of 60.
            DBUtils.ExecuteBatch(ctx, new System.Collections.Generic.List<SqlObject> { service.GetCardSqlObject(new CardEntry { FID = 100001, FCurrentBalance = 60, FPrincipalBalance = 60, FVersion = 1 }) });

            // The balance stays at the 100 the write-off restored, so the update with the older
            // version does not overwrite it.
            Assert.Equal(100m, DBUtils.ExecuteScalar(ctx, "SELECT FPRINCIPALBALANCE FROM T_CRM_GUESTCARD WHERE FID = 100001", 0m));
        }

        [Fact]
        public void ConsumeJournalIdsAndBillNumbersTakenByManyThreadsAtOnceAreAllHandedOut()
        {
            Context ctx = Setup();
            // Registers metadata mapping CRM_ConsumeCard to T_CRM_CARDJOURNALACCOUNT so the
            // sequence helper can find the consume journal table.
            Kingdee.BOS.Host.FormMetadataStore.Register(Kingdee.BOS.Host.FormMetadataStore.Parse("{\"Id\":\"CRM_ConsumeCard\",\"Entities\":[{\"Key\":\"FBillHead\",\"TableName\":\"T_CRM_CARDJOURNALACCOUNT\"}]}"));
            var ids = new System.Collections.Concurrent.ConcurrentBag<long>();

            // 2000 requests run with up to 8 at a time; each FID is collected in a thread-safe
            // bag.
            System.Threading.Tasks.Parallel.For(0, 2000, new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 8 },
                i => ids.Add(IxbeNo.DE.App.Core.CRM.CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, IxbeNo.DE.App.Core.CRM.CardJournalType.CRM_ConsumeCard).FID));

            // All 2000 FIDs must be distinct, meaning no id is handed out twice under contention.
            Assert.Equal(2000, ids.Distinct().Count());
        }

        [Fact]
        public void AWechatCardSequenceWithoutACardRuleFailsInsteadOfHandingOutEmptyIds()
        {
            Context ctx = Setup();
            // No card rule exists in this database, so getting the sequence must throw rather than
            // return empty ids.
            Assert.ThrowsAny<System.Exception>(() => IxbeNo.DE.App.Core.CRM.GetWxCardSeqHelper.GetSeqEntity(ctx));
        }

        [Fact]
        public void OnTheVipPlatformACardTransactionFromAKnownBranchGoesOnToItsCardNumber()
        {
            Context ctx = Setup();
            // Branch B001 exists, so its request passes the branch check and its error moves on to
            // the card number; B999 is not in the table and gets the not-found message.
            DBUtils.Execute(ctx, "REPLACE INTO CMK_LS_Branch (FID, FNUMBER) VALUES (200001, 'B001')");
            System.Func<string, string> consume = branch => IxbeNo.DE.ServiceHelper.ContactServiceHelper.PostData(ctx,
                new ContactInfo { ActionName = "consumecard", PostData = "{\"BranchNumber\":\"" + branch + "\"}" }).ErrorMessage;

            Assert.Contains("CardNo", consume("B001"));
            Assert.Contains("在系统中不存在", consume("B999"));
        }

        [Fact]
        public void ExchangingAnOnlineCardToACardThatDoesNotExistFailsAndKeepsTheOldBinding()
        {
            Context ctx = Setup();
            // Adds the third-party columns and binds card 100002 to the online id wx-open-1.
            DBUtils.Execute(ctx, @"ALTER TABLE T_CRM_GUESTCARD ADD COLUMN IF NOT EXISTS FCREATEORGID bigint DEFAULT 0, ADD COLUMN IF NOT EXISTS FCARDTYPEID varchar(36) DEFAULT '',
                  ADD COLUMN IF NOT EXISTS FTHIRDPARTYTYPE varchar(20) DEFAULT '0', ADD COLUMN IF NOT EXISTS FTHIRDPARTYNO varchar(100) DEFAULT '';
                REPLACE INTO T_CRM_GUESTCARD (FID, FNUMBER, FTHIRDPARTYTYPE, FTHIRDPARTYID) VALUES (100002, '8800002', '1', 'wx-open-1')");

            // The new card 999 does not exist, so the exchange must fail.
            var res = Membership(ctx, "exbindofflinecard", "{\"FThirdPartyId\":\"wx-open-1\",\"FThirdPartyType\":\"1\",\"FOldGuestCardId\":100002,\"FNewGuestCardId\":999,\"FOperatorType\":3}");

            Assert.False(res.Result);
            // The old card still carries wx-open-1 after the failed exchange.
            Assert.Equal("wx-open-1", DBUtils.ExecuteScalar(ctx, "SELECT FTHIRDPARTYID FROM T_CRM_GUESTCARD WHERE FID = 100002", ""));
        }

        [Fact]
        public void TwentyConsumeJournalLinesSortWithTheCardBalanceLinesLast()
        {
            // Entries at even indices are card-balance consumes, so 10 of the 20 are true,
            // alternating with the rest.
            var lines = Enumerable.Range(0, 20).Select(i => new JournalEntry { IsCardBalanceConsume = i % 2 == 0 }).ToList();

            lines.Sort(JournalEntry.Compare);

            // After sorting, the first 10 are the non-balance lines and the last 10 are the
            // balance lines.
            Assert.Equal(Enumerable.Range(0, 20).Select(i => i >= 10), lines.Select(l => l.IsCardBalanceConsume));
        }
    }
}
