/*
 * Builds the SQL for credit bills tied to POS sales and for their description rows, and runs the
 * read queries over open bills. The insert, close, payment and description methods return
 * SqlObject instances without running them, so the caller decides how they are executed; the read
 * methods run directly through DBUtils. A bill is inserted with document status 'C' and close
 * status 'A' already set. Payments lower its receivable amount through the payment update, and the
 * close update marks it 'B' once the received amount equals the credited amount or the guest's
 * credits in the flow net to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using IxbeNo.DE.App.Core.Entry;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 挂账单据生成类
    /// </summary>
    public class CreditBillService
    {
        /// <summary>
        /// FID is the current maximum plus one, so it starts at 100001 on an empty table. UPDLOCK
        /// and HOLDLOCK keep the lock until the transaction ends, so inserts in concurrent
        /// transactions cannot both read the same maximum. The guest is also written as signer, the
        /// receivable starts equal to the credit amount, and one user and date fill creator,
        /// modifier and approver.
        /// </summary>
        private const string CREDITBILLSQL = @"INSERT INTO T_CRM_CreditBill
(
	FID,
    FBILLNO,
	FBILLTYPEID,
	FBUSINESSSTATUS,
	FDATE,
    FLIMITDATE,
	FSTOREORGID,
    FRECEIPTID,
	FCURRENCYID,
	FEXCHANGETYPEID,
	FGUESTID,
	FAGREEMENTID,
	FCREDITAMOUNT,
	FSIGNERID,
	FRECEIVABLEAMOUNT,
    FDOCUMENTSTATUS,
	FCREATORID,
	FCREATEDATE,
	FMODIFIERID,
	FMODIFYDATE,
	FAPPROVERID,
	FAPPROVEDATE,
    FCLOSESTATUS,
	FISWRITEOFF,
    FPOSFLOWID,
	FPOSBILLID,
    FPOSBILLNO,
	FPOSBILLAMT,
	FSHOPDAY,
	FMORECOUNT	
)
select 
    ISNULL((SELECT max(FID) FROM T_CRM_CreditBill WITH (UPDLOCK, HOLDLOCK)),100000)+1,
    @FBILLNO,
    @FBILLTYPEID,
    '0',
    @FDATE,
    @FLIMITDATE,
    @FSTOREORGID,
    @FRECEIPTID,
    @FCURRENCYID,
	@FEXCHANGETYPEID,
    @FGUESTID,
    @FAGREEMENTID,
	@FCREDITAMOUNT,
    @FGUESTID,
    @FCREDITAMOUNT,
    'C',
    @FUSERID,            
	@FDATE,
	@FUSERID,
	@FDATE,
	@FUSERID,
	@FDATE,
    'A',
    @FISWRITEOFF,
    @FPOSFLOWID,
	@FPOSBILLID,
	@FPOSBILLNO,
    @FPOSBILLAMT,
	@FSHOPDAY,
	@FMORECOUNT;";

        /// <summary>
        /// Lists open bills: not written off ('0'), document status 'C' and close status 'A'. The
        /// text ends inside the WHERE clause so callers can append further conditions starting with
        /// AND. The inner join drops bills whose agreement row is missing, and the agreement name
        /// comes only from locale 2052, so it is null when that row is absent. FShopDay and FDate
        /// come back as DECIMAL(23,10), not as dates.
        /// </summary>
        private const string CREDITBILLSQLBYORG = @"SELECT C.FID,FBillNO,FBillTypeID,CONVERT(DECIMAL(23,10), FShopDay) as FShopDay,FPosFlowID,FPosBillID,FPosBillNO
,FAgreementID,AG.FAgreementNO,AG.FAgreementName,FGuestID
,FCreditAmount,FRedeivedAmount
,CONVERT(DECIMAL(23,10), FDate) as FDate,C.FCreatorID AS FUserID,U.FName AS FUserName 
FROM T_CRM_CreditBill C 
	INNER JOIN (SELECT A.FID,FNumber FAgreementNO,FName FAgreementName from T_CRM_AGREEMANAGE A LEFT JOIN T_CRM_AGREEMANAGE_L AL ON A.FID=AL.FID AND AL.FLOCALEID=2052) AG ON C.FAgreementID=AG.FID
	Left JOIN T_SEC_USER U ON C.FCreatorID=U.FUserID
WHERE FIsWriteOff='0' AND FDOCUMENTSTATUS='C' AND FCLOSESTATUS='A'";

        /// <summary>
        /// Closes the bills of one store and POS flow that are fully received, or whose guest's
        /// credit amounts within that flow sum to zero. Example: a 100 bill and a -100 bill for the
        /// same guest and flow sum to 0, so both close even when nothing has been received. The sum
        /// subquery does not filter by store.
        /// </summary>
        private const string AUTOCLOSE = @"UPDATE T_CRM_CreditBill SET FCLOSESTATUS='B',FCLOSERID=@FCloserID,FCLOSEDATE=@FCloseDate
 WHERE FStoreOrgID = @FStoreOrgID AND FPosFlowID=@FPosFlowID AND (FCreditAmount=FRedeivedAmount
 OR (SELECT sum(I.FCreditAmount) FROM T_CRM_CreditBill as I WHERE I.FPosFlowID=T_CRM_CreditBill.FPOSFLOWID AND I.FGUESTID=T_CRM_CreditBill.FGUESTID)=0)";

        /// <summary>
        /// Applies a payment: the receivable goes down and both received totals go up by the same
        /// amount. Example: receivable 300, received 0 and payment 120 give receivable 180 and
        /// received 120. A later payment of 180 makes the received amount equal the credit amount,
        /// which is the condition AUTOCLOSE tests.
        /// </summary>
        private const string AGREESQL = @"UPDATE T_CRM_CreditBill
SET FreceivableAmount = FreceivableAmount-(@FReceivedAmt),
FJnredeivedAmount=FJnredeivedAmount+(@FReceivedAmt),
FRedeivedAmount=FRedeivedAmount+(@FReceivedAmt)
WHERE FID=@FID;";

        /// <summary>
        /// Removes every description row for an organization, POS bill and agreement, so a
        /// following insert can write a fresh set.
        /// </summary>
        private const string DELETEDESCRIPTION = @"Delete T_CRM_CREDITBILLDESCRIPTION 
        WHERE FOrgID = @FOrgID AND FPosBillID=@FPosBillID AND FAgreementID=@FAgreementID;";

        /// <summary>
        /// FID is the highest bill FID at the moment the statement runs, with no +1. Run after
        /// CREDITBILLSQL in the same batch, it points at the bill just inserted; run alone, it
        /// points at whichever bill has the highest FID, or at 100000 when there is none. The
        /// insert does not check for existing rows.
        /// </summary>
        private const string INSERTDESCRIPTION = @"insert into T_CRM_CREDITBILLDESCRIPTION 
            (
            FEntryID,
            FID,
            FOrgID,            
            FPosBillID,
            FAgreementID,
            FCreditContent,
            FCreditAmount,
            FCreditDescription  
            )
            select 
            @FEntryID,
            ISNULL((SELECT max(FID) FROM T_CRM_CreditBill),100000),            
            @FOrgID,
            @FPosBillID,
            @FAgreementID,
            @FCreditContent,
            @FCreditAmount,
            @FCreditDescription;";

        /// <summary>
        /// 获取执行快速挂账的SQL对象
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public static SqlObject GetCreditBillSqlObject(AgreementEntry entry)
        {
            // An unset limit date is replaced by the current time, and this changes the entry
            // object passed in, not only the parameter value.
            if (entry.FLimitDate==default(DateTime))
            {
                entry.FLimitDate = DateTime.Now;
            }
            List<SqlParam> parms = new List<SqlParam>
            {
                new SqlParam("@FBILLNO", DbType.String, entry.FBillNo),
                new SqlParam("@FBILLTYPEID", DbType.String, entry.FBillTypeID),
                new SqlParam("@FDATE", DbType.DateTime, entry.FDate),
                new SqlParam("@FLIMITDATE", DbType.DateTime, entry.FLimitDate),
                new SqlParam("@FSTOREORGID", DbType.Int64, entry.FStoreOrgID),
                new SqlParam("@FRECEIPTID", DbType.Int32, entry.FReceiptID),
                new SqlParam("@FCURRENCYID", DbType.Int64, entry.FCurrencyID),
                new SqlParam("@FEXCHANGETYPEID", DbType.Int64, entry.FExchangeTypeID),
                new SqlParam("@FGUESTID", DbType.Int32, entry.FGuestID),
                new SqlParam("@FCREDITAMOUNT", DbType.Decimal, entry.FCreditAmount),
                new SqlParam("@FAGREEMENTID",DbType.Int64, entry.FAgreementID),
                new SqlParam("@FUSERID", DbType.Int32, entry.FUserID),
                new SqlParam("@FISWRITEOFF", DbType.String, entry.FIsWriteOff),
                new SqlParam("@FPOSFLOWID",DbType.String, entry.FPOSFlowId),
                new SqlParam("@FPOSBILLID", DbType.String, entry.FPOSBillId),
                new SqlParam("@FPOSBILLNO", DbType.String, entry.FPOSBillNo),
                new SqlParam("@FPOSBILLAMT", DbType.Decimal, entry.FPOSBillAmt),
                new SqlParam("@FSHOPDAY", DbType.DateTime, entry.FShopDay),
                new SqlParam("@FMORECOUNT",DbType.String, entry.FMoreCount),
            };
            return new SqlObject(CREDITBILLSQL, parms);
        }
       
        /// <summary>
        /// 根据组织获取挂账单据信息主表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetCreditBillInfo(Context ctx, long orgId)
        {
            List<SqlParam> parms = new List<SqlParam>(){ new SqlParam("@FStoreOrgID", DbType.Int64, orgId) };
            // The store filter is appended after the open-bill conditions, so only open bills of
            // that organization are returned.
            return DBUtils.ExecuteDynamicObject(ctx, string.Format("{0} AND FStoreOrgID = @FStoreOrgID", CREDITBILLSQLBYORG), null, null, CommandType.Text, parms.ToArray());
        }
        /// <summary>
        /// 根据组织和流水号获取挂账单据信息主表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetCreditBillInfo(Context ctx, long orgId,string posFlowID)
        {
            List<SqlParam> parms = new List<SqlParam>() { new SqlParam("@FPosFlowID", DbType.String, posFlowID), new SqlParam("@FStoreOrgID", DbType.Int64, orgId) };
            // Narrows the same open-bill list to one POS flow within the store, which is the set
            // that AUTOCLOSE works on.
            return DBUtils.ExecuteDynamicObject(ctx, string.Format("{0} AND FStoreOrgID = @FStoreOrgID AND FPosFlowID=@FPosFlowID", CREDITBILLSQLBYORG), null, null, CommandType.Text, parms.ToArray());
        }

        /// <summary>
        /// 根据ID获取挂账单据信息主表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FID"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetCreditBillInfoById(Context ctx, long FID)
        {
            List<SqlParam> parms = new List<SqlParam>() { new SqlParam("@FID", DbType.Int64, FID) };
            // FID is qualified with C because the joined agreement subquery also exposes an FID
            // column, so an unqualified name would be ambiguous. No store filter applies here.
            return DBUtils.ExecuteDynamicObject(ctx, string.Format("{0} AND C.FID=@FID", CREDITBILLSQLBYORG), null, null, CommandType.Text, parms.ToArray());
        }

        /// <summary>
        /// 获取自动关闭挂账的SQL对象
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="posFlowID"></param>
        /// <param name="userId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static SqlObject GetCreditBillCloseSqlObject(long orgId, string posFlowID,int userId,DateTime date)
        {
            // The user and date are written as closer and close date on every bill the statement
            // closes.
            List<SqlParam> parms = new List<SqlParam>()
            {
                new SqlParam("@FCloserID", DbType.Int32, userId), 
                new SqlParam("@FCloseDate",DbType.DateTime, date),
                new SqlParam("@FPosFlowID", DbType.String, posFlowID), 
                new SqlParam("@FStoreOrgID", DbType.Int64, orgId) 
            };
            return new SqlObject(AUTOCLOSE,parms);
        }

        /// <summary>
        /// 获取使用资金的挂账的SQL对象
        /// </summary>
        /// <param name="fid"></param>
        /// <param name="receivedAmt"></param>
        /// <returns></returns>
        public static SqlObject GetCreditBillFundSqlObject(long fid, decimal receivedAmt=decimal.Zero)
        {
            // With the default of zero the update leaves all three amounts unchanged, and a
            // negative amount moves them in the opposite direction.
            List<SqlParam> parms = new List<SqlParam>()
            {
                new SqlParam("@FID", DbType.Int64, fid), 
                new SqlParam("@FReceivedAmt",DbType.Decimal, receivedAmt)
            };
            return new SqlObject(AGREESQL, parms);
        }

        /// <summary>
        /// 获取挂账说明表删除的SQL对象
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="posBillID"></param>
        /// <param name="agreementID"></param>
        /// <returns></returns>
        public static SqlObject GetCreditDelDescriptionSqlObject(long orgId, string posBillID, long agreementID)
        {
            // The rows to delete are found by organization, POS bill and agreement; the bill FID
            // plays no part.
            List<SqlParam> parms = new List<SqlParam>()
            {
                new SqlParam("@FOrgID", DbType.Int64, orgId), 
                new SqlParam("@FPosBillID",DbType.String, posBillID),
                new SqlParam("@FAgreementID", DbType.Int64, agreementID)
            };
            return new SqlObject(DELETEDESCRIPTION, parms);
        }

        /// <summary>
        /// 获取生成挂账说明表的SQL对象
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public static SqlObject GetCreditInsertDescriptionSqlObject(CreditDescriptionEntry entry)
        {
            List<SqlParam> parms = new List<SqlParam>
            {
                new SqlParam("@FEntryID", DbType.Int32, entry.FEntryID),
                new SqlParam("@FID", DbType.Int32, entry.FID),
                new SqlParam("@FOrgID", DbType.Int64, entry.FOrgID),
                new SqlParam("@FPosBillID", DbType.String, entry.FPosBillID),
                new SqlParam("@FAgreementID", DbType.Int64, entry.FAgreementID),
                new SqlParam("@FCreditContent", DbType.String, entry.FCreditContent),
                new SqlParam("@FCreditAmount", DbType.Decimal, entry.FCreditAmount),
                new SqlParam("@FCreditDescription", DbType.String, entry.FCreditDescription)
            };
            // When a bill's descriptions are rewritten, the delete object from
            // GetCreditDelDescriptionSqlObject has to run before this insert, because the insert
            // adds rows beside any that exist.
            return new SqlObject(INSERTDESCRIPTION, parms);
        }


    }
}
