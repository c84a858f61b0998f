/*
 * Generates a numbered range of guest cards in bulk from a batch-rule object, and provides the
 * checks around that generation. CheckCardDump and CreateGuestCard build card numbers with the
 * same recursive range and padding expression, so a caller can test a range for clashes before
 * inserting it. CreateGuestCard writes the card rows and their locale rows in one SQL batch. It
 * then reseeds two identity tables past the highest ids used. IsCardTypeRuleExists counts
 * batch-creation rules per card type and can ignore one bill.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CRM.Contracts;
using IxbeNo.DE.CRM.ServiceHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Core;

namespace IxbeNo.DE.CRM.App.Core
{
    public class BatchService : IBatchService
    {
        /// <summary>
        /// Inserts one card for every integer from FStart to FEnd inclusive and tags each card with
        /// batch. It then adds a locale row per card of that batch, and returns what
        /// DBUtils.Execute reports for the whole statement batch.
        /// </summary>
        public int CreateGuestCard(Context ctx, DynamicObject batchRule, String batch)
        {
            // The CTE yields FStart, FStart+1 up to FEnd. With maxrecursion 2000, SQL Server
            // aborts the statement if the range needs more than 2000 recursion steps. Card ids are
            // IDENT_CURRENT of Z_BAS_ITEM plus the row number, so a current identity of 500 gives
            // ids 501, 502 and so on; the same id fills FID and FMASTERID. The number is prefix,
            // then zero-padded value, then appendix: prefix VIP, length 6, appendix A and value 42
            // give VIP000042A. A value longer than FValueLen keeps only its rightmost digits.
            // Balances and totals start from FPreAmt, scores from FPreScore.
            string sql = @"/*dialect*/
    with cte(dFId)
	as
	(
		select @FStart 
		union All
		select dFId+1 from cte where dFId<@FEnd
	)
	INSERT INTO [T_CRM_GUESTCARD]
           ([FID],[FMASTERID]
           ,[FCREATEORGID],[FUSEORGID]
           ,[FGUESTID]
           ,[FNUMBER]
           ,[FPASSWORD]
           ,[FCARDTYPEID]
           ,[FPUBLISHER]
           ,[FACTIVEDATE]
           ,[FSTARTTIME]
           ,[FENDTIME]
           ,[FEXCHANGETYPEID]
           ,[FSETTLECURRID]
           ,[FPLEDGEAMOUNT]
           ,[FPOUNDAGEAMOUNT]
           ,[FANNUITYAMOUNT]
           ,[FONEBILLAMOUNT]
           ,[FDAYAMOUNT]
           ,[FLIMITTOTALAMOUNT]
           ,[FCREDITAMOUNT]
           ,[FCURRENTBALANCE]
           ,[FPRINCIPALBALANCE]
           ,[FACCUMULATIVEPREPAY]
           ,[FACCUMULATIVEPRINCIPALAMOUNT]
           ,[FTOTALSCORE]
           ,[FACCUMULATIVETOTALSCORE]
           ,[FUSABLETOTALSCORE]
           ,[FCREATORID]
           ,[FCREATEDATE]
           ,[FDOCUMENTSTATUS]
           ,[FRPTLOSTSTATUS]
           ,[FFORBIDSTATUS]
           ,[FReceiveAmt]
           ,[FPreAmt]
           ,[FPreScore]
           ,[FBatch]
		   ,[FORPOSREGISTER]
		   , FThirdPartyIdUnique
           ,[FCARDMEDIUM]
           ,[FMAKECARDSTATUE]
	)
	select IDENT_CURRENT('Z_BAS_ITEM')+ (ROW_NUMBER() over (order by dFId)),IDENT_CURRENT('Z_BAS_ITEM')+ (ROW_NUMBER() over (order by dFId))
		,@FCREATEORGID,@FCREATEORGID
		,@FGUESTID
		,@FPrefix+Right(REPLICATE('0',@FValueLen)+cast(dFId as nvarchar),@FValueLen)+@FAppendix 
		   ,@FPASSWORD
           ,@FCARDTYPEID
           ,@FPUBLISHER
           ,@FACTIVEDATE
           ,@FSTARTTIME
           ,@FENDTIME
           ,@FEXCHANGETYPEID
           ,@FSETTLECURRID
           ,@FPLEDGEAMOUNT
           ,@FPOUNDAGEAMOUNT
           ,@FANNUITYAMOUNT
           ,@FONEBILLAMOUNT
           ,@FDAYAMOUNT
           ,@FLIMITTOTALAMOUNT
           ,@FCREDITAMOUNT
           ,@FPreAmt
           ,@FPreAmt
           ,@FPreAmt
           ,@FPreAmt
           ,@FPreScore
           ,@FPreScore
           ,@FPreScore
           ,@FCREATORID
           ,@FCREATEDATE
           , 'A'
           , 'A'
           , 'A'
           ,@FReceiveAmt
           ,@FPreAmt
           ,@FPreScore
           ,@FBatch
		   ,@FORPOSREGISTER
		   , newid()
           ,@FCARDMEDIUM
           ,@FMAKECARDSTATUE
		from cte 
		option(maxrecursion 2000);
	INSERT INTO [dbo].[T_CRM_GUESTCARD_L]
           ([FPKID]
           ,[FID]
           ,[FLOCALEID]
           ,[FNAME]
           ,[FDESCRIPTION])
    select IDENT_CURRENT('Z_crm_guestcard_L')+ (ROW_NUMBER() over (order by FID))
		,FID,2052,FNUMBER,@FDescription 
		from T_CRM_GUESTCARD 
		where FBatch = @FBatch;
	declare @currSeed int;
	begin
		select @currSeed = MAX(fid)+1 from T_CRM_GUESTCARD;
		DBCC CHECKIDENT ('Z_BAS_ITEM', RESEED, @currSeed);
		select @currSeed = MAX(FPKID)+1 from T_CRM_GUESTCARD_L;
		DBCC CHECKIDENT ('Z_crm_guestcard_L', RESEED, @currSeed); 
	end;";
            // Maps the rule fields onto the SQL parameters. FORPOSREGISTER goes through
            // bool.Parse, which throws FormatException unless the text is True or False in any
            // case, and becomes 1 or 0. FMAKECARDSTATUE is derived from the card medium: medium 1
            // gives status 2, and any other medium gives 1. FDescription is the rule's localized
            // text for the user's LCID. FACTIVEDATE is today's date with no time part.
            List<SqlParam> paramObj = new List<SqlParam>{
                 new SqlParam("@FStart", KDDbType.Int , batchRule["FStart"])
                 ,new SqlParam("@FEnd", KDDbType.Int , batchRule["FEnd"])
                 ,new SqlParam("@FValueLen", KDDbType.Int , batchRule["FValueLen"])
                 ,new SqlParam("@FPrefix", KDDbType.String , batchRule["FPrefix"])
                 ,new SqlParam("@FAppendix", KDDbType.String , batchRule["FAppendix"])
                 ,new SqlParam("@FCREATEORGID", KDDbType.Int64 , batchRule["FCREATEORGID_ID"])
                 ,new SqlParam("@FGUESTID", KDDbType.Int , batchRule["FGUESTID_ID"])
                 ,new SqlParam("@FPASSWORD", KDDbType.String , batchRule["FPASSWORD"])
                 ,new SqlParam("@FCARDTYPEID", KDDbType.String , batchRule["FCARDTYPEID_ID"])
                 ,new SqlParam("@FPUBLISHER", KDDbType.String , batchRule["FPUBLISHER"])
                 ,new SqlParam("@FACTIVEDATE", KDDbType.DateTime , DateTime.Now.Date)
                 ,new SqlParam("@FSTARTTIME", KDDbType.DateTime , batchRule["FSTARTTIME"])
                 ,new SqlParam("@FENDTIME", KDDbType.DateTime , batchRule["FENDTIME"])
                 ,new SqlParam("@FEXCHANGETYPEID", KDDbType.Int64 , batchRule["FEXCHANGETYPEID_ID"])
                 ,new SqlParam("@FSETTLECURRID", KDDbType.Int64 , batchRule["FSETTLECURRID_ID"])
                 ,new SqlParam("@FPLEDGEAMOUNT", KDDbType.Decimal , batchRule["FPLEDGEAMOUNT"])
                 ,new SqlParam("@FPOUNDAGEAMOUNT", KDDbType.Decimal , batchRule["FPOUNDAGEAMOUNT"])
                 ,new SqlParam("@FANNUITYAMOUNT", KDDbType.Decimal , batchRule["FANNUITYAMOUNT"])
                 ,new SqlParam("@FONEBILLAMOUNT", KDDbType.Decimal , batchRule["FONEBILLAMOUNT"])
                 ,new SqlParam("@FDAYAMOUNT", KDDbType.Decimal , batchRule["FDAYAMOUNT"])
                 ,new SqlParam("@FLIMITTOTALAMOUNT", KDDbType.Decimal , batchRule["FLIMITTOTALAMOUNT"])
                 ,new SqlParam("@FCREDITAMOUNT", KDDbType.Decimal , batchRule["FCREDITAMOUNT"])
                 ,new SqlParam("@FReceiveAmt", KDDbType.Decimal , batchRule["FReceiveAmt"])
                 ,new SqlParam("@FPreAmt", KDDbType.Decimal , batchRule["FPreAmt"])
                 ,new SqlParam("@FPreScore", KDDbType.Decimal , batchRule["FPreScore"])
                 ,new SqlParam("@FCREATORID", KDDbType.Int64 , batchRule["FCREATORID_ID"])
                 ,new SqlParam("@FCREATEDATE", KDDbType.DateTime , batchRule["FCREATEDATE"])
                 ,new SqlParam("@FBatch", KDDbType.String , batch)
                 ,new SqlParam("@FDescription", KDDbType.String, (batchRule["FDescription"] as LocaleValue)[ctx.UserLocale.LCID])
                 ,new SqlParam("@FORPOSREGISTER", KDDbType.String , bool.Parse(batchRule["FORPOSREGISTER"].ToString())? "1" : "0" )
                 ,new SqlParam("@FCARDMEDIUM", KDDbType.String , batchRule["FCARDMEDIUM"].ToString())
                 ,new SqlParam("@FMAKECARDSTATUE", KDDbType.String , batchRule["FCARDMEDIUM"].ToString()=="1"?"2":"1")
             };
            long currentSeed = new SequenceReader(ctx).GetSequence<Int64>("t_CRM_GuestCard_L", 1).First();
            // The locale rows are picked by FBatch, so any card already carrying the same batch
            // value gets another locale row as well; batch values therefore have to be unique per
            // run. After the inserts, both identity seeds are reset to the highest stored id plus
            // one, so later identity-based ids start after the cards just written.
            return DBUtils.Execute(ctx, sql, paramObj);
        }
        /// <summary>
        /// Returns 1 when any existing card's number, or the name from the joined locale row for
        /// the user's LCID, equals a number the rule's range would generate. Returns 0, the
        /// scalar's default, when none does. The number expression has to stay identical to the one
        /// in CreateGuestCard, or the check and the insert would disagree.
        /// </summary>
        public int CheckCardDump(Context ctx, DynamicObject batchRule)
        {
            string sql = string.Format(@"/*dialect*/
with cte(dFId,FNumber)
as
(
	select @FStart,@FPrefix+Right(REPLICATE('0',@FValueLen)+cast(@FStart as nvarchar),@FValueLen)+@FAppendix
	union All
	select dFId+1,@FPrefix+Right(REPLICATE('0',@FValueLen)+cast(dFId+1 as nvarchar),@FValueLen)+@FAppendix  from cte where dFId<@FEnd
)
select 1 from t_crm_GuestCard a left join T_CRM_GUEST_L al on a.FID=al.FID and al.FLOCALEID={0}
where fNumber in (select fNumber from cte) or fname in (select fNumber from cte) option(maxrecursion 2000)", ctx.UserLocale.LCID);
            List<SqlParam> paramObj = new List<SqlParam>{
                 new SqlParam("@FStart", KDDbType.Int , batchRule["FStart"])
                 ,new SqlParam("@FEnd", KDDbType.Int , batchRule["FEnd"])
                 ,new SqlParam("@FValueLen", KDDbType.Int , batchRule["FValueLen"])
                 ,new SqlParam("@FPrefix", KDDbType.String , batchRule["FPrefix"])
                 ,new SqlParam("@FAppendix", KDDbType.String , batchRule["FAppendix"])
            };
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, paramObj.ToArray());
        }

        /// <summary>
        /// Counts batch-creation rules for a card type. A non-empty billNo excludes that bill, so a
        /// rule being edited does not count against itself; a null or empty billNo counts every
        /// rule for the type.
        /// </summary>
        public int IsCardTypeRuleExists(Context ctx, string cardTypeId, string billNo = "")
        {
            string sql = @"/*dialect*/ select count(1) from T_CRM_BATCHCREATERULE where FCARDTYPEID=@FCardTypeId ";
            var paramList = new List<SqlParam> {
                 new SqlParam("@FCardTypeId", KDDbType.String , cardTypeId)
            };
            if (!string.IsNullOrEmpty(billNo))
            {
                sql += " and FBILLNO != @FBILLNO";
                paramList.Add(new SqlParam("@FBILLNO", KDDbType.String, billNo));
            }
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, paramList.ToArray());
        }
    }
}
