/*
 * Cancels, renumbers and creates reconciliation-record bills by direct SQL on the record and entry
 * tables. Cancelling gathers the affected entry rows, resets FCHECKFOR on the matched
 * transaction-flow entries in the four source tables, deletes those entries, then deletes any bill
 * left with no entries. AddNewBill reserves a header ID, one entry ID per item and a bill number
 * before writing, and numbers the entries 1..n in input order. sortEntryRow is a separate call
 * that renumbers FSEQ, for example after entries have been removed. The only shared state is the
 * static CommonService used for bill numbers.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 对账记录（JALMEREN_AccountRecord：T_TALNOVEL_AccountRecord，分录 T_TALNOVEL_AccountRecordEntry）。
    /// 一个对账组（FGUID）是一条交易流水和与它配上的POS结算行；交易流水行的 FPOSID 是微信、支付宝、
    /// 美团、饿了么流水分录的 FEntryID，配上时那一行的 FCHECKFOR 置为 '1'；POS结算行只要在分录里就不再取。
    /// </summary>
    public class AccountRecordService : IAccountRecordService
    {
        /// <summary>
        /// Static, so every instance shares one CommonService; only AddNewBill uses it, to fetch
        /// bill numbers.
        /// </summary>
        private static CommonService common = new CommonService();

        /// <summary>
        /// 交易流水的单据表和分录表：取消对账时把分录的 FCHECKFOR 还原为 '0'
        /// </summary>
        private static readonly string[][] SourceTables =
        {
            new[] { "T_TALNOVEL_WeChatOriginalList", "T_TALNOVEL_WeChatOriginalListEntity" },
            new[] { "T_TALNOVEL_AlipayOriginalList", "T_TALNOVEL_AlipayOriginalListEntity" },
            new[] { "T_TALNOVEL_MTTakeAway", "T_TALNOVEL_MTTakeAwayEntry" },
            new[] { "T_TALNOVEL_ELMTakeAway", "T_TALNOVEL_ELMTakeAwayEntry" }
        };

        /// <summary>
        /// 按单据的ID来取消分摊余额：ifHead 为 true 时 lstId 是单据内码，取消这些单据的全部对账组；
        /// 否则是分录内码，取消这些分录所在的整个对账组。分录删掉后没有分录的单据也删掉。
        /// </summary>
        public void CanCelDevisionData(Context ctx, List<string> lstId, bool ifHead = false)
        {
            // Non-numeric and duplicate ids are dropped, so ["12","x","12"] becomes [12].
            var ids = ToIds(lstId);
            if (ids.Count == 0)
            {
                // An empty list returns before any SQL runs, which also avoids building an empty
                // IN ().
                return;
            }
            // One named parameter per id (@id0, @id1, ...), so inList reads "@id0,@id1" and every
            // value stays parameterized.
            var ps = ids.Select((id, i) => new SqlParam("@id" + i, KDDbType.Int64, id)).ToArray();
            string inList = string.Join(",", ps.Select(p => p.Name));
            // In head mode all entries of the given bills are taken. In entry mode the FGUID of
            // each given entry is found first and then every entry sharing it, so picking one row
            // cancels its whole group.
            string sql = ifHead
                ? string.Format("SELECT FENTRYID, FID, FNUMBER, FPOSID FROM T_TALNOVEL_AccountRecordEntry WHERE FID IN ({0})", inList)
                : string.Format(@"SELECT FENTRYID, FID, FNUMBER, FPOSID FROM T_TALNOVEL_AccountRecordEntry WHERE FGUID IN
                    (SELECT FGUID FROM T_TALNOVEL_AccountRecordEntry WHERE FENTRYID IN ({0}))", inList);
            var rows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, ps);
            if (rows.Count == 0)
            {
                // No matching entries means there is nothing to undo.
                return;
            }
            var entryIds = rows.Select(r => Convert.ToInt64(r["FENTRYID"])).ToList();
            var fids = rows.Select(r => Convert.ToInt64(r["FID"])).Distinct().ToList();
            var posIds = rows.Select(r => Convert.ToString(r["FPOSID"])).Distinct().ToList();
            var numbers = rows.Select(r => Convert.ToString(r["FNUMBER"])).Distinct().ToList();

            // 交易流水：分录内码是对账行的 FPOSID、单据编号是对账行的 FNUMBER 的那些行
            var posPs = posIds.Select((v, i) => new SqlParam("@pos" + i, KDDbType.String, v)).ToList();
            // Both lists go into one statement, so their parameters are concatenated; the @pos and
            // @no prefixes keep the names apart.
            var noPs = numbers.Select((v, i) => new SqlParam("@no" + i, KDDbType.String, v)).ToList();
            var sourcePs = posPs.Concat(noPs).ToArray();
            // The same update runs on each source table. An entry is reset only when its FEntryID
            // is among the FPOSID values and its bill's FBILLNO is among the FNUMBER values; a
            // table with no match changes nothing.
            foreach (var t in SourceTables)
            {
                // Table names come from the fixed SourceTables array and are formatted in: {0} is
                // the bill table and {1} the entry table. Only the values are parameters.
                DBUtils.Execute(ctx, string.Format("UPDATE {1} SET FCHECKFOR = '0' WHERE FEntryID IN ({2}) AND FID IN (SELECT FID FROM {0} WHERE FBILLNO IN ({3}))",
                    t[0], t[1], string.Join(",", posPs.Select(p => p.Name)), string.Join(",", noPs.Select(p => p.Name))), sourcePs.ToList());
            }
            // The entries are deleted after the source rows are reset, because the FPOSID and
            // FNUMBER values were already read into memory.
            var entryPs = entryIds.Select((id, i) => new SqlParam("@e" + i, KDDbType.Int64, id)).ToList();
            DBUtils.Execute(ctx, string.Format("DELETE FROM T_TALNOVEL_AccountRecordEntry WHERE FENTRYID IN ({0})", string.Join(",", entryPs.Select(p => p.Name))), entryPs);
            // Each affected bill is checked after the deletion; a bill that still holds entries of
            // other groups is kept.
            foreach (long fid in fids)
            {
                var fidP = new SqlParam("@fid", KDDbType.Int64, fid);
                if (DBUtils.ExecuteScalar<int>(ctx, "SELECT COUNT(1) FROM T_TALNOVEL_AccountRecordEntry WHERE FID = @fid", 0, fidP) == 0)
                {
                    DBUtils.Execute(ctx, "DELETE FROM T_TALNOVEL_AccountRecord WHERE FID = @fid", new List<SqlParam> { fidP });
                }
            }
        }

        /// <summary>
        /// 对单据分录进行排序：分录序号按原来的顺序重排为 1..n
        /// </summary>
        public void sortEntryRow(Context ctx, long fid)
        {
            // Ordering by FSEQ, then FENTRYID, keeps the current order and breaks ties, so
            // sequences 1,3,3,7 become 1,2,3,4.
            var rows = DBUtils.ExecuteDynamicObject(ctx, "SELECT FENTRYID FROM T_TALNOVEL_AccountRecordEntry WHERE FID = @fid ORDER BY FSEQ, FENTRYID",
                null, null, CommandType.Text, new SqlParam("@fid", KDDbType.Int64, fid));
            // Numbering starts at 1 with one update per entry; a bill with no entries gets no
            // updates.
            int seq = 1;
            foreach (var row in rows)
            {
                DBUtils.Execute(ctx, "UPDATE T_TALNOVEL_AccountRecordEntry SET FSEQ = @seq WHERE FENTRYID = @entryId", new List<SqlParam>
                {
                    new SqlParam("@seq", KDDbType.Int32, seq++),
                    new SqlParam("@entryId", KDDbType.Int64, Convert.ToInt64(row["FENTRYID"]))
                });
            }
        }

        /// <summary>
        /// 外队接口生成平账单据：一张已审核的对账记录，每个传入的对账行一条分录；返回单据（FID, BillNo）
        /// </summary>
        public DynamicObject[] AddNewBill(Context ctx, List<AccountRecordEntity> AccountRecordEntityList)
        {
            if (AccountRecordEntityList == null || AccountRecordEntityList.Count == 0)
            {
                // A null or empty list writes nothing and reserves no ID or bill number.
                return new DynamicObject[0];
            }
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            // IDs are reserved before any insert; the entry ID list has one ID per item and is
            // indexed by seq - 1.
            long fid = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_AccountRecord", 1).First();
            var entryIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_AccountRecordEntry", AccountRecordEntityList.Count).ToList();
            string billNo = common.GetBillNo(ctx, "JALMEREN_AccountRecord", 1)[0].BillNo;
            // A single timestamp is used: its date part goes to FDATE and the full value to
            // FCREATEDATE.
            DateTime now = DateTime.Now;
            // Status 'C' is written directly, so the bill is stored as audited without passing
            // through an audit operation.
            DBUtils.Execute(ctx, @"INSERT INTO T_TALNOVEL_AccountRecord (FID, FBILLNO, FDATE, FDOCUMENTSTATUS, FCREATORID, FCREATEDATE)
                VALUES (@fid, @billNo, @date, 'C', @userId, @now)", new List<SqlParam>
            {
                new SqlParam("@fid", KDDbType.Int64, fid),
                new SqlParam("@billNo", KDDbType.String, billNo),
                new SqlParam("@date", KDDbType.DateTime, now.Date),
                new SqlParam("@userId", KDDbType.Int64, ctx.UserId),
                new SqlParam("@now", KDDbType.DateTime, now)
            });
            // seq is both FSEQ and the index into entryIds: the third item gets entryIds[2] and
            // FSEQ 3.
            int seq = 1;
            foreach (var m in AccountRecordEntityList)
            {
                // Null string fields are stored as empty text rather than NULL.
                DBUtils.Execute(ctx, @"INSERT INTO T_TALNOVEL_AccountRecordEntry (FENTRYID, FID, FSEQ, FORGID, FBILLTYPE, FNUMBER, FSETTLEDATE,
                    FSETTLETYPE, FSETTLEAMOUNT, FSETTLELISTNO, FPOSID, FGUID)
                    VALUES (@entryId, @fid, @seq, @orgId, @billType, @number, @settleDate, @settleType, @amount, @listNo, @posId, @guid)", new List<SqlParam>
                {
                    new SqlParam("@entryId", KDDbType.Int64, entryIds[seq - 1]),
                    new SqlParam("@fid", KDDbType.Int64, fid),
                    new SqlParam("@seq", KDDbType.Int32, seq),
                    new SqlParam("@orgId", KDDbType.Int32, m.forgid),
                    new SqlParam("@billType", KDDbType.String, m.FBILLTYPE ?? string.Empty),
                    new SqlParam("@number", KDDbType.String, m.FNUMBER ?? string.Empty),
                    new SqlParam("@settleDate", KDDbType.DateTime, Convert.ToDateTime(m.FSETTLEDATE)),
                    new SqlParam("@settleType", KDDbType.Int32, m.FSETTLETYPE),
                    new SqlParam("@amount", KDDbType.Decimal, m.FSETTLEAMOUNT),
                    new SqlParam("@listNo", KDDbType.String, m.FSETTLELISTNO ?? string.Empty),
                    new SqlParam("@posId", KDDbType.String, m.FPOSID ?? string.Empty),
                    new SqlParam("@guid", KDDbType.String, m.FGUID ?? string.Empty)
                });
                seq++;
            }
            // Reads the new header back with FBILLNO aliased as BillNo, giving an array of one
            // row.
            return DBUtils.ExecuteDynamicObject(ctx, "SELECT FID, FBILLNO BillNo FROM T_TALNOVEL_AccountRecord WHERE FID = @fid",
                null, null, CommandType.Text, new SqlParam("@fid", KDDbType.Int64, fid)).ToArray();
        }

        private static List<long> ToIds(List<string> ids)
        {
            long id;
            // The TryParse filter ensures long.Parse only sees valid text; a null list is treated
            // as empty.
            return (ids ?? new List<string>()).Where(p => long.TryParse(p, out id)).Select(long.Parse).Distinct().ToList();
        }
    }
}
