/*
 * Runs the account record helper and the user/department helper against tables built from sql
 * scripts in one shared database. Each account test starts from emptied bill tables and reset
 * source-list rows. It writes a bill of paired WX/POS rows grouped by FGUID, then cancels, deletes
 * or renumbers rows and reads the tables back. The mapping tests replace the mapping and
 * user-organisation rows before each check.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Mobile.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Xunit;

namespace ModuleServiceHelpers.Tests
{
    /// <summary>
    /// 056's account records through 006's helper and 057's map, and 022's user/department mapping
    /// through 095's helper and 094's map, on tables made here (database ixbeno_talnovelmobile_test).
    /// </summary>
    public class TalnovelMobileAppCoreTests
    {
        /// <summary>
        /// Creates the database if needed, then runs each named script from the sql folder,
        /// relative to the working directory, in order.
        /// </summary>
        private static Context Ctx(params string[] sqlFiles)
        {
            var ctx = new Context { DBId = "ixbeno_talnovelmobile_test", UserId = 100001 };
            DBUtils.Execute(new Context(), "CREATE DATABASE IF NOT EXISTS " + ctx.DBId);
            foreach (string f in sqlFiles) DBUtils.Execute(ctx, File.ReadAllText("sql/" + f));
            return ctx;
        }

        private static Context AccountRecordCtx()
        {
            var ctx = Ctx("account_record.sql");
            // Empties both bill tables so counts and FSEQ values start fresh. REPLACE rewrites the
            // source-list head and its entries 100011 and 100012 with the same values on every
            // run, whatever earlier tests changed.
            DBUtils.Execute(ctx, @"DELETE FROM T_TALNOVEL_AccountRecord; DELETE FROM T_TALNOVEL_AccountRecordEntry;
                REPLACE INTO T_TALNOVEL_WeChatOriginalList VALUES (100001, 'WX0001');
                REPLACE INTO T_TALNOVEL_WeChatOriginalListEntity VALUES (100011, 100001, '1'), (100012, 100001, '1')");
            return ctx;
        }

        // A matched transaction row and its POS row share one group (FGUID).
        private static List<AccountRecordEntity> Groups(params string[] groups)
        {
            var list = new List<AccountRecordEntity>();
            int i = 0;
            foreach (string g in groups)
            {
                i++;
                // FPOSID is string concatenation, so group 1 gives "100011", the source entry id
                // set in AccountRecordCtx. The cancel test reads that entry back.
                list.Add(new AccountRecordEntity { forgid = 1, FBILLTYPE = "WX", FNUMBER = "WX0001", FSETTLEDATE = "2026-03-01 12:00:00", FSETTLETYPE = 80001, FSETTLEAMOUNT = 58.5m, FSETTLELISTNO = "T00" + i, FPOSID = "10001" + i, FGUID = g });
                // The POS row shares its WX row's FSETTLELISTNO and FGUID. For i = 1 its FPOSID is
                // "5001001".
                list.Add(new AccountRecordEntity { forgid = 1, FBILLTYPE = "POS", FNUMBER = "P000" + i, FSETTLEDATE = "2026-03-01 12:00:00", FSETTLETYPE = 80001, FSETTLEAMOUNT = 58.5m, FSETTLELISTNO = "T00" + i, FPOSID = "500100" + i, FGUID = g });
            }
            // Groups("g1", "g2") returns four rows in this order: WX 100011, POS 5001001, WX
            // 100012, POS 5001002.
            return list;
        }

        [Fact]
        public void AccountRecordIsWrittenThroughTheTalnovelMap()
        {
            var ctx = AccountRecordCtx();

            var bills = AccountRecordServiceHelper.AddNewBill(ctx, Groups("g1", "g2"));

            // All four rows go into one bill.
            var bill = Assert.Single(bills);
            Assert.StartsWith("JALMEREN_AccountRecord-", bill["BillNo"].ToString());
            var rows = DBUtils.ExecuteDynamicObject(ctx, "SELECT FSEQ, FPOSID, FGUID FROM T_TALNOVEL_AccountRecordEntry ORDER BY FSEQ");
            Assert.Equal(new[] { "100011", "5001001", "100012", "5001002" }, rows.Select(r => r["FPOSID"].ToString()));
            // FSEQ follows the input order, 1 to 4.
            Assert.Equal(new[] { 1, 2, 3, 4 }, rows.Select(r => System.Convert.ToInt32(r["FSEQ"])));
        }

        [Fact]
        public void CancellingOneRowCancelsItsWholeGroupAndFreesItsTransaction()
        {
            var ctx = AccountRecordCtx();
            AccountRecordServiceHelper.AddNewBill(ctx, Groups("g1", "g2"));
            // Takes the entry id of group g1's POS row.
            string firstRow = DBUtils.ExecuteScalar<long>(ctx, "SELECT FENTRYID FROM T_TALNOVEL_AccountRecordEntry WHERE FPOSID = '5001001'", 0L).ToString();

            AccountRecordServiceHelper.CanCelDevisionData(ctx, new List<string> { firstRow });

            var left = DBUtils.ExecuteDynamicObject(ctx, "SELECT FGUID FROM T_TALNOVEL_AccountRecordEntry");
            // Cancelling that single row also removed the WX row of g1, leaving only g2's pair.
            Assert.Equal(new[] { "g2", "g2" }, left.Select(r => r["FGUID"].ToString()));
            // The freed transaction's source entry goes back to "0" while g2's entry is left at
            // "1".
            Assert.Equal("0", DBUtils.ExecuteScalar<string>(ctx, "SELECT FCHECKFOR FROM T_TALNOVEL_WeChatOriginalListEntity WHERE FEntryID = 100011", ""));
            Assert.Equal("1", DBUtils.ExecuteScalar<string>(ctx, "SELECT FCHECKFOR FROM T_TALNOVEL_WeChatOriginalListEntity WHERE FEntryID = 100012", ""));
            // The bill head stays because it still has rows.
            Assert.Equal(1, DBUtils.ExecuteScalar<int>(ctx, "SELECT COUNT(1) FROM T_TALNOVEL_AccountRecord", 0));
        }

        [Fact]
        public void CancellingByBillRemovesTheBillWithItsRows()
        {
            var ctx = AccountRecordCtx();
            var bill = AccountRecordServiceHelper.AddNewBill(ctx, Groups("g1", "g2")).Single();

            // With the flag set, the ids are read as bill ids. The second value is not a number
            // and holds a quote; the assertions only check that the real bill is gone.
            AccountRecordServiceHelper.CanCelDevisionData(ctx, new List<string> { bill["FID"].ToString(), "x'; --" }, true);

            Assert.Equal(0, DBUtils.ExecuteScalar<int>(ctx, "SELECT COUNT(1) FROM T_TALNOVEL_AccountRecordEntry", 0));
            Assert.Equal(0, DBUtils.ExecuteScalar<int>(ctx, "SELECT COUNT(1) FROM T_TALNOVEL_AccountRecord", 0));
            // No source entry is left at "1" once the whole bill is cancelled.
            Assert.Equal(0, DBUtils.ExecuteScalar<int>(ctx, "SELECT COUNT(1) FROM T_TALNOVEL_WeChatOriginalListEntity WHERE FCHECKFOR = '1'", 0));
        }

        [Fact]
        public void SortingRenumbersTheRowsThatAreLeft()
        {
            var ctx = AccountRecordCtx();
            var bill = AccountRecordServiceHelper.AddNewBill(ctx, Groups("g1", "g2")).Single();
            // Deleting g1 directly leaves rows with FSEQ 3 and 4.
            DBUtils.Execute(ctx, "DELETE FROM T_TALNOVEL_AccountRecordEntry WHERE FGUID = 'g1'");

            AccountRecordServiceHelper.sortEntryRow(ctx, System.Convert.ToInt64(bill["FID"]));

            var seqs = DBUtils.ExecuteDynamicObject(ctx, "SELECT FSEQ FROM T_TALNOVEL_AccountRecordEntry ORDER BY FSEQ");
            // sortEntryRow renumbers the remaining rows from 1, so 3 and 4 become 1 and 2.
            Assert.Equal(new[] { 1, 2 }, seqs.Select(r => System.Convert.ToInt32(r["FSEQ"])));
        }

        [Fact]
        public void MobileUserMappingIsReadThroughTheMobileMap()
        {
            var ctx = Ctx("user_dept_map.sql");
            // Context user 100001 gets orgs 1 and 2. Org 3 belongs to user 100002 and must not
            // appear.
            DBUtils.Execute(ctx, @"DELETE FROM T_MOB_UserDeptMap; INSERT INTO T_MOB_UserDeptMap VALUES (100001, '1', 'C', 'A');
                DELETE FROM T_SEC_USERORG; INSERT INTO T_SEC_USERORG VALUES (1, 100001, 1), (2, 100001, 2), (3, 100002, 3)");

            Assert.True(UserDeptMapServiceHelper.IsDeptShop(ctx));
            // Sorted because the query's row order is not relied on.
            Assert.Equal(new[] { 1L, 2L }, UserDeptMapServiceHelper.GetUserOrgs(ctx, 100001).Select(r => System.Convert.ToInt64(r["FOrgId"])).OrderBy(v => v));
        }

        [Fact]
        public void OnlyAnAuditedEnabledMappingMakesTheUserAShop()
        {
            var ctx = Ctx("user_dept_map.sql");
            // Compared with the passing row (100001, '1', 'C', 'A'), the context user's row
            // differs only in the last column. The matching row belongs to user 100002, so another
            // user's mapping does not count.
            DBUtils.Execute(ctx, "DELETE FROM T_MOB_UserDeptMap; INSERT INTO T_MOB_UserDeptMap VALUES (100001, '1', 'C', 'B'), (100002, '1', 'A', 'A')");
            Assert.False(UserDeptMapServiceHelper.IsDeptShop(ctx));

            // Here only the second column differs from the passing row.
            DBUtils.Execute(ctx, "DELETE FROM T_MOB_UserDeptMap; INSERT INTO T_MOB_UserDeptMap VALUES (100001, '0', 'C', 'A')");
            Assert.False(UserDeptMapServiceHelper.IsDeptShop(ctx));
        }
    }
}
