/*
 * Tests two service routes end to end against MariaDB tables that each test rebuilds: POS bill
 * upkeep and voucher lookup through the TALNOVEL helpers, and mobile order parameters through the
 * Mobile helpers. Each test starts from the shared Ctx, which creates the database if needed,
 * loads a schema file from sql/ and inserts seed rows, so a test never sees rows left behind by
 * another. The POS tests check the BILLID values written into the detail tables and the rows of
 * POS_Bill and POS_BillState. The order parameter test reads grid rows, saves them and checks them
 * again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Mobile.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Xunit;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// 056's POS bill service through 006's helper and 057's map (database ixbeno_posbill_test), and
    /// 022's mobile order parameters through 095's helper and 094's map (database ixbeno_orderparam_test).
    /// </summary>
    public class PosBillOrderParamTests
    {
        private static Context Ctx(string db, string sqlFile, string data)
        {
            // The database is created through a plain Context because ctx names a database that
            // may not exist yet; the schema runs only after that, and the seed data only after the
            // schema.
            var ctx = new Context { DBId = db, UserId = 100001 };
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            DBUtils.Execute(ctx, File.ReadAllText("sql/" + sqlFile));
            DBUtils.Execute(ctx, data);
            return ctx;
        }

        private static Context PosCtx()
        {
            // Bill 100001 arrives with BILLID 0 and one food line and one balance line, while bill
            // 100002 already carries BILLID 2603017 and has no detail lines, so the two rows take
            // different paths in the import.
            return Ctx("ixbeno_posbill_test", "pos_bill_info.sql", @"INSERT INTO POS_BILLINFO (FID, BILLID, FSHOPID, SHOPDAY, ROOMNO, PERSONNUM, BILLAMT, BILLSTATE)
                VALUES (100001, 0, 1, '2026-03-01', 'A01', 2, 58.5, 49), (100002, 2603017, 1, '2026-03-01', 'A02', 1, 20, 49);
                INSERT INTO POS_BILLFOOD (FENTRYID, FID, FOODNO, QTY, AMT) VALUES (1, 100001, 'F01', 1, 58.5);
                INSERT INTO POS_BillBalance (FENTRYID, FID, BLNCTYPE, DEBIT, CREDIT) VALUES (1, 100001, 'CASH', 58.5, 0)");
        }

        [Fact]
        public void ImportedBillsGetTheirPosBillThroughTheTalnovelMap()
        {
            var ctx = PosCtx();

            Assert.True(PosBillInfoServiceHelper.SavePosBillAfterImportExcel(ctx));

            // The expected id is six digits of today's date followed by the FID digits "100001",
            // giving a twelve-digit number that fits in a long.
            long billId = Convert.ToInt64(DateTime.Now.ToString("yyMMdd") + "100001");
            // The same generated id has to appear in the header and in both detail tables, all
            // matched by FID 100001.
            Assert.Equal(billId, DBUtils.ExecuteScalar<long>(ctx, "SELECT BILLID FROM POS_BILLINFO WHERE FID = 100001", 0L));
            Assert.Equal(billId, DBUtils.ExecuteScalar<long>(ctx, "SELECT BILLID FROM POS_BILLFOOD WHERE FID = 100001", 0L));
            Assert.Equal(billId, DBUtils.ExecuteScalar<long>(ctx, "SELECT BILLID FROM POS_BillBalance WHERE FID = 100001", 0L));
            // Bills are joined to their state on both BILLID and shop, and ordering by ROOMNO puts
            // A01 (bill 100001) first.
            var bills = DBUtils.ExecuteDynamicObject(ctx, "SELECT B.BILLID, B.ROOMNO, S.BILLAMT FROM POS_Bill B JOIN POS_BillState S ON S.BILLSTATEID = B.BILLID AND S.FSHOPID = B.FSHOPID ORDER BY B.ROOMNO");
            Assert.Equal(new[] { "A01", "A02" }, bills.Select(r => r["ROOMNO"].ToString()));
            // A02 keeps the BILLID it was imported with, and only the zero id is replaced.
            Assert.Equal(new[] { billId, 2603017L }, bills.Select(r => Convert.ToInt64(r["BILLID"])));
            Assert.Equal(58.5m, Convert.ToDecimal(bills[0]["BILLAMT"]));
        }

        [Fact]
        public void ASavedBillRewritesItsPosBill()
        {
            var ctx = PosCtx();
            PosBillInfoServiceHelper.SavePosBillAfterImportExcel(ctx);
            // The change is made after the import, so the second save has to overwrite the
            // POS_Bill and POS_BillState rows that the import created.
            DBUtils.Execute(ctx, "UPDATE POS_BILLINFO SET BILLAMT = 60, ROOMNO = 'B01' WHERE FID = 100002");
            // The alias gives the object an Id property holding the FID, which is the only field
            // the save is given to find its bill.
            var saved = DBUtils.ExecuteDynamicObject(ctx, "SELECT FID AS Id FROM POS_BILLINFO WHERE FID = 100002").Single();

            Assert.True(PosBillInfoServiceHelper.SavePOSBillAfterInsertPosBillInfo(ctx, saved));

            Assert.Equal("B01", DBUtils.ExecuteScalar<string>(ctx, "SELECT ROOMNO FROM POS_Bill WHERE BILLID = 2603017", ""));
            Assert.Equal(60m, DBUtils.ExecuteScalar<decimal>(ctx, "SELECT BILLAMT FROM POS_BillState WHERE BILLSTATEID = 2603017", 0m));
            // Two state rows, the same count as after the import, show that bill 2603017 was
            // updated in place and no third row was added.
            Assert.Equal(2, DBUtils.ExecuteScalar<int>(ctx, "SELECT COUNT(1) FROM POS_BillState", 0));
        }

        [Fact]
        public void ABusinessBillWithTwoVoucherRowsIsListedOnceAmongTheBillsWithVouchers()
        {
            var ctx = new Context { DBId = "ixbeno_posbill_test", UserId = 100001 };
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            // Bill 100001 has two voucher rows and bill 100002 has none, so the result should hold
            // one entry, and only if the voucher rows are collapsed per source bill.
            DBUtils.Execute(ctx, @"CREATE TABLE IF NOT EXISTS T_TALNOVEL_POSBusiness (FID BIGINT PRIMARY KEY, FORGID BIGINT, FBUSINESSDATE DATETIME);
                CREATE TABLE IF NOT EXISTS t_bas_Voucher (FVOUCHERID BIGINT PRIMARY KEY, FBILLNO VARCHAR(80), FSourceBillKey VARCHAR(100),
                  FSourceBillID BIGINT, FSOURCEBILLNO VARCHAR(80), FGlVoucherID BIGINT);
                DELETE FROM T_TALNOVEL_POSBusiness; DELETE FROM t_bas_Voucher;
                INSERT INTO T_TALNOVEL_POSBusiness VALUES (100001, 1, '2026-03-01'), (100002, 1, '2026-03-01');
                INSERT INTO t_bas_Voucher VALUES (200001, 'BV0001', 'DE_POSBill', 100001, 'POSB0001', 0), (200002, 'BV0002', 'DE_POSBill', 100001, 'POSB0001', 0)");

            // The service writes the dates into its SQL in the current culture: the host's zh-CN.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("zh-CN");
            Dictionary<long, string> bills;
            try
            {
                bills = POSBusinessBillServiceHelper.HasVchBills(ctx, 1, new DateTime(2026, 3, 1), new DateTime(2026, 3, 1));
            }
            finally
            {
                // The original culture is restored even when the call throws, so later tests on
                // this thread do not run under zh-CN.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var bill = Assert.Single(bills);
            Assert.Equal(100001L, bill.Key);
            Assert.Equal("POSB0001", bill.Value);
        }

        private static Context OrderParamCtx()
        {
            // Both shops get names in locale 2052, but only shop 1 gets a parameter row and an
            // order account row with statuses 'C' and 'A'; shop 2 is left empty on purpose.
            return Ctx("ixbeno_orderparam_test", "order_param.sql", @"INSERT INTO T_ORG_ORGANIZATIONS (FORGID, FNUMBER) VALUES (1, 'S001'), (2, 'S002');
                INSERT INTO T_ORG_ORGANIZATIONS_L (FORGID, FLOCALEID, FNAME) VALUES (1, 2052, 'Demo shop'), (2, 2052, 'Second shop');
                INSERT INTO T_MOB_OrderParam (FORGID, FShowPrice, FShowPriceBills, FPAYONLINE) VALUES (1, '1', '1,2', '0');
                INSERT INTO T_SCMS_StoreOrderAccount VALUES (100001, 'ZH001', 1, 0, 'C', 'A')");
        }

        private static readonly string[] BaseKeys = { "FItemOrgId", "FItemOrgName", "FShowImage", "FShowPrice", "FSellOut", "FShowEntryNote", "FPriceChanged",
            "FAllowModifyUnit", "FDisallowRemoveEntryRow", "FAllowNoPicWhenReturn", "FShowPriceBills", "FAllowModifyUnitBills" };
        private static readonly string[] PayKeys = { "FpayItemOrgName", "FPayOnline", "FWxPayment", "FAliPayment", "FWXPublicId", "F_JALMEREN_Offlinetransfer", "FAccountDeductionOrgId" };

        // The plug-in's grid rows, a row an organisation: switches off, texts empty, base data none.
        private static DynamicObjectCollection Rows(string entity, string[] keys, params object[][] rows)
        {
            var type = new DynamicObjectType(entity);
            // The suffix decides the default, and Bills or Name is checked before Id:
            // "FShowPriceBills" and "FItemOrgName" start as "", "FAccountDeductionOrgId" as null,
            // and "FShowImage" as false.
            foreach (string k in keys) type.RegisterSimpleProperty(k, typeof(object), k.EndsWith("Bills") || k.EndsWith("Name") ? "" : k.EndsWith("Id") ? null : (object)false);
            var list = new DynamicObjectCollection(type);
            foreach (object[] r in rows)
            {
                var o = new DynamicObject(type);
                // Each row array holds key and value pairs, so { "FItemOrgId", 1L, "FShowPrice",
                // true } sets two properties. An odd-length array would read past its end.
                for (int i = 0; i < r.Length; i += 2) o[(string)r[i]] = r[i + 1];
                list.Add(o);
            }
            return list;
        }

        [Fact]
        public void OrderParametersAreReadAndSavedThroughTheMobileMap()
        {
            var ctx = OrderParamCtx();

            var rows = OrderParamServiceHelper.GetEntryData(ctx, "1,2");
            Assert.Equal(new[] { "Demo shop", "Second shop" }, rows.Select(r => r["FOrgName"].ToString()));
            // Shop 1's stored '1' comes back as text, and shop 2 has no parameter row, so its
            // value is null and not "0".
            Assert.Equal("1", rows[0]["FShowPrice"]);
            Assert.Null(rows[1]["FShowPrice"]);

            var baseRows = Rows("FEntityOrderParam", BaseKeys, new object[] { "FItemOrgId", 1L, "FShowPrice", true, "FShowPriceBills", "1" }, new object[] { "FItemOrgId", 2L, "FShowImage", true });
            var payRows = Rows("F_JALMEREN_Paymentparameter", PayKeys, new object[] { "FPayOnline", true, "F_JALMEREN_Offlinetransfer", true }, new object[] { "FPayOnline", false });
            // Before the save, shop 1's stored FPAYONLINE is '0' while its pay grid row turns
            // online pay on, and the test expects the check to report that.
            Assert.True(OrderParamServiceHelper.HasCheckPayOnline(ctx, "1,2", baseRows, payRows));
            Assert.True(OrderParamServiceHelper.Save(ctx, baseRows, payRows));

            var saved = DBUtils.ExecuteDynamicObject(ctx, "SELECT FORGID, FShowImage, FPAYONLINE, FOfflinetransfer, FFIRSTENABLEPAYONLINEDATE FROM T_MOB_OrderParam ORDER BY FORGID");
            Assert.Equal(new[] { "1", "0" }, saved.Select(r => r["FPAYONLINE"].ToString()));
            Assert.Equal(new[] { "0", "1" }, saved.Select(r => r["FShowImage"].ToString()));
            // Only shop 1 gets a first-enable date, because only its online pay was switched on.
            // Shop 2 stays null.
            Assert.NotNull(saved[0]["FFIRSTENABLEPAYONLINEDATE"]);
            Assert.Null(saved[1]["FFIRSTENABLEPAYONLINEDATE"]);
            // The grids are unchanged, but the stored value for shop 1 is now '1', so the same
            // check now reports false.
            Assert.False(OrderParamServiceHelper.HasCheckPayOnline(ctx, "1,2", baseRows, payRows));
            // Shops 1 and 2 are asked for, but only shop 1 has an account row, so a single shop id
            // comes back.
            Assert.Equal(new[] { 1L }, OrderParamServiceHelper.GetOrderAccount(ctx, new System.Collections.Generic.List<long> { 1, 2 }).Select(r => Convert.ToInt64(r["FOrgId"])));
        }
    }
}
