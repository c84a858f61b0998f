/*
 * Looks up member cards for a retail and catering front end by running SQL Server queries through
 * DBUtils.ExecuteDynamicObject against the VIP member, card, card-level and card-account tables.
 * Two lookups return lists of anonymous row objects, one by mobile and one by card number. The
 * other two read request fields from ContactInfo.PostData and wrap the outcome in a ResponseInfo,
 * whose Result flag tells success and whose ReturnValue holds a MessageHelper message, a
 * JSONObject or the raw row collection. Organisation ids are formatted into the SQL text, while
 * mobile, card number and third-party id travel as SqlParam values. Every method is static and
 * keeps no shared state, so no call order is required.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.CRM;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.Core.RETAIL
{
    internal static partial class VIPCardService
    {
        private const string COUPONUPSDISTRIBUTE = "update CMK_RT_TicketsInfo \r\nset\r\nFTICKETSTATUS=@FDistributeStatus,FUSEBILLNO=@FPOSDISTRIBUTEBILLNO\r\nwhere FID = @FID";

        private const string COUPONUPSUSE = "update CMK_RT_TicketsInfo \r\nset\r\nFTICKETSTATUS=@FUseStatus,FUSEBILLNO=@FPOSUSEBILLNO,FUSEAMOUNT=@FPOSUSEBILLAMT,FUSEBRANCHID=@FUseOrgID,FUSEDATE=@FUseTime\r\nwhere FID = @FID";

        /// <summary>
        /// Rewrites only the bill number of a coupon row, leaving its status, amount, branch and
        /// date untouched.
        /// </summary>
        private const string COUPONUPSUSECHANGE = "update CMK_RT_TicketsInfo set FUSEBILLNO=@FPOSUSEBILLID where FID = @FID";

        #region 根据手机号获取会员信息

        /// <summary>
        /// Finds the member card whose member's mobile equals Input, limited to card levels linked
        /// to orgId; because of TOP 1 the returned list holds zero or one item.
        /// </summary>
        internal static List<object> GetCheckGuestCardDataRetail(Context ctx, long orgId, string Input, int CheckFlag)
        {
            // orgId is a long, so formatting it into the text yields only digits. The inner join
            // on ora_t_Cust_FCatering drops any card whose level has no row for that org, even
            // though the other joins are LEFT joins.
            string updateSql = string.Format(@"/*dialect*/select TOP 1 t1.FVIPID AS FGuestID ,t.FCardID AS FGuestCardID,t1.FNUMBER AS FGuestNo,t2.FNAME AS FGuestName,
T6.FNUMBER AS FGuestLevelID,t6_l.FNAME AS FGuestLevelName,T.FNUMBER AS FGuestCardSerialNo,T.FNUMBER AS FCardNo,
T1.FMOBILE AS FMobile,T5.FNAME AS FGuestCardTypeName,T4.FNUMBER AS FShopID 
from  CMK_T_VIP_CARD t
LEFT JOIN CMK_T_VIP_Member t1 on t.FVIPMEMBERID   = t1.FVIPID 
LEFT JOIN CMK_T_VIP_Member_L t2 on t2.FVIPID  = t1.FVIPID  and t2.FLocaleID = '2052'
LEFT JOIN CMK_LS_Branch t4 ON t4.FID = t1.FBranchID 
LEFT JOIN CMK_T_VIP_CARDTYPE_L t5 ON t5.FCardTypeID = t.FCardTypeID AND t5.FLocaleId = '2052' 
LEFT JOIN CMK_T_VIP_CARDLEVEL t6 ON t6.FCardLevelID = t.FCardLevelID 
LEFT JOIN CMK_T_VIP_CARDLEVEL_L t6_l ON t6_l.FCardLevelID = t.FCardLevelID AND t6_l.FLocaleId = '2052' 
LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L t7 ON t7.FEntryID = t.FCardMedia AND t7.FLocaleId = '2052' 
inner join ora_t_Cust_FCatering t8 on t8.FCardLevelID = t6.FCardLevelID
WHERE 1 = 1  and t8.CANYIORGID = {0} AND t1.FMobile = @FMobile  ", orgId);

            // The mobile is compared exactly as passed, with null bound as an empty string so the
            // parameter always has a value.
            List<SqlParam> sqlParams = new List<SqlParam>()
            {
                new SqlParam("@FMobile", DbType.String, Input ?? string.Empty)
            };
            var results = new List<object>();
            var rows = DBUtils.ExecuteDynamicObject(ctx, updateSql, null, null, CommandType.Text, sqlParams.ToArray());
            foreach (var row in rows)
            {
                // FGuestID and FGuestCardID are parsed to long from their text form and the other
                // columns become strings; FGuestCardSerialNo and FCardNo both hold the card
                // number, because the query selects T.FNUMBER for both.
                var result = new
                {
                    FGuestID = long.Parse(row["FGuestID"].ToString()),
                    FGuestCardID = long.Parse(row["FGuestCardID"].ToString()),
                    FGuestNo = row["FGuestNo"].ToString(),
                    FGuestName = row["FGuestName"].ToString(),
                    FGuestLevelID = row["FGuestLevelID"].ToString(),
                    FGuestLevelName = row["FGuestLevelName"].ToString(),
                    FGuestCardSerialNo = row["FGuestCardSerialNo"].ToString(),
                    FCardNo = row["FCardNo"].ToString(),
                    FMobile = row["FMobile"].ToString(),
                    FGuestCardTypeName = row["FGuestCardTypeName"].ToString(),
                    FShopID = row["FShopID"].ToString()
                };
                results.Add(result);
            }
            // An empty list means no card matched, so callers tell found from not found by Count.
            return results;
        }

        #endregion

        #region 根据会员卡号查询会员卡信息

        /// <summary>
        /// 根据会员卡号查询会员卡信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">门店id</param>
        /// <param name="FGuestCardID">会员卡号</param>
        /// <param name="date">日期</param>
        /// <returns></returns>
        internal static List<object> QueryVIPCardInfoT(Context ctx, long orgId, string FGuestCardID, DateTime date = new DateTime())
        {
            // C# allows only a constant default for a DateTime parameter, so new DateTime() stands
            // for a date that was not given and is swapped for the current time here.
            if (date == new DateTime())
            {
                date = DateTime.Now;
            }
            // Builds one row per card whose number equals the given card number. The balance
            // columns come from the card account row with FACCOUNTID 2 and the usable score from
            // FACCOUNTID 1. Both are inner joins, so a card lacking either account row returns
            // nothing. fstarttime is the card's create date converted to a SQL Server decimal day
            // count, and fendtime the same for create date plus 50 years. Many totals are fixed
            // literals, for example FLimitTotalAmount is 1000000 for every card.
            var updateSql = string.Format(@"/*dialect*/select FUSEORGID,fguestcardid,fcardno,fcardserino,FPassword,fstarttime,fendtime,FAccumulativePrepay,
FAccumulativePrincipalAmount,FAccumulateivDayconsume,
FAccumulativeConsume,FAccumulativePresent,FCurrentBalance,FPrincipalBalance,FPresentBalance,FPledgeAmount,FGuestCardType,FGuestCardTypeName,
FOneBillAmount,FLimitTotalAmount,FCreditAmount,FUsableTotalScore,FAccumulativeTotalScore,FInvoicedAmount,FUnInvoicedAmount,FTotalScore,FGuestID,FGuestNo,FGuestName,FGuestLevel,
FGuestLevelName,FMobile,fbirthday,FGenderId,FLimitAmount,FFreezereal,FFreeezeprsent,FFreezeamt
 from (
select {0} as FUSEORGID, t1.FCardID as fguestcardid, t1.FNUMBER as fcardno,t1.FNUMBER as fcardserino,t1.FCONSUMEPASSWORD as FPassword,
CONVERT(DECIMAL(23,10), t1.FCREATEDATE)  as fstarttime,CONVERT(DECIMAL(23,10), DATEADD(yy,50,t1.FCREATEDATE),23) as fendtime,
0.0 as FAccumulativePrepay,--累计充值
t1.FSUMAMTIN as FAccumulativePrincipalAmount,
0 as FAccumulateivDayconsume,
t1.FSUMCONSUMAMT as FAccumulativeConsume,0.0 as FAccumulativePresent,
tf.FVALUE as FCurrentBalance,tf.FVALUE  as FPrincipalBalance,tf.FGRANTVALUE as FPresentBalance,0.0 as FPledgeAmount,t10.FNUMBER as FGuestCardType,
t5.FNAME as FGuestCardTypeName,0.0 as FOneBillAmount,1000000 as FLimitTotalAmount,0.0 as FCreditAmount,tg.FVALUE as FUsableTotalScore,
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
inner join (select tc.FCardID as FCardID,tv.FVALUE  from CMK_T_VIP_CARD tc
inner join CMK_T_VIP_CARDACCTS tv on tv.FCardID = tc.FCardID where tv.FACCOUNTID = 1)tg on tg.FCardID = t1.FCardID
inner join (select tc.FCardID as FCardID,tv.FVALUE,tv.FCAPITALVALUE,tv.FGRANTVALUE  from CMK_T_VIP_CARD tc
inner join CMK_T_VIP_CARDACCTS tv on tv.FCardID = tc.FCardID where tv.FACCOUNTID = 2)tf on tf.FCardID = t1.FCardID
LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L t12 ON t2.FSex = t12.FEntryID AND t12.FLocaleId = 2052  where t1.FNUMBER = @FGuestCardNo  )t",
               orgId);
            // FGuestCardID carries the card number text and is matched against t1.FNUMBER, not
            // against the numeric card id.
            List<SqlParam> sqlParams = new List<SqlParam>()
            {
                new SqlParam("@FGuestCardNo", DbType.String, FGuestCardID)
            };
            var results = new List<object>();
            // Each returned DynamicObject is read by the column aliases defined in the select list
            // above.
            var rows = DBUtils.ExecuteDynamicObject(ctx, updateSql, null, null, CommandType.Text, sqlParams.ToArray());
            foreach (var row in rows)
            {
                // Numeric columns go through double.Parse or long.Parse on their string form, and
                // text columns that come back null become empty strings. The stored mobile is
                // passed through CRMPhoneEncrypt.Decrypt, so callers get the readable number.
                var result = new
                {
                    FUSEORGID = long.Parse(row["FUSEORGID"].ToString()),
                    fguestcardid = long.Parse(row["fguestcardid"].ToString()),
                    fcardno = row["fcardno"] == null ? "" : row["fcardno"].ToString(),
                    fcardserino = row["fcardserino"] == null ? "" : row["fcardserino"].ToString(),
                    FPassword = row["FPassword"] == null ? "" : row["FPassword"].ToString(),
                    fstarttime = row["fstarttime"] == null ? "" : row["fstarttime"].ToString(),
                    fendtime = row["fendtime"] == null ? "" : row["fendtime"].ToString(),
                    FAccumulativePrepay = double.Parse(row["FAccumulativePrepay"].ToString()),
                    FAccumulativePrincipalAmount = double.Parse(row["FAccumulativePrincipalAmount"].ToString()),
                    FAccumulateivDayconsume = double.Parse(row["FAccumulateivDayconsume"].ToString()),
                    FAccumulativeConsume = double.Parse(row["FAccumulativeConsume"].ToString()),
                    FAccumulativePresent = double.Parse(row["FAccumulativePresent"].ToString()),
                    FCurrentBalance = double.Parse(row["FCurrentBalance"].ToString()),
                    FPrincipalBalance = double.Parse(row["FPrincipalBalance"].ToString()),
                    FPresentBalance = double.Parse(row["FPresentBalance"].ToString()),
                    FPledgeAmount = double.Parse(row["FPledgeAmount"].ToString()),
                    FGuestCardType = row["FGuestCardType"] == null ? "" : row["FGuestCardType"].ToString(),
                    FGuestCardTypeName = row["FGuestCardTypeName"] == null ? "" : row["FGuestCardTypeName"].ToString(),
                    FOneBillAmount = double.Parse(row["FOneBillAmount"].ToString()),
                    FLimitTotalAmount = double.Parse(row["FLimitTotalAmount"].ToString()),
                    FCreditAmount = double.Parse(row["FCreditAmount"].ToString()),
                    FUsableTotalScore = double.Parse(row["FUsableTotalScore"].ToString()),
                    FAccumulativeTotalScore = double.Parse(row["FAccumulativeTotalScore"].ToString()),
                    FInvoicedAmount = double.Parse(row["FInvoicedAmount"].ToString()),
                    FUnInvoicedAmount = double.Parse(row["FUnInvoicedAmount"].ToString()),
                    FTotalScore = double.Parse(row["FTotalScore"].ToString()),
                    FGuestID = long.Parse(row["FGuestID"].ToString()),
                    FGuestNo = row["FGuestNo"] == null ? "" : row["FGuestNo"].ToString(),
                    FGuestName = row["FGuestName"] == null ? "" : row["FGuestName"].ToString(),
                    FGuestLevel = row["FGuestLevel"] == null ? "" : row["FGuestLevel"].ToString(),
                    FGuestLevelName = row["FGuestLevelName"] == null ? "" : row["FGuestLevelName"].ToString(),
                    FMobile = row["FMobile"] == null ? "" : CRMPhoneEncrypt.Decrypt(row["FMobile"].ToString()),
                    fbirthday = row["fbirthday"] == null ? "" : row["fbirthday"].ToString(),
                    FGenderId = row["FGenderId"] == null ? "" : row["FGenderId"].ToString(),
                    FLimitAmount = double.Parse(row["FLimitAmount"].ToString()),
                    FFreeezeprsent = double.Parse(row["FFREEZEREAL"].ToString()),
                    FFreezeamt = double.Parse(row["FFREEZEAMT"].ToString())
                };
                results.Add(result);
            }
            // The filter is on card number alone, so the list has one item per matching card row,
            // or none.
            return results;
        }

        #endregion

        #region 获取会员卡及折扣信息

        internal static ResponseInfo GetCardAndDiscInfols(Context ctx, ContactInfo contactInfo)
        {
            // Holds the successful reply; the early exits below build their own failure objects
            // instead of changing this one.
            ResponseInfo responseInfo = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty,
            };

            // With these defaults a request that lacks FOrgId fails validation, since 0 is not
            // positive.
            int orgId = 0;
            string guestCardNo = string.Empty;
            string thirdPartyType = string.Empty;
            string thirdPartyID = string.Empty;
            DateTime shopDay = DateTime.MinValue;
            // The three rate flags and KingdeeMan keep these fixed values, which are echoed back
            // in every successful reply.
            bool HasRate = true;
            bool HasTotalRate = true;
            bool HasRandomRate = false;
            string KingdeeMan = "";

            // Collects FoodDetail amounts keyed by FNumber; a repeated FNumber keeps the amount of
            // its first entry, so entries A=10 then A=5 leave A=10.
            Dictionary<string, decimal> discFoodDict = new Dictionary<string, decimal>();
            // HandleToken runs the callback on the posted filter; the locals captured here are set
            // inside it and read after it returns.
            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                guestCardNo = filter.GetValue<string>("FGuestCardNo");
                shopDay = filter.GetValue<DateTime>("FShopDay");
                thirdPartyType = filter.GetValue<string>("FThirdPartyType");
                thirdPartyID = filter.GetValue<string>("FThirdPartyId");
                if (filter["FoodDetail"] != null)
                {
                    filter["FoodDetail"].HandleToken(f =>
                    {
                        if (!discFoodDict.ContainsKey(f.GetValue<string>("FNumber")))
                        {
                            discFoodDict.Add(f.GetValue<string>("FNumber"), f.GetValue<decimal>("FAmt"));
                        }
                    });
                }
            });
            // Fails with message 302 when orgId is not positive, or when neither a card number nor
            // a complete third-party pair with both id and type is given. Example: orgId 5, no
            // card number, id "x" but an empty type is rejected here.
            if (orgId <= 0 || (string.IsNullOrEmpty(guestCardNo) && (string.IsNullOrEmpty(thirdPartyID) || string.IsNullOrEmpty(thirdPartyType))))
            {
                return new ResponseInfo
                {
                    Result = false,
                    ReturnValue = MessageHelper.BuildMessage(302, ""),
                };
            };
            // The inner joins mean a card appears only when its level is tied to orgId in
            // ora_t_Cust_FCatering and it has a card account row with FACCOUNTID 2. FFDISCOUNT is
            // 100 minus FCYFDISCOUNT, so a stored 15 comes back as 85.
            string sql = string.Format(@"/*dialect*/select t.FGuestId as FGUESTID,t.FGuestNo as FGUESTNO,t.FGuestName as FGUESTNAME,t.FGuestLevel  as FGUESTLEVEL,t.FGuestCardId as FGUESTCARDID,
t.FGuestCardNo as FGUESTCARDNO,t.FGuestCardName as FGUESTCARDNAME, t.FGuestCardType as FGUESTCARDTYPE,t.FCurrentBalance as FCURRENTBALANCE,
t.FPrincipalBalance as FPRINCIPALBALANCE,t.FPresentBalance as FPRESENTBALANCE,t.FThirdPartyId as FTHIRDPARTYID,t.FThirdPartyType as FTHIRDPARTYTYPE
,t.FFDISCOUNT as FFDISCOUNT,t.FOrgId as FOrgId
from (
select t2.FBranchID,T.FVIPID AS FGuestId,t.FNUMBER as FGuestNo,t1.FNAME as FGuestName,t3.FCardLevelID as FGuestLevel,t2.FCardID as FGuestCardId,
t2.FNUMBER as FGuestCardNo,t7.FNAME as FGuestCardName,t6.FCardTypeID  as FGuestCardType,t5.FVALUE as FCurrentBalance,
0 as FPrincipalBalance, 0 as FPresentBalance,t2.FOPENID as FThirdPartyId,1 as FThirdPartyType,t8.FCANYIORGID  as FOrgId,100 - t8.FCYFDISCOUNT as FFDISCOUNT
 from CMK_T_VIP_CardLevel t3
 inner join CMK_T_VIP_CardLevel_L t4 on t4.FCardLevelID = t3.FCardLevelID and t4.FLocaleID = 2052 
 inner join ora_t_Cust_FCatering t8 on t8.FCardLevelID = t3.FCardLevelID
 inner join  CMK_T_VIP_CARD t2 on t2.FCARDLEVELID  = t3.FCardLevelID 
 inner join CMK_T_VIP_Member t on t.FVIPID = t2.FVIPMEMBERID 
inner join CMK_T_VIP_Member_L t1 on t1.FVIPID = t.FVIPID and t1.FLocaleID = 2052
inner join CMK_T_VIP_CARD_L   t7 on t7.FCardID = t2.FCardID and t7.FLocaleID = 2052
inner join CMK_T_VIP_CARDACCTS T5 ON T5.FCARDID = T2.FCardID
INNER JOIN CMK_T_VIP_CARDTYPE T6 ON T6.FCardTypeID = T2.FCARDTYPEID
where T5.FACCOUNTID = 2 AND t8.FCANYIORGID = {0}", orgId);
            // The card number wins when both keys are sent, and only without it is the card looked
            // up by FOPENID. The WHERE tail also closes the derived table t, so it must be
            // appended for the text to be valid.
            string where = string.IsNullOrEmpty(guestCardNo) ? " AND t2.FOPENID = @FThirdPartyId)t" : " AND t2.FNUMBER = @FGuestCardNo )t";
            // Exactly one parameter is bound, and it matches the branch chosen for the WHERE tail.
            List<SqlParam> sqlParams = new List<SqlParam>()
            {
                string.IsNullOrEmpty(guestCardNo)
                    ? new SqlParam("@FThirdPartyId", DbType.String, thirdPartyID ?? string.Empty)
                    : new SqlParam("@FGuestCardNo", DbType.String, guestCardNo)
            };

            var rows = DBUtils.ExecuteDynamicObject(ctx, sql + where, null, null, CommandType.Text, sqlParams.ToArray());
            // No matching card returns message 401.
            if (rows.Count <= 0)
            {
                return new ResponseInfo
                {
                    Result = false,
                    ReturnValue = MessageHelper.BuildMessage(401, ""),
                };
            }
            // When several cards match, only the first row is used.
            var row = rows[0];
            // A card without a level or card type yields message 402 rather than a partial reply.
            if (row["FGUESTLEVEL"] == null || row["FGUESTCARDTYPE"] == null)
            {
                return new ResponseInfo
                {
                    Result = false,
                    ReturnValue = MessageHelper.BuildMessage(402, ""),
                };
            }
            // The reply keys are mixed case while the query aliases are upper case; row values are
            // passed on as read, without conversion.
            var returnValue = new JSONObject();
            returnValue.Add("FGuestId", row["FGUESTID"]);
            returnValue.Add("FGuestNo", row["FGUESTNO"]);
            returnValue.Add("FGuestName", row["FGUESTNAME"]);
            returnValue.Add("FGuestLevel", row["FGUESTLEVEL"]);
            returnValue.Add("FGuestCardId", row["FGUESTCARDID"]);
            returnValue.Add("FGuestCardNo", row["FGUESTCARDNO"]);
            returnValue.Add("FGuestCardName", row["FGUESTCARDNAME"]);
            returnValue.Add("FGuestCardType", row["FGUESTCARDTYPE"]);
            /* 第三方平台id和类型 */
            returnValue.Add("FThirdPartyId", row["FTHIRDPARTYID"]);
            // FThirdPartyType is the literal 1 from the query for every card, whatever type was
            // posted.
            returnValue.Add("FThirdPartyType", row["FTHIRDPARTYTYPE"]);
            returnValue.Add("FCurrentBalance", row["FCURRENTBALANCE"]);
            returnValue.Add("FPrincipalBalance", row["FPRINCIPALBALANCE"]);
            // FPrincipalBalance and FPresentBalance are literal zeros in this query, while
            // FCurrentBalance is the value of account 2.
            returnValue.Add("FPresentBalance", row["FPRESENTBALANCE"]);
            returnValue.Add("HasRate", HasRate);
            returnValue.Add("HasTotalRate", HasTotalRate);
            returnValue.Add("HasRandomRate", HasRandomRate);
            // FDiscRate carries the derived value 100 minus FCYFDISCOUNT.
            returnValue.Add("FDiscRate", row["FFDISCOUNT"]);
            returnValue.Add("KingdeeMan", KingdeeMan);

            responseInfo.Result = true;
            responseInfo.ReturnValue = returnValue;
            return responseInfo;
        }

        #endregion

        #region 根据手机号和第三方标识获取会员卡信息

        internal static ResponseInfo GetOrCreateGuestCard(Context ctx, ContactInfo contactInfo)
        {
            // Keeps Result false and an empty ReturnValue; it is returned unchanged when no card
            // matches.
            ResponseInfo responseInfo = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty,
            };

            string thirdPartyType = string.Empty;
            string thirdPartyId = string.Empty;
            string thirdPartyNo = string.Empty;
            string phone = string.Empty;
            bool IsMultiAccount = false;
            string appID = string.Empty;
            string appName = string.Empty;
            string fCreateOrgId = string.Empty;
            int referees = 0;
            contactInfo.PostData.HandleToken(filter =>
            {
                thirdPartyType = filter.Value<string>("FThirdPartyType") ?? string.Empty;
                thirdPartyId = filter.Value<string>("FThirdPartyId") ?? string.Empty;
                thirdPartyNo = filter.GetValue<string>("FThirdPartyNo") ?? string.Empty;
                phone = filter.Value<string>("FMobile") ?? string.Empty;
                // IsMultiAccount is true for any posted value above zero, so 2 gives true while 0
                // or a negative gives false.
                IsMultiAccount = filter.GetValue<int>("IsMultiAccount") > 0;
                appID = filter.Value<string>("FAppID") ?? string.Empty;
                appName = filter.Value<string>("FAppName") ?? string.Empty;
                fCreateOrgId = filter.Value<string>("fCreateOrgId") ?? string.Empty;
                referees = filter.Value<int>("FReferees");
            });

            // An invalid mobile raises an exception instead of returning a ResponseInfo, so the
            // caller gets a thrown error with that message rather than Result false.
            if (!CRMCommonHelper.IsValidPhoneFormat(phone))
            {
                throw new Exception("手机号格式不正确！");
            }

            // Selects the member's cards whose stored mobile and FOPENID both match. FGenderId
            // maps two specific sex entry ids to '0' and '1' and everything else to '0'. As in the
            // other lookups, account 1 supplies the usable score and account 2 the balances, both
            // through inner joins. FThirdPartyNo repeats the card number and FThirdPartyType is
            // the literal 1.
            string sql =
              string.Format(
                @"/*dialect*/select  t.FVIPID  as FGuestId,t.FNUMBER as FGuestNo,t1.FNAME as FGuestName,t.FMOBILE as FMobile,t3.FNUMBER as FLevelId,t4.FNAME as FLevelName,
case when t.FSEX  = 'eb28b65afd62405299f061c9173a81de' then '0' when t.FSEX = 'b589b771e6004d2282fddb03accc7b43' then  '1' else '0' end as FGenderId,
t2.FCardID as FGuestCardId,t2.FNUMBER as FGuestCardNo,t7.FNAME as FGuestCardName,t.FCREATEORGID as FCreateOrgId,0 as FMasterId,t6.FCardTypeID as FCardTypeId,
t8.FNAME as FCardTypeName,CONVERT(DECIMAL(23,10), t.FCREATEDATE) as FStartTime,CONVERT(DECIMAL(23,10), DATEADD(yy,50,t.FCREATEDATE),23) as FEndTime,
0 as FPledgeAmount,0 as FPoundageAmount,0 as FAnnuityAmount,0 as FOneBillAmount,0 as FDayAmount,0 as FLimitTotalAmount,0 as FCreditAmount,
tf.FVALUE as FCurrentBalance,--当前余额
tf.FVALUE as FPrincipalBalance,--本金金额
tf.FGRANTVALUE as FPresentBalance,--赠送余额
0 as FAccumulativePresent,0 as FAccumulativePrePay,
t2.FSUMAMTIN as FAccumulativePrincipalAmount,
t2.FSUMCONSUMAMT as FAccumulativeConsume,--累计消费
t2.FSUMPOINTS as FAccumulativeTotalScore,--累计积分
tg.FVALUE  as FUsableTotalScore,--可用积分
t2.FCREATEDATE as FCreateDate,
t2.FFORBIDSTATUS as FForbidStatus,
t2.FDOCUMENTSTATUS as FDocumentStatus,
t2.FCARDSTATUS as FRptLostStatus,
0 as FPreAmt,0 as FPreScore,
t2.FOPENID as FThirdPartyId,
1 as FThirdPartyType,
t2.FNUMBER as FThirdPartyNo,
0 as FCouponSum,--优惠券数量
t2.FCONSUMEPASSWORD as FPassword

from  CMK_T_VIP_Member t
inner join CMK_T_VIP_Member_L t1 on t1.FVIPID = t.FVIPID 
inner join  CMK_T_VIP_CARD t2 on t2.FVIPMEMBERID = t.FVIPID 
inner join CMK_T_VIP_CARD_L   t7 on t7.FCardID = t2.FCardID and t7.FLocaleID = 2052
inner join CMK_T_VIP_CardLevel t3 on t3.FCardLevelID = t2.FCARDLEVELID 
inner join CMK_T_VIP_CardLevel_L t4 on t4.FCardLevelID = t3.FCardLevelID and t4.FLocaleID = 2052
INNER JOIN CMK_T_VIP_CARDTYPE T6 ON T6.FCardTypeID = T2.FCARDTYPEID 
INNER JOIN CMK_T_VIP_CARDTYPE_L  T8 ON T8.FCardTypeID = T6.FCARDTYPEID and t8.FLocaleID = 2052
inner join (select tc.FCardID as FCardID,tv.FVALUE  from CMK_T_VIP_CARD tc
inner join CMK_T_VIP_CARDACCTS tv on tv.FCardID = tc.FCardID where tv.FACCOUNTID = 1)tg on tg.FCardID = t2.FCardID
inner join (select tc.FCardID as FCardID,tv.FVALUE,tv.FCAPITALVALUE,tv.FGRANTVALUE  from CMK_T_VIP_CARD tc
inner join CMK_T_VIP_CARDACCTS tv on tv.FCardID = tc.FCardID where tv.FACCOUNTID = 2)tf on tf.FCardID = t2.FCardID 
where  t.FMOBILE = @FMOBILE and t2.FOPENID = @FThirdPartyId");
            // The phone is passed through CRMPhoneEncrypt.Encrypt before binding, because the
            // stored mobile is held in encrypted form, as the Decrypt call in QueryVIPCardInfoT
            // shows.
            List<SqlParam> sqlParams = new List<SqlParam>()
            {
                new SqlParam("@FThirdPartyId", DbType.String, thirdPartyId),
                new SqlParam("@FMOBILE", DbType.String, CRMPhoneEncrypt.Encrypt(phone, true)),
                new SqlParam("@FThirdPartyNo", DbType.String, thirdPartyNo)
            };
            // The collection keeps the query's column aliases, and callers receive it in that
            // form.
            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, sqlParams.ToArray());
            // A null or empty result leaves the initial failure reply, with ReturnValue still an
            // empty string.
            if (rows == null || rows.Count == 0)
            {
                return responseInfo;
            }


            // Count is above zero at this point, so Result becomes true and the raw
            // DynamicObjectCollection, which may hold several cards, becomes the ReturnValue.
            responseInfo.Result = rows.Count > 0;
            responseInfo.ReturnValue = rows;
            return responseInfo;
        }
        #endregion
    }
}
