/*
 * Looks up retail member cards, members and coupons in the CMK_* tables with dialect SQL, and
 * records coupon use. GetCardInfo returns one card's balances, points, level, type and decrypted
 * mobile number, and GetDiscAmountls feeds that level and type into the discount scheme for each
 * order line. The two GetCouponInfols overloads return one coupon row that maps the stored ticket
 * status to a numeric FState. BuildCouponUsed tests FState bit by bit before it builds update
 * statements, and UpCouponState runs those statements as one batch inside a transaction.
 * GetGuestCardls and VerifyPOSCardStatusls build member and card queries from the posted JSON
 * filter.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using IxbeNo.DE.Contracts;
using Newtonsoft.Json.Linq;
using IxbeNo.DE.App.Core.Entry;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.CRM;

namespace IxbeNo.DE.App.Core.RETAIL
{
    internal static partial class VIPCardService
    {
        /// <summary>
        /// 按会员卡号查会员卡信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="guestCardNo">会员卡号</param>
        /// <param name="orgId">组织</param>
        /// <param name="date">日期</param>
        /// <returns></returns>
        internal static DynamicObjectCollection GetCardInfo(Context ctx, string guestCardNo, long orgId, DateTime date = default(DateTime))
        {
            // The date is set to the current time when the caller leaves it at its default, but
            // the date is not used anywhere in the SQL text below.
            if (date == default(DateTime))
            {
                date = DateTime.Now;
            }
            // orgId is formatted into the text as a literal FUSEORGID column, while the card
            // number goes in as the @FGuestCardNo parameter. The two inner joins need card account
            // rows with FACCOUNTID 1, which gives FUsableTotalScore, and FACCOUNTID 2, which gives
            // FCurrentBalance and FPrincipalBalance. A card that lacks either account row returns
            // no row at all. Names come from the 2052 locale rows, fendtime is the create date
            // plus 50 years, and both times are returned as DECIMAL(23,10) values.
            string sql = string.Format(@"/*dialect*/select FUSEORGID,fguestcardid,fcardno,fcardserino,FPassword,fstarttime,fendtime,FAccumulativePrepay,FAccumulativePrincipalAmount,FAccumulateivDayconsume,
FAccumulativeConsume,FAccumulativePresent,FCurrentBalance,FPrincipalBalance,FPresentBalance,FPledgeAmount,FGuestCardType,FGuestCardTypeName,
FOneBillAmount,FDayAmount,FLimitTotalAmount,FCreditAmount,FUsableTotalScore,FAccumulativeTotalScore,FInvoicedAmount,FUnInvoicedAmount,FTotalScore,FGuestID,FGuestNo,FGuestName,FGuestLevel,
FGuestLevelName,FMobile,fbirthday,FGenderId,FLimitAmount,FFreezereal,FFreeezeprsent,FFreezeamt
 from (
select {0} as FUSEORGID, t1.FCardID as fguestcardid, t1.FNUMBER as fcardno,t1.FNUMBER as fcardserino,t1.FCONSUMEPASSWORD as FPassword,
CONVERT(DECIMAL(23,10), t1.FCREATEDATE)  as fstarttime,CONVERT(DECIMAL(23,10), DATEADD(yy,50,t1.FCREATEDATE),23) as fendtime,0.0 as FAccumulativePrepay,--累计金额
0.0 as FAccumulativePrincipalAmount,0 as FAccumulateivDayconsume,t2.FConsumeAmount as FAccumulativeConsume,0.0 as FAccumulativePresent,
tf.FVALUE as FCurrentBalance,tf.FVALUE as FPrincipalBalance,0.0 as FPresentBalance,0.0 as FPledgeAmount,t10.FNUMBER as FGuestCardType,
t5.FNAME as FGuestCardTypeName,0.0 as FOneBillAmount,0.0 as FDayAmount,0.0 as FLimitTotalAmount,0.0 as FCreditAmount, tg.FVALUE as FUsableTotalScore,
t1.FSumPoints as FAccumulativeTotalScore, 0.0 as FInvoicedAmount,0.0 as FUnInvoicedAmount,0.0 as FTotalScore,t2.FVIPID  as FGuestID,t2.FNUMBER as FGuestNo,t3.FNAME as FGuestName,t11.FNUMBER as FGuestLevel,
t6.FNAME as FGuestLevelName,t2.FMOBILE as FMobile,t2.FBIRTHDAY as fbirthday,t12.FDATAVALUE as FGenderId,0 as FLimitAmount,0.0 as FFreezereal,0.0 as FFreeezeprsent,0.0 as FFreezeamt
 from CMK_T_VIP_CARD t1 
LEFT JOIN CMK_T_VIP_Member t2 ON t1.FVIPMemberID = t2.FVIPID 
LEFT JOIN CMK_T_VIP_Member_L t3 ON t2.FVIPID = t3.FVIPID AND t3.FLocaleId = 2052 
LEFT JOIN CMK_LS_Branch t8 on t8.FID  = t1.FBranchID
LEFT JOIN CMK_LS_Branch_L t4 ON t4.FID = t8.FID AND t4.FLocaleId = 2052 
LEFT JOIN CMK_T_VIP_CARDTYPE t10 on t10.FCardTypeID = t1.FCARDTYPEID 
LEFT JOIN CMK_T_VIP_CARDTYPE_L t5 ON t5.FCardTypeID = t10.FCardTypeID AND t5.FLocaleId = 2052 
left join CMK_T_VIP_CARDLEVEL t11 on t11.FCardLevelID = t1.FCardLevelID
LEFT JOIN CMK_T_VIP_CARDLEVEL_L t6 ON t6.FCardLevelID = t11.FCardLevelID AND t6.FLocaleId = 2052 
LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L t7 ON t7.FEntryID = t1.FCardMedia AND t7.FLocaleId = 2052
LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L t12 ON t2.FSex = t12.FEntryID AND t12.FLocaleId = 2052 
inner join (select tc.FCardID as FCardID,tv.FVALUE  from CMK_T_VIP_CARD tc
inner join CMK_T_VIP_CARDACCTS tv on tv.FCardID = tc.FCardID where tv.FACCOUNTID = 1)tg on tg.FCardID = t1.FCardID
inner join (select tc.FCardID as FCardID,tv.FVALUE,tv.FCAPITALVALUE,tv.FGRANTVALUE  from CMK_T_VIP_CARD tc
inner join CMK_T_VIP_CARDACCTS tv on tv.FCardID = tc.FCardID where tv.FACCOUNTID = 2)tf on tf.FCardID = t1.FCardID
where t1.FNUMBER = @FGuestCardNo )t", orgId);

            // The only parameter is the card number, and it is matched exactly against
            // CMK_T_VIP_CARD.FNUMBER.
            List<SqlParam> paras = new List<SqlParam>
            {
                 new SqlParam("@FGuestCardNo", DbType.String, guestCardNo)
            };

            // This returns one row per matching card. Callers such as GetDiscAmountls read only
            // the first row.
            DynamicObjectCollection cardInfos = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, paras.ToArray());
            foreach (DynamicObject cardInfo in cardInfos)
            {
                // The mobile number is stored encrypted. It is decrypted in place on the returned
                // object so that callers get plain text, and a null value is left null.
                if (cardInfo["FMobile"] != null)
                {
                    cardInfo["FMobile"] = CRMPhoneEncrypt.Decrypt(cardInfo["FMobile"].ToString());
                }
            }
            return cardInfos;
        }

        #region 卷发行查询
        /// <summary>
        /// 按礼券号查礼券详情
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">分支机构Id</param>
        /// <param name="couponNo">礼券明细</param>
        /// <returns></returns>
        internal static DataTable GetCouponInfols(Context ctx, long orgId, string couponNo)
        {
            //礼券使用方式 1 单张卷 2 多张卷  3 是折扣券 
            string sql = @"/*dialect*/select t.FID AS FID,t2.FNAME as FCouponName,t2.FDESCRIPTION as FDescription,t.FTICKETNO as FCouponNo,case when t3.FVALUE = 3 then 2 else 1 end  as FCouponType,
t4.FCAPTION  as FCouponTypeName,--使用方式
t.FTICKETVALUE as FDenomination,100 - t.FDISCOUNTRATE as FDiscRate,0  as FDiscAmt,t.FTICKETSTATUS as FFetchStatus,0 as FDistributeStatus,0 as FUseStatus,0 as FIsOutDated,
CONVERT(DECIMAL(23,10), t.FENDDATE) as FEndTime,t.FENDDATE as  FEndTimeStr, 1 as FEnableType,0 as FDays,CONVERT(DECIMAL(23,10), t.FPUBLISHDATE) as FDistributeTime,
case when t.FTICKETSTATUS  = 'S' then '0' when t.FTICKETSTATUS = 'A' then  '3' when t.FTICKETSTATUS = 'C'  then  '7' else  1   end  as FState,
t7.FVIPID  as FGuestId,0 as FCouponKind,t.FConsumeAmt as FMinOrderAmt,0 as FCouponFoodId,0 as FCouponFoodNo,0 as FCanForward,t8.FSENDVIPID as ForwardFromGuestId,
t.FBEGINDATE as FApplyEndDate, t.FMEDIUM as FCouponMedium,FAllowUseOrgId = (STUFF((SELECT distinct ','+ CONVERT(varchar,FORGID ) from  T_ORG_Organizations
where FISBUSINESSORG = 1 for xml path('')), 1,1,'')),0 as FExceptFoodGroupId,0 as FExceptFoodGroupId,0 as FExceptFoodGroupNo,t.FUSEBILLNO as FPosFlowId
from CMK_RT_TicketsInfo t
inner join CMK_RT_TicketsType t1 on t1.FID = t.FTICKETTYPE
inner join CMK_RT_TicketsType_L t2 on t2.FID = t1.FID and t2.FLocaleID = 2052
inner join T_META_FORMENUMITEM t3 on t3.FVALUE = t.FTicketUsingType 
inner join  T_META_FORMENUMITEM_L t4 on t4.FENUMID = t3.FENUMID and t4.FLocaleID = 2052 
inner join T_META_FORMENUM_L t6 on t6.FID = t3.FID and t6.FLOCALEID = 2052 and t6.FNAME = '礼券使用方式'
left join CMK_RT_TicketsPublishEntry t7 on t7.FTICKETNO = t.FID 
left join CMK_RT_TicketsPresentLog t8 on t8.FEntryID  = t.FID where t.FTICKETNO = @FNumber ";

            // The coupon number is matched exactly against FTICKETNO. The inner joins keep a
            // coupon only if its ticket type, localized type name and usage-mode enum item (the
            // enum named 礼券使用方式, locale 2052) all exist. FCouponType is 2 when the usage value is
            // 3 and 1 otherwise. FDiscRate is 100 minus the stored rate, so a rate of 20 gives 80.
            // FState maps status S to 0, A to 3, C to 7 and any other status to 1. FAllowUseOrgId
            // is a comma list of every business organization, with the leading comma cut off by
            // STUFF.
            List<SqlParam> paras = new List<SqlParam>
            {
                 new SqlParam("@FNumber", KDDbType.String, couponNo)
            };

            DataTable dt = new DataTable();
            // The SQL text has no format placeholder, so passing the locale id to string.Format
            // leaves the text unchanged.
            DataSet ds = DBUtils.ExecuteDataSet(ctx, string.Format(sql, ctx.UserLocale.LCID), paras);
            // When no result set comes back, the caller gets an empty DataTable with no columns
            // instead of null.
            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 按礼券Id查礼券详情
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">分支机构Id</param>
        /// <param name="couponId">礼券Id</param>
        /// <returns></returns>
        internal static DataTable GetCouponInfols(Context ctx, long orgId, int couponId)
        {
            //礼券使用方式 1 单张卷 2 多张卷  3 是折扣券 
            string sql = @"/*dialect*/select t.FID AS FID,t2.FNAME as FCouponName,t2.FDESCRIPTION as FDescription,t.FTICKETNO as FCouponNo,case when t3.FVALUE = 3 then 2 else 1 end  as FCouponType,
t4.FCAPTION  as FCouponTypeName,--使用方式
t.FTICKETVALUE as FDenomination,100 - t.FDISCOUNTRATE as FDiscRate,0  as FDiscAmt,t.FTICKETSTATUS as FFetchStatus,0 as FDistributeStatus,0 as FUseStatus,0 as FIsOutDated,
CONVERT(DECIMAL(23,10), t.FENDDATE) as FEndTime,t.FENDDATE as  FEndTimeStr, 1 as FEnableType,0 as FDays,CONVERT(DECIMAL(23,10), t.FPUBLISHDATE) as FDistributeTime,
case when t.FTICKETSTATUS  = 'S' then '0' when t.FTICKETSTATUS = 'A' then  '3' when t.FTICKETSTATUS = 'C'  then  '7' when t.FTICKETSTATUS IN ('0','O')  then  '9' else  1   end  as FState,
t7.FVIPID  as FGuestId,0 as FCouponKind,t.FConsumeAmt as FMinOrderAmt,0 as FCouponFoodId,0 as FCouponFoodNo,0 as FCanForward,t8.FSENDVIPID as ForwardFromGuestId,
t.FBEGINDATE as FApplyEndDate, t.FMEDIUM as FCouponMedium,FAllowUseOrgId = (STUFF((SELECT distinct ','+ CONVERT(varchar,FORGID ) from  T_ORG_Organizations
where FISBUSINESSORG = 1 for xml path('')), 1,1,'')),0 as FExceptFoodGroupId,0 as FExceptFoodGroupId,0 as FExceptFoodGroupNo,t.FUSEBILLNO as FPosFlowId
from CMK_RT_TicketsInfo t
inner join CMK_RT_TicketsType t1 on t1.FID = t.FTICKETTYPE
inner join CMK_RT_TicketsType_L t2 on t2.FID = t1.FID and t2.FLocaleID = 2052
inner join T_META_FORMENUMITEM t3 on t3.FVALUE = t.FTicketUsingType 
inner join  T_META_FORMENUMITEM_L t4 on t4.FENUMID = t3.FENUMID and t4.FLocaleID = 2052 
inner join T_META_FORMENUM_L t6 on t6.FID = t3.FID and t6.FLOCALEID = 2052 and t6.FNAME = '礼券使用方式'
left join CMK_RT_TicketsPublishEntry t7 on t7.FTICKETNO = t.FID 
left join CMK_RT_TicketsPresentLog t8 on t8.FEntryID  = t.FID  where t.FID = @FID and  t.FTICKETSTATUS <> '0' and t.FTICKETSTATUS<>'o'";

            // This overload selects by the coupon's internal FID and leaves out rows whose status
            // is '0' or 'o'. It also maps status '0' or 'O' to FState 9. BuildCouponUsed relies on
            // this FState to check coupons.
            List<SqlParam> paras = new List<SqlParam>
            {
                 new SqlParam("@FID", KDDbType.String, couponId)
            };

            DataTable dt = new DataTable();
            // As in the number overload, the locale argument to string.Format has no effect on
            // this text.
            DataSet ds = DBUtils.ExecuteDataSet(ctx, string.Format(sql, ctx.UserLocale.LCID), paras);
            if (ds != null && ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        #endregion

        #region 会员验证、查询
        /// <summary>
        /// 查询会员信息（支持OPENID查询）和卡信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        internal static ResponseInfo GetGuestCardls(Context ctx, ContactInfo contactInfo)
        {
            // Result starts as true, so a database call that returns no table set comes back as
            // success with an empty string value.
            ResponseInfo res = new ResponseInfo() { Result = true, ReturnValue = string.Empty };

            string GuestCardNumber = string.Empty;
            string phone = string.Empty;
            string thirdPartyType = string.Empty;
            string thirdPartyId = string.Empty;
            int orgId = -1;
            // Each missing filter value becomes an empty string, so the checks below only need to
            // test for empty. A missing FOrgId is read as 0.
            contactInfo.PostData.HandleToken((filter) =>
           {
               GuestCardNumber = filter.GetValue<string>("FGuestCardNo") == null ? string.Empty : filter.GetValue<string>("FGuestCardNo");
               phone = filter.Value<string>("FMobile") == null ? string.Empty : filter.Value<string>("FMobile");
               thirdPartyType = filter.Value<string>("FThirdPartyType") == null ? string.Empty : filter.Value<string>("FThirdPartyType");
               thirdPartyId = filter.Value<string>("FThirdPartyId") == null ? string.Empty : filter.Value<string>("FThirdPartyId");
               orgId = filter.GetValue<int>("FOrgId");
           });


            // A call with no third-party id must carry a positive organization id, or it fails at
            // once with message 302.
            if (string.IsNullOrEmpty(thirdPartyId) && orgId <= 0)
            {
                return new ResponseInfo { Result = false, ReturnValue = MessageHelper.BuildMessage(302, string.Empty) };
            }



            string getByPhonesqlheald = string.Empty;
            string selectBySql = string.Empty;

            // length is the starting length of the WHERE fragment, which is 0. The code compares
            // against it to decide whether to put " AND" before the next condition.
            int length = selectBySql.Length;

            List<SqlParam> paras = new List<SqlParam>();

            // Conditions are appended in a fixed order: card number, then phone, then open id.
            // Each one adds its own parameter, and any conditions that are present are combined
            // with AND.
            if (!string.IsNullOrEmpty(GuestCardNumber))
            {
                selectBySql += " t2.FNUMBER=@FCardNumber";
                paras.Add(new SqlParam("@FCardNumber", KDDbType.String, GuestCardNumber));
            }
            if (!string.IsNullOrEmpty(phone))
            {
                // The phone lookup runs as a statement placed ahead of the select. It stores the
                // member id found for the mobile number in @FGUESTID. If no member matches,
                // @FGUESTID stays NULL and the FVIPID condition matches no row.
                getByPhonesqlheald = @"/*dialect*/DECLARE @FGUESTID INT;select @FGUESTID=
( select  FVIPID as FGuestId from CMK_T_VIP_Member where FMOBILE = @FMobile);";
                // The phone number is encrypted before it is compared, because FMOBILE holds
                // encrypted values, as GetCardInfo shows when it decrypts them.
                paras.Add(new SqlParam("@FMobile", KDDbType.String, CRMPhoneEncrypt.Encrypt(phone, true)));
                selectBySql += (selectBySql.Length > length ? " AND" : string.Empty) + string.Format(" T.FVIPID=@FGUESTID ");
            }
            // The open-id condition is added only when both the type and the id are present. An id
            // without a type passes the earlier org check but adds no filter of its own.
            if (!string.IsNullOrEmpty(thirdPartyType) && !string.IsNullOrEmpty(thirdPartyId))
            {
                selectBySql += (selectBySql.Length > length ? " AND" : string.Empty) + " t2.FOPENID =@FOpenId";
                paras.Add(new SqlParam("@FOpenId", KDDbType.String, thirdPartyId));
            }

            // If no condition was added, the query would have no WHERE terms, so the call fails
            // with 302 instead.
            if (selectBySql.Length == length)
            {
                return new ResponseInfo { Result = false, ReturnValue = MessageHelper.BuildMessage(302, string.Empty) };
            }

            // When orgId is 0 or less, the WXSelectSQL prefix is used, and the check above means a
            // third-party id is always present on that path. Otherwise the selectSql prefix is
            // used. In both cases the phone declaration goes first so that @FGUESTID is set before
            // the select reads it.
            string finalsql = orgId <= 0 ? getByPhonesqlheald + WXSelectSQL + selectBySql : getByPhonesqlheald + string.Format(selectSql) + selectBySql;

            DataSet ds = DBUtils.ExecuteDataSet(ctx, finalsql, paras);
            if (ds == null || ds.Tables.Count == 0)
            {
                return res;
            }
            DataTable dt = ds.Tables[0];

            // Result reports whether any row matched, and the table is returned even when it is
            // empty.
            res.Result = dt.Rows.Count > 0;
            res.ReturnValue = dt;

            return res;
        }

        /// <summary>
        /// 查询会员卡可用信息（卡级别禁用，挂失）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        internal static ResponseInfo VerifyPOSCardStatusls(Context ctx, ContactInfo contactInfo)
        {
            // A missing card number is sent as an empty string, which then matches no card.
            ResponseInfo res = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            string guestCardNo = string.Empty;
            contactInfo.PostData.HandleToken((filter) =>
            {
                guestCardNo = filter.GetValue<string>("FGuestCardNo");
            });
            // The query returns the three status columns that are checked below, along with the
            // card, type and branch identifiers.
            string sql = @"/*dialect*/
						select t.FCardID AS FGuestCardId,t.FNUMBER AS FGuestCardNo,t.FBranchID  AS FCreateOrgId,
t5.FNAME  AS FCreateOrgName,T10.FCardTypeID  AS FCardTypeId,t.FDATEEND  as FEndTime,0.0 as ForPosRegister,t.FCONSUMEPASSWORD as FPassword,
t.FDOCUMENTSTATUS as FDocumentStatus,t.FFORBIDSTATUS as FForbidStatus,t.FCARDSTATUS as FRptlostStatus
from  CMK_T_VIP_CARD t
LEFT JOIN CMK_T_VIP_Member t1 on t.FVIPMEMBERID   = t1.FVIPID 
LEFT JOIN CMK_T_VIP_Member_L t2 on t2.FVIPID  = t1.FVIPID  and t2.FLocaleID = 2052
LEFT JOIN CMK_T_VIP_CARDTYPE t10 on t10.FCardTypeID = t.FCARDTYPEID 
LEFT JOIN CMK_T_VIP_CARDTYPE_L t6 ON t6.FCardTypeID = t10.FCardTypeID AND t6.FLocaleId = 2052 
LEFT JOIN CMK_LS_Branch t4 ON t4.FID = t1.FBranchID 
LEFT JOIN CMK_LS_Branch_L  t5 ON t5.FID = t4.FID and t2.FLocaleID = 2052
						where t.FNUMBER in (@FGuestCardNo)";

            DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@FGuestCardNo", KDDbType.String, guestCardNo ?? string.Empty));
            // An unknown card number is not treated as an error. It returns success with the value
            // "1".
            if (dc.Count <= 0)
            {
                res.Result = true;
                res.ReturnValue = "1";
            }
            else
            {
                DynamicObject dy = dc[0];
                StringBuilder sb = new StringBuilder();
                // Only the first row is checked. All failed checks are collected so that a single
                // exception lists every reason: document status must be Z or A, forbid status must
                // be A, and card status must be A.
                if ("Z" != Convert.ToString(dy["FDocumentStatus"]) && "A" != Convert.ToString(dy["FDocumentStatus"]))
                {
                    sb.AppendLine("会员卡不是创建状态。");
                }
                if ("A" != Convert.ToString(dy["FForbidStatus"]))
                {
                    sb.AppendLine("会员卡不是非禁用状态。");
                }
                if ("A" != Convert.ToString(dy["FRptlostStatus"]))
                {
                    sb.AppendLine("会员卡不是非挂失状态。");
                }
                // A card that fails any check throws instead of returning Result false, so the
                // caller has to catch the exception to see the reasons.
                if (sb.Length > 0)
                {
                    throw new Exception(sb.ToString());
                }
                res.Result = true;
                res.ReturnValue = dy;
            }
            return res;
        }

        /// <summary>
        /// 包房，餐台，挂账,充值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        internal static object GetDiscAmountls(Context ctx, JToken filter)
        {
            // The value read from FGuestCardID is passed to GetCardInfo as a card number, so it is
            // matched against the card's FNUMBER.
            string guestCardId = filter.GetValue<string>("FGuestCardID");
            long orgId = filter.GetValue<long>("FOrgId");
            DateTime shopDate = filter.GetValue<DateTime>("FShopDay");
            int prdId = filter.GetValue<int>("FPrdId");
            int roomTypeId = filter.GetValue<int>("FRoomTypeId");

            // The shop day is passed to GetCardInfo, and only the first returned row is used.
            DynamicObjectCollection guestCardInfos = GetCardInfo(ctx, guestCardId, orgId, shopDate);
            DynamicObject guestCardInfo = guestCardInfos.Count > 0 ? guestCardInfos[0] : null;
            if (guestCardInfo != null)
            {
                // Discounts depend on both the member level number and the card type number. If
                // either is missing, the call throws instead of pricing the lines without a
                // discount.
                if (guestCardInfo["FGuestLevel"] != null && guestCardInfo["FGuestCardType"] != null)
                {
                    long guestCardID = Convert.ToInt64(guestCardInfo["FGuestCardId"]);
                    string guestLvl = guestCardInfo["FGuestLevel"].ToString();
                    string cardType = guestCardInfo["FGuestCardType"].ToString();
                    List<DynamicObject> discInfos = new List<DynamicObject>();
                    // GetDiscInfo is called once for each FOrderDetail item with that line's FAmt
                    // and FFoodId. The same org, day, level, type, period and room type are shared
                    // by every line.
                    filter["FOrderDetail"].HandleToken(orderItem =>
                    {
                        discInfos.Add(DiscPrefSchemeService.GetDiscInfo(ctx, orgId, shopDate, guestLvl, cardType, prdId, roomTypeId,
                            orderItem.GetValue<decimal>("FAmt"), orderItem.GetValue<int>("FFoodId")));
                    });

                    // The card id is read from the card row, not from the request, and goes with
                    // the per-line results into BuildDiscInfo.
                    return BuildDiscInfo(guestCardID, discInfos);
                }
                else
                {
                    throw new Exception(string.Format("{0}{1}", "客户级别或会员卡类别错误：", guestCardId));
                }
            }
            else
            {
                throw new Exception(string.Format("{0}{1}", "找不到会员卡", guestCardId));
            }
        }
        #endregion


        #region 卷操作
        /// <summary>
        /// 更新卷状态
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="contactInfo">参数包</param>
        /// <param name="res">返回结果</param>
        /// <returns></returns>
        internal static ResponseInfo UpCouponState(Context ctx, ContactInfo contactInfo, ResponseInfo res)
        {
            // The caller's res is changed and returned. Result is set to false only when an
            // exception occurs, so on success it keeps the value the caller gave.
            contactInfo.PostData.HandleToken((filter) =>
            {
                try
                {
                    List<SqlObject> sqls = new List<SqlObject>();
                    // When FCoupons is missing or empty, nothing is built or run and res is
                    // returned unchanged.
                    if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
                    {

                        long FID = 0;
                        int orgId = filter.GetValue<int>("FOrgId");
                        long userID = filter.GetValue<long>("FOperaterId");
                        DateTime opDate = filter.GetValue<DateTime>("FOpTime");
                        string posBillId = filter.GetValue<string>("FPOSBillId");
                        string posBillNo = filter.GetValue<string>("FPOSBillNo");
                        decimal posBillAmt = filter.GetValue<decimal>("FPOSBillAmt");
                        int fCouponState = filter.GetValue<int>("FCouponState");
                        int fOpState = filter.GetValue<int>("FOpState");
                        // FCouponState 1 builds distribution statements and 2 builds usage
                        // statements. Any other value leaves the statement list empty and
                        // ReturnValue untouched.
                        if (fCouponState == 1)
                        {
                            int guestId = filter.GetValue<int>("FGuestID");
                            sqls.AddRange(BuildCouponDistribute(ctx, filter, fOpState, orgId, userID, opDate, posBillId, posBillNo, posBillAmt, guestId));
                            res.ReturnValue = ResManager.LoadKDString("卷发放成功", "016002000000851", SubSystemType.DE);
                        }
                        else if (fCouponState == 2)
                        {
                            // The operator id is passed for both the operator and user arguments,
                            // and BuildCouponUsed stores it as FOperaterId.
                            sqls.AddRange(BuildCouponUsed(ctx, filter, fOpState, orgId, userID, userID, opDate, posBillId, posBillNo, posBillAmt));
                            res.ReturnValue = ResManager.LoadKDString("卷使用成功", "016002000000852", SubSystemType.DE);
                        }


                        // All statements are built and every coupon is checked before this batch
                        // runs. A failed check therefore throws before any update is written, and
                        // the transaction makes the batch all or nothing.
                        using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                        {
                            DBUtils.ExecuteBatch(ctx, sqls);
                            transactionScope.Complete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building or running the batch becomes a failed response
                    // carrying its message, so the exception does not reach the caller.
                    res.Result = false;
                    res.ReturnValue = ex.Message;
                }
            });

            return res;
        }

        /// <summary>
        /// 卷使用数据更新
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="filter">参数包</param>
        /// <param name="fOpState">操作事务</param>
        /// <param name="orgId">组织</param>
        /// <param name="FID">操作员ID</param>
        /// <param name="userID">用户ID</param>
        /// <param name="opDate">操作日期</param>
        /// <param name="posBillId">POS号 </param>
        /// <param name="posBillNo">消费单据</param>
        /// <param name="posBillAmt">消费金额</param>
        /// <returns></returns>
        internal static List<SqlObject> BuildCouponUsed(Context ctx, JToken filter, int fOpState, long orgId, long FID, long userID, DateTime opDate, string posBillId, string posBillNo, decimal posBillAmt)
        {
            // FCouponState is written as 2 on every entry. Only fOpState and the fields that are
            // filled in differ: 1 fills in org, operator, time, bill data and discount amount; 2
            // fills in time and bill data; any other value fills in only the bill id.
            List<SqlObject> sqlObjects = new List<SqlObject>();
            if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
            {
                List<CouponStateEntry> stateEntrys = new List<CouponStateEntry>();
                CouponStateEntry stateEntry = null;
                // stateEntry is declared outside the loop, but each coupon assigns a new entry
                // before it is added, so entries are never shared between coupons.
                filter["FCoupons"].HandleToken((coupon) =>
                {
                    // FCouponId must parse as an int, or int.Parse throws and the whole call
                    // fails.
                    int couponID = int.Parse(coupon["FCouponId"].ToString());
                    // The id lookup already leaves out coupons with status '0' or 'o', so such a
                    // coupon reports as not found.
                    DataTable dt = GetCouponInfols(ctx, orgId, couponID);
                    DataRow dr = dt.Rows.Count > 0 ? dt.Rows[0] : null;
                    string couponno = dr != null ? dr["FCouponNo"].ToString() : couponID.ToString();
                    if (dr != null)
                    {
                        int state = int.Parse(dr["FState"].ToString());
                        // FState must have both of its lowest bits set. Status A gives 3 and C
                        // gives 7, so both pass. S gives 0 and any other status gives 1, so both
                        // fail. A 9 gives 9 & 3 = 1 and fails as well.
                        if ((state & 3) != 3)
                        {
                            throw new Exception(string.Format(COUPONNOTDISTRIBUTE, couponno));
                        }
                        // fOpState 1 records a use, so the coupon must not already be used. Bit 4
                        // is clear only for FState 3, so only status A can be used, and status C
                        // (7) is rejected.
                        if (fOpState == 1)
                        {
                            if ((state & 4) == 4)
                            {
                                throw new Exception(string.Format(COUPONUSED, couponno));
                            }
                            // The discount amount comes from the coupon's Amt field, and
                            // decimal.Parse throws if that field is not numeric.
                            stateEntry = new CouponStateEntry()
                            {
                                FOrgID = orgId,
                                FOperaterId = FID,
                                FOpTime = opDate,
                                FPOSBillId = posBillId,
                                FPOSBillNo = posBillNo,
                                FPOSBillAmt = posBillAmt,
                                FDiscAmt = decimal.Parse(coupon["Amt"].ToString()),
                                FCouponState = 2,
                                FOpState = fOpState
                            };

                        }
                        else if (fOpState == 2)
                        {
                            // For fOpState 2, the coupon must already be used, which means FState
                            // 7 or status C.
                            if ((state & 4) != 4)
                            {
                                throw new Exception(string.Format(COUPONNOTUSED, couponno));
                            }
                            stateEntry = new CouponStateEntry()
                            {
                                FCouponState = 2,
                                FOpState = fOpState,
                                FOpTime = opDate,
                                FPOSBillId = posBillId,
                                FPOSBillNo = posBillNo,
                                FPOSBillAmt = posBillAmt
                            };
                        }
                        else
                        {
                            // Any other fOpState, such as 0 or 3, is treated like 2 and needs a
                            // used coupon, but it records only the bill id.
                            if ((state & 4) != 4)
                            {
                                throw new Exception(string.Format(COUPONNOTUSED, couponno));
                            }
                            stateEntry = new CouponStateEntry()
                            {
                                FPOSBillId = posBillId,
                                FCouponState = 2,
                                FOpState = fOpState
                            };
                        }
                        // The coupon id is set after the branch so that every type of entry
                        // carries it.
                        stateEntry.FCouponId = couponID;
                        stateEntrys.Add(stateEntry);
                    }
                    else
                    {
                        throw new Exception(string.Format(COUPONNOTFOUD, couponno));
                    }
                });

                // Statements are built only after every coupon has passed its checks, so a failure
                // on any coupon produces no statements at all.
                foreach (CouponStateEntry c in stateEntrys)
                {
                    sqlObjects.Add(GetUpStateSqlObject(c));
                }
            }
            return sqlObjects;
        }

        #endregion
    }
}
