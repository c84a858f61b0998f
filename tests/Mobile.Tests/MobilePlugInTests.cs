/*
 * Exercises service and form plug-ins through BosHost's Host, which builds its Context from the
 * settings file and loads each plug-in by an assembly-qualified type name. The withdraw test
 * builds bills with HostFormModel and runs the Audit operation with the pay-audit plug-in. The
 * filter tests open the boss report filter form, change fields or click buttons, and read back the
 * single form the plug-in shows next. The last test checks how OnlinePayHelper sorts pay types,
 * given as enum values or as number text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BosHost;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using Kingdee.BOS.Mobile;
using Kingdee.BOS.Orm.DataEntity;
using Xunit;

namespace Mobile.Tests
{
    public class MobilePlugInTests
    {
        /// <summary>
        /// Plug-ins are named as "type, assembly" strings so that the host loads them by name when
        /// it runs an operation or opens a form.
        /// </summary>
        private const string AuditMobilePay = "IxbeNo.DE.App.Mobile.ServicePlugIn.BalanceDetail.AuditMobilePay, IxbeNo.DE.App.Mobile.ServicePlugIn";
        private const string BossRptFilter = "IxbeNo.DE.Mobile.Business.PlugIn.BOSS.MobileBossRptFilter, IxbeNo.DE.Mobile.Business.PlugIn";

        private static Host NewHost()
        {
            // All tests share the database named in the settings. CREATE DATABASE IF NOT EXISTS
            // lets later runs reuse it, so rows from earlier runs may still be there.
            Context ctx = Host.ContextFromSettings();
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            return new Host(ctx);
        }

        /// <summary>A withdraw cash bill of the organisation, as BosHost's operation action makes it from --row.</summary>
        private static DynamicObject WithdrawBill(Host host, long id, long orgId)
        {
            FormMetadata meta = FormMetadataStore.Find("JALMEREN_Mobile_WithdrawCash");
            var bill = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());
            var model = new HostFormModel(host.Context, meta.BusinessInfo);
            // Id is set directly on the object, and the bill number is TX followed by the id, so
            // id 1002 gives TX1002, the number the refusal message quotes.
            bill["Id"] = id;
            model.Put(bill, meta.BusinessInfo.GetField("FBillNo"), "BillNo", "TX" + id);
            model.Put(bill, meta.BusinessInfo.GetField("FWithdrawCashOrgId"), "FWithdrawCashOrgId", orgId.ToString());
            // Every bill gets the same amount, 120, and account type 0; only the id and the
            // organisation vary between bills.
            model.Put(bill, meta.BusinessInfo.GetField("FWithdrawAmount"), "FWithdrawAmount", "120");
            model.Put(bill, meta.BusinessInfo.GetField("FDrawCashAccType"), "FDrawCashAccType", "0");
            return bill;
        }

        [Fact]
        public void WithdrawAuditRefusesABillOfAStoreWithoutOnlinePayAndTakesOneWithItOnToTheAccounts()
        {
            var host = NewHost();
            DBUtils.Execute(host.Context, File.ReadAllText("sql/order_param_tables.sql"));
            // REPLACE INTO overwrites rows left by earlier runs in the shared database. Store 1
            // has online pay '1' with a first enable date, while store 2 has '0' and no date.
            DBUtils.Execute(host.Context, "REPLACE INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME) VALUES (1, 'S001', 'Demo shop'), (2, 'S002', 'Second shop'); REPLACE INTO T_MOB_OrderParam (FORGID, FPAYONLINE, FFIRSTENABLEPAYONLINEDATE) VALUES (1, '1', '2024-01-01'), (2, '0', NULL)");

            // A lone bill of store 2 fails validation with exactly one error, and the operation
            // reports IsSuccess false instead of throwing.
            IOperationResult refused = host.RunOperation("JALMEREN_Mobile_WithdrawCash", "Audit", new[] { AuditMobilePay }, new[] { WithdrawBill(host, 1002, 2) });
            Assert.False(refused.IsSuccess);
            Assert.Equal("单据编号为“TX1002”的账户余额提现申请单，门店未启用在线支付！", Assert.Single(refused.ValidationErrors).Message);

            // With both, the refused bill is left out: the audit loads store 1's account only, with its T-SQL lock hint,
            // where MariaDB stops it.
            var passed = Assert.ThrowsAny<Exception>(() => host.RunOperation("JALMEREN_Mobile_WithdrawCash", "Audit", new[] { AuditMobilePay }, new[] { WithdrawBill(host, 1001, 1), WithdrawBill(host, 1002, 2) }));
            // The operation throws before it returns a result, so the organisations the account
            // query used can only be checked in the exception text.
            Assert.Contains("(UPDLOCK) where FUSEORGID in (1)", passed.Message);
        }

        [Fact]
        public void BossReportFilterReopensTheCallingReportWithTheEnteredFilter()
        {
            var host = NewHost();
            // FORMKEY names the report that the filter form reopens on OK; ADDNEW opens the filter
            // as a new form.
            HostFormView view = host.OpenForm("DE_TALNOVEL_BossRPTFilter", new[] { BossRptFilter }, OperationStatus.ADDNEW,
                customParameters: new Dictionary<string, object> { { "FORMKEY", "DE_MOBILE_TurnoverRPT" } });
            host.ChangeField(view, "FOrgID", "1");
            host.ChangeField(view, "FBeginDate", "2024-03-01");
            host.ChangeField(view, "FEndDate", "2024-04-01");
            host.ClickButton(view, "FBTNOK");

            // Clicking OK shows exactly one form, a MobileShowParameter for the FORMKEY report,
            // that carries ISFROMFILTER and a FILTER dictionary of strings.
            var shown = Assert.IsType<MobileShowParameter>(Assert.Single(view.ShownForms));
            Assert.Equal("DE_MOBILE_TurnoverRPT", shown.FormId);
            Assert.Equal(true, shown.CustomComplexParams["ISFROMFILTER"]);
            var filter = (Dictionary<string, string>)shown.CustomComplexParams["FILTER"];
            Assert.Equal("1", filter["FOrgID"]);
            // FOrder was never entered yet arrives as TOP, and the begin date is passed on as
            // FBDate in DateTime.ToString form for the current culture.
            Assert.Equal("TOP", filter["FOrder"]);
            Assert.Equal(new DateTime(2024, 3, 1).ToString(), filter["FBDate"]);
        }

        [Fact]
        public void BossReportFilterPresetsOverwriteTheDatesBeforeReopening()
        {
            var host = NewHost();
            HostFormView view = host.OpenForm("DE_TALNOVEL_BossRPTFilter", new[] { BossRptFilter }, OperationStatus.ADDNEW,
                customParameters: new Dictionary<string, object> { { "FORMKEY", "DE_MOBILE_BossRPT" } });
            host.ChangeField(view, "FBeginDate", "2024-03-01");
            // FBTNTHISYEAR replaces the begin date already entered with 1 January of the current
            // year and ends at 1 January of the next. FOrgID, never set in this test, arrives as
            // an empty string.
            host.ClickButton(view, "FBTNTHISYEAR");

            var filter = (Dictionary<string, string>)view.ShownForms.Single().CustomComplexParams["FILTER"];
            Assert.Equal(new DateTime(DateTime.Now.Year, 1, 1).ToString(), filter["FBDate"]);
            Assert.Equal(new DateTime(DateTime.Now.Year + 1, 1, 1).ToString(), filter["FEDate"]);
            Assert.Equal("", filter["FOrgID"]);
        }

        [Fact]
        public void BossReportFilterTodayPresetCoversTheWholeDay()
        {
            var host = NewHost();
            HostFormView view = host.OpenForm("DE_TALNOVEL_BossRPTFilter", new[] { BossRptFilter }, OperationStatus.ADDNEW,
                customParameters: new Dictionary<string, object> { { "FORMKEY", "DE_MOBILE_BossRPT" } });
            // The preset runs from midnight today to midnight tomorrow, so FEDate is
            // DateTime.Today plus one day.
            host.ClickButton(view, "FBTNTODAY");

            var filter = (Dictionary<string, string>)view.ShownForms.Single().CustomComplexParams["FILTER"];
            Assert.Equal(DateTime.Today.ToString(), filter["FBDate"]);
            Assert.Equal(DateTime.Today.AddDays(1).ToString(), filter["FEDate"]);
        }

        [Fact]
        public void OnlinePayGroupsTheFiveThirdPartyPayTypesByTheirNumbers()
        {
            // Each of these five types counts as online both as an enum value and as its integer
            // written as text.
            foreach (PayType online in new[] { PayType.WXH5, PayType.AliH5, PayType.WXPublic, PayType.WXMiniProgram, PayType.AliPagePay })
            {
                Assert.True(OnlinePayHelper.IsOnlinePay(online), online.ToString());
                Assert.True(OnlinePayHelper.IsOnlinePay(((int)online).ToString()), online.ToString());
            }
            foreach (PayType other in new[] { PayType.OtherOnlinePay, PayType.OtherPay, PayType.Unknow })
            {
                Assert.False(OnlinePayHelper.IsOnlinePay(other), other.ToString());
            }
            // String input is read as a number: "7" is not an online type, a blank string gives
            // false, and non-numeric text such as "WX" throws FormatException.
            Assert.False(OnlinePayHelper.IsOnlinePay("7"));
            Assert.False(OnlinePayHelper.IsOnlinePay(" "));
            Assert.Throws<FormatException>(() => OnlinePayHelper.IsOnlinePay("WX"));
        }
    }
}
