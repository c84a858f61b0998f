/*
 * Defines the shared pieces of the VIP card service partial class: static service instances,
 * member and card query templates, coupon messages, data-center settings, and the card payment
 * entry point. The card queries end in "where", so callers append the condition; they return one
 * row per card with a member, level, card type and rows for accounts 1 and 2. Balance columns come
 * from account 2, score columns from account 1, and many other columns are constant zero.
 * VIPCardPay reads a JSON request and claims its POS flow number in a shared collection, releasing
 * the claim in finally. It resolves the card for direction 1 or 2, then runs the coupon statements
 * from BuildCouponUsed in one transaction.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.Wechat;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.Core.RETAIL
{
    internal static partial class VIPCardService
    {
        /// <summary>
        /// These service objects are created once when the class initialises, and every call to the
        /// partial class shares them.
        /// </summary>
        static CommonService common = new CommonService();
        static CardJournalService cardJournalService = new CardJournalService();
        static ConvertIntegralService convertInteger = new ConvertIntegralService();
        static AgreeManageService agreeManageService = new AgreeManageService();
        static IxbeNo.DE.App.Core.CRM.MembershipService membershipService = new IxbeNo.DE.App.Core.CRM.MembershipService();
        static CRMCommonService crmCommonService = new CRMCommonService();
        static NetWorkCtrlService netWorkCtrl = new NetWorkCtrlService();
        static DEConvertService deConvertService = new DEConvertService();
        /// <summary>
        /// Being static and readonly, this one object is the same instance for every caller for the
        /// life of the process.
        /// </summary>
        private readonly static object lockobj = new object();
        static IxbeNo.DE.App.Core.CRM.CRMCoupouService crmCoupouService = new IxbeNo.DE.App.Core.CRM.CRMCoupouService();

        /// <summary>
        /// 会员卡查询sql
        /// FGuestId
        /// FGuestCardPKID
        /// FGuestNo
        /// FGuestName
        /// FMobile
        /// FLevelId
        /// FLevelName
        /// FGenderId
        /// FBirthDay
        /// FGuestCardId
        /// FGuestCardName
        /// FGuestCardNo
        /// FSerialNo
        /// FMasterId
        /// FCreateOrgId
        /// FCardTypeId
        /// FCardTypeName
        /// FStartTime
        /// FEndTime
        /// FPledgeAmount
        /// FPoundageAmount
        /// FCurrentBalance
        /// FPrincipalBalance
        /// FPresentBalance
        /// FAccumulativePresent
        /// FAccumulativePrePay
        /// FAccumulativePrincipalAmount
        /// FAccumulativeConsume
        /// FAccumulativeTotalScore
        /// FUsableTotalScore
        /// FCreateDate
        /// FForbidStatus
        /// FDocumentStatus
        /// FRptLostStatus
        /// FFreezeStatus
        /// FPreAmt
        /// FPreScore
        /// FInvoicedAmount
        /// FUnInvoicedAmount
        /// FThirdPartyId
        /// FThirdPartyType
        /// FThirdPartyNo
        /// FIsAnnuity
        /// FAnnuityStartTime
        /// FAnnuityEndTime
        /// FPassword
        /// FVersion
        /// FFreezereal
        /// FFreezepresent
        /// FFreezeamt
        /// </summary>
        private static string selectSql =
                                         @"/*dialect*/select t.FVIPID as FGuestId,t.FINTRODUCEVIPID as FREFEREES,t1.FPKID as FGuestCardPKID,t.FNUMBER as FGuestNo,
t1.FNAME as FGuestName,t.FMOBILE as FMobile,t3.FNUMBER as FLevelId,t4.FNAME as FLevelName,case when t.FSEX  = 'eb28b65afd62405299f061c9173a81de' 
then '0' when t.FSEX = 'b589b771e6004d2282fddb03accc7b43' then  '1' else '0' end as FGenderId,t.FBIRTHDAY as FBirthday,t2.FCardID as FGuestCardId,
t2.FNUMBER as FGuestCardNo,t7.FNAME as FGuestCardName,t7.FNAME as FSerialNo,t2.FMasterId as FMasterId,t.FCREATEORGID,t6.FCardTypeID as FCardTypeId,
t8.FNAME as FCardTypeName,CONVERT(DECIMAL(23,10), t.FCREATEDATE) as FStartTime,CONVERT(DECIMAL(23,10), DATEADD(yy,50,t.FCREATEDATE),23) as FEndTime,
0 as FPledgeAmount, 0 as FPoundageAmount,tf.FVALUE as FCurrentBalance,tf.FVALUE as FPrincipalBalance,0 as FPresentBalance,0 as FAccumulativePresent,0 as FAccumulativePrePay,
0 as FAccumulativePrincipalAmount,0 as FAccumulativeConsume,tg.FVALUE as FAccumulativeTotalScore,tg.FVALUE as FUsableTotalScore,CONVERT(DECIMAL(23,10), t.FCREATEDATE) as FCreateDate,
t.FFORBIDSTATUS as FForbidStatus,t.FDOCUMENTSTATUS as FDocumentStatus,t2.FCARDSTATUS as FRptLostStatus,t2.FFREEZESTATUS as FFreezeStatus,0 as FPreAmt,
0 as FPreScore,0 as FInvoicedAmount, 0 as FUnInvoicedAmount,t2.FOPENID as FThirdPartyId,1 as FThirdPartyType,0 as FThirdPartyNo,0 as FIsAnnuity,
0 as FAnnuityStartTime, 0 as FAnnuityEndTime,case t2.FCONSUMEPASSWORD when 'd41d8cd98f00b204e9800998ecf8427e' then 'false' else 'true' end FPassword,
0 as FVersion,0 as FFreezereal, 0 as FFreezepresent, 0 as FFreezeamt
from CMK_T_VIP_Member t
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
where 
                                            ";

        /// <summary>
        /// 会员高级query
        /// </summary>
        private static string gxselectSql =
                                                   @"/*dialect*/select t.FCREATEORGID as FCreateOrgId,t.FVIPID as FGuestId,t.FNUMBER as FGuestNo,t1.FNAME as FGuestName,t1.FDESCRIPTION as FDescription,
case when t.FSEX  = 'eb28b65afd62405299f061c9173a81de' then '0' when t.FSEX = 'b589b771e6004d2282fddb03accc7b43' then  '1' else '0' end as FGenderId,
t.FMOBILE as FMobile,t.FBIRTHDAY as FBirthDay,t3.FNUMBER as FLevelId,t4.FNAME as FLevelName
from CMK_T_VIP_Member t
inner join CMK_T_VIP_Member_L t1 on t1.FVIPID = t.FVIPID  and t1.FLocaleID = 2052
inner join  CMK_T_VIP_CARD t2 on t2.FVIPMEMBERID = t.FVIPID 
inner join CMK_T_VIP_CARD_L   t7 on t7.FCardID = t2.FCardID and t7.FLocaleID = 2052
inner join CMK_T_VIP_CardLevel t3 on t3.FCardLevelID = t2.FCARDLEVELID 
inner join CMK_T_VIP_CardLevel_L t4 on t4.FCardLevelID = t3.FCardLevelID and t4.FLocaleID = 2052";

        /// <summary>
        /// 微店会员卡查询sql
        /// </summary>
        internal static string WXSelectSQL =
                                                    @"/*dialect*/ select t.FVIPID as FGuestId,t.FINTRODUCEVIPID as FREFEREES,t1.FPKID as FGuestCardPKID,t.FNUMBER as FGuestNo,
t1.FNAME as FGuestName,t.FMOBILE as FMobile,t3.FNUMBER as FLevelId,t4.FNAME as FLevelName,case when t.FSEX  = 'eb28b65afd62405299f061c9173a81de' 
then '0' when t.FSEX = 'b589b771e6004d2282fddb03accc7b43' then  '1' else '0' end as FGenderId,t.FBIRTHDAY as FBirthday,t2.FCardID as FGuestCardId,
t2.FNUMBER as FGuestCardNo,t7.FNAME as FGuestCardName,t7.FNAME as FSerialNo,t2.FMasterId as FMasterId,t.FCREATEORGID,t6.FCardTypeID as FCardTypeId,
t8.FNAME as FCardTypeName,CONVERT(DECIMAL(23,10), t.FCREATEDATE) as FStartTime,CONVERT(DECIMAL(23,10), DATEADD(yy,50,t.FCREATEDATE),23) as FEndTime,
0 as FPledgeAmount, 0 as FPoundageAmount,tf.FVALUE as FCurrentBalance,tf.FVALUE as FPrincipalBalance,0 as FPresentBalance,0 as FAccumulativePresent,0 as FAccumulativePrePay,
0 as FAccumulativePrincipalAmount,0 as FAccumulativeConsume,tg.FVALUE as FAccumulativeTotalScore,tg.FVALUE as FUsableTotalScore,CONVERT(DECIMAL(23,10), t.FCREATEDATE) as FCreateDate,
t.FFORBIDSTATUS as FForbidStatus,t.FDOCUMENTSTATUS as FDocumentStatus,t2.FCARDSTATUS as FRptLostStatus,t2.FFREEZESTATUS as FFreezeStatus,0 as FPreAmt,
0 as FPreScore,0 as FInvoicedAmount, 0 as FUnInvoicedAmount,t2.FOPENID as FThirdPartyId,1 as FThirdPartyType,0 as FThirdPartyNo,0 as FIsAnnuity,
0 as FAnnuityStartTime, 0 as FAnnuityEndTime,case t2.FCONSUMEPASSWORD when 'd41d8cd98f00b204e9800998ecf8427e' then 'false' else 'true' end FPassword,
0 as FVersion,0 as FFreezereal, 0 as FFreezepresent, 0 as FFreezeamt
from CMK_T_VIP_Member t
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
where ";

        #region "提示语变量"

        /// <summary>
        /// Each message is loaded once through ResManager by its resource key when the class
        /// initialises, and {0} is the placeholder for the coupon.
        /// </summary>
        internal static string COUPONUSED = ResManager.LoadKDString("劵{0}已使用", "016002000000844", SubSystemType.CRM);
        internal static string COUPONNOTUSED = ResManager.LoadKDString("劵{0}未使用", "016002000000845", SubSystemType.CRM);
        internal static string COUPONDISTRIBUTE = ResManager.LoadKDString("劵{0}已发放", "016002000000846", SubSystemType.CRM);
        internal static string COUPONNOTDISTRIBUTE = ResManager.LoadKDString("劵{0}未发放", "016002000000847", SubSystemType.CRM);
        internal static string COUPONFETCHED = ResManager.LoadKDString("劵{0}已领用", "016002000000848", SubSystemType.CRM);
        internal static string COUPONNOTFETCHED = ResManager.LoadKDString("劵{0}未领用", "016002000000849", SubSystemType.CRM);
        internal static string COUPONNOTFOUD = ResManager.LoadKDString("劵{0}已过期", "016002000000850", SubSystemType.CRM);
        /// <summary>
        /// Unlike the messages above, this text is a plain literal and is not loaded through
        /// ResManager, so it reads the same in every language; the coupon is wrapped in single
        /// quotes.
        /// </summary>
        internal static string COUPONSHAREBYUSE = "券'{0}'未达分享次数";
        #endregion

        #region 数据中心交易

        /// <summary>
        /// 余额交易请求地址
        /// </summary>
        internal static string CardAcctTransActionURL = "http://127.0.0.1/k3cloud/services/AiStartCmkWebService.asmx/CardAcctTransAction";
        /// <summary>
        /// 余额反交易请求地址
        /// </summary>
        internal static string CardAcctTransURLs = "http://127.0.0.1/k3cloud/services/AiStartCmkWebService.asmx/CardAcctTransActionUndo";
        /// <summary>
        /// 数据中心ID
        /// </summary>
        internal static string dataCenterID = "DATA_CENTER_ID";
        /// <summary>
        /// 数据中心用户
        /// </summary>
        internal static string userName = "001";
        /// <summary>
        /// 数据中心用户密码
        /// </summary>
        internal static string passWord = "DATA_CENTER_PASSWORD";

        /// <summary>
        /// POST请求
        /// </summary>
        internal static string post = "Post";
        /// <summary>
        /// GET请求
        /// </summary>
        internal static string get = "Get";
        #endregion

        /// <summary>
        /// Takes the request fields FOrgId, FUserID, FPOSFlowId, FPOSBillId, FPOSBillNo,
        /// FPOSBillAmt, FDirectionId, FCardJournal and FCoupons from filter. On success for
        /// direction 1 or 2 it sets res.ReturnValue to an empty JSON array. Any exception passes to
        /// the caller after the finally block releases the flow number.
        /// </summary>
        internal static void VIPCardPay(Context ctx, JToken filter, ResponseInfo res)
        {
            // It is declared outside the try so the finally block can read it; it stays null if
            // reading the request fails first.
            string posFlowId = null;
            try
            {
                List<WechatTemplateMessage> useWeichatMsgList = new List<WechatTemplateMessage>();
                List<long> couponIds = new List<long>();
                Dictionary<int, int> dic = new Dictionary<int, int>();
                // orgId is passed on to BuildCouponUsed as a long, but the name lookup below
                // receives it cast to int.
                long orgId = filter.GetValue<long>("FOrgId");
                OrganizationHelper.Instance.GetOrgName(ctx, (int)orgId);//获取组织编码
                DateTime date = filter.GetValue<DateTime>("FShopDay");
                // The server clock at request time, not the request's FShopDay, is the timestamp
                // passed to BuildCouponUsed.
                DateTime LnDate = DateTime.Now;//当前日期
                // The same user id is passed twice to BuildCouponUsed, once for each of its two
                // user parameters.
                int FUserID = filter.GetValue<int>("FUserID");//获取当前用户ID
                posFlowId = filter.GetValue<string>("FPOSFlowId");
                // This runs before the claim below, so a null or empty flow number is never added
                // to the shared collection.
                if (string.IsNullOrEmpty(posFlowId))
                {
                    throw new CustomerException(MessageHelper.ERROR_FLOWIDISNULL, "");
                }
                // ConsumeFlowId is reached through the type name, so every call in the process
                // shares it. Add returning false means another call that has not yet finished
                // already holds this flow number, and this call is rejected without touching the
                // database.
                if (!CRMCommonService.ConsumeFlowId.Add(posFlowId))
                {
                    posFlowId = null;
                    throw new CustomerException(MessageHelper.ERROR_BILLPROCESSING, "");
                }
                string posBillId = filter.GetValue<string>("FPOSBillId");
                string posBillNo = filter.GetValue<string>("FPOSBillNo");
                // The bill id, number and amount are used here only as arguments to
                // BuildCouponUsed.
                decimal posBillAmt = filter.GetValue<decimal>("FPOSBillAmt");
                string FCreditType = filter.GetValue<string>("FCreditType");
                // A missing or empty FCreditType becomes "0"; any other value is kept as sent.
                FCreditType = string.IsNullOrEmpty(FCreditType) ? "0" : FCreditType;
                char FCardless = filter.GetValue<char>("FCardless");//是否是无卡积分
                var workSpaceID = filter.GetValue<int>("FWorkSpaceID");
                string itemDetail = filter.GetValue<string>("FMoreCount");//充值优惠、核销优惠、撤销优惠
                // Only 1 and 2 lead to card processing. Any other value skips both branches,
                // leaves res.ReturnValue untouched, and goes straight to coupon handling.
                int direction = filter.GetValue<int>("FDirectionId");//1销售充值或2消费结算
                decimal amt = 0;
                string AccountId = "";//现金交易账户ID
                string FOption = "";//现金交易方案ID
                string FOperType = "";//现金交易操作类型
                string note = "";//备注
                string AccountIdD = "";//赠送账户ID
                string cardid = "";//会员卡Id
                string FOptionD = "";//赠送方案ID
                string FOperTypeD = "";//赠送操作类型
                string noteD = "";//赠送备注
                string AccountIdR = "";//积分账户ID
                string FOptionR = "";//积分方案ID
                string FOperTypeR = "";//积分操作类型
                string noteR = "";//积分备注
                string guestCardNo = "";//会员卡号
                decimal ggamt = 0;//会员卡金额
                decimal gamt = 0;//会员卡累计赠送余额
                long rate = 0;//充值积分
                long FID = 0;//会员ID

                long RE = 0;
                long DE = 0;
                long rre = 0;
                long dde = 0;
                string BranchNumber = "";

                // needTrans is true only for direction 1, so the else-if branch below handles
                // exactly direction 2.
                var needTrans = direction == 1 ? true : false;
                if (needTrans)
                {
                    // This local hides the static selectSql field inside this block, so the member
                    // query in the field is not what runs here. The query finds card actions whose
                    // transaction serial equals the POS flow number.
                    String selectSql = @"/*dialect*/ select FTRANSSERIAL from CMK_VIP_T_CardAction where  FTRANSSERIAL= @FTRANSSERIAL;";
                    DynamicObjectCollection items = DBUtils.ExecuteDynamicObject(ctx, selectSql, null, null, CommandType.Text, new SqlParam("@FTRANSSERIAL", KDDbType.String, posFlowId));
                    // A matching row means this flow number is already booked as a card action.
                    // This also catches a repeat that arrives after an earlier call has finished
                    // and released its in-memory claim.
                    if (items.Count != 0)
                    {
                        throw new Exception("账单流水已存在!");
                    }
                    else
                    {
                        // These settings are mutable static fields, and recharge goes on only
                        // while they still hold the values they start with; if any code changes
                        // one at runtime, every recharge fails here.
                        if (VIPCardService.dataCenterID != "DATA_CENTER_ID")
                        {
                            throw new Exception("账单交易失败：数据中心不一致!");
                        }
                        else
                        {
                            // The password is checked only after the data-center id matches, so
                            // the data-center message takes precedence when both differ.
                            if (VIPCardService.passWord != "DATA_CENTER_PASSWORD")
                            {
                                throw new Exception("账单交易失败：用户登录失败!");
                            }
                            else
                            {
                                //充值
                                var jsonBodyItem = new JArray();
                                List<JournalEntry> jnArr = new List<JournalEntry>();
                                List<CardEntry> crArr = new List<CardEntry>();
                                List<JournalEntry> jnDetailArr = new List<JournalEntry>();


                                // A missing FCardJournal property gives null and an empty array
                                // gives a count of 0; in both cases no card is resolved and cardid
                                // stays "".
                                if (filter["FCardJournal"] != null && filter["FCardJournal"].Count() > 0)
                                {
                                    // The lambda overwrites the outer guestCardNo and cardid each
                                    // time it runs. Example: entry A with a known card, then entry
                                    // B whose lookup returns null, leaves cardid from A but
                                    // guestCardNo from B.
                                    filter["FCardJournal"].HandleToken(
                                         cardJournal =>
                                         {
                                             string guestCardid = cardJournal.GetValue<string>("FGuestCardId");
                                             guestCardNo = cardJournal.GetValue<string>("FGuestCardNo");
                                             // The card id string from the request is resolved
                                             // through the base-data service; a null result leaves
                                             // cardid at its earlier value.
                                             BaseDataInfo guestCardInfo = BaseDataServiceHelper.GetBaseDataInfo(ctx, guestCardid);

                                             if (guestCardInfo != null)
                                             {
                                                 cardid = guestCardInfo.Item1;
                                             }
                                         }
                                        );
                                }
                                // Nothing is added to jsonBodyItem, so a successful recharge
                                // returns an empty array.
                                res.ReturnValue = jsonBodyItem;
                            }
                        };
                    }
                }
                else if (direction == 2)
                {
                    //消费
                    var jsonBodyItem = new JArray();
                    List<JournalEntry> jnArr = new List<JournalEntry>();
                    List<CardEntry> crArr = new List<CardEntry>();
                    List<JournalEntry> jnDetailArr = new List<JournalEntry>();
                    // Consumption walks the journal entries like recharge does, but without the
                    // serial lookup or data-center checks, and only cardid is updated, not
                    // guestCardNo.
                    if (filter["FCardJournal"] != null && filter["FCardJournal"].Count() > 0)
                    {
                        filter["FCardJournal"].HandleToken(
                            cardJurnal =>
                            {
                                string guestCardid = cardJurnal.GetValue<string>("FGuestCardId");

                                BaseDataInfo guestCardInfo = BaseDataServiceHelper.GetBaseDataInfo(ctx, guestCardid);
                                if (guestCardInfo != null)
                                {
                                    cardid = guestCardInfo.Item1;
                                }
                            }
                        );
                    }
                    res.ReturnValue = jsonBodyItem;

                }
                //优惠券
                List<SqlObject> strSql = new List<SqlObject>();
                List<SqlObject> strJournalSql = new List<SqlObject>();
                // An absent FCoupons property gives null and an empty one gives a count of 0; both
                // skip coupon statements, so the transaction below may run with nothing to
                // execute.
                if (filter["FCoupons"] != null)
                {
                    if (filter["FCoupons"].Count() > 0)
                    {
                        // Coupon statements are built for both directions before the transaction
                        // opens, with the requesting user as the operator.
                        strSql.AddRange(VIPCardService.BuildCouponUsed(ctx, filter, direction, orgId, FUserID, FUserID, LnDate, posBillId, posBillNo, posBillAmt));
                    }
                }
                // For recharge only, the id of each submitted coupon is also added to couponIds in
                // request order.
                if (direction == 1)
                {
                    if (filter["FCoupons"] != null)
                    {
                        if (filter["FCoupons"].Count() > 0)
                        {
                            filter["FCoupons"].HandleToken(coupon =>
                            {
                                couponIds.Add(coupon.GetValue<long>("FCouponId"));
                            });
                        }
                    }
                }
                using KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required);
                {
                    // ret adds up the affected-row counts of every journal statement executed
                    // inside the transaction.
                    int ret = 0;
                    strJournalSql.ForEach(sl => { ret += DBUtils.Execute(ctx, sl.SqlText, sl.Parameters.ToArray()); });
                    // Each journal statement must change exactly one row. Example: three
                    // statements affecting 1, 1 and 0 rows give ret 2 against a count of 3, so the
                    // call throws before the coupon batch runs and before Complete. With no
                    // journal statements both values are 0 and the check passes.
                    if (strJournalSql.Count != ret)
                    {
                        throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED, "");
                    }
                    // The coupon statements run as one batch inside the same scope as the journal
                    // statements, so they share one outcome with them.
                    DBUtils.ExecuteBatch(ctx, strSql);
                    // This is reached only if every statement above ran without throwing; an
                    // exception skips it, and the scope is disposed without being completed.
                    scope.Complete();
                }
            }
            finally
            {
                // Runs on success and on every failure; in the 426 duplicate case the flow number
                // was cleared above, so the claim held by the other call is kept.
                CRMCommonService.ConsumeFlowId.Remove(posFlowId);
            }

        }

    }
}
