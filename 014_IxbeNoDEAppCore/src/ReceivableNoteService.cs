/*
 * Builds parameterized SQL for writing a receivable note header and its detail entries. Neither
 * method runs anything; each returns a SqlObject for the caller to execute. The entry statement
 * finds its parent header by settle org, POS flow ID and write-off flag. So the header object must
 * be executed first, and both must carry the same values for those three fields.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.App.Core
{
    public class ReceivableNoteService
    {
        private const string RECEIVENOTESQL = @"INSERT INTO T_CRM_RECEIVABLENOTE
 (
 	FID,
 	FBILLTYPEID,
 	FBILLNO,
 	FDOCUMENTSTATUS,
 	FDATE,
 	FAGREEID,
 	FGUESTID,
 	FSETTLEORGID,
 	FISWRITEOFF,
 	FCREATORID,
 	FCREATEDATE,
 	FMODIFIERID,
 	FMODIFYDATE,
 	FAPPROVERID,
 	FAPPROVEDATE,
 	FFORBIDSTATUS,
 	FSUMRECEIVABLEAMT,
 	FSUMRECEIVEDAMT,
 	FEXCHANGETYPEID,
 	FCURRENCYID,
    FPOSFLOWID,
	FPOSBILLID,
    FPOSBILLNO,
	FPOSBILLAMT,
	FSHOPDAY,
	FMORECOUNT	
 )
 SELECT
    ISNULL((SELECT max(FID) FROM T_CRM_RECEIVABLENOTE),100000)+1,
	@FBILLTYPEID,
	@FBILLNO,
	'C',
	@FDATE,
	@FAGREEID,
	@FGUESTID,
	@FSETTLEORGID,
	@FISWRITEOFF,
	@FUSERID,
	@FDATE,
	@FUSERID,
	@FDATE,
	@FUSERID,
	@FDATE,
	'A',
	@FSUMRECEIVABLEAMT,
	@FSUMRECEIVEDAMT,
	@FEXCHANGETYPEID,
	@FCURRENCYID,
    @FPOSFLOWID,
	@FPOSBILLID,
	@FPOSBILLNO,
    @FPOSBILLAMT,
	@FSHOPDAY,
	@FMORECOUNT;";

        private const string RECEIVENOTEENTRYSQL = @"
        INSERT INTO T_CRM_RECEIVABLENOTEENTRY
(
	FID,
	FEntryID,
	FRECGUESTID,
	FRECEIVABLEDATE,
	FRECEIVABLEAMOUNT,
	FRECEIVEDAMOUNT,
	FSETTLETYPEID,
    FSOURCEBILLID,
	FSOURCEBILLNO,
	FSOURCEBILLTYPE,
    FGUESTCARDID,
    FGUESTCARDNO,
	FPOSFLOWID,
	FPOSBILLID,
	FPOSBILLNO,
	FPOSBILLAMT,
	FMORECOUNT,
	FSHOPDAY
)
SELECT 
	FID,
    ISNULL((SELECT max(FEntryID) FROM T_CRM_RECEIVABLENOTEENTRY),100000)+1,
	@FRECGUESTID,
	@FDATE,
	@FRECEIVABLEAMOUNT,
	@FRECEIVEDAMOUNT,
	@FSETTLETYPEID,
    @FSOURCEBILLID,
	@FSOURCEBILLNO,
	@FSOURCEBILLTYPE,
    @FGUESTCARDID,
    @FGUESTCARDNO,
	@FPOSFLOWID,
	@FPOSBILLID,
	@FPOSBILLNO,
	@FPOSBILLAMT,
	@FMORECOUNT,
	@FSHOPDAY
FROM T_CRM_RECEIVABLENOTE
WHERE FSETTLEORGID = @FSETTLEORGID AND FPOSFLOWID = @FPOSFLOWID  AND FISWRITEOFF=@FISWRITEOFF;";

        /// <summary>
        /// Maps a header entry onto the parameters of RECEIVENOTESQL. FSettleOrgID, FPOSFlowId and
        /// FIsWriteOff must equal the detail entry's values, or the later entry insert finds no
        /// parent.
        /// </summary>
        public static SqlObject GetReceivableNoteSqlObject(ReceivableNoteEntry entry)
        {
            // Each parameter name must match a placeholder in RECEIVENOTESQL. @FDATE and @FUSERID
            // each appear once here but fill several columns in the statement.
            List<SqlParam> sqlParams = new List<SqlParam>()
                {
                new SqlParam("@FBILLNO", DbType.String, entry.FBillNo),
                new SqlParam("@FBILLTYPEID", DbType.String, entry.FBillTypeID),
                new SqlParam("@FDATE", DbType.DateTime, entry.FDate),
                new SqlParam("@FAGREEID", DbType.Int32, entry.FAgreementID),
                new SqlParam("@FGUESTID", DbType.Int32, entry.FGuestID),
                new SqlParam("@FSETTLEORGID",DbType.Int64,entry.FSettleOrgID),
                   new SqlParam("@FISWRITEOFF",DbType.String,entry.FIsWriteOff),
                new SqlParam("@FUSERID", DbType.Int32, entry.FUserID),
                new SqlParam("@FSUMRECEIVABLEAMT", DbType.Decimal, entry.FSumReceivableAmt),
                new SqlParam("@FSUMRECEIVEDAMT", DbType.Decimal, entry.FSumReceivedAmt),
                new SqlParam("@FCURRENCYID", DbType.Int64, entry.FCurrencyID),
                 new SqlParam("@FEXCHANGETYPEID", DbType.Int64, entry.FExchangeTypeID),
                 new SqlParam("@FPOSFLOWID", DbType.String, entry.FPOSFlowId),
                new SqlParam("@FPOSBILLID", DbType.String, entry.FPOSBillId),
                 new SqlParam("@FPOSBILLNO", DbType.String, entry.FPOSBillNo),
                new SqlParam("@FPOSBILLAMT", DbType.Decimal, entry.FPOSBillAmt),
                new SqlParam("@FSHOPDAY", DbType.DateTime, entry.FShopDay),
                new SqlParam("@FMORECOUNT", DbType.String, entry.FMoreCount)
            };
            // Nothing is executed here, so the FID is only computed when the caller runs the
            // statement.
            return new SqlObject(RECEIVENOTESQL, sqlParams);
        }

        public static SqlObject GetReceivableNoteEntrySqlObject(ReceivableNoteDetailEntry entry)
        {
            // Some names differ from their columns: @FRECGUESTID takes FGuestID, @FDATE fills
            // FRECEIVABLEDATE, and @FSETTLETYPEID takes FReceiptID.
            List<SqlParam> sqlParams = new List<SqlParam>()
                {
                new SqlParam("@FRECGUESTID", DbType.Int32, entry.FGuestID),
                new SqlParam("@FDATE", DbType.DateTime, entry.FDate),
                new SqlParam("@FRECEIVABLEAMOUNT", DbType.Decimal, entry.FReceivableAmt),
                new SqlParam("@FRECEIVEDAMOUNT", DbType.Decimal, entry.FReceivedAmt),
                    new SqlParam("@FSETTLEORGID", DbType.Int64, entry.FSettleOrgID),
                new SqlParam("@FSETTLETYPEID", DbType.Int32, entry.FReceiptID),
                   new SqlParam("@FSOURCEBILLID", DbType.Int64, entry.FSourceBillId),
                new SqlParam("@FSOURCEBILLNO", DbType.String, entry.FSourceBillNo),
                new SqlParam("@FSOURCEBILLTYPE", DbType.String, entry.FSourceBillTypeID),
                  new SqlParam("@FGUESTCARDID", DbType.Int64, entry.FGuestCardID),
                 new SqlParam("@FGUESTCARDNO", DbType.String, entry.FGuestCardNo),
                new SqlParam("@FISWRITEOFF", DbType.String, entry.FIsWriteOff),
                new SqlParam("@FPOSFLOWID", DbType.String, entry.FPOSFlowId),
                new SqlParam("@FPOSBILLID", DbType.String, entry.FPOSBillId),
                 new SqlParam("@FPOSBILLNO", DbType.String, entry.FPOSBillNo),
                new SqlParam("@FPOSBILLAMT", DbType.Decimal, entry.FPOSBillAmt),
                new SqlParam("@FSHOPDAY", DbType.DateTime, entry.FShopDay),
                new SqlParam("@FMORECOUNT", DbType.String, entry.FMoreCount)
            };
            // The caller runs this after the header statement, since the header row must already
            // exist for the SELECT to find its FID.
            return new SqlObject(RECEIVENOTEENTRYSQL, sqlParams);
        }
    }
}
