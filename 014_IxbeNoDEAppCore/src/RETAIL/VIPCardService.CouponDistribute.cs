/*
 * Builds the database work behind gift-coupon queries and status changes for member cards.
 * GetCouponInfolls and getGuestCoupon read coupons published to the member who owns a given card
 * number. BuildCouponDistribute checks each posted coupon's state bits for a distribute (fOpState
 * 1) or use request. It then turns every accepted coupon into a CouponStateEntry and passes it to
 * GetUpStateSqlObject, which picks one of several update statements and fills its parameters. All
 * coupons are validated before any SqlObject is created, so one rejected coupon throws and the
 * caller gets no statements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Contracts;
using Newtonsoft.Json.Linq;
using IxbeNo.DE.LanviTro;
using Newtonsoft.Json;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.DE.App.Core.Entry;

namespace IxbeNo.DE.App.Core.RETAIL
{
    internal static partial class VIPCardService
    {
        /// <summary>
        /// 查询卡券
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fNumber"></param>
        /// <returns></returns>
        internal static DynamicObjectCollection GetCouponInfolls(Context ctx, string fNumber)
        {
            // One row per coupon published to the card's member, from channel '04' and locale 2052
            // names only. FCouponType is 2 when the using-type enum value is 3, otherwise 1.
            // FDiscRate is 100 minus the stored discount rate, so a stored 20 gives 80.
            // FIsOutDated is 1 for status '0' or 'o'. FState maps S to '0', A to '3', C to '7' and
            // anything else to 1. FAllowUseOrgId lists every business organization id,
            // comma-joined through FOR XML PATH, with STUFF removing the leading comma. Because
            // the WHERE tests the left-joined t10, rows with no matching card drop out.
            string professionSql = @"/*dialect*/select t.FID AS FID,t2.FNAME as FCouponName,t2.FDESCRIPTION as FDescription,t.FTICKETNO as FCouponNo,case when t3.FVALUE = 3 then 2 else 1 end as FCouponType,t4.FCAPTION  as FCouponTypeName,--使用方式
t.FTICKETVALUE as FDenomination,100 - t.FDISCOUNTRATE as FDiscRate,0  as FDiscAmt,t.FTICKETSTATUS as FFetchStatus,0 as FDistributeStatus,0 as FUseStatus,case when t.FTICKETSTATUS in('0','o')  then 1 else 0 end as FIsOutDated,
CONVERT(DECIMAL(23,10), t.FENDDATE) as FEndTime,t.FENDDATE as  FEndTimeStr, 1 as FEnableType,0 as FDays,CONVERT(DECIMAL(23,10), t.FPUBLISHDATE) as FDistributeTime,
case when t.FTICKETSTATUS  = 'S' then '0' when t.FTICKETSTATUS = 'A' then  '3' when t.FTICKETSTATUS = 'C'  then  '7' else  1   end  as FState,
t7.FVIPID  as FGuestId,0 as FCouponKind,t.FConsumeAmt as FMinOrderAmt,0 as FCouponFoodId,0 as FCouponFoodNo,0 as FCanForward,t8.FSENDVIPID as ForwardFromGuestId,CONVERT(DECIMAL(23,10), t.FPUBLISHDATE) as FPublishDate,
t.FBEGINDATE as FApplyEndDate, t.FMEDIUM as FCouponMedium,FAllowUseOrgId = (STUFF((SELECT distinct ','+ CONVERT(varchar,FORGID ) from  T_ORG_Organizations
where FISBUSINESSORG = 1 for xml path('')), 1,1,'')),0 as FExceptFoodGroupId,0 as FExceptFoodGroupNo,t.FUSEBILLNO as FPosFlowId
from CMK_RT_TicketsInfo t
inner join CMK_RT_TicketsType t1 on t1.FID = t.FTICKETTYPE
inner join CMK_RT_TicketsType_L t2 on t2.FID = t1.FID and t2.FLocaleID = 2052
inner join T_META_FORMENUMITEM t3 on t3.FVALUE = t.FTicketUsingType 
inner join  T_META_FORMENUMITEM_L t4 on t4.FENUMID = t3.FENUMID and t4.FLocaleID = 2052 
inner join T_META_FORMENUM_L t6 on t6.FID = t3.FID and t6.FLOCALEID = 2052 and t6.FNAME = '礼券使用方式'
inner join CMK_RT_TicketsPublishEntry t7 on t7.FTICKETNO = t.FID 
left join CMK_RT_TicketsPresentLog t8 on t8.FEntryID  = t.FID 
left join CMK_T_VIP_Member t9 on t9.FVIPID = t7.FVIPID 
left join CMK_T_VIP_CARD t10 on t10.FVIPMEMBERID = t9.FVIPID 
where t10.FNUMBER = @FNumber and t1.FTICKETCHANNEL = '04'";

            //1、参数集合
            List<SqlParam> parameters = new List<SqlParam>()
            {
                new SqlParam("@FNUMBER", KDDbType.String, fNumber)
            };
            // The SQL has no {0} placeholder, so formatting with the locale id leaves it
            // unchanged. A brace added to the SQL text would make string.Format throw.
            return DBUtils.ExecuteDynamicObject(ctx, string.Format(professionSql, ctx.UserLocale.LCID), null, null, CommandType.Text, parameters.ToArray());
        }

        /// <summary>
        /// Validates the coupons listed under filter["FCoupons"] and returns one update SqlObject
        /// per coupon, without executing them. fOpState 1 means distribute; any other value is
        /// treated as use. orgId, userID, opDate and the POS bill fields are only copied into
        /// distribute entries.
        /// </summary>
        internal static List<SqlObject> BuildCouponDistribute(Context ctx, JToken filter, int fOpState, long orgId, long userID, DateTime opDate, string posBillId, string posBillNo, decimal posBillAmt, int guestID = 0)
        {
            List<SqlObject> sqlobjects = new List<SqlObject>();//保存放入分发和使用sqlentity

            // A missing or empty FCoupons array returns an empty list, so the caller has nothing
            // to execute.
            if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
            {
                List<CouponStateEntry> stateEntrys = new List<CouponStateEntry>();//保存分发和使用实体
                // Shared by the callback; it is reassigned to a new object for every coupon before
                // being added, so entries never alias each other.
                CouponStateEntry entry = null;
                filter["FCoupons"].HandleToken(coupon =>
                {
                    // A missing FCouponId makes ToString throw, and a non-numeric value makes
                    // int.Parse throw FormatException, aborting the whole batch.
                    int fCouponID = int.Parse(coupon["FCouponId"].ToString());//单券ID
                    DataTable dt = GetCouponInfols(ctx, orgId, fCouponID);
                    // Only the first row is read; if there is no row, the coupon is reported as
                    // not found below.
                    DataRow dr = dt.Rows.Count > 0 ? dt.Rows[0] : null;
                    if (dr != null)//是否存在该单板ID
                    {
                        string fCouponNo = dr["FCouponNo"].ToString();
                        int fState = int.Parse(dr["FState"].ToString());//单券状态
                        // The lowest bit of FState must be set. For example, a state of 2 gives 2
                        // & 1 = 0 and is rejected, while 1 or 3 passes.
                        if ((fState & 1) != 1)
                        {//尚未发布券
                            throw new Exception(string.Format(COUPONNOTFETCHED, fCouponNo));
                        }
                        if (fOpState == 1)
                        {//分发操作
                            // Both low bits set means the coupon is already distributed. A state
                            // of 3 throws here, while 1 (3 & 1 = 1) proceeds.
                            if ((fState & 3) == 3)
                            { //已经分发过的券
                                throw new Exception(string.Format(COUPONDISTRIBUTE, fCouponNo));
                            }
                            // FCouponState is set to 发布, which sends GetUpStateSqlObject down its
                            // distribute branch.
                            entry = new CouponStateEntry()
                            {
                                FOrgID = orgId,
                                FOperaterId = userID,
                                FOpTime = opDate,
                                FPOSBillId = posBillId,
                                FPOSBillNo = posBillNo,
                                FPOSBillAmt = posBillAmt,
                                FCouponState = (int)CouponStateOption.发布,
                                FGuestID = guestID,
                                FOpState = fOpState
                            };

                        }
                        else
                        {
                            //使用操作
                            if ((fState & 3) != 3)
                            {//需在已分发才能使用
                                // Use requires both low bits. A state of 1 throws here, while 3 or
                                // 7 passes.
                                throw new Exception(string.Format(COUPONNOTDISTRIBUTE, fCouponNo));
                            }
                            // This entry also sets FCouponState to 发布, so GetUpStateSqlObject
                            // takes the distribute branch for it too. Operator, org, time and bill
                            // fields stay at their type defaults.
                            entry = new CouponStateEntry()
                            {
                                FCouponState = (int)CouponStateOption.发布,
                                FGuestID = guestID,
                                FOpState = fOpState
                            };
                        }
                        // The id comes from the request rather than the row, so it matches what
                        // the caller posted.
                        entry.FCouponId = fCouponID;
                        stateEntrys.Add(entry);
                    }
                    else
                    {
                        throw new Exception(string.Format(COUPONNOTFOUD, fCouponID));
                    }
                });

                // Runs only after every coupon has passed validation; any throw above leaves this
                // list unbuilt.
                foreach (var m in stateEntrys)
                {
                    sqlobjects.Add(GetUpStateSqlObject(m));
                }
            }
            return sqlobjects;
        }

        /// <summary>
        /// Turns one entry into a parameterized update. Status defaults to "C" stamped with
        /// FOpTime; a 撤销操作 entry instead writes "A" with a null time. Entries with FCouponState 发布
        /// get the distribute statement. Otherwise a 冲销分发 entry only rewrites the POS use bill id.
        /// Any other entry gets the full use statement, including FDiscAmt as the used amount.
        /// </summary>
        public static SqlObject GetUpStateSqlObject(CouponStateEntry entry)
        {
            string upState = "C";
            object fOpTime = entry.FOpTime;
            // The reversal check runs first so that upState and fOpTime are already settled
            // whichever statement is chosen below.
            if (entry.FOpState == (int)OpState.撤销操作)
            {
                upState = "A";
                fOpTime = null;
            }

            if (entry.FCouponState == (int)CouponStateOption.发布)
            {
                List<SqlParam> parameters = new List<SqlParam>()
                {
                    new SqlParam("@FDistributerID", DbType.Int64, entry.FOperaterId),
                    new SqlParam("@FDistributeOrgID", DbType.Int64, entry.FOrgID),
                    new SqlParam("@FDistributeStatus", DbType.String, upState),
                    new SqlParam("@FDistributeTime", DbType.DateTime, fOpTime),
                    new SqlParam("@FPOSDISTRIBUTEBILLID", DbType.String, entry.FPOSBillId),
                    new SqlParam("@FPOSDISTRIBUTEBILLNO", DbType.String, entry.FPOSBillNo),
                    new SqlParam("@FPOSDISTRIBUTEBILLAMT", DbType.Decimal, entry.FPOSBillAmt),
                    new SqlParam("@FGUESTID", DbType.Int32, entry.FGuestID),
                    new SqlParam("@FID", DbType.Int32, entry.FCouponId)
                };
                // The SQL text comes from the constant COUPONUPSDISTRIBUTE; parameter names here
                // must match its placeholders.
                return new SqlObject(COUPONUPSDISTRIBUTE, parameters);
            }
            else
            {
                // This branch binds only two parameters, so the other entry fields are ignored for
                // this operation.
                if (entry.FOpState == (int)OpState.冲销分发)
                {
                    List<SqlParam> parameters = new List<SqlParam>()
                    {                      
                        new SqlParam("@FPOSUSEBILLID", DbType.String, entry.FPOSBillId),                    
                        new SqlParam("@FID", DbType.Int32, entry.FCouponId)
                    };
                    return new SqlObject(COUPONUPSUSECHANGE, parameters);
                }
                List<SqlParam> useParameters = new List<SqlParam>()
                {
                    new SqlParam("@FUserID", DbType.Int64, entry.FOperaterId),  //无须存储使用人ID
                    new SqlParam("@FUseOrgID", DbType.Int64, entry.FOrgID),
                    new SqlParam("@FUseStatus", DbType.String, upState),
                    new SqlParam("@FUseTime", DbType.DateTime, fOpTime),
                    new SqlParam("@FPOSUSEBILLID", DbType.String, entry.FPOSBillId),
                    new SqlParam("@FPOSUSEBILLNO", DbType.String, entry.FPOSBillNo),
                    new SqlParam("@FPOSUSEBILLAMT", DbType.Decimal, entry.FPOSBillAmt),
                    new SqlParam("@FPOSUSECAMT", DbType.Decimal, entry.FDiscAmt),
                    new SqlParam("@FID", DbType.Int32, entry.FCouponId)
                };
                // The @FUseStatus value is "C", or "A" for a reversal, as set at the top of the
                // method.
                return new SqlObject(COUPONUPSUSE, useParameters);
            }
        }

        /// <summary>
        /// 会员领券兼容397
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        internal static ResponseInfo getGuestCoupon(Context ctx, ContactInfo contact)
        {
            //返回对象
            ResponseInfo responseInfo = new ResponseInfo();
            // This default (false, empty string) is returned when the query yields no DataSet or
            // no tables.
            responseInfo.Result = false;
            responseInfo.ReturnValue = string.Empty;
            DateTime startAt = System.DateTime.Now;
            // The local time's yyyyMMddHHmmss digits as a long; the later stamps are subtracted
            // from this for the timing log lines.
            long startStamp = Convert.ToInt64(startAt.ToString("yyyyMMddHHmmss"));
            Logger.Info("礼券查询开始时间：", startStamp.ToString());
            int guestId = 0;
            int isUsed = 0;
            int isOutdated = 0;
            int isUseOrgAndFood = 0;
            string ruleIds = string.Empty;//批次id
            string publicAppId = "";
            string CARDNO = "";
            // Values read inside the callback overwrite these locals, and the checks below use
            // whatever they hold afterwards.
            contact.PostData.HandleToken(filter =>
            {
                guestId = filter.GetValue<int>("FGuestId");//客户ID
                isUsed = filter.GetValue<int>("FIsUsed");//是否已经使用（1，未使用，2已经使用）
                isOutdated = filter.GetValue<int>("FIsOutdated");//是否过期（1，未过期，2已经过期）
                ruleIds = filter.GetValue<string>("FRuleIds");//规则主键（批次id）
                publicAppId = filter.GetValue<string>("FPublicAppId");//公众号appId
                CARDNO = filter.GetValue<string>("FCardNo");//卡号CARDNO
                // An empty flag becomes 0; a non-numeric one makes Convert.ToInt32 throw
                // FormatException.
                isUseOrgAndFood = string.IsNullOrEmpty(filter.GetValue<string>("FIsUseOrgAndFood")) ? 0 : Convert.ToInt32(filter.GetValue<string>("FIsUseOrgAndFood"));
            });
            DateTime paramsReadAt = System.DateTime.Now;
            long paramsReadStamp = Convert.ToInt64(paramsReadAt.ToString("yyyyMMddHHmmss"));
            long paramsReadDiff = startStamp - paramsReadStamp;
            Logger.Info("礼券查询参数时间：", paramsReadDiff.ToString());
            // Both the guest id and the card number are required before any database access.
            if (guestId <= 0)
            {
                return new ResponseInfo() { Result = false, ReturnValue = "参数错误，客户ID不能为空" };
            }
            if (string.IsNullOrWhiteSpace(CARDNO))
            {
                return new ResponseInfo() { Result = false, ReturnValue = "参数错误，客户CARDNO不能为空" };
            }
            //礼券查询
            string professionSql = "";
            string bizCarnoSql = "/*dialect*/select FBIZORGID from CMK_T_VIP_CARD where FNUMBER = @FNumber";
            DynamicObjectCollection bizOrgRows = DBUtils.ExecuteDynamicObject(ctx, bizCarnoSql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, CARDNO));
            // If the card number matches no row, First throws InvalidOperationException rather
            // than returning an error response.
            string bizOrgId = Convert.ToString(bizOrgRows.First()["FBIZORGID"]);
            // The card's business org picks between two otherwise identical queries that differ
            // only in the FGETBRANCHID value on the outer join.
            if (bizOrgId == "104465")
            {
                // The inner derived table t1 gathers the card member's channel '04' coupons. Many
                // columns are fixed placeholders: empty strings or 0, FDistributeStatus 'B',
                // FUseStatus 'A'. FCouponType turns enum value '3' into '2' and passes other
                // values through. The outer query joins CMK_RT_TicketsInfo again on the same FID,
                // restricted by branch. The whereSql built below is appended directly after this
                // ON clause, so its filters become part of the join condition.
                professionSql = @"/*dialect*/select t1.FID as FID,FCouponName,FDescription,FCouponNo,FCouponType,FCouponTypeName,FDenomination,FDiscRate,FDiscAmt,FFetchStatus,FDistributeStatus,
FUseStatus,FIsOutDated,FEndTime,FEndTimeStr,FEnableType,FDays,FDistributeTime,FState,FGuestId,FCouponKind,FMinOrderAmt,FSHARENUM,FUSEBYSHARE,FUseByShareNum,FLimitCouponNum,FRadioValidTypeGroup,
FUntilStartDays,FRadioDynamicDateGroup,FEffectWeek,FRadioFoodGroup,FCouponFoodId,FCouponFoodNo,FCouponFoodName,FCanForward,ForwardFromGuestId,
t1.FPublishDate as FPublishDate,FApplyEndDate,FCouponMedium,FPrice,FBatchRuleId,FAllowUseOrgId,FAllowUseOrgNo,FAllowUseOrgName,FExceptFoodGroupId,FExceptFoodGroupNo,FExceptFoodGroupName,
FMAXUSEBYDAY,FIncludeFoodGroupId,FIncludeFoodGroupNo,FIncludeFoodGroupName,FIncludeFoodGroupKind,FIncludeFoodGroupKindNo,FIncludeFoodGroupKindName,FPhoneShowName,FPosFlowId
from CMK_RT_TicketsInfo t
inner join ( 
select t.FID AS FID,t2.FNAME as FCouponName,t2.FDESCRIPTION as FDescription,t.FTICKETNO as FCouponNo,case when t3.FVALUE = '3' then '2' else t3.FVALUE end as FCouponType,t4.FCAPTION  as FCouponTypeName,--使用方式
t.FTICKETVALUE as FDenomination,100 - t.FDISCOUNTRATE as FDiscRate,0  as FDiscAmt,t.FTICKETSTATUS as FFetchStatus,'B' as FDistributeStatus,'A' as FUseStatus,0 as FIsOutDated,
CONVERT(DECIMAL(23,10), t.FENDDATE) as FEndTime,t.FENDDATE as  FEndTimeStr, 1 as FEnableType,0 as FDays,t.FPUBLISHDATE as FDistributeTime,0 as FState,
t7.FVIPID  as FGuestId,0 as FCouponKind,t.FConsumeAmt as FMinOrderAmt,0 as FSHARENUM,0 as FUSEBYSHARE,0 as FUseByShareNum,0 as FLimitCouponNum,'' as FRadioValidTypeGroup,
0 as FUntilStartDays,'' as FRadioDynamicDateGroup,'' as FEffectWeek,'' as FRadioFoodGroup,
'' as FCouponFoodId,'' as FCouponFoodNo,'' as FCouponFoodName,'' as FCanForward,t8.FSENDVIPID as ForwardFromGuestId,t.FPUBLISHDATE as FPublishDate,
t.FBEGINDATE as FApplyEndDate, t.FMEDIUM as FCouponMedium,0 as FPrice,t1.FID AS FBatchRuleId,FAllowUseOrgId = (STUFF((SELECT distinct ','+ CONVERT(varchar,FORGID ) from  T_ORG_Organizations
where FISBUSINESSORG = 1 for xml path('')), 1,1,'')),'' AS FAllowUseOrgNo,'' AS FAllowUseOrgName,'' as FExceptFoodGroupId,'' as FExceptFoodGroupNo,'' AS FExceptFoodGroupName,0 AS FMAXUSEBYDAY,
'' AS FIncludeFoodGroupId,'' AS FIncludeFoodGroupNo,'' AS FIncludeFoodGroupName,'' AS FIncludeFoodGroupKind,'' AS FIncludeFoodGroupKindNo,'' AS FIncludeFoodGroupKindName,'' AS FPhoneShowName,
t.FUSEBILLNO as FPosFlowId,t.FGETBRANCHID as FGETBRANCHID
from CMK_RT_TicketsInfo t
inner join CMK_RT_TicketsType t1 on t1.FID = t.FTICKETTYPE
inner join CMK_RT_TicketsType_L t2 on t2.FID = t1.FID and t2.FLocaleID = 2052
inner join T_META_FORMENUMITEM t3 on t3.FVALUE = t.FTicketUsingType 
inner join  T_META_FORMENUMITEM_L t4 on t4.FENUMID = t3.FENUMID and t4.FLocaleID = 2052 
inner join T_META_FORMENUM_L t6 on t6.FID = t3.FID and t6.FLOCALEID = 2052 and t6.FNAME = '礼券使用方式'
inner join CMK_RT_TicketsPublishEntry t7 on t7.FTICKETNO = t.FID 
left join CMK_RT_TicketsPresentLog t8 on t8.FEntryID  = t.FID 
left join CMK_T_VIP_Member t9 on t9.FVIPID = t7.FVIPID 
left join CMK_T_VIP_CARD t10 on t10.FVIPMEMBERID = t9.FVIPID 
where t10.FNUMBER = @FCardNo and  t1.FTICKETCHANNEL = '04') t1 on t1.FID = t.FID and t.FGETBRANCHID = 109489";
            }
            else
            {
                // Same statement as the branch above except for the FGETBRANCHID constant in the
                // final join.
                professionSql = @"/*dialect*/select t1.FID as FID,FCouponName,FDescription,FCouponNo,FCouponType,FCouponTypeName,FDenomination,FDiscRate,FDiscAmt,FFetchStatus,FDistributeStatus,
FUseStatus,FIsOutDated,FEndTime,FEndTimeStr,FEnableType,FDays,FDistributeTime,FState,FGuestId,FCouponKind,FMinOrderAmt,FSHARENUM,FUSEBYSHARE,FUseByShareNum,FLimitCouponNum,FRadioValidTypeGroup,
FUntilStartDays,FRadioDynamicDateGroup,FEffectWeek,FRadioFoodGroup,FCouponFoodId,FCouponFoodNo,FCouponFoodName,FCanForward,ForwardFromGuestId,
t1.FPublishDate as FPublishDate,FApplyEndDate,FCouponMedium,FPrice,FBatchRuleId,FAllowUseOrgId,FAllowUseOrgNo,FAllowUseOrgName,FExceptFoodGroupId,FExceptFoodGroupNo,FExceptFoodGroupName,
FMAXUSEBYDAY,FIncludeFoodGroupId,FIncludeFoodGroupNo,FIncludeFoodGroupName,FIncludeFoodGroupKind,FIncludeFoodGroupKindNo,FIncludeFoodGroupKindName,FPhoneShowName,FPosFlowId
from CMK_RT_TicketsInfo t
inner join ( 
select t.FID AS FID,t2.FNAME as FCouponName,t2.FDESCRIPTION as FDescription,t.FTICKETNO as FCouponNo,case when t3.FVALUE = '3' then '2' else t3.FVALUE end as FCouponType,t4.FCAPTION  as FCouponTypeName,--使用方式
t.FTICKETVALUE as FDenomination,100 - t.FDISCOUNTRATE as FDiscRate,0  as FDiscAmt,t.FTICKETSTATUS as FFetchStatus,'B' as FDistributeStatus,'A' as FUseStatus,0 as FIsOutDated,
CONVERT(DECIMAL(23,10), t.FENDDATE) as FEndTime,t.FENDDATE as  FEndTimeStr, 1 as FEnableType,0 as FDays,t.FPUBLISHDATE as FDistributeTime,0 as FState,
t7.FVIPID  as FGuestId,0 as FCouponKind,t.FConsumeAmt as FMinOrderAmt,0 as FSHARENUM,0 as FUSEBYSHARE,0 as FUseByShareNum,0 as FLimitCouponNum,'' as FRadioValidTypeGroup,
0 as FUntilStartDays,'' as FRadioDynamicDateGroup,'' as FEffectWeek,'' as FRadioFoodGroup,
'' as FCouponFoodId,'' as FCouponFoodNo,'' as FCouponFoodName,'' as FCanForward,t8.FSENDVIPID as ForwardFromGuestId,t.FPUBLISHDATE as FPublishDate,
t.FBEGINDATE as FApplyEndDate, t.FMEDIUM as FCouponMedium,0 as FPrice,t1.FID AS FBatchRuleId,FAllowUseOrgId = (STUFF((SELECT distinct ','+ CONVERT(varchar,FORGID ) from  T_ORG_Organizations
where FISBUSINESSORG = 1 for xml path('')), 1,1,'')),'' AS FAllowUseOrgNo,'' AS FAllowUseOrgName,'' as FExceptFoodGroupId,'' as FExceptFoodGroupNo,'' AS FExceptFoodGroupName,0 AS FMAXUSEBYDAY,
'' AS FIncludeFoodGroupId,'' AS FIncludeFoodGroupNo,'' AS FIncludeFoodGroupName,'' AS FIncludeFoodGroupKind,'' AS FIncludeFoodGroupKindNo,'' AS FIncludeFoodGroupKindName,'' AS FPhoneShowName,
t.FUSEBILLNO as FPosFlowId,t.FGETBRANCHID as FGETBRANCHID
from CMK_RT_TicketsInfo t
inner join CMK_RT_TicketsType t1 on t1.FID = t.FTICKETTYPE
inner join CMK_RT_TicketsType_L t2 on t2.FID = t1.FID and t2.FLocaleID = 2052
inner join T_META_FORMENUMITEM t3 on t3.FVALUE = t.FTicketUsingType 
inner join  T_META_FORMENUMITEM_L t4 on t4.FENUMID = t3.FENUMID and t4.FLocaleID = 2052 
inner join T_META_FORMENUM_L t6 on t6.FID = t3.FID and t6.FLOCALEID = 2052 and t6.FNAME = '礼券使用方式'
inner join CMK_RT_TicketsPublishEntry t7 on t7.FTICKETNO = t.FID 
left join CMK_RT_TicketsPresentLog t8 on t8.FEntryID  = t.FID 
left join CMK_T_VIP_Member t9 on t9.FVIPID = t7.FVIPID 
left join CMK_T_VIP_CARD t10 on t10.FVIPMEMBERID = t9.FVIPID 
where t10.FNUMBER = @FCardNo and  t1.FTICKETCHANNEL = '04') t1 on t1.FID = t.FID and t.FGETBRANCHID = 109481";
            }
            // In the appended filters, t is the outer CMK_RT_TicketsInfo alias and t1 is the
            // derived table.
            string whereSql = string.Empty;
            // Only 1 and 2 add a status filter; any other FIsUsed value leaves status
            // unrestricted.
            if (isUsed == 1)
            {//未使用
                whereSql = " AND t.FTICKETSTATUS = 'A' ";
            }
            else if (isUsed == 2)
            {//已使用
                whereSql = " and t.FTICKETSTATUS = 'C' ";
            }
            // These conditions combine with the FIsUsed filter. For example, FIsUsed 1 with
            // FIsOutdated 2 requires status 'A' and status '0' at once, so no rows match.
            if (isOutdated == 1)
            {//未过期
                whereSql += " and t.FTICKETSTATUS <> '0' and t.FTICKETSTATUS <> 'o' ";
            }
            else if (isOutdated == 2)
            {//已过期
                whereSql += " and t.FTICKETSTATUS = '0' ";
            }
            if (!string.IsNullOrEmpty(ruleIds))
            {//礼券主键（批次id）批量查询
                long ruleId;
                // Keeps only the comma-separated pieces that parse as long, so only digits and
                // sign characters reach the SQL text. For example, "12, x ,34" becomes "12,34".
                string safeRuleIds = string.Join(",", ruleIds.Split(',').Select(id => id.Trim()).Where(id => long.TryParse(id, out ruleId)));
                // When no piece parses, IN (0) is used instead of an empty list, which would be
                // invalid SQL.
                whereSql += string.Format(" and t1.FID in ({0})", string.IsNullOrEmpty(safeRuleIds) ? "0" : safeRuleIds);
            }
            string searchSql = professionSql + whereSql;
            DateTime sqlBuiltAt = System.DateTime.Now;
            long sqlBuiltStamp = Convert.ToInt64(sqlBuiltAt.ToString("yyyyMMddHHmmss"));
            long sqlBuiltDiff = startStamp - sqlBuiltStamp;
            Logger.Info("礼券查询SQL执行时间：", sqlBuiltDiff.ToString());
            List<SqlParam> parameters = new List<SqlParam>()
            {
                new SqlParam("@FCardNo", KDDbType.String, CARDNO)
            };
            // Only @FCardNo is bound; the status and rule filters are literals already in the
            // text.
            DataSet couponSet = DBUtils.ExecuteDataSet(ctx, string.Format(searchSql, ctx.UserLocale.LCID), parameters);
            DateTime sqlDoneAt = System.DateTime.Now;
            long sqlDoneStamp = Convert.ToInt64(sqlDoneAt.ToString("yyyyMMddHHmmss"));
            long sqlDoneDiff = startStamp - sqlDoneStamp;
            Logger.Info("礼券SQL完成执行时间：", sqlDoneDiff.ToString());
            // Logs the SQL with the @FCardNo placeholder, not the card value.
            Logger.Info("礼券SQL：", searchSql.ToString());
            if (couponSet == null || couponSet.Tables.Count == 0)
            {
                return responseInfo;
            }
            DataTable dt = couponSet.Tables[0];
            // Result is true only when rows exist; ReturnValue is the table even when it is empty.
            responseInfo.Result = dt.Rows.Count > 0;
            responseInfo.ReturnValue = dt;
            return responseInfo;
        }

    }
}
