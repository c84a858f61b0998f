/*
 * Runs CRM and base data service plug-ins through the Host test harness. Each test seeds a
 * database from a named SQL script, builds DynamicObject rows with Row, and passes them to
 * RunOperation or Push. It then checks validation errors, the entities that went through,
 * converted targets, or table rows read back with DBUtils. Plug-ins are named by "type, assembly"
 * strings, and the Crm and Bd constants supply both the namespace prefix and the assembly after
 * the comma.
 */
using System;
using System.Linq;
using BosHost;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Xunit;

namespace BaseDataCRMReport.Tests
{
    /// <summary>016's CRM operation and convert plug-ins and 026's base data operation plug-ins through
    /// BosHost's Host, then the card balance rule and the unit check they rest on.</summary>
    public class CRMServicePlugInTests
    {
        private const string Crm = "IxbeNo.DE.App.CRM.ServicePlugIn";
        private const string Bd = "IxbeNo.DE.BD.App.Common.ServicePlugIn";

        /// <summary>
        /// Reads keysAndValues in pairs: each even index is cast to the string key and the next
        /// item is its value. A non-string key throws InvalidCastException, and an odd count reads
        /// one past the end and throws. Each call makes a fresh DynamicObjectType named after
        /// formId, so properties registered on one row's type affect no other row.
        /// </summary>
        private static DynamicObject Row(string formId, params object[] keysAndValues)
        {
            var o = new DynamicObject(new DynamicObjectType(formId));
            for (int i = 0; i < keysAndValues.Length; i += 2) o[(string)keysAndValues[i]] = keysAndValues[i + 1];
            return o;
        }

        [Fact]
        public void GuestDisableRefusesAGuestWhoseCardIsInUseAndDisablesTheOtherGuestsCards()
        {
            // The setup script holds the guests' cards: cards 11 and 12 for the guest that can be
            // disabled, and card 21, in use, for KH002.
            var host = HostedJobTests.NewHost("guest_disable.sql");
            string[] disable = { Crm + ".GuestPlugIns.Disable, " + Crm };
            // Every guest row carries forbid status "B" and forbidder 100, and the plug-in copies
            // these onto the guest's cards.
            Func<long, string, DynamicObject> guest = (id, number) => Row("CRM_GUEST", "Id", id, "GuestId", number, "ForbidStatus", "B",
                "FForbidderId_Id", 100L, "FForbidDate", new DateTime(2024, 5, 1));

            // One batch: the refused guest is left out, the operation runs on the other.
            IOperationResult result = host.RunOperation("CRM_GUEST", "Forbid", disable, new[] { guest(1, "KH001"), guest(2, "KH002") });

            // The batch as a whole reports failure because KH002 was refused, yet KH001 still
            // appears as the one successful entity.
            Assert.False(result.IsSuccess);
            Assert.Equal("客户编码为“KH002”的客户下属会员卡21正在使用，禁用失败！", Assert.Single(result.ValidationErrors).Message);
            Assert.Equal("KH001", Assert.Single(result.SuccessDataEnity)["GuestId"]);
            var cards = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FID, FFORBIDSTATUS, FFORBIDDERID FROM T_CRM_GUESTCARD WHERE FID IN (11, 12, 21) ORDER BY FID");
            // Cards are ordered by FID: 11 and 12 switch to "B", while card 21 stays "A" because
            // its guest was refused.
            Assert.Equal(new[] { "B", "B", "A" }, cards.Select(c => Convert.ToString(c["FFORBIDSTATUS"])).ToArray());
            Assert.Equal(100L, Convert.ToInt64(cards[0]["FFORBIDDERID"]));
        }

        [Fact]
        public void CreditBillPushToAChangeBillLeavesOutTheBillAlreadyChanged()
        {
            var host = HostedJobTests.NewHost("credit_bill_change.sql");

            // Two selected source bills are pushed, and the field map copies each bill's FBILLNO
            // into the target's SrcBillId.
            var result = host.Push("CRM_CreditBill", "CRM_CreditBillChangeBill", new[] { Crm + ".CreditBillChangeBill.CreditBillChangeBillConvert, " + Crm },
                new[] { new ListSelectedRow("1", null, 0, "CRM_CreditBill"), new ListSelectedRow("2", null, 1, "CRM_CreditBill") },
                new System.Collections.Generic.Dictionary<string, string> { { "SrcBillId", "FBILLNO" } });

            // Only GZ0002 comes out, so the first selected bill is the one the setup script marks
            // as already changed.
            Assert.Equal("GZ0002", Assert.Single(result.TargetDataEntities).DataEntity["SrcBillId"]);
        }

        [Fact]
        public void StoredCardReversalOfTwoCardsChecksEachBillAgainstItsOwnCard()
        {
            // Both hosts come from the same settings context and so share one database; the
            // reversal script therefore runs on top of the card data the transfer script left.
            HostedJobTests.NewHost("amt_transfer.sql");
            var host = HostedJobTests.NewHost("stored_card_reverse.sql");

            // Card 31 has 100 principal, card 32 only 20: the 50 off card 32 is refused.
            var error = Assert.Throws<Kingdee.BOS.KDException>(() => host.Push("CRM_StoredCard", "CRM_StoredCard", new[] { Crm + ".StoredCard.StoredCardToStoredCardConvert, " + Crm },
                new[] { new ListSelectedRow("1", null, 0, "CRM_StoredCard"), new ListSelectedRow("2", null, 1, "CRM_StoredCard") },
                new System.Collections.Generic.Dictionary<string, string> { { "GuestCardId_Id", "FGuestCardId" }, { "OrgID_Id", "FOrgId" },
                    { "RealFillingAmount", "FRealFillingAmount" }, { "PresentAmount", "FPresentAmount" }, { "PointDecimal", "FPointDecimal" } }));

            // The refusal compares each reversal bill's principal amount with the principal
            // balance of its own card. Card 32 holds 20 against a reversal of 50.
            Assert.Contains("冲销本金金额不能大于当前本金金额余额", error.Message);
        }

        [Fact]
        public void MaterialDisableRefusesAMaterialInAFoodCostCardAndPassesAnother()
        {
            var host = HostedJobTests.NewHost("material_forbid.sql");
            string[] forbid = { Bd + ".Material.Forbid, " + Bd };

            // The two materials run as separate operations, so M001's refusal cannot keep M002 out
            // of the good result.
            IOperationResult bad = host.RunOperation("BD_MATERIAL", "Forbid", forbid, new[] { Row("BD_MATERIAL", "Id", 1L, "Number", "M001") });
            IOperationResult good = host.RunOperation("BD_MATERIAL", "Forbid", forbid, new[] { Row("BD_MATERIAL", "Id", 2L, "Number", "M002") });

            Assert.False(bad.IsSuccess);
            Assert.Equal("编码为M001的物料已被食品成本卡引用", Assert.Single(bad.ValidationErrors).Message);
            Assert.True(good.IsSuccess);
        }

        [Fact]
        public void CardTransferAuditMovesBalanceAndPointsAndJournalsBothCards()
        {
            var host = HostedJobTests.NewHost("amt_transfer.sql");
            // Moves 30 principal, 5 present amount and 10 points from card 11 to card 12.
            var transfer = Row("CRM_AmtTransfer", "Id", 1L, "FOutPrincipalAmt", 30m, "FOutPresentAmt", 5m, "FOutScore", 10m,
                "GuestCardId_Id", 11L, "FDestGuestCardId_Id", 12L);

            IOperationResult result = host.RunOperation("CRM_AmtTransfer", "Audit", new[] { Crm + ".AmtTransfer.Audit, " + Crm }, new[] { transfer });

            Assert.True(result.IsSuccess);
            var cards = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FPRINCIPALBALANCE, FPRESENTBALANCE, FCURRENTBALANCE, FUSABLETOTALSCORE FROM T_CRM_GUESTCARD WHERE FID IN (11, 12) ORDER BY FID");
            // Card 11 goes from 100/20/120/50 to 70/15/85/40, and its current balance stays
            // principal plus present amount (70 + 15 = 85).
            Assert.Equal(new[] { 70m, 15m, 85m, 40m }, new[] { 0, 1, 2, 3 }.Select(i => Convert.ToDecimal(cards[0][i])).ToArray());
            // Card 12 goes from 10/0/10/0 to 40/5/45/10.
            Assert.Equal(new[] { 40m, 5m, 45m, 10m }, new[] { 0, 1, 2, 3 }.Select(i => Convert.ToDecimal(cards[1][i])).ToArray());
            var journal = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FGUESTCARDID, FLASTCURRENTBALANCE, FCURRENTBALANCE FROM T_CRM_CARDJOURNALACCOUNT ORDER BY FGUESTCARDID");
            // One journal row per card, ordered by card id: card 11 goes from 120 to 85 and card
            // 12 from 10 to 45. Each moves by the 35 of principal plus present amount.
            Assert.Equal(new[] { 120m, 85m, 10m, 45m }, journal.SelectMany(j => new[] { Convert.ToDecimal(j["FLASTCURRENTBALANCE"]), Convert.ToDecimal(j["FCURRENTBALANCE"]) }).ToArray());
        }

        [Fact]
        public void SchemeCheckRefusesASchemeOverlappingAnAuditedOneInTheSameShopAndPassesTheNextDays()
        {
            var host = HostedJobTests.NewHost("buy_send_scheme.sql");
            string[] check = { Crm + ".BuyTakeSendScheme.Checkout, " + Crm };
            // Every scheme ends on the 20th and has FCbYunDT set; only the start day varies.
            Func<long, string, int, DynamicObject> scheme = (id, number, startDay) => Row("CRM_BuySendScheme", "Id", id, "Number", number,
                "FCbYunDT", true, "FStartDate", new DateTime(2099, 3, startDay), "FEndDate", new DateTime(2099, 3, 20));

            // The audited MS001 in the same shop runs to the 10th, so starting on the 10th
            // overlaps it and starting on the 11th does not. The end day therefore counts as
            // inside the range.
            IOperationResult bad = host.RunOperation("CRM_BuySendScheme", "Save", check, new[] { scheme(2, "MS002", 10) });
            IOperationResult good = host.RunOperation("CRM_BuySendScheme", "Save", check, new[] { scheme(3, "MS003", 11) });

            Assert.False(bad.IsSuccess);
            Assert.Equal("方案编码:MS002与MS001中的适用组织(Demo shop)存在重叠的时间范围!", Assert.Single(bad.ValidationErrors).Message);
            Assert.True(good.IsSuccess);
        }

        [Fact]
        public void SchemeCheckDoesNotFindAnAuditedSchemeOverlappingItself()
        {
            var host = HostedJobTests.NewHost("buy_send_scheme.sql");
            var scheme = Row("CRM_BuySendScheme", "Id", 1L, "Number", "MS001", "FCbYunDT", true,
                "FStartDate", new DateTime(2099, 3, 1), "FEndDate", new DateTime(2099, 3, 10));

            // The row carries MS001's own Id 1 and dates, so the overlap search leaves out the
            // scheme's own stored record and finds nothing.
            IOperationResult result = host.RunOperation("CRM_BuySendScheme", "Save", new[] { Crm + ".BuyTakeSendScheme.Checkout, " + Crm }, new[] { scheme });

            Assert.Empty(result.ValidationErrors);
            Assert.True(result.IsSuccess);
        }

        [Fact]
        public void MaterialSubmitWarnsOfADiningUnitWithoutAFixedConversionToTheBaseUnit()
        {
            var host = HostedJobTests.NewHost("unit_convert.sql");
            var material = Row("BD_MATERIAL", "Id", 1L, "Number", "M001", "MsterID", 1L);
            // Registers a collection property named key on the material's type with the new row's
            // type, then adds the row to that collection.
            Action<string, object[]> entry = (key, values) =>
            {
                var row = Row(key, values);
                material.DynamicObjectType.RegisterCollectionProperty(key, row.DynamicObjectType);
                ((DynamicObjectCollection)material[key]).Add(row);
            };
            entry("MaterialBase", new object[] { "BaseUnitId_Id", 1L });
            // The goods unit equals base unit 1, while first unit 2 and second unit 3 are checked
            // against it; process unit 0 is treated as not set.
            entry("DEBD_MaterialDining", new object[] { "FGoodsUnitID_Id", 1L, "FFirstUnitID_Id", 2L, "FSecondUnitID_Id", 3L, "FProcessUnitID_Id", 0L });

            IOperationResult result = host.RunOperation("BD_MATERIAL", "Submit", new[] { Bd + ".Submit, " + Bd }, new[] { material });

            // The submit still succeeds although one message is returned, so this check warns
            // rather than blocks. In unit_convert.sql only unit 3 lacks a fixed conversion to unit
            // 1.
            Assert.True(result.IsSuccess);
            Assert.Equal("编码为M001的物料，第二单位与基本单位不存在固定换算关系！", Assert.Single(result.ValidationErrors).Message);
        }

        [Fact]
        public void UserSaveRefusesAMemberUserWithTwoOrganisationsAfterAnOrdinaryUser()
        {
            // No setup SQL runs here; the check works only on the user rows passed in.
            var host = new Host(Host.ContextFromSettings());
            Func<long, bool, DynamicObject> user = (id, member) =>
            {
                var u = Row("SEC_User", "Id", id, "FMemberUser", member);
                // Every user gets a Userorg collection holding organisations 1 and 2.
                u.DynamicObjectType.RegisterCollectionProperty("Userorg", new DynamicObjectType("Userorg"));
                ((DynamicObjectCollection)u["Userorg"]).Add(Row("Userorg", "OrgId_Id", 1L));
                ((DynamicObjectCollection)u["Userorg"]).Add(Row("Userorg", "OrgId_Id", 2L));
                return u;
            };

            IOperationResult result = host.RunOperation("SEC_User", "Save", new[] { Bd + ".User.Save, " + Bd }, new[] { user(1, false), user(2, true) });

            Assert.Equal("当前用户为会员用户，组织角色中只能维护一个组织！", Assert.Single(result.ValidationErrors).Message);
            // The error points at index 1, the member user. The ordinary user before it passes
            // with the same two organisations.
            Assert.Equal(1, result.ValidationErrors[0].DataEntityIndex);
        }
    }
}
