/*
 * Each test gets a fresh host from Prepared, seeded by one SQL script. It then runs one plug-in
 * through the host as an operation (RunOperation), a conversion (Push) or a service call
 * (CallService). Finally it reads the database or the returned entities to check what the plug-in
 * did.
 */
using System.IO;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Xunit;

namespace BosHost.Tests
{
    /// <summary>
    /// 009's operation plug-ins through BosHost's Host: the unaudit voucher control with its validator on
    /// POS sales bills (t_bas_Voucher), and the POS password reset (014's POSPasswordPolicyService); its BOM
    /// and organisation defaults on a push of production orders.
    /// </summary>
    public class AppServicePlugInTests
    {
        /// <summary>
        /// The plug-in is given as "type, assembly". Every RunOperation and Push call passes
        /// plug-ins in this form.
        /// </summary>
        private const string UnAuditPlugIn = "IxbeNo.DE.App.ServicePlugIn.UnAuditVoucherControl, IxbeNo.DE.App";

        /// <summary>
        /// The script path is relative to the current directory, so the sql folder must sit where
        /// the tests run. The whole file's text goes to DBUtils.Execute as one batch, and this
        /// happens before any test-specific SQL.
        /// </summary>
        private static Host Prepared(string sqlFile)
        {
            Host host = CoreTests.NewHost();
            DBUtils.Execute(host.Context, File.ReadAllText(Path.Combine("sql", sqlFile)));
            return host;
        }

        /// <summary>
        /// Returns, in ascending order, the ids of POS sales bills that still have a row in
        /// t_bas_Voucher. Ordering lets the tests compare against a literal array.
        /// </summary>
        private static long[] VoucherBills(Host host)
        {
            return DBUtils.ExecuteDynamicObject(host.Context, "SELECT FSourceBillID FROM t_bas_Voucher WHERE FSourceBillKey = 'DE_POSSalesBill' ORDER BY FSourceBillID")
                .Select(r => System.Convert.ToInt64(r["FSourceBillID"])).ToArray();
        }

        /// <summary>
        /// Two bills are unaudited together. The single validation error is at entity index 1,
        /// which is bill 100002 (POS0002). Only 100002 keeps a voucher row, so 100001's row is gone
        /// even though the operation as a whole reports failure.
        /// </summary>
        [Fact]
        public void ValidatorRefusesABillWhoseVoucherWentToTheLedgerAndTheOthersBusinessVoucherIsDeleted()
        {
            Host host = Prepared("unaudit_voucher.sql");

            IOperationResult result = host.RunOperation("DE_POSSalesBill", "UnAudit", new[] { UnAuditPlugIn },
                new[] { host.LoadDataEntity("DE_POSSalesBill", 100001), host.LoadDataEntity("DE_POSSalesBill", 100002) });

            Assert.False(result.IsSuccess);
            var error = Assert.Single(result.ValidationErrors);
            Assert.Equal(1, error.DataEntityIndex);
            Assert.Equal("单据“POS0002”已生成凭证，不允许反审核！", error.Message);
            Assert.Equal(new long[] { 100002 }, VoucherBills(host));
        }

        [Fact]
        public void BillWithoutVoucherPassesAndNoVoucherIsTouched()
        {
            Host host = Prepared("unaudit_voucher.sql");
            // Bill 100003 gets no voucher row. Success here, and the untouched voucher rows for
            // 100001 and 100002, show that the validator only acts on bills with vouchers.
            DBUtils.Execute(host.Context, "REPLACE INTO T_TALNOVEL_POSSalesBill (FID, FBILLNO) VALUES (100003, 'POS0003')");

            IOperationResult result = host.RunOperation("DE_POSSalesBill", "UnAudit", new[] { UnAuditPlugIn }, new[] { host.LoadDataEntity("DE_POSSalesBill", 100003) });

            Assert.True(result.IsSuccess);
            Assert.Equal(new long[] { 100001, 100002 }, VoucherBills(host));
        }

        [Fact]
        public void PushFillsAnEmptyBomWithTheOrganisationsDefaultBomForTheMaterialsClassAndKeepsAMappedOne()
        {
            Host host = Prepared("bom_default.sql");

            // The rows are selected in order 500001 and then 500002, with row indexes 0 and 1.
            // Only the three named fields are mapped, so any other BOM value on the targets must
            // come from the plug-in.
            var result = host.Push("PRD_MO", "PRD_PPBOM", new[] { "IxbeNo.DE.App.ServicePlugIn.ConvertBomDefaultValueService, IxbeNo.DE.App" },
                new[] { new Kingdee.BOS.Core.List.ListSelectedRow("500001", null, 0, "PRD_MO"), new Kingdee.BOS.Core.List.ListSelectedRow("500002", null, 1, "PRD_MO") },
                new System.Collections.Generic.Dictionary<string, string> { { "PrdOrgId", "FPRDORGID" }, { "MaterialId", "FMATERIALID" }, { "BomId", "FBOMID" } });

            // The target BOM ids are read in target order. Which of the two is the mapped one and
            // which is the default depends on the rows bom_default.sql seeds.
            Assert.Equal(new long[] { 400002, 400001 }, result.TargetDataEntities.Select(b => System.Convert.ToInt64(b.DataEntity["BomId"])).ToArray());
        }

        [Fact]
        public void PushFillsTheSupplyOrganisationFromTheDefaultBusinessRelationWhereTheShopLacksItsFunction()
        {
            Host host = Prepared("org_default.sql");

            // Only PrdOrgId is mapped, so a supply organisation id on the target (703 and 704
            // expected) can only have been filled by ConvertOrgDefaultService.
            var result = host.Push("PRD_MO", "PRD_PPBOM", new[] { "IxbeNo.DE.App.ServicePlugIn.ConvertOrgDefaultService, IxbeNo.DE.App" },
                new[] { new Kingdee.BOS.Core.List.ListSelectedRow("700001", null, 0, "PRD_MO"), new Kingdee.BOS.Core.List.ListSelectedRow("700002", null, 1, "PRD_MO") },
                new System.Collections.Generic.Dictionary<string, string> { { "PrdOrgId", "FPRDORGID" } });

            Assert.Equal(new long[] { 703, 704 }, result.TargetDataEntities.Select(b => System.Convert.ToInt64(b.DataEntity["SupplyOrgId_Id"])).ToArray());
        }

        [Fact]
        public void PushLeavesTheSupplyOrganisationEmptyWhereTheDefaultRelationNamesNoOrganisation()
        {
            Host host = Prepared("org_default.sql");
            // Shop 706 lacks function 103; its default relation of type 104 names organisation 709, which has no row.
            DBUtils.Execute(host.Context, "REPLACE INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME, FORGFUNCTIONS) VALUES (706, 'S706', 'East shop', '101,102');" +
                " REPLACE INTO T_ORG_BIZRELATION (FBIZRELATIONID, FBRTYPEID, FDOCUMENTSTATUS) VALUES (7003, '104', 'A');" +
                " REPLACE INTO T_ORG_BIZRELATIONENTRY (FENTRYID, FBIZRELATIONID, FORGID, FRELATIONORGID, FISDEFAULT) VALUES (70031, 7003, 706, 709, '1');" +
                " REPLACE INTO T_PRD_MO (FID, FBILLNO, FPRDORGID) VALUES (700003, 'MO7003', 706)");

            var result = host.Push("PRD_MO", "PRD_PPBOM", new[] { "IxbeNo.DE.App.ServicePlugIn.ConvertOrgDefaultService, IxbeNo.DE.App" },
                new[] { new Kingdee.BOS.Core.List.ListSelectedRow("700003", null, 0, "PRD_MO") },
                new System.Collections.Generic.Dictionary<string, string> { { "PrdOrgId", "FPRDORGID" } });

            // A supply organisation left empty reads back as id 0.
            Assert.Equal(0L, System.Convert.ToInt64(result.TargetDataEntities.Single().DataEntity["SupplyOrgId_Id"]));
        }

        [Fact]
        public void AutoCreateBillSavesEachConvertedBillUnderItsOwnKeyWithItsOrganisation()
        {
            Host host = Prepared("bom_default.sql");
            // Clearing the target table means the rows read afterwards are exactly the ones
            // AutoCreateBill saved.
            DBUtils.Execute(host.Context, "DELETE FROM T_PRD_PPBOM");

            // Five string arguments are passed. The first is JSON naming the source form, the
            // target form and a field map of BillNo and PrdOrgId. The third lists the source keys
            // 500001 and 500002.
            host.CallService("IxbeNo.DE.App.Core.AutoCreateBillService, IxbeNo.DE.App.Core", "AutoCreateBill", new[] {
                "{\"SourceFormId\":\"PRD_MO\",\"TargetFormId\":\"PRD_PPBOM\",\"FieldMap\":{\"BillNo\":\"BillNo\",\"PrdOrgId\":\"PrdOrgId\"}}", "{}",
                "[{\"PrimaryKeyValue\":\"500001\"},{\"PrimaryKeyValue\":\"500002\"}]", "", "" });

            // There is one row per source order, ordered by key. Each row carries its own bill
            // number (MO0001, MO0002) and organisation 1.
            Assert.Equal(new[] { "MO0001 1", "MO0002 1" }, DBUtils.ExecuteDynamicObject(host.Context, "SELECT FBILLNO, FPRDORGID FROM T_PRD_PPBOM ORDER BY FID")
                .Select(r => r["FBILLNO"] + " " + r["FPRDORGID"]).ToArray());
        }

        [Fact]
        public void PasswordResetStoresTheNewPasswordsHashForThePosUser()
        {
            Host host = Prepared("pos_password.sql");
            // The user is built as a bare DynamicObject from the form's metadata rather than
            // loaded. Only Id and NewPOSPassword are set before Save.
            var meta = Kingdee.BOS.Host.FormMetadataStore.Find("SEC_ResetPOSPassword");
            var user = new Kingdee.BOS.Orm.DataEntity.DynamicObject(meta.BusinessInfo.GetDynamicObjectType());
            user["Id"] = 100001L;
            user["NewPOSPassword"] = "8888";

            IOperationResult result = host.RunOperation("SEC_ResetPOSPassword", "Save", new[] { "IxbeNo.DE.App.ServicePlugIn.ResetPOSPasswordSavePlugIn, IxbeNo.DE.App" }, new[] { user });

            Assert.True(result.IsSuccess);
            // The stored value is compared with a fixed 32-character hex string, not with "8888".
            // This checks that the clear text was never written to T_SEC_USER.
            Assert.Equal("cfe629f3159ad5903b03bd3c74a2d096", DBUtils.ExecuteScalar<string>(host.Context, "SELECT FPOSPASSWORD FROM T_SEC_USER WHERE FUSERID = 100001"));
        }
    }
}
