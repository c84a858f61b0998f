/*
 * Drives CRM bill, list and dynamic-form plug-ins, named by type strings, through BosHost's Host.
 * Each test builds a fresh host from one setup SQL script with HostedJobTests.NewHost and opens a
 * form with the chosen plug-ins. It then raises what a user would (field changes, bar-item and
 * button clicks, list selection, operations) and checks the view's Records, the model's values or
 * database rows. Some tests first register JSON form metadata naming the fields and table the
 * plug-in uses, and one creates its table. The last test calls CRMCommonHelper directly on the
 * guest card data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BosHost;
using IxbeNo.DE.Core.CRM;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Host;
using Xunit;

namespace BaseDataCRMReport.Tests
{
    /// <summary>The jobs of 048 (CRM bill and list plug-ins) through BosHost's Host, on the data its setup
    /// SQL makes, then the card rules they rest on (IxbeNo.DE.Core.CRM.CRMCommonHelper).</summary>
    public class CRMBusinessPlugInTests
    {
        /// <summary>
        /// Every plug-in constant below is a type name with this assembly suffix, the "Type,
        /// Assembly" form OpenForm and RunOperation take; ExportList has a Kingdee.BOS namespace
        /// yet the same assembly.
        /// </summary>
        private const string Crm = ", IxbeNo.DE.CRM.Business.PlugIn";
        private const string CardEdit = "IxbeNo.DE.CRM.Business.PlugIn.CRMGuestCardEdit" + Crm;
        private const string CardList = "IxbeNo.DE.CRM.Business.PlugIn.CRMGuestCardList" + Crm;
        private const string LevelList = "IxbeNo.DE.CRM.Business.PlugIn.CRMCardLvlUpList" + Crm;
        private const string GuestList = "IxbeNo.DE.CRM.Business.PlugIn.CRMGuestList" + Crm;
        private const string MessageEdit = "IxbeNo.DE.CRM.Business.PlugIn.CRMMessageEdit" + Crm;
        private const string MessageSetEdit = "IxbeNo.DE.CRM.Business.PlugIn.CRMMessageSetEdit" + Crm;
        private const string ChangeField = "IxbeNo.DE.CRM.Business.PlugIn.DynamicForm.ChangeFieldContent" + Crm;
        private const string ExportList = "Kingdee.BOS.Business.PlugIn.Organizations.ExportCustomList" + Crm;
        private const string CommissionAudit = "IxbeNo.DE.CRM.Business.PlugIn.CRMCommissionAudit" + Crm;
        private const string MakeInvoiceEdit = "IxbeNo.DE.CRM.Business.PlugIn.CRMMakeInvoiceEdit" + Crm;
        private const string PinCardList = "IxbeNo.DE.CRM.Business.PlugIn.CRMSquareUpPinCardList" + Crm;
        private const string BatchStore = "IxbeNo.DE.CRM.Business.PlugIn.DynamicForm.BatchStorePopupFormPlugin" + Crm;

        [Fact]
        public void FieldEditorShowsTheCardsValueWithTheFieldItsControlledByBelowIt()
        {
            var host = HostedJobTests.NewHost("guest_card.sql");
            // The custom parameters name the form, the field and the card's primary key whose
            // value the editor loads.
            HostFormView view = host.OpenForm("JALMEREN_ChangeFieldContent", new[] { ChangeField }, OperationStatus.ADDNEW, null,
                new Dictionary<string, object> { { "FormId", "CRM_GuestCard" }, { "FieldKey", "FUseOrgId" }, { "FPKValue", "100001" } });

            Assert.Equal(1L, Convert.ToInt64(((DynamicObject)view.Model.GetValue("FUseOrgId"))["Id"]));
            // The plug-in adds exactly one layout to FPanel. Its appearances are checked in order:
            // the edited field at Top 0 with LabelWidth 0, then FORGID 32 below it with an 85
            // label.
            var added = view.GetControl<Container>("FPanel").AddedLayouts.Single().Appearances.Cast<FieldAppearance>().ToList();
            Assert.Equal(new[] { "FUseOrgId", "FORGID" }, added.Select(a => a.Key));
            Assert.Equal(new[] { "0", "32" }, added.Select(a => a.Top.ToString()));
            Assert.Equal(new[] { "0", "85" }, added.Select(a => a.LabelWidth.ToString()));
        }

        [Fact]
        public void GenerateSavesTheUserExperienceItemsOfTheCollectedForms()
        {
            var host = HostedJobTests.NewHost("export_custom_list.sql");
            HostFormView view = host.OpenForm("DE_UserExperienceItem", new[] { ExportList });

            host.ClickBarItem(view, "TBGEN");

            // The count 44 rests on the forms export_custom_list.sql holds. The samples cover the
            // three FMODEL shapes written: form.F8BClick.field, name.F1Click.name and
            // form.EBIClick.entity.barItem.
            var models = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FMODEL FROM T_DE_USEREXPERIENCEITEM ORDER BY FID").Select(r => Convert.ToString(r["FMODEL"])).ToList();
            Assert.Equal(44, models.Count);
            Assert.Contains("DE_SCMH_DamageOutStock.F8BClick.FNote", models);
            Assert.Contains("DamageOutStockHelp.F1Click.StockOrgHelp", models);
            Assert.Contains("DE_SCMH_DamageOutStock.EBIClick.FEntity.tbAddLine", models);
            Assert.Contains("DE_CK_MachiningPlan.F8BClick.FMaterialId", models);
        }

        [Fact]
        public void MessageTemplateOpensTheBodyFormOfTheChosenObject()
        {
            var host = HostedJobTests.NewHost("crm_message.sql");
            HostFormView view = host.OpenForm("DE_CRM_Message", new[] { MessageEdit });

            host.ChangeField(view, "FSmsObject", "CRM_GUEST");

            // The record is matched by its prefix and by the parameter it must carry, not as a
            // whole, so other text in it doesn't matter.
            Assert.Contains(view.Records, r => r.StartsWith("show form: DE_CRM_MessageSet") && r.Contains("FSmsObject=CRM_GUEST"));
        }

        [Fact]
        public void NewMessageBodyIsSentByTheSignedInUser()
        {
            var host = HostedJobTests.NewHost("crm_message.sql");
            // The last argument makes a bare DE_CRM_Message view the parent. 100001 is the user
            // the test's name calls signed in, whose T_SEC_USER row crm_message.sql also holds.
            HostFormView body = host.OpenForm("DE_CRM_MessageSet", new[] { MessageSetEdit }, OperationStatus.ADDNEW, null, null, null, host.OpenForm("DE_CRM_Message", new string[0]));

            Assert.Equal(100001L, body.Model.GetBaseDataID("FSender", -1));
        }

        [Fact]
        public void MessageBodyOfAnExistingTemplateIsEditableOnlyWhileTheTemplateRuns()
        {
            var host = HostedJobTests.NewHost("crm_message.sql");
            // Each pair is the parent's FRun value and the status the body must end in when asked
            // for EDIT: a running template keeps EDIT, a stopped one turns it to VIEW.
            foreach (var run in new[] { Tuple.Create("1", OperationStatus.EDIT), Tuple.Create("0", OperationStatus.VIEW) })
            {
                // A new parent each round, so neither case sees the other's FRun.
                HostFormView parent = host.OpenForm("DE_CRM_Message", new string[0]);
                parent.Model.SetValue("FRun", run.Item1);
                HostFormView body = host.OpenForm("DE_CRM_MessageSet", new[] { MessageSetEdit }, OperationStatus.EDIT, null, null, null, parent);
                Assert.Equal(run.Item2, body.OpenParameter.Status);
            }
        }

        [Fact]
        public void MemberCardOpensViewOnlyWithItsAvailableBalancesAndTakesTheOrganisationsCurrency()
        {
            var host = HostedJobTests.NewHost("guest_card.sql");
            HostFormView view = host.OpenForm("CRM_GuestCard", new[] { CardEdit }, OperationStatus.EDIT, 100001);

            // Although asked for EDIT, the card comes out VIEW.
            Assert.Equal(OperationStatus.VIEW, view.OpenParameter.Status);
            // The figures come from card 100001's rows in guest_card.sql: the available 80 is
            // principal 65 plus present 15.
            Assert.Equal(80m, Convert.ToDecimal(view.Model.GetValue("FAvaliAmt")));
            Assert.Equal(65m, Convert.ToDecimal(view.Model.GetValue("FAvaliPrincipal")));
            Assert.Equal(15m, Convert.ToDecimal(view.Model.GetValue("FAvaliPresent")));
            Assert.False(view.GetControl("FPassword").Visible);

            // Both organisation fields move to 2. Settlement currency 7 and exchange type 1 are
            // then expected from organisation 2's data in guest_card.sql.
            host.ChangeField(view, "FUseOrgId", "2");
            host.ChangeField(view, "FORGID", "2");
            Assert.Equal(7L, Convert.ToInt64(view.Model.GetValue("FSettleCurrId")));
            Assert.Equal(1L, Convert.ToInt64(view.Model.GetValue("FExchangeTypeId")));
        }

        [Fact]
        public void CateringGuestListKeepsItsMemberCondition()
        {
            var host = HostedJobTests.NewHost("guest_list.sql");
            HostFormView view = host.OpenForm("CRM_Guest", new[] { GuestList });
            // The subsystem id is set on the host model before PrepareFilterParameter runs,
            // because that is when the plug-in decides its filter.
            view.HostModel.SubSytemId = "4a323a2291194326b8434f2a5f7036e4";
            // The filter starts empty, so the asserted string is exactly what the plug-in wrote,
            // spaces included.
            var e = new FilterArgs { FilterString = string.Empty };

            view.PlugIns.OfType<AbstractListPlugIn>().Single().PrepareFilterParameter(e);

            Assert.Equal(" FISMEMBER=1 ", e.FilterString);
        }

        [Fact]
        public void CardLevelListShowsUpgradesOnItsOwnFormAndDowngradesOnAnother()
        {
            var host = HostedJobTests.NewHost("card_level.sql");

            HostFormView up = host.OpenForm("DE_CRM_CardLvlUp", new[] { LevelList });
            HostFormView down = host.OpenForm("DE_CRM_CardLvlDown", new[] { LevelList });

            // FUPDOWNTYPE 0 is the upgrade list and 1 the downgrade list. The records keep the
            // filter's own leading space, hence the double space after the colon.
            Assert.Contains("list filter:  FUPDOWNTYPE = 0 ", up.Records);
            Assert.Contains("list filter:  FUPDOWNTYPE = 1 ", down.Records);
            Assert.False(up.GetMainBarItem("tbAllocate").Visible);
        }

        [Fact]
        public void CardLevelSchemeThatRanOrIsEnabledCannotBeUnaudited()
        {
            var host = HostedJobTests.NewHost("card_level.sql");
            // Each tuple is a scheme row id in card_level.sql and the error its unaudit (tbreject)
            // must record, or null when no error may be recorded.
            foreach (var scheme in new[] { Tuple.Create("1", "error: 该方案已启用，不允许反审核操作！"), Tuple.Create("2", "error: 该方案已启用，请先停用此方案再进行反审核操作！"), Tuple.Create("3", (string)null) })
            {
                // A fresh list view each round keeps one round's records and selection out of the
                // next.
                HostFormView view = host.OpenForm("DE_CRM_CardLvlUp", new[] { LevelList });
                host.SelectListRow(view, scheme.Item1);
                host.ClickBarItem(view, "tbreject");
                if (scheme.Item2 == null) Assert.DoesNotContain(view.Records, r => r.StartsWith("error:"));
                else Assert.Contains(scheme.Item2, view.Records);
            }
        }

        [Fact]
        public void CardListInquiryWithNoCardSelectedAsksForOneAndOpensNothing()
        {
            var host = HostedJobTests.NewHost("guest_card.sql");
            HostFormView view = host.OpenForm("CRM_GuestCard", new[] { CardList });

            // Nothing is selected in the list, so the click must stop at an error record and open
            // no form.
            host.ClickBarItem(view, "tbStoreInquire");

            Assert.Contains("error: 没有选择任何数据，请先选择数据！", view.Records);
            Assert.Empty(view.ShownForms);
        }

        [Fact]
        public void CardWithJournalLinesRefusesUnauditFromItsBill()
        {
            var host = HostedJobTests.NewHost("guest_card.sql");
            HostFormView view = host.OpenForm("CRM_GuestCard", new[] { CardEdit }, OperationStatus.EDIT, 100002);

            // Card 100002 is the one guest_card.sql gives journal lines; the refusal is recorded
            // as a notification rather than an error.
            host.ClickBarItem(view, "tbreject");

            Assert.Contains("notification: 当前会员卡已有卡务操作记录，不允许执行反审核操作。", view.Records);
        }

        [Fact]
        public void InvoiceKeepsTheCardWhenItsOwnGuestIsChosen()
        {
            var host = HostedJobTests.NewHost("guest_card.sql");
            // Registers a CRM_MakeInvoice form with only the two lookup fields the plug-in
            // touches: the guest pointing at CRM_GUEST, the card at CRM_GuestCard.
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"CRM_MakeInvoice\",\"Entities\":[{\"Key\":\"FBillHead\",\"Fields\":["
                + "{\"Key\":\"FGuestId\",\"PropertyName\":\"GuestId\",\"LookUpObjectId\":\"CRM_GUEST\"},"
                + "{\"Key\":\"FGuestCardId\",\"PropertyName\":\"GuestCardId\",\"LookUpObjectId\":\"CRM_GuestCard\"}]}]}"));
            HostFormView view = host.OpenForm("CRM_MakeInvoice", new[] { MakeInvoiceEdit });
            var guest = new DynamicObject(new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("CRM_GUEST"));
            guest["Id"] = 7L;
            guest["Name"] = "Guest seven";
            var card = new DynamicObject(new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("CRM_GuestCard"));
            card["Id"] = 100001L;
            // The card's GuestID_Id equals the guest's Id 7, the case where the card must be kept.
            card["GuestID_Id"] = 7L;

            // Order matters: the card is set first, so the guest change is the one checked against
            // the card.
            host.ChangeField(view, "FGuestCardId", card);
            host.ChangeField(view, "FGuestId", guest);

            Assert.Equal(100001L, view.Model.GetBaseDataID("FGuestCardId", -1));
            Assert.DoesNotContain(view.Records, r => r.StartsWith("message:"));
        }

        [Fact]
        public void CommissionAuditOfSeveralWithdrawalsMovesEveryAgentsBalance()
        {
            var host = HostedJobTests.NewHost("commission.sql");
            // Builds a bare DE_CRM_Commission object holding only the withdrawing agent's id and
            // amount.
            Func<long, decimal, DynamicObject> withdrawal = (agent, amount) =>
            {
                var o = new DynamicObject(new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("DE_CRM_Commission"));
                o["WithdrawMan_Id"] = agent;
                o["WithdrawAmt"] = amount;
                return o;
            };

            // Both withdrawals go through one Audit call, so the plug-in must handle several data
            // objects at once.
            host.RunOperation("DE_CRM_Commission", "Audit", new[] { CommissionAudit }, new[] { withdrawal(5001, 100m), withdrawal(5002, 40m) });

            var agents = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FCOMMISSIONGET, FCOMMISSIONNOTGET FROM T_CRM_Agent ORDER BY FGUESTID");
            // Rows come in FGUESTID order. The figures fit each amount moving from
            // FCOMMISSIONNOTGET to FCOMMISSIONGET: 100 gives 150 and 200, 40 gives 90 and 260,
            // both agents starting at 50 and 300.
            Assert.Equal(new[] { 150m, 90m }, agents.Select(a => Convert.ToDecimal(a["FCOMMISSIONGET"])).ToArray());
            Assert.Equal(new[] { 200m, 260m }, agents.Select(a => Convert.ToDecimal(a["FCOMMISSIONNOTGET"])).ToArray());
        }

        [Fact]
        public void PinCardListMarksTheBillClosedOnlyAfterItsAuditSucceeds()
        {
            var host = HostedJobTests.NewHost("guest_card.sql");
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"CRM_SquareUpPinCard\",\"Entities\":[{\"Key\":\"FBillHead\",\"TableName\":\"T_CRM_SQUAREUPPINCARD\",\"Fields\":["
                + "{\"Key\":\"FCardStatus\",\"PropertyName\":\"CardStatus\"},{\"Key\":\"FDocumentStatus\",\"PropertyName\":\"DocumentStatus\"}]}]}"));
            // CREATE IF NOT EXISTS plus REPLACE leave row 1 at FCARDSTATUS 'A' and FDOCUMENTSTATUS
            // 'B' even when the table already exists.
            DBUtils.Execute(host.Context, "CREATE TABLE IF NOT EXISTS T_CRM_SQUAREUPPINCARD (FID bigint NOT NULL PRIMARY KEY, FCARDSTATUS char(1), FDOCUMENTSTATUS char(1))");
            DBUtils.Execute(host.Context, "REPLACE INTO T_CRM_SQUAREUPPINCARD VALUES (1, 'A', 'B')");
            // Concatenates the two status letters, so "AB" is the untouched row and "EC" the row
            // after a successful audit.
            Func<string> status = () => DBUtils.ExecuteScalar<string>(host.Context, "SELECT CONCAT(FCARDSTATUS, FDOCUMENTSTATUS) FROM T_CRM_SQUAREUPPINCARD WHERE FID = 1");
            HostFormView view = host.OpenForm("CRM_SquareUpPinCard", new[] { PinCardList });
            host.SelectListRow(view, "1");
            var list = view.PlugIns.OfType<AbstractListPlugIn>().Single();
            // A hand-built Audit operation lets the test raise the plug-in's before and after
            // events without running the operation itself.
            var audit = new Kingdee.BOS.Core.DynamicForm.DynamicFormOperation(new Kingdee.BOS.Core.Metadata.FormElement.FormOperation { Operation = "Audit" });

            list.BeforeDoOperation(new Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeDoOperationEventArgs(audit));
            // ExecuteResult false stands for a failed audit; the row must keep "AB".
            list.AfterDoOperation(new Kingdee.BOS.Core.DynamicForm.PlugIn.Args.AfterDoOperationEventArgs(audit.FormOperation) { ExecuteResult = false });
            Assert.Equal("AB", status());

            // The real operation runs through the view, and only then do both letters change.
            view.InvokeFormOperation("Audit");
            Assert.Equal("EC", status());
        }

        [Fact]
        public void BatchStoreTakesAnAmountWithAFraction()
        {
            var host = HostedJobTests.NewHost("crm_message.sql");
            // Stores the hash of "pw" as user 100001's password, made with the same
            // ConfidentialDataSecurityUtil.HashString, so the FPassword typed below can match it.
            DBUtils.Execute(host.Context, "UPDATE T_SEC_USER SET FPASSWORD = @p WHERE FUSERID = 100001", new Kingdee.BOS.SqlParam("@p", Kingdee.BOS.KDDbType.String, Kingdee.BOS.Util.ConfidentialDataSecurityUtil.HashString("pw")));
            // A decimal FRealFillingAmount and FPassword on the head, and the FBatchStoreEntity
            // entry with card number, serial, organisation and amount columns.
            FormMetadataStore.Register(FormMetadataStore.Parse("{\"Id\":\"JALMEREN_BatchStore\",\"Entities\":[{\"Key\":\"FBillHead\",\"Fields\":["
                + "{\"Key\":\"FRealFillingAmount\",\"Type\":\"decimal\"},{\"Key\":\"FPassword\"}]},"
                + "{\"Key\":\"FBatchStoreEntity\",\"Entry\":true,\"Fields\":[{\"Key\":\"FGuestCardNo\"},{\"Key\":\"FSerialNo\"},{\"Key\":\"FOrgId\"},{\"Key\":\"FAmt\"}]}]}"));
            // One selected card, 100001 numbered 8800001, handed over as the SelectedRows custom
            // parameter.
            var rows = new Kingdee.BOS.Core.List.ListSelectedRowCollection { new Kingdee.BOS.Core.List.ListSelectedRow("100001", null, 0, "CRM_GuestCard") { Number = "8800001", Name = "Guest" } };
            HostFormView view = host.OpenForm("JALMEREN_BatchStore", new[] { BatchStore }, OperationStatus.ADDNEW, null, new Dictionary<string, object> { { "SelectedRows", rows } });

            // 0.5 is the fraction the test's name is about; a whole amount would not exercise it.
            host.ChangeField(view, "FRealFillingAmount", 0.5m);
            host.ChangeField(view, "FPassword", "pw");
            // Success shows as no error record plus the warning text checked below.
            host.ClickButton(view, "FBTNOK");

            Assert.DoesNotContain(view.Records, r => r.StartsWith("error:"));
            Assert.Contains("warning: 储值操作保存即审核成功，请谨慎操作！", view.Records);
        }

        [Fact]
        public void CardRulesReadJournalLinesThirdPartyBindingAndCardLocks()
        {
            var host = HostedJobTests.NewHost("guest_card.sql");

            // The two guest_card.sql cards differ on each rule: 100001 has no journal lines and no
            // third-party binding but is locked, 100002 the reverse.
            Assert.False(CRMCommonHelper.HasJournalOccurred(host.Context, 100001));
            Assert.True(CRMCommonHelper.HasJournalOccurred(host.Context, 100002));
            Assert.False(CRMCommonHelper.HasBindThirdPartyCard(host.Context, 100001));
            Assert.True(CRMCommonHelper.HasBindThirdPartyCard(host.Context, 100002));
            Assert.Contains(100001, CRMCommonHelper.GetLockedCardIds(host.Context));
            Assert.DoesNotContain(100002, CRMCommonHelper.GetLockedCardIds(host.Context));
            // A letter among the digits, as in "18a8", makes the string fail to parse as a double.
            Assert.True(CRMCommonHelper.IsNumericFromTryParseDouble("1868"));
            Assert.False(CRMCommonHelper.IsNumericFromTryParseDouble("18a8"));
        }
    }
}
