/*
 * Rebuilds the POS_Bill and POS_BillState rows from POS_BILLINFO, one bill at a time. Both public
 * entry points go through SavePosBill: one for a single saved bill, the other for every bill with
 * BILLID 0 or with no matching POS_Bill row. SavePosBill first assigns a bill ID when needed, then
 * deletes the existing rows for that bill ID and shop and re-inserts them by INSERT ... SELECT, so
 * repeated calls replace rows rather than duplicate them.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// POS账单（JALMEREN_POSBILLINFO：POS_BILLINFO，分录 POS_BILLFOOD、POS_BillBalance）保存后写POS原始账单
    /// POS_Bill 和它的主状态行 POS_BillState，同014的 PosV1Service 收POS上传账单时写的列；食品销售清单
    /// 由 POS_Bill 关联 POS_BILLINFO（BILLID、FSHOPID）取账单。账单ID为0（Excel引入追加时的默认值）的
    /// 账单先取账单ID：yyMMdd加单据内码，同 PosV1Service，分录的 BILLID 一起改。
    /// </summary>
    public class PosBillInfoService : IPosBillInfoService
    {
        public bool SavePOSBillAfterInsertPosBillInfo(Context ctx, DynamicObject dataEntity)
        {
            // The internal ID comes from the saved entity's "Id"; the result is false if that row
            // cannot be read back.
            return SavePosBill(ctx, Convert.ToInt64(dataEntity["Id"]));
        }

        /// <summary>
        /// Excel引入的账单（账单ID为0）和还没有POS原始账单的账单，逐张写
        /// </summary>
        public bool SavePosBillAfterImportExcel(Context ctx)
        {
            // Picks bills with BILLID 0 and bills with no POS_Bill row of the same BILLID and
            // shop; ORDER BY FID makes the order stable.
            string sql = @"SELECT FID FROM POS_BILLINFO A WHERE A.BILLID = 0
                OR NOT EXISTS (SELECT 1 FROM POS_Bill B WHERE B.BILLID = A.BILLID AND B.FSHOPID = A.FSHOPID) ORDER BY FID";
            foreach (DynamicObject row in DBUtils.ExecuteDynamicObject(ctx, sql))
            {
                // The result of each SavePosBill call is ignored, so the method returns true
                // whatever the individual outcomes.
                SavePosBill(ctx, Convert.ToInt64(row["FID"]));
            }
            return true;
        }

        /// <summary>
        /// 一张账单的 POS_Bill、POS_BillState 按 POS_BILLINFO 重写；单据不在时返回 false
        /// </summary>
        private static bool SavePosBill(Context ctx, long fid)
        {
            // One FID parameter is reused by every statement below.
            var fidP = new SqlParam("@FID", KDDbType.Int64, fid);
            var bill = DBUtils.ExecuteDynamicObject(ctx, "SELECT BILLID, FSHOPID FROM POS_BILLINFO WHERE FID = @FID", null, null, CommandType.Text, fidP);
            if (bill.Count == 0)
            {
                return false;
            }
            long billId = Convert.ToInt64(bill[0]["BILLID"]);
            if (billId == 0)
            {
                // The text is the date in yyMMdd followed by the FID, parsed as a number; FID 1234
                // gives the six date digits then 1234.
                billId = Convert.ToInt64(DateTime.Now.ToString("yyMMdd") + fid.ToString());
                var newIdPs = new List<SqlParam> { new SqlParam("@BILLID", KDDbType.Int64, billId), fidP };
                // BILLSTATEID is set to the same value as BILLID, and the state row below is keyed
                // by it.
                DBUtils.Execute(ctx, "UPDATE POS_BILLINFO SET BILLID = @BILLID, BILLSTATEID = @BILLID WHERE FID = @FID", newIdPs);
                // Food and balance entries get the same ID so they stay linked to the bill through
                // BILLID.
                DBUtils.Execute(ctx, "UPDATE POS_BILLFOOD SET BILLID = @BILLID WHERE FID = @FID", newIdPs);
                DBUtils.Execute(ctx, "UPDATE POS_BillBalance SET BILLID = @BILLID WHERE FID = @FID", newIdPs);
            }
            // POS rows are keyed by bill ID plus shop, so both are needed to find the old rows.
            var ps = new List<SqlParam> { new SqlParam("@BILLID", KDDbType.Int64, billId), new SqlParam("@FSHOPID", KDDbType.Int64, Convert.ToInt64(bill[0]["FSHOPID"])) };
            // Deleting before inserting makes a repeated run overwrite the earlier rows.
            DBUtils.Execute(ctx, "DELETE FROM POS_Bill WHERE BILLID = @BILLID AND FSHOPID = @FSHOPID", ps);
            DBUtils.Execute(ctx, "DELETE FROM POS_BillState WHERE BILLSTATEID = @BILLID AND FSHOPID = @FSHOPID", ps);
            // BILLSTATEID is copied from BILLID and COMNO is always written as 0.
            DBUtils.Execute(ctx, @"INSERT INTO POS_Bill (BILLID, BILLSTATEID, ROOMNO, COMNO, ISREVOKED, OPENSTATION, CASHEMPID, SHOPDAY, TIMEORDER, CHANGEAMT,
                PRNFLAG1NUM, PRNFLAG2NUM, FGUESTCARDNO, FNOTE, FFloorID, FFloorNumber, FSHOPID, OUTORDERID, IsEndDay, FBUSINESSTYPE)
                SELECT BILLID, BILLID, ROOMNO, 0, ISREVOKED, OPENSTATION, CASHEMPID, SHOPDAY, TIMEORDER, CHANGEAMT,
                PRNFLAG1NUM, PRNFLAG2NUM, FGUESTCARDNO, FNOTE, FFloorID, FFloorNumber, FSHOPID, OUTORDERID, ISENDDAY, FBUSINESSTYPE
                FROM POS_BILLINFO WHERE FID = @FID", fidP);
            // Both BILLSTATEID and BILLID of the state row come from BILLINFO's BILLID.
            DBUtils.Execute(ctx, @"INSERT INTO POS_BillState (BILLSTATEID, BILLID, EMPID, BILLSTATE, STREAMID, ACTIONTIME, DONETIME, PERSONNUM, ORDERAMT, DISCAMT,
                DISCPERAMT, SERVAMT, BILLAMT, TIPAMT, DISCTYPE, DISCPERCENT, SERVPERCENT, CASHSTATION, MORECONT, PAYTYPE,
                FSHOPID, ShopDay, TaxNotBillAmt, TaxNotOrderAmt, TaxNotServAmt, IsEndDay, FSWITCHFLAG, DISCTYPE2, FISGENCLOUDBILL)
                SELECT BILLID, BILLID, EMPID, BILLSTATE, STREAMID, ACTIONTIME, DONETIME, PERSONNUM, ORDERAMT, DISCAMT,
                DISCPERAMT, SERVAMT, BILLAMT, TIPAMT, DISCTYPE, DISCPERCENT, SERVPERCENT, CASHSTATION, MORECONT, PAYTYPE,
                FSHOPID, SHOPDAY, TaxNotBillAmt, TaxNotOrderAmt, TaxNotServAmt, ISENDDAY, FSWITCHFLAG, DISCTYPE2, FISGENCLOUDBILL
                FROM POS_BILLINFO WHERE FID = @FID", fidP);
            return true;
        }
    }
}
