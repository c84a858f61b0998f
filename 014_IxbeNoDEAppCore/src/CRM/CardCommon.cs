/*
 * Static helpers for a CRM membership-card module. They turn a card-search filter into an SQL
 * where-clause, load card rows with balances and a decrypted mobile number, and reject cards that
 * are not usable. They also price a bill with the member discount, split a card-balance payment
 * between principal and gift money, and build consumption journal entries. Further helpers reverse
 * a POS flow's journals, issue invoices, freeze and release funds, and record referral
 * commissions. Two process-wide dictionaries cache per-database values keyed by ctx.DBId, each
 * filled on first read and changed by its setter. ParseJournalEntry reads the
 * CardBalanceReceiptInfo that CalculateDeductRate produces, and the invoice and food-cancel
 * helpers only build SqlObject lists for their caller to run.
 */
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.SCM.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.ExchangeData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Contracts;
using System.Xml;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// Holds only static members. The two dictionaries below are shared by every caller in the
    /// process and keyed by database id, so one process can serve several databases without mixing
    /// their cached values.
    /// </summary>
    public class CardCommon
    {
             /// <summary>
             /// One CardJournalService shared by both write-off builders. They use it to read a
             /// flow's journal rows and to build the reversal statements.
             /// </summary>
             static CardJournalService cardJournalService = new CardJournalService();

        /// <summary>
        /// Bill type id written into every consumption journal entry built by ParseJournalEntry.
        /// CheckJournalAcountRecord matches against this column when given the same id.
        /// </summary>
        public static string KXF_BILLTYPEID = "b70985e87d4246bb870a7e4659da3a5a";
        public static string KCZ_BILLTYPEID = "f3d3e2e688c441abb293c80a83666f76";
        /// <summary>
        /// Per-database cache of the FVipPlatform system parameter. GetVipPlatform fills it lazily,
        /// and SetVipPlatform overwrites an entry so the parameter is not read again.
        /// </summary>
        public static Dictionary<string, string> VipPlatform = new Dictionary<string, string>();
 
        /// <summary>
        /// Per-database cache of public-account rows. A key can map to null when T_CRM_PublicApp
        /// was empty at first load, and both GetIsBookApp and SetPublicInfo handle that null.
        /// </summary>
        public static  Dictionary<string,List< PublicInfo>> PublicInfoDic = new Dictionary<string, List<PublicInfo>>();

        /// <summary>
        /// Returns the VIP platform value for the current database. The system parameter is read
        /// only on the first call for a ctx.DBId, and every later call answers from the dictionary.
        /// </summary>
        public static string GetVipPlatform(Context ctx)
        {
            string result = "0";
            if (VipPlatform.ContainsKey(ctx.DBId))
            {
                result =  VipPlatform[ctx.DBId];
            }
            else
            {
                // Reached only on a cache miss, so this is the one parameter read per database
                // until SetVipPlatform replaces the entry.
                string vip = WechatManager.GetSysParam(ctx, "FVipPlatform");
                if (String.IsNullOrEmpty(vip))
                {
                    // An empty or missing parameter is normalised to "0" before caching, so the
                    // default itself is remembered and the parameter is not read again.
                    vip = "0";
                }
                VipPlatform.Add(ctx.DBId, vip);
                result = vip;
            }
            return result;

        }

        /// <summary>
        /// Updates the cached value without persisting anything. Later GetVipPlatform calls for the
        /// same database return this value instead of reading the system parameter.
        /// </summary>
        public static void SetVipPlatform(Context ctx,string platform)
        {

            if (VipPlatform.ContainsKey(ctx.DBId))
            {
                VipPlatform[ctx.DBId] =platform;
            }
            else
            {
                 VipPlatform.Add(ctx.DBId, platform);
            }

        }

        /// <summary>
        /// 解析会员卡搜索条件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="filter"></param>
        /// <param name="alias"></param>
        /// <returns></returns>
        public static string GetFilterField(Context ctx, JToken filter, string alias)
        {
            // Collects the identifiers chosen by the id type; only the fields set here reach
            // cardObj.GetWhereStr.
            CardIdentify cardObj = new CardIdentify();
            // FCardIdType picks which identifier fields are read. A value matching none of the
            // cases leaves every identifier unset, and the method falls through to GetWhereStr
            // with only idType filled.
            cardObj.idType = filter.GetValue<int>("FCardIdType");
            switch (cardObj.idType)
            {
                case (int)filterEnum.GuestCardId:
                    {
                        cardObj.guestCardId = filter.GetValue<int>("FGuestCardId");
                        break;
                    }
                case (int)filterEnum.GuestCardNumber:
                    {
                        cardObj.guestCardNo = filter.GetValue<string>("FGuestCardNo");
                        break;
                    }
                case (int)filterEnum.ThirdId:
                    {
                        // Only the first character of FThirdPartyType is kept, so "1xyz" becomes
                        // '1'. The value must therefore be a non-empty string, or indexing it
                        // throws.
                        cardObj.thirdPartyType = filter.GetValue<string>("FThirdPartyType")[0];
                        cardObj.thirdPartyId = filter.GetValue<string>("FThirdPartyId");
                        cardObj.thirdPartyNo = filter.GetValue<string>("FThirdPartyNo");
                        break;
                    }
                // QR code case: the type is fixed at '1' and thirdPartyId starts as the literal
                // text "null". The payload in FThirdPartyNo is then decoded through WechatManager
                // for the store in FOrgId.
                case (int)filterEnum.QRId:
                    {
                        cardObj.thirdPartyType = '1';
                        cardObj.thirdPartyId = "null";
                        string FThirdPartyNo = filter.GetValue<string>("FThirdPartyNo");
                        int FOrgId = filter.GetValue<int>("FOrgId");
                        var deocdeinfo = WechatManager.Instance.DecodeWechatMembershipQRCode(ctx, FThirdPartyNo, FOrgId);
                        if (deocdeinfo != null)
                        {
                            // Decode error code -3 is turned into a CustomerException with
                            // OrgNoneAuthorized, so the caller gets a distinct code instead of a
                            // generic decode failure.
                            if (deocdeinfo.errcode == -3) //2020-08-15 错误提示
                            {
                                throw new CustomerException((int)ErrorCode.OrgNoneAuthorized, "该门店未授权使用电子会员！");
                            }
                            // For customerType 3 the decoded card_id becomes the guest card
                            // number. The method returns at once through the GetWhereStr overload
                            // that also takes the customer type, so the third-party fields are not
                            // used.
                            if (deocdeinfo.customerType == 3)
                            {
                                if (String.IsNullOrEmpty(deocdeinfo.cardInfo.card_id))
                                {
                                    // A type-3 result without a card_id fails, and the message
                                    // joins errcode and errmsg with no separator.
                                    throw new Exception(String.Format("解析二维码失败!：{0}", deocdeinfo.errcode + deocdeinfo.errmsg));
                                }
                                cardObj.guestCardNo = deocdeinfo.cardInfo.card_id;
                                return cardObj.GetWhereStr(alias, deocdeinfo.customerType);
                            }
                            // Any other customer type must supply an openid, which replaces the
                            // "null" placeholder as the third-party id used in the where-clause.
                            if (String.IsNullOrEmpty(deocdeinfo.openid))
                            {
                                throw new Exception(String.Format("解析二维码失败：{0}", deocdeinfo.errcode + deocdeinfo.errmsg));
                            }
                            cardObj.thirdPartyId = deocdeinfo.openid;
                        }
                        else
                        {
                            // A null decode result fails with the raw QR payload in the message,
                            // so the scanned text can be traced.
                            throw new Exception(String.Format("解析二维码出现异常:{0}", FThirdPartyNo));
                        }
                        break;
                    }
            }
            // Reached by every id type except the type-3 QR result above, which returns early.
            return cardObj.GetWhereStr(alias);
        }

        /// <summary>
        /// 判断是否是小程序预约公众账号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="publicId"></param>
        /// <returns></returns>
        public static bool GetIsBookApp(Context ctx, string publicId)
        {
            bool result = false;
            // An empty publicId returns false before the cache is touched, so no table load
            // happens for it.
            if (String.IsNullOrEmpty(publicId))
            {
                return false;
            }
             if(PublicInfoDic.ContainsKey(ctx.DBId))
            {    
                      // A null entry means the table was empty when loaded. The answer is then
                      // false with no new query, until SetPublicInfo puts a list in place.
                      if(PublicInfoDic[ctx.DBId] != null)
                    {
                          if( PublicInfoDic[ctx.DBId].Any(m => m.PublicId == publicId && m.IsBookingApp ==true))
                {
                    result = true;
                }  
                } 
            }else
            {
                  string fsql = @"/*dialect*/select FID, FPUBLICAPPID,FPUBLICAPPNAME,FISBOOKINGAPP from T_CRM_PublicApp";
                    var fc = DBUtils.ExecuteDynamicObject(ctx, fsql);
                    List<PublicInfo> pl = new List<PublicInfo>();
                          if (fc.Count < 1)
                {
                 
                       // Storing null marks the database as loaded but empty, so later calls skip
                       // the query.
                       PublicInfoDic.Add(ctx.DBId,null);

                }else
                {
                        foreach (var item in fc)
                        {
                            PublicInfo pn = new PublicInfo();
                            pn.FID = Convert.ToInt32(item["FID"]);
                            pn.PublicId = item["FPUBLICAPPID"].ToString();
                            pn.PublicName = item["FPUBLICAPPNAME"].ToString();
                            // Only the exact text "1" counts as a booking app; any other stored
                            // value is false.
                            pn.IsBookingApp = item["FISBOOKINGAPP"].ToString() == "1";
                            pl.Add(pn);
                        }


                        if (pl.Any(m => m.PublicId == publicId && m.IsBookingApp == true))
                        {
                            result = true;
                        }
                        // The list is cached after the answer is computed, so this first call and
                        // later calls use the same rows.
                        PublicInfoDic.Add(ctx.DBId, pl);
                    
                }
                
             
            }
            return result;

        }

        /// <summary>
        /// 更新WXPublicAppInfo 的模型管理影响
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="pi"></param>
        public static void SetPublicInfo(Context ctx,  PublicInfo pi)
        {
           

            if(PublicInfoDic.ContainsKey(ctx.DBId))
            {
                if (PublicInfoDic[ctx.DBId] != null )
                { 
                 
                     // Exists confirms the FID first, so each of the three Find calls below
                     // returns the same cached object.
                     if(PublicInfoDic[ctx.DBId].Exists(m=>m.FID == pi.FID))
                    {
                        PublicInfoDic[ctx.DBId].Find(m => m.FID == pi.FID).PublicId = pi.PublicId;
                        PublicInfoDic[ctx.DBId].Find(m=>m.FID ==pi.FID).PublicName = pi.PublicName;
                        PublicInfoDic[ctx.DBId].Find(m => m.FID == pi.FID).IsBookingApp = pi.IsBookingApp;
                          
                    }else
                    { 
                       PublicInfoDic[ctx.DBId].Add(pi);
                    }
                }else
                {
                    // Replaces the loaded-but-empty null marker with a list holding just this row.
                    List<PublicInfo> pl = new List<PublicInfo>();
                    pl.Add(pi);
                    PublicInfoDic[ctx.DBId] = pl;
                }
                
              
            } else
            {
                   List<PublicInfo> pl = new List<PublicInfo>();
                    pl.Add(pi);
                     PublicInfoDic.Add(ctx.DBId, pl);
            }

        }
  



        /// <summary>
        /// 获取会员卡信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="whereStr"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetCardInfo(Context ctx,string whereStr, long orgId, DateTime date = default(DateTime))
        {
            // The default DateTime means "today". The date only decides which day's journal rows
            // are summed into FAccumulateivDayconsume.
            if(date == default(DateTime))
            {
                date = DateTime.Now;
            }
            // {0} is the user's LCID for the localized names, and whereStr fills {1}; the org and
            // date are bound as parameters. Start time, end time and birthday come back converted
            // to DECIMAL, not as dates. Member columns join only audited, unforbidden guests with
            // FIsMember '1', matched through the card guest's FMasterID, so a card without such a
            // member gets null member fields. Card status columns are returned but not filtered,
            // which leaves that check to VerifyCardStatus.
            string sql = string.Format(@"/*dialect*/SELECT a.FDOCUMENTSTATUS, a.FFORBIDSTATUS, a.FRPTLOSTSTATUS,a.FFREEZESTATUS , a.FUSEORGID,a.FID as FGuestCardId,a.FNUMBER as FCardNo,al.FNAME as FCardSeriNo,a.FPassword,CONVERT(DECIMAL(23,10), a.FStartTime) as FStartTime,CONVERT(DECIMAL(23,10), a.FEndTime) as FEndTime
	,a.FAccumulativePrepay,FAccumulativePrincipalAmount,DC.FAccumulateivDayconsume,a.FAccumulativeConsume,a.FAccumulativePresent,a.FCurrentBalance,a.FPrincipalBalance,a.FPresentBalance,a.FPLEDGEAMOUNT
	,GCL.FGuestCardType,GCL.FGuestCardTypeName
    ,a.FOneBillAmount,a.FDayAmount,a.FLimitTotalAmount,a.FCreditAmount
	,a.FUsableTotalScore,a.FAccumulativeTotalScore,a.FTotalScore,a.FPledgeAmount
	,G.FGuestID,G.FGuestNo,G.FGuestName,GL.FGuestLevel,GL.FGuestLevelName
	, dbo.cloudde(substring(G.FMobile, 10, 11)) FMobile
    ,CONVERT(DECIMAL(23,10), G.FBirthday) as FBirthday
    ,CL.FLimitAmount,a.FThirdPartyId, a.FThirdPartyType
    , a.FFreezereal        --冻结本金
    , a.FFreezepresent     --冻结赠金
    , a.FFreezeamt         --冻结金额
FROM T_CRM_GuestCard a LEFT OUTER JOIN T_CRM_GuestCard_L al ON (a.FID= al.FID AND al.FLocaleID={0})
LEFT JOIN (SELECT FENTRYID FGuestCardType,FDATAVALUE FGuestCardTypeName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='a5e912a75ed143d39d8eb68cb4008208')) GCL ON a.FCARDTYPEID=GCL.FGuestCardType
LEFT JOIN T_CRM_LIMITSET cl ON a.FCARDTYPEID=cl.FCardTypeId AND cl.FDocumentStatus='C' AND cl.FForbidStatus='A' AND cl.FUseOrgID=@FOrgId
LEFT JOIN (SELECT A.FID FGuestID,FNumber FGuestNo,FMASTERID,FName FGuestName,FLEVELID FGuestLevel,FBirthday,FMobile  FROM T_CRM_GUEST A LEFT JOIN T_CRM_GUEST_L AL ON A.FID=AL.FID AND AL.FLocaleID=2052 WHERE FDocumentStatus='C' AND FForbidStatus='A' AND FIsMember='1' --AND FUseOrgID=@FOrgId
) G ON G.FMASTERID = (SELECT TOP 1 FMasterID FROM T_CRM_GUEST WHERE FID=A.FGuestID)
LEFT JOIN (SELECT FENTRYID FGuestLevel,FDATAVALUE FGuestLevelName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='9d69a3b847634a2dbeec2bea1e8edd88')) GL ON G.FGuestLevel=GL.FGuestLevel
LEFT JOIN (SELECT FGUESTCARDID,sum(FPRESENTCONSUMEAMOUNT+FRELCONSUMEAMOUNT) FAccumulateivDayconsume FROM T_CRM_CARDJOURNALACCOUNT WHERE FDOCUMENTSTATUS='c' AND DateDiff(DAY,FDATE,@FDate) =0 GROUP BY FGUESTCARDID) DC ON a.FID=DC.FGUESTCARDID 
WHERE  --a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS = 'A' And a.FRptLostStatus='A'  AND
(a.FUSEORGID=@FOrgId OR EXISTS (SELECT 1 FROM T_CRM_GuestCard_Issue ai WHERE ai.FID=a.FID AND FIssueOrgID=@FOrgId))
and {1}
", ctx.UserLocale.LCID, whereStr);

            // @FOrgId is used both for the limit join and for the use-or-issue filter, and @FDate
            // is compared with DateDiff by whole days.
            List<SqlParam> paramLst = new List<SqlParam>() {
                 new SqlParam("@FOrgId", KDDbType.Int64, orgId),
                 new SqlParam("@FDate", KDDbType.DateTime, date)
             };
            var dob = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, paramLst.ToArray());

            // The mobile text produced by dbo.cloudde in SQL is passed through
            // CRMPhoneEncrypt.Decrypt here before the rows are returned. A row whose FMobile is
            // null keeps it as returned.
            foreach (var item in dob)
            {
                if (item["FMobile"] != null)
                {
                    item["FMobile"] = CRMPhoneEncrypt.Decrypt(item["FMobile"].ToString());
                }
            }

            return dob;
        }

        /// <summary>
        /// 判断卡状态
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>
        public static bool VerifyCardStatus(DynamicObject cardInfo)
        {
            string ret = string.Empty;

            if (cardInfo["FDOCUMENTSTATUS"].ToString() != CRMConst.DocumentStatus_C)
            {
                ret += "会员卡状态未审核";
            }

            if (cardInfo["FFORBIDSTATUS"].ToString() == CRMConst.ForbidStatus_B)
            {
                ret += "会员卡已被禁用";
            }

            if (cardInfo["FRPTLOSTSTATUS"].ToString() == CRMConst.RptLostStatus_B)
            {
                ret += "会员卡已挂失";
            }
            if (cardInfo["FFREEZESTATUS"].ToString() == CRMConst.FreezeStatus_B)
            {
                ret += "会员卡已冻结";
            }
            if (!String.IsNullOrEmpty(ret))
            {
                throw new Exception(ret);
            }
            return true;
        }

        /// <summary>
        /// 获取折后价格
        /// </summary>
        /// <param name="cd"></param>
        /// <param name="amt"></param>
        /// <returns></returns>
        public static decimal CalculateAmtAfterDisc(CardDiscEntity cd, decimal amt)
        {
            decimal retAmt = amt;

            if (cd != null && cd.HasRate)
            {
                if (cd.FDiscKind == 3 || cd.FDiscKind == 4)
                {
                    retAmt = retAmt * (100 - cd.FDiscRate) * (decimal)0.01;
                    // Rounded to two places only after the multiplication, so 99.99 at rate 12
                    // gives 87.9912, which rounds to 87.99.
                    retAmt = decimal.Round(retAmt, 2);
                }
                else if (cd.FDiscKind == 2 || cd.FDiscKind == 1)
                {
                    decimal toalFoodAmt = 0;
                    // The as-cast yields null when FDiscInfo holds nothing or another type.
                    // GetCardDisc sets it only when the request carried food lines; with null the
                    // loop below throws.
                    List<FoodDiscEntity> foodList = cd.FDiscInfo as List<FoodDiscEntity>;
                    foreach (var item in foodList)
                    {
                        toalFoodAmt += item.FQty * item.FAmt;

                    }
                    // The per-line FAmt values were already replaced by GetCardDisc, so this total
                    // uses those returned amounts. Two lines of 2 × 18.50 and 1 × 30 give 67.00.
                    retAmt = decimal.Round(toalFoodAmt, 2);
                }
            }
            return retAmt;
        }

        /// <summary>
        /// 计算消费后的折扣方案
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guestLevel"></param>
        /// <param name="cardType"></param>
        /// <param name="orgId"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static CardDiscEntity GetCardDisc(Context ctx, string guestLevel, string cardType, int orgId, DateTime shopDay, JToken filter, long guestCardId)
        {
            CardDiscEntity cdRet = new CardDiscEntity();
            cdRet.FOrgId = orgId;
            cdRet.FShopDay = shopDay;
            cdRet.FGuestLevelId = guestLevel;
            cdRet.FGuestCardType = cardType;
            if (string.IsNullOrEmpty(cardType) || string.IsNullOrEmpty(guestLevel))
            {
                return cdRet;
            }

            // The rule table is LEFT JOINed, but the WHERE tests rule columns, so only calendar
            // entries with a matching rule remain. The calendar header must be audited,
            // unforbidden and in the org. The shop day is placed into {1} by string.Format in the
            // current culture and converted in SQL with style 101.
            string sql = @"/*dialect*/select TDPS.FID,TDPSR.FDISCKIND,TDPSR.FDISCSTYLE, ISNULL(TDPSR.FDISCRATE, 0) FDISCRATE 
									from T_CRM_SchemeCalendarEntry TSAE   --方案日历详细
									LEFT JOIN T_CRM_DiscPrefScheme TDPS ON TSAE.FDISCOUNTSCHEME = TDPS.FID --会员折扣优惠方案
										AND TDPS.FUSEORGID={0} AND TDPS.FFORBIDSTATUS = 'A' And  TDPS.FDOCUMENTSTATUS = 'C'  
									LEFT JOIN T_CRM_DiscPrefSchemeRule TDPSR ON TDPS.FID=TDPSR.FID   --会员折扣优惠方案详细
									WHERE TSAE.FISENABLE='1'
									AND TDPSR.FCUSTLEVEL=@FCustLevel AND TDPSR.FCARDKIND=@FCardKind
									AND TSAE.FDATE = CONVERT(datetime, '{1}', 101)  
									--and CONVERT(varchar(10), getdate(), 101) =CONVERT(varchar(10), TSAE.FDATE, 101)
									AND EXISTS (SELECT 1 FROM T_CRM_SCHEMECALENDAR O 
												WHERE O.FDOCUMENTSTATUS='C' AND O.FFORBIDSTATUS='A' AND O.FUSEORGID={0}
														AND O.FID=TSAE.FID )";
            var Disc = DBUtils.ExecuteDynamicObject(ctx, string.Format(sql, orgId, shopDay), null, null, CommandType.Text,
                new SqlParam("@FCustLevel", KDDbType.String, guestLevel),
                new SqlParam("@FCardKind", KDDbType.String, cardType));
            if (Disc.Count > 0)
            {
                DynamicObject data = Disc[0];
                cdRet.FDiscKind = Convert.ToInt16(data["FDISCKIND"]);
                cdRet.FDiscStyle = Convert.ToInt16(data["FDISCSTYLE"]);
                cdRet.FDiscPrefSchemeID = Convert.ToInt32(data["FID"]);
                // The enum cast values decide how FDiscRate and FDiscInfo are filled; any kind
                // outside the four cases leaves HasRate false even though a rule was found.
                switch (cdRet.FDiscKind)
                {
                    case (int)DiscKind.Rate:
                        cdRet.HasRate = true;
                        cdRet.FDiscRate = Convert.ToDecimal(data["FDISCRATE"]);
                        break;
                    case (int)DiscKind.Random:
                        cdRet.HasRate = true;
                        // For random discounts the stored rate is 100 minus the helper's result,
                        // so 88 becomes 12. That rate is then written to the random-discount log
                        // for this card and day.
                        cdRet.FDiscRate = 100 - RandomDiscHelper.Instance.CalculateDiscRate(ctx, Convert.ToInt32(data["FID"]));
                        LogRandomInfo(ctx, orgId, (int)guestCardId, cdRet.FDiscRate, shopDay);
                        break;
                    case (int)DiscKind.DiscByFood:
                    case (int)DiscKind.DiscByBill:
                        cdRet.HasRate = true;
                        List<FoodDiscEntity> retFoodDiscInfo = new List<FoodDiscEntity>();

                        // Food lines come from the request's FoodDetail array. Without that array
                        // no lines are built and FDiscInfo stays unset, although HasRate is
                        // already true.
                        if (filter["FoodDetail"] != null)
                        {
                            filter["FoodDetail"].HandleToken(f =>
                            {
                                var detail = new FoodDiscEntity();
                                detail.FExpFoodId = f.GetValue<int>("FoodId");
                                detail.FNumber = f.GetValue<string>("FNumber");
                                detail.FAmt = f.GetValue<decimal>("FAmt");
                                detail.FQty = f.GetValue<int>("FQty");
                                retFoodDiscInfo.Add(detail);

                            });

                        }
                        if (retFoodDiscInfo.Count > 0)
                        {
                            // If any line lacks a positive FoodId, all lines' FNumber values are
                            // quoted, with inner single quotes doubled, into an IN list. They are
                            // then looked up in POS_FOODDEF for the org.
                            if (retFoodDiscInfo.Where(r => r.FExpFoodId <= 0).Count() > 0)
                            {
                                var tmpNumber = string.Join(",", retFoodDiscInfo.Select(r => string.Format("'{0}'", (r.FNumber ?? string.Empty).Replace("'", "''"))).ToArray());
                                string tmpSql = string.Format(@"/*dialect*/ select FOODID, FNUMBER from POS_FOODDEF where FUSEORGID={0} and FNUMBER in ({1})", orgId, tmpNumber);
                                var tmpFoodInfos = DBUtils.ExecuteDynamicObject(ctx, tmpSql);
                                foreach (var food in tmpFoodInfos)
                                {
                                    // Each returned food sets the id on the first line with that
                                    // number. Later lines that repeat the number keep their
                                    // original id.
                                    FoodDiscEntity fd = retFoodDiscInfo.Where(r => r.FNumber == food["FNUMBER"].ToString()).FirstOrDefault();
                                    fd.FExpFoodId = Convert.ToInt32(food["FOODID"]);
                                }
                            }
                            // Every line is priced on its own by
                            // DiscPrefSchemeService.GetDiscInfo. Its style and rate are stored,
                            // and FAmt is overwritten with the returned famt, which is the value
                            // CalculateAmtAfterDisc later multiplies by FQty.
                            for (int i = 0; i < retFoodDiscInfo.Count; i++)
                            {
                                var fi = retFoodDiscInfo[i];
                                var d = DiscPrefSchemeService.GetDiscInfo(ctx, orgId, shopDay, guestLevel, cardType, 0, 0,  fi.FAmt, fi.FExpFoodId);

                                fi.FDiscStyle = Convert.ToInt32(d["FDiscStyle"]);
                                fi.FDiscRate = Convert.ToDecimal(d["FDiscRate"]);
                                fi.FAmt = Convert.ToDecimal(d["famt"]);

                            }
                            cdRet.FDiscInfo = retFoodDiscInfo;
                        }
                        break;
                };
            }

            return cdRet;
        }

        /// <summary>
        /// 检测是否消费扣减
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fposflowid"></param>
        /// <param name="fdirectionid"></param>
        /// <param name="billtypeid"></param>
        /// <returns></returns>
        public static int CheckJournalAcountRecord(Context ctx, string fposflowid, string fdirectionid, string billtypeid)
        {
            if (String.IsNullOrEmpty(fposflowid) || String.IsNullOrEmpty(fdirectionid) || String.IsNullOrEmpty(billtypeid))
            {
                return 0;
            }
            string sql = @"/*dialect*/ select 1 from T_CRM_CARDJOURNALACCOUNT where FBILLTYPEID=@FBillTypeId and FDIRECTIONID =@FDirectionId and FPOSFLOWID=@FPosFlowId";

            return DBUtils.ExecuteScalar<int>(ctx, sql, 0,
                new SqlParam("@FBillTypeId", KDDbType.String, billtypeid),
                new SqlParam("@FDirectionId", KDDbType.String, fdirectionid),
                new SqlParam("@FPosFlowId", KDDbType.String, fposflowid));
        }

        /// <summary>
        /// Accepts two request shapes. With an FReceiptItems array, each item becomes a ReceiptInfo
        /// that includes FScore. Otherwise one ReceiptInfo is read from the top-level fields
        /// without FScore, and IsOldForConsumePointChange is set true to mark that single-receipt
        /// form.
        /// </summary>
        public static List<ReceiptInfo> GetReceiptInfos(JToken filter, out bool IsOldForConsumePointChange)
        {
            List<ReceiptInfo> receiptInfos = new List<ReceiptInfo>();
            IsOldForConsumePointChange = false;
            if (filter["FReceiptItems"] != null)
            {
                filter["FReceiptItems"].HandleToken(
                    receiptItem =>
                    {
                        ReceiptInfo tmpinfo = new ReceiptInfo();
                        tmpinfo.FReceiptID = receiptItem.GetValue<int>("FReceiptID");
                        tmpinfo.FPayType = receiptItem.GetValue<int>("FPayType");
                        tmpinfo.FAmt = receiptItem.GetValue<decimal>("FAmt");
                        tmpinfo.FScore = receiptItem.GetValue<int>("FScore");
                        receiptInfos.Add(tmpinfo);
                        // This return only ends the handler for the current item; the remaining
                        // items are still read.
                        return;
                    }
                );
            }
            else
            {
                IsOldForConsumePointChange = true;
                ReceiptInfo tmpinfo = new ReceiptInfo();
                tmpinfo.FReceiptID = filter.GetValue<int>("FReceiptID");
                tmpinfo.FPayType = filter.GetValue<int>("FPayType");
                tmpinfo.FAmt = filter.GetValue<decimal>("FAmt");
                receiptInfos.Add(tmpinfo);

            }
            return receiptInfos;
        }


        /// <summary>
        /// 解析会员卡日记录 -- 支持多次收款 2020-06-20
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <param name="filter"></param>
        /// <param name="currenyInfo"></param>
        /// <param name="receiptInfo"></param> 
        /// <returns></returns>
        public static JournalEntry ParseJournalEntry(Context ctx, DynamicObject cardInfo, JToken filter, CurrencyInfo currenyInfo, ReceiptInfo receiptInfo)
        {
            JournalEntry entry = new JournalEntry();
            decimal FScorePoint = 0;
            decimal LastCurrentBalance = Convert.ToDecimal(cardInfo["FCurrentBalance"]);
            decimal LastPresentBalance = Convert.ToDecimal(cardInfo["FPresentBalance"]);
            decimal LastPrincipalBalance = Convert.ToDecimal(cardInfo["FPrincipalBalance"]);
            decimal LastUsableTotalScore = Convert.ToDecimal(cardInfo["FUsableTotalScore"]);
            decimal LastDeduction = 0;
            // The accumulated total seeds both FLastTotalScore and FLastAccumulativeTotalScore,
            // and the two move together below.
            decimal LastTotalScore = Convert.ToDecimal(cardInfo["FAccumulativeTotalScore"]);
            long FOrgId = filter.GetValue<long>("FOrgId");
            DateTime FShopDay = filter.GetValue<DateTime>("FShopDay");



            // One timestamp serves as both FDate and FReceiptTime, so the two fields always match.
            DateTime nowTime = DateTime.Now;
            entry.FLastCurrentBalance = LastCurrentBalance;
            entry.FLastPresentBalance = LastPresentBalance;
            entry.FLastPrincipalBalance = LastPrincipalBalance;
            entry.FLastTotalScore = LastTotalScore;
            entry.FLastAccumulativeTotalScore = LastTotalScore;
            entry.FLastUsableTotalScore = LastUsableTotalScore;
            entry.FBillTypeID = KXF_BILLTYPEID;
            entry.FOpType = "B";
            entry.FPOSFlowId = filter.GetValue<string>("FPOSFlowId");
            entry.FPOSBillId = filter.GetValue<string>("FPOSBillId");
            entry.FPOSBillNo = filter.GetValue<string>("FPOSBillNo");
            entry.FPOSBillAmt = filter.GetValue<decimal>("FPOSBillAmt");
            entry.FDate = nowTime;
            entry.FOrgID = FOrgId;
            entry.FGuestCardID = Convert.ToInt64(cardInfo["FGuestCardId"]);
            entry.FGuestID = Convert.ToInt32(cardInfo["FGuestId"]);
            entry.FCardNumber = (cardInfo["FGuestCardNo"]).ToString();
            entry.FSerialNo = (cardInfo["FSerialNo"]).ToString();

            entry.FSettleCurrID = currenyInfo.SettleCurrID;
            entry.FExchangeTypeID = currenyInfo.ExchangeTypeID;
            entry.FReceiptTime = nowTime;

            entry.FReceiptUserID = (int)ctx.UserId;
            entry.FDirectionID = "1";
            entry.FUserID = (int)ctx.UserId;
            entry.FWorkSpaceID = filter.GetValue<int>("FWorkSpaceID");
            entry.FShopDay = FShopDay;
            entry.FMoreCount = filter.GetValue<string>("FMoreCount");
            entry.FAbstract = string.Empty;
            entry.FUserToken = string.Empty;
            entry.FReceiptID = receiptInfo.FReceiptID;
            entry.FConsumeAmount = receiptInfo.FAmt;
            entry.FReceiptAmount = receiptInfo.FAmt;
            // Base amount for earning points. By default it is the whole receipt amount, and only
            // the card-balance branch can lower it.
            decimal scoreBalance = receiptInfo.FAmt;
            decimal relconsumeamount = 0;
            decimal presentconsumeamount = 0;
            switch (receiptInfo.FPayType)
            {
                // Card-balance payment. The principal and gift parts are precomputed in
                // cardBalanceReceiptInfo. Each part must fit its own balance and their sum must
                // fit the current balance, or the method throws with all five figures. With
                // current 100, principal 60 and gift 40, a deduction of 50 principal and 10 gift
                // leaves 40, 10 and 30.
                case (int)CRMPayType.CardBalance:
                    relconsumeamount = receiptInfo.cardBalanceReceiptInfo.FPrincipalAmt;
                    presentconsumeamount = receiptInfo.cardBalanceReceiptInfo.FPresentAmt;
                    if (LastPrincipalBalance < relconsumeamount || LastPresentBalance < presentconsumeamount || LastCurrentBalance < relconsumeamount + presentconsumeamount)
                    {
                        throw new Exception(String.Format("当前账户余额不足以进行消费扣减，当前余额：{0}，当前本金：{1}，扣减本金：{2}， 当前赠金:{3}，扣减赠金：{4}。", LastCurrentBalance, LastPrincipalBalance, relconsumeamount, LastPresentBalance, presentconsumeamount));

                    }
                    LastCurrentBalance = LastCurrentBalance - relconsumeamount - presentconsumeamount;
                    LastPrincipalBalance = LastPrincipalBalance - relconsumeamount;
                    LastPresentBalance = LastPresentBalance - presentconsumeamount;
                    entry.FConsumeType = receiptInfo.cardBalanceReceiptInfo.FConsumeType;
                    entry.FConsumePercent = receiptInfo.cardBalanceReceiptInfo.FConsumePercent;
                    entry.FPresentConsumeAmount = presentconsumeamount;
                    entry.FRelConsumeAmount = relconsumeamount;
                    entry.IsCardBalanceConsume = true;
                    // When the org's FIsScore parameter is true, points are earned on the
                    // principal part only. A 50 principal plus 10 gift payment then earns points
                    // on 50.
                    if (IsPresentScore(ctx, FOrgId))
                    {
                        scoreBalance = relconsumeamount;
                    }
                    break;
                // Points payment: the receipt's FScore must be positive, or ScorePayButScoreZero
                // is raised. It is subtracted from usable points and recorded as the deduction,
                // while scoreBalance stays at the full receipt amount.
                case (int)CRMPayType.CardCurrency:
                    FScorePoint = receiptInfo.FScore;
                    if (FScorePoint <= 0)
                    {
                        throw new CustomerException((int)ErrorCode.ScorePayButScoreZero);
                    }
                    else
                    {
                        LastUsableTotalScore -= FScorePoint;
                        LastDeduction = FScorePoint;
                    }
                    entry.FDeductionDecimal = LastDeduction;
                    break;
                // Other pay types change no card balance; the entry still records the receipt
                // amount and earns consumption points.
                default:
                    break;

            }

            //消费赠送积分
            decimal FBirthday = 0;
            // The birthday column is parsed as a decimal from its text, and a failed parse leaves
            // 0. The value goes to GetConsumeScore unchanged.
            decimal.TryParse(cardInfo["FBirthday"].ToString(), out FBirthday);
            // Points are computed only when both level and card type columns are present;
            // otherwise FScorePoint is reset to 0. That also clears any point deduction value held
            // in FScorePoint, though LastDeduction keeps it.
            bool canCalConsume = (cardInfo["FLevelId"] != null) && (cardInfo["FCardTypeId"] != null);
            FScorePoint = canCalConsume ? ConsPrefSchemeService.GetConsumeScore(ctx, FOrgId, FShopDay, cardInfo["FLevelId"].ToString(), cardInfo["FCardTypeId"].ToString(), scoreBalance, receiptInfo.FReceiptID, FBirthday) : 0;
            // 计算本次清算的积分变化
            LastUsableTotalScore += FScorePoint;
            LastTotalScore += FScorePoint;

            entry.FPointDecimal = FScorePoint;
            entry.FCurrentBalance = LastCurrentBalance;
            entry.FPresentBalance = LastPresentBalance;
            entry.FPrincipalBalance = LastPrincipalBalance;
            entry.FTotalScore = LastTotalScore;
            entry.FAccumulativeTotalScore = LastTotalScore;
            entry.FUsableTotalScore = LastUsableTotalScore;

            return entry;


        }

        /// <summary>
        /// 获取核销sqlobject
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="posFlowId"></param>
        /// <param name="opDate"></param>
        /// <param name="userID"></param>
        /// <param name="wechatMsg"></param>
        /// <returns></returns>
        public static List<SqlObject> GetWriteoffSqlObj(Context ctx, int orgId, string posFlowId, DateTime opDate, int userID, out WechatTemplateMessage  wechatMsg)
        {
            wechatMsg = new WechatTemplateMessage();
            List<DynamicObject> JournalcardPointsAccount = new List<DynamicObject>();
            List<DynamicObject> JournalBill = new List<DynamicObject>();
            JournalcardPointsAccount = cardJournalService.GetJournalInfoDetail(ctx, posFlowId, orgId).ToList();
            if (JournalcardPointsAccount.Any(obj => obj["FDirectionId"].ToString() == "2"))
            {
                throw new CustomerException((int)ErrorCode.BillAllreadyCancel);
            }
            JournalBill = cardJournalService.GetConsumeJournalInfo(ctx, posFlowId, orgId).ToList();
            // ForEach stops at the first bad card, so the message names only that card number.
            JournalBill.ToList().ForEach(dyObj =>
            {
                if (dyObj["fcardforbidstatus"].ToString() == CRMConst.ForbidStatus_B)
                {
                    throw new Exception(string.Format("{0}{1}", "会员卡已被禁用", dyObj["FCardNumber"]));
                }
                if (dyObj["fcardstatus"].ToString() != CRMConst.DocumentStatus_C)
                {
                    throw new Exception(string.Format("{0}{1}", "会员卡状态未审核", dyObj["FCardNumber"]));
                }
            });

            if (JournalBill.Count > 0 && !String.IsNullOrEmpty(JournalBill[0]["FThirdPartyId"].ToString()))
            {
             // value and score are the negated sums over all detail rows, rounded to two places.
             // curvalue and curscore come from the first consumption row's FLast* fields, which
             // hold the balance recorded before that consumption.
             wechatMsg = new WechatTemplateMessage
                {
                    ntype = 1,
                    incode = JournalBill[0]["FThirdPartyId"].ToString(),
                    itype = 11,
                    value = -decimal.Round(JournalcardPointsAccount.Sum(r => Convert.ToDecimal(r["FConsumeAmount"])), 2),
                    curvalue = decimal.Round(Convert.ToDecimal(JournalBill[0]["FLastCurrentBalance"]), 2),
                    score = -decimal.Round(JournalcardPointsAccount.Sum(r => Convert.ToDecimal(r["FPointDecimal"])), 2),
                    curscore = decimal.Round(Convert.ToDecimal(JournalBill[0]["FLastUsableTotalScore"]), 2),
                    shopid = orgId,
                    shopname =OrganizationHelper.Instance.GetOrgName(ctx, orgId),
                    fposflowid = posFlowId
                };
            }
            return cardJournalService.CardWriteOff(ctx, opDate, userID, JournalcardPointsAccount, JournalBill);

        }
        /// <summary>
        /// 删除菜品
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="posBillId"></param>
        /// <returns></returns>
        public static List<SqlObject> GetCRMPosBillFoodWriteOffSql(Context ctx, int orgId, int posBillId)
        {
            List<SqlObject> SqlObjLst = new List<SqlObject>();
            string sql = @"update CRMPosBillFood  set FIsCancel='1' where FOrgId=@FOrgId  and  FPosBillId=@FPosBillId and  FIsCancel='0'";
            List<SqlParam> paramLst = new List<SqlParam>() {
                             new SqlParam("@FOrgId", DbType.Int32, orgId),
                             new SqlParam("@FPosBillId", DbType.Int32, posBillId)
                         };
            var sqlObj = new SqlObject(sql, paramLst);
            SqlObjLst.Add(sqlObj);
            return SqlObjLst;
        }

        /// <summary>
        /// 获取核销异常sqlobject
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="posFlowId"></param>
        /// <returns></returns>
        public static List<SqlObject> GetChargeWriteOffSqlObj(Context ctx, int orgId, string posFlowId)
        {
            List<DynamicObject> JournalcardPointsAccount = new List<DynamicObject>();
            List<DynamicObject> JournalBill = new List<DynamicObject>();
            JournalcardPointsAccount = cardJournalService.GetJournalInfoDetail(ctx, posFlowId, orgId).ToList();
            if (JournalcardPointsAccount.Any(obj => obj["FDirectionId"].ToString() == "2"))
            {
                throw new CustomerException((int)ErrorCode.BillAllreadyCancel);
            }
            JournalBill = cardJournalService.GetConsumeJournalInfo(ctx, posFlowId, orgId).ToList();
            JournalBill.ToList().ForEach(dyObj =>
            {
                if (dyObj["fcardforbidstatus"].ToString() == CRMConst.ForbidStatus_B)
                {
                    throw new Exception(string.Format("{0}{1}", "会员卡已被禁用", dyObj["FCardNumber"]));
                }
                if (dyObj["fcardstatus"].ToString() != CRMConst.DocumentStatus_C)
                {
                    throw new Exception(string.Format("{0}{1}", "会员卡状态未审核", dyObj["FCardNumber"]));
                }
            });


            return cardJournalService.CardWriteOff(ctx, DateTime.Now, (int)ctx.UserId, JournalcardPointsAccount, JournalBill);

        }


        /// <summary>
        /// Writes one random-discount record. Any database error is logged and swallowed, so the
        /// discount calculation in GetCardDisc goes on. The shop day and rate are formatted into
        /// the SQL text in the current culture.
        /// </summary>
        private static void LogRandomInfo(Context ctx, int forgid, int fguestcardid, decimal frandomrate, DateTime fshopday)
        {
            try
            {
                string sql = string.Format(@"/*dialect*/ insert into T_CRM_GUESTCARDRANDOMLOG(forgid, fshopday, fguestcardid, frandomrate)
									values({0}, '{1}', {2}, {3});", forgid, fshopday, fguestcardid, frandomrate);
                DBUtils.Execute(ctx, sql);
            }
            catch (Exception ex)
            {
                Logger.Error("CY_logError", "records random discount log error.", ex);
            }
        }

        /// <summary>
        /// 验证手机号格式
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public static bool IsValidPhoneFormat(string phone)
        {
            // Delegates the check entirely to CRMCommonHelper.
            return CRMCommonHelper.IsValidPhoneFormat(phone);
        }
        /// <summary>
        /// 本赠金扣减比例
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="forgid"></param>
        /// <param name="posBillAmt"></param>
        /// <param name="cbri"></param>
        /// <returns></returns>
        public static bool CalculateDeductRate(Context ctx, int forgid, decimal posBillAmt, decimal currentPrincipalAmt, decimal currentPresentAmt, out CardBalanceReceiptInfo cbri, out string errMsg,decimal freezeReal = 0M,decimal freezePresent = 0M)
        {
            bool isCorrect = true;
            cbri = new CardBalanceReceiptInfo();
            errMsg = "";
            // freezereal 冻结本金 freezepresent 冻结赠金
            decimal usablePrincipalAmt = currentPrincipalAmt - freezeReal;
            decimal usablePresentAmt= currentPresentAmt - freezePresent;
            // Total check against available money. Principal 80 with 20 frozen plus gift 30 gives
            // 90 available, so a bill of 100 is refused before the settings are read.
            if (posBillAmt > ((currentPrincipalAmt + currentPresentAmt) - freezeReal - freezePresent))
            {
                errMsg = "订单金额大于当前可用余额，无法进行扣减。";
                return false;
            }

            CardBalanceDeduct settings = GetDeductRateSettings(ctx, forgid);
            cbri.FConsumeType = settings.deductType.ToString();
            switch (settings.deductType)
            {
                // Principal first: available principal 60 and a bill of 70 give principal 60 and
                // gift 10. The total check above guarantees the gift remainder fits available
                // gift.
                case CARDBALANCEDEDUCTTYPE.PRINCIPALFIRST:
                    cbri.FPrincipalAmt = usablePrincipalAmt >= posBillAmt ? posBillAmt : usablePrincipalAmt;
                    cbri.FPresentAmt = posBillAmt - cbri.FPrincipalAmt;
                    cbri.FConsumePercent = "PrincipalFirst";
                    break;
                case CARDBALANCEDEDUCTTYPE.PRESENTFIRST:
                    cbri.FPresentAmt = usablePresentAmt >= posBillAmt ? posBillAmt : usablePresentAmt;
                    cbri.FPrincipalAmt = posBillAmt - cbri.FPresentAmt;
                    cbri.FConsumePercent = "PresentFirst";
                    break;
                // Only modes set errMsg and isCorrect false but still assign the whole bill to the
                // one pot. The caller must therefore test the return value before using cbri.
                case CARDBALANCEDEDUCTTYPE.PRINCIPALONLY:
                    if (usablePrincipalAmt < posBillAmt)
                    {
                        errMsg = "当前本金可用余额不足以进行账单扣减!";
                        isCorrect = false;
                    }
                    cbri.FPrincipalAmt = posBillAmt;
                    cbri.FConsumePercent = "PrincipalOnly";
                    break;
                case CARDBALANCEDEDUCTTYPE.PRESENTONLY:
                    if (usablePresentAmt < posBillAmt)
                    {
                        errMsg = "当前赠金可用余额不足以进行账单扣减!";
                        isCorrect = false;
                    }
                    cbri.FPresentAmt = posBillAmt;
                    cbri.FConsumePercent = "PresentOnly";
                    break;
                case CARDBALANCEDEDUCTTYPE.MEANWHILE:
                    // Proportional mode: the principal share is bill × numerator / (numerator +
                    // denominator), rounded to two places, and gift takes the rest. A ratio of 3:1
                    // on 100 gives 75.00 and 25.00. A ratio of 0:0 divides by zero and throws.
                    decimal tmpprincipalAmt = Math.Round(posBillAmt * settings.principalAmtPercent / (settings.principalAmtPercent + settings.presentAmtPercent), 2);
                    decimal tmppresentAmt = posBillAmt - tmpprincipalAmt;
                    if (usablePrincipalAmt >= tmpprincipalAmt && usablePresentAmt >= tmppresentAmt)
                    {
                        cbri.FPrincipalAmt = tmpprincipalAmt;
                        cbri.FPresentAmt = tmppresentAmt;
                        cbri.FConsumePercent = $"{settings.principalAmtPercent}:{settings.presentAmtPercent}";
                    }
                    else if (usablePrincipalAmt >= tmpprincipalAmt && usablePresentAmt < tmppresentAmt)
                    {
                        cbri.FPresentAmt = usablePresentAmt;
                        cbri.FPrincipalAmt = posBillAmt - cbri.FPresentAmt;
                        cbri.FConsumePercent = $"{settings.principalAmtPercent}:{settings.presentAmtPercent}-{"可用赠金不足，本金补齐"}";
                    }
                    else if (usablePrincipalAmt < tmpprincipalAmt && usablePresentAmt >= tmppresentAmt)
                    {
                        cbri.FPrincipalAmt = usablePrincipalAmt;
                        cbri.FPresentAmt = posBillAmt - cbri.FPrincipalAmt;
                        cbri.FConsumePercent = $"{settings.principalAmtPercent}:{settings.presentAmtPercent}-{"可用本金不足，赠金补齐"}";
                    }
                    else
                    {
                        throw new Exception("Cloud按比例扣减本赠金时出现错误！");
                    }
                    break;
            }
            // Compared with raw balances rather than available amounts, so this only throws when a
            // part exceeds the balance itself. It is skipped when an only-mode check already
            // failed.
            if (isCorrect)
            {
                if (cbri.FPrincipalAmt > currentPrincipalAmt || cbri.FPresentAmt > currentPresentAmt)
                {
                    throw new Exception("Cloud计算会员卡余额扣减比例出现错误！");
                }
            }
            return isCorrect;
        }

        /// <summary>
        /// 获取充值余额扣减比例
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="forgid"></param>
        /// <returns></returns>
        public static CardBalanceDeduct GetDeductRateSettings(Context ctx, int forgid)
        {
            CardBalanceDeduct cardBalanceDeduct = default(CardBalanceDeduct);
            cardBalanceDeduct.deductType = CARDBALANCEDEDUCTTYPE.PRINCIPALFIRST;
            if (forgid <= 0)
            {
                return cardBalanceDeduct;
            }
            string sqlSettings = string.Format(@"/*dialect*/select FPARAMETERS from T_BAS_SYSPARAMETER where FPARAMETEROBJID='DE_CRM_YXZXSystemParameter' and FORGID={0};", forgid);
            string settingsXML = DBUtils.ExecuteScalar<string>(ctx, sqlSettings, string.Empty);
            if (!string.IsNullOrEmpty(settingsXML))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(settingsXML);
                    // When the XML begins with a declaration, FirstChild is that declaration,
                    // which has no child nodes, so the defaults are kept.
                    XmlNode node = doc.FirstChild;
                    if (node.HasChildNodes)
                    {
                        for (int i = 0; i < node.ChildNodes.Count; i++)
                        {
                            string nodeName = node.ChildNodes[i].Name;
                            if ("FRadioGroup" == nodeName)
                            {
                                string strTmp = node.ChildNodes[i].InnerText;
                                switch (strTmp)
                                {
                                    case "PrincipalFirst":
                                        cardBalanceDeduct.deductType = CARDBALANCEDEDUCTTYPE.PRINCIPALFIRST;
                                        break;
                                    case "PresentFirst":
                                        cardBalanceDeduct.deductType = CARDBALANCEDEDUCTTYPE.PRESENTFIRST;
                                        break;
                                    case "PrincipalOnly":
                                        cardBalanceDeduct.deductType = CARDBALANCEDEDUCTTYPE.PRINCIPALONLY;
                                        break;
                                    case "PresentOnly":
                                        cardBalanceDeduct.deductType = CARDBALANCEDEDUCTTYPE.PRESENTONLY;
                                        break;
                                    case "Meanwhile":
                                        cardBalanceDeduct.deductType = CARDBALANCEDEDUCTTYPE.MEANWHILE;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if ("FNumerator" == nodeName)
                            {
                                // Convert.ToInt32 throws on non-numeric text. The catch below then
                                // resets the mode to PrincipalFirst with ratio 1:0.
                                cardBalanceDeduct.principalAmtPercent = Convert.ToInt32(node.ChildNodes[i].InnerText);
                            }
                            else if ("FDenominator" == nodeName)
                            {
                                cardBalanceDeduct.presentAmtPercent = Convert.ToInt32(node.ChildNodes[i].InnerText);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    cardBalanceDeduct.deductType = CARDBALANCEDEDUCTTYPE.PRINCIPALFIRST;
                    cardBalanceDeduct.principalAmtPercent = 1;
                    cardBalanceDeduct.presentAmtPercent = 0;
                    Logger.Error("CY_CardCommon", "CalculateDeductRate", ex);
                }
            }
            return cardBalanceDeduct;
        }

        /// <summary>
        /// 获取充值赠送积分
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="forgid"></param>
        /// <returns></returns>
        public static bool IsPresentScore(Context ctx, long forgid)
        {
            bool isScorePresent = false;
            string sqlSettings = string.Format(@"/*dialect*/select FPARAMETERS from T_BAS_SYSPARAMETER where FPARAMETEROBJID='DE_CRM_YXZXSystemParameter' and FORGID={0};", forgid);
            string settingsXML = DBUtils.ExecuteScalar<string>(ctx, sqlSettings, string.Empty);
            if (!string.IsNullOrEmpty(settingsXML))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(settingsXML);
                    XmlNode node = doc.FirstChild;
                    if (node.HasChildNodes)
                    {
                        for (int i = 0; i < node.ChildNodes.Count; i++)
                        {
                            string nodeName = node.ChildNodes[i].Name;
                            if ("FIsScore" == nodeName)
                            {
                                isScorePresent = Convert.ToBoolean(node.ChildNodes[i].InnerText);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("CY_CRM_Parameter", "YXZXSystemParameter", ex);
                }
            }
            return isScorePresent;
        }

        /// <summary>
        /// 解析请求参数
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static Dictionary<string, object> PraseRequestField(string json)
        {
            Dictionary<string, object> retDic = new Dictionary<string, object>();
            JArray arr = JArray.Parse(json);
            foreach (JObject o in arr)
            {
                foreach (JProperty jp in o.Properties())
                {
                    retDic.Add(jp.Name, jp.Value);
                    Logger.Info("CY_TEST", string.Format("{0}:{1}", jp.Name, jp.Value));
                }
            }
            return retDic;
        }

        /// <summary>
        /// 性别转换
        /// </summary>
        /// <param name="gender"></param>
        /// <returns></returns>
        public static string GetGenderId(GuestGender gender)
        {
            // Returns one of two fixed entry ids. Every value other than MALE, including unknown
            // ones, maps to the second id.
            return gender == GuestGender.MALE ? "eb28b65afd62405299f061c9173a81de" : "b589b771e6004d2282fddb03accc7b43";
        }

        /// <summary>
        /// 获取批量生成规则
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static DynamicObject GetWxRule(Context ctx)
        {
            // Returns the first audited batch-creation rule for a fixed card type id created by
            // org 1, or null when there is none. With several matches, "top 1" without ORDER BY
            // leaves the choice to the database.
            string tmpsql = string.Format(@"/*dialect*/select top 1 * from T_CRM_BATCHCREATERULE where FCREATEORGID=1 and FCARDTYPEID='{0}' and FDOCUMENTSTATUS='C' ", "577e7f58-0c9e-41ae-a3af-1849abd92be6");
            return DBUtils.ExecuteDynamicObject(ctx, tmpsql).FirstOrDefault();


        }
        /// <summary>
        /// 校验辅助资料值，为空时取系统默认值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string CheckOrGetDefaultValue(Context ctx, string typeid, AssistDateType type)
        {

            var ad = AssistantDataHelper.GetAssistDataEntity(ctx, type);
            var retinfo = String.IsNullOrEmpty(typeid) ? ad.Where(r => r.IsSysDefaulted == true).FirstOrDefault() : ad.Where(r => r.EntryId == typeid).FirstOrDefault();
            if (retinfo == null )
            {
                return string.Empty;
            }
           
            return retinfo.EntryId;


        }



        /// <summary>
        /// 验证是否已开票单号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static bool CheckInvoiceNoteExist(Context ctx, int orgId, string noteId)
        {
            // An IN list holding one parameter acts as equality, so the result is true when any
            // invoice of the org has exactly this note.
            string sql = string.Format(@"/*dialect*/select 1 from T_CRM_MAKEINVOICE where FOrgid={0} and FNOTE in (@FNote);", orgId);
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, new SqlParam("@FNote", KDDbType.String, noteId))>0;
        }

        /// <summary>
        /// 获取开票sqlobject
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="card"></param>
        /// <param name="UpdateCard"></param>
        /// <returns></returns>
        public static List<SqlObject> GetInvoiceSqlObj(Context ctx, Dictionary<string, object> card, bool UpdateCard = true)
        {
            List<SqlObject> ListSqlObj = new List<SqlObject>();
            if (UpdateCard)
            {
                // Adds to invoiced and subtracts from uninvoiced by the same amount. Invoiced 0
                // and uninvoiced 300 with an invoice of 120 become 120 and 180.
                string strsql = @"update T_CRM_GUESTCARD set FInvoicedAmount=FInvoicedAmount+@FInvoiceAmt,FUnInvoicedAmount=FUnInvoicedAmount-@FInvoiceAmt where FID=@FGuestCardId;";
                ListSqlObj.Add(new SqlObject(strsql, new List<SqlParam>() { new SqlParam("@FInvoiceAmt", KDDbType.Decimal, card["FINVOICEAMT"]), new SqlParam("@FGuestCardId", KDDbType.Int64, card["FGUESTCARDID"]) }));
            }


            // The header is inserted already audited ('C'), with the current user in every user
            // column and the database clock in every date column.
            string strsqlMaster = @"INSERT INTO  T_CRM_MAKEINVOICE 
           ( FID 
           , FBILLTYPEID 
           , FBILLNO 
           , FINVOICENO 
           , FDOCUMENTSTATUS 
           , FMAKEUSERID 
           , FGUESTID 
           , FUSERID 
           , FNOTE 
           , FMAKEDATE 
           , FCREATORID 
           , FCREATEDATE 
           , FMODIFIERID 
           , FMODIFYDATE 
           , FAPPROVERID 
           , FAPPROVEDATE 
           , FORGID )
     VALUES
		  ( @FID 
           , '722bc70e34a546779dc70b485ab9c8be' 
           , @FBILLNO 
           , @FINVOICENO 
           , 'C' 
           , @FUSERID 
           , @FGUESTID 
           , @FUSERID 
           , @FNOTE
           , getDate() 
           , @FUSERID 
           , getDate() 
           , @FUSERID 
           , getDate() 
           , @FUSERID 
           , getDate() 
           , @FORGID 
		 );
		 ";
            ListSqlObj.Add(new SqlObject(strsqlMaster, new List<SqlParam>()
            { new SqlParam("@FID", KDDbType.Int64, card["FID"])
            , new SqlParam("@FBILLNO", KDDbType.String, card["FBILLNO"])
            , new SqlParam("@FINVOICENO", KDDbType.String, card["FINVOICENO"])
            , new SqlParam("@FGUESTID", KDDbType.Int64, card["FGUESTID"])
            , new SqlParam("@FUSERID", KDDbType.Int64, ctx.UserId)
            , new SqlParam("@FNOTE", KDDbType.String, card["FNOTE"])
            , new SqlParam("@FORGID", KDDbType.Int64, card["FORGID"])

            }));
            string strsqlEntry = @"
				INSERT INTO T_CRM_MAKEINVOICEENTRY
					   ( FID 
					   , FENTRYID 
					   , FGUESTCARDID 
					   , FMAKEAMOUNT )
				 VALUES
						( @FID 
						, @FENTRYID
						, @FGUESTCARDID 
						, @FMAKEAMOUNT );
				";
            // Header and entry share FID, and the entry amount is the same FINVOICEAMT used in the
            // card update, so the three statements stay consistent.
            ListSqlObj.Add(new SqlObject(strsqlEntry, new List<SqlParam>() {
                new SqlParam("@FID", KDDbType.Int64, card["FID"])
                , new SqlParam("@FENTRYID", KDDbType.Int64, card["FENTRYID"])
                , new SqlParam("@FGUESTCARDID", KDDbType.Int64, card["FGUESTCARDID"])
                , new SqlParam("@FMAKEAMOUNT", KDDbType.Decimal, card["FINVOICEAMT"]) }));

            return ListSqlObj;
        }

        /// <summary>
        /// Returns the first audited invoice matching whereStr as an anonymous object with its
        /// entry rows under Invoices, or null when none match. whereStr is formatted into the SQL
        /// and may refer to aliases m and g.
        /// </summary>
        public static object GetInvoiceInfos(Context ctx, string whereStr)
        {
            string strSql = @"/*dialect*/select m.FId, m.FBillTypeId, m.FBillNo, m.FInvoiceNo, m.FGuestId, g.FNUMBER FGuestNo, m.FNote FNoteId,m.FOrgId
							, '' FInvoices
							from T_CRM_MAKEINVOICE m 
							left join T_CRM_GUEST g on g.FID = m.FGUESTID
							where m.FDOCUMENTSTATUS='C' and {0}";
            var master = DBUtils.ExecuteDynamicObject(ctx, string.Format(strSql, whereStr));
            if (master.Count <= 0)
            {
                return null;
            }
            DynamicObject data = master[0];
            var dentrystr = @"/*dialect*/select me.FGuestCardId, gc.FNumber FGuestCardNo, me.FMAKEAMOUNT FInvoiceAmt
								from T_CRM_MAKEINVOICEENTRY me
								left join T_CRM_GUESTCARD gc on gc.FID = me.FGUESTCARDID
								 where me.FID={0};";
            // Entries are read by the header's FId, each joined to its card number; a missing card
            // leaves FGuestCardNo null.
            var detail = DBUtils.ExecuteDynamicObject(ctx, string.Format(dentrystr, data["FId"]));

            var cardinvs = new { FId = data["FId"], FBillTypeId = data["FBillTypeId"], FBillNo = data["FBillNo"], FOrgId = data["FOrgId"], FInvoiceNo = data["FInvoiceNo"], FNoteId = data["FNoteId"], FGuestId = data["FGuestId"], FGuestNo = data["FGuestNo"], Invoices = detail };
            return cardinvs;
        }
        public static decimal GetInvoiceAmtWithJournal(Context ctx, long orgId, string posflowid, long guestCardId)
        {
            // Returns the invoiced amount for the card in an invoice whose note is the POS flow
            // id, or 0 when none exists. The filter on te turns the LEFT JOIN into a match that
            // requires an entry row.
            string sql = string.Format(@"/*dialect*/
						select FMAKEAMOUNT from T_CRM_MAKEINVOICE t 
						left join T_CRM_MAKEINVOICEENTRY te on te.FID = t.FID
						where t.FNOTE=@FNote and te.FGUESTCARDID={0} and t.FORGID={1};
						", guestCardId, orgId);
            return DBUtils.ExecuteScalar<decimal>(ctx, sql, (decimal)0, new SqlParam("@FNote", KDDbType.String, posflowid));
        }

        public static int GetDefCRMReceiptId(Context ctx)
        {
            // Id of the default, audited, unforbidden settle type in category '251', or 0 when
            // there is none.
            string sql = @"/*dialect*/ select top 1 ISNULL(FID,0) from T_BD_SETTLETYPE where FISDEFPAYMODE='1'  AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FSETTLECATEGORY='251' ;";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0);
        }
        public static int GetDefCRMRechargeTicketReceiptId(Context ctx)
        {
            // Same lookup as GetDefCRMReceiptId but for settle category '201'.
            string sql = @"/*dialect*/ select top 1 ISNULL(FID,0) from T_BD_SETTLETYPE where FISDEFPAYMODE='1'  AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FSETTLECATEGORY='201';";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0);
        }
        /// <summary>
        /// 获取冻结参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="forgId"></param>
        /// <returns></returns>
        public static CardStoreFreezePara GetFreezeSettings(Context ctx, long forgId = 1)
        {
            CardStoreFreezePara freezePara = default(CardStoreFreezePara);
            freezePara.FIsFreeze = false;
            string sql = string.Format(@"/*dialect*/select FIsFreeze,FStoreFreezeNum,FStoreFreezeRate from T_CRM_FreezeSet");
            DynamicObjectCollection dynamicObjects = DBUtils.ExecuteDynamicObject(ctx,sql);
            if(dynamicObjects.Count == 0)
            {
                freezePara.FIsFreeze = false;
                return freezePara; 
            }
            else
            {
                freezePara.FIsFreeze = Convert.ToInt16(dynamicObjects[0]["FIsFreeze"])==1;
                freezePara.StoreFreezeRate = Convert.ToDecimal(dynamicObjects[0]["FStoreFreezeRate"]);
                freezePara.StoreFreezeNum = Convert.ToInt16(dynamicObjects[0]["FStoreFreezeNum"]);
            }
            return freezePara;
        }
        /// <summary>
        /// 是否冻结一站购
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guestCardId"></param>
        /// <param name="freezeNum"></param>
        /// <returns></returns>
        public static bool IsFreeezeStation(Context ctx,long guestCardId,int freezeNum)
        {
            // Counts the card's journal rows with op type 'A' and direction 1, minus those with op
            // type 'E' and direction 2, then subtracts freezeNum. With 3 and 1 rows the count is
            // 2, so freezeNum 3 gives −1 and returns true.
            string sql = string.Format(@"/*dialect*/select ( (select  count(*) from T_CRM_CARDJOURNALACCOUNT where FGUESTCARDID={0} and FOPTYPE='A' and FDIRECTIONID=1)-(select count(*) from T_CRM_CARDJOURNALACCOUNT where FGUESTCARDID={0} and FOPTYPE='E' and FDIRECTIONID=2)) as num ",guestCardId);
            var xor = DBUtils.ExecuteScalar<int>(ctx,sql, 0)- freezeNum;
            return xor < 0;
        }
        /// <summary>
        /// 写冻结单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="storeFreezeEntity"></param>
        /// <returns></returns>
        public static DynamicObject[] AddFreezeBill(Context ctx,StoreFreezeEntity storeFreezeEntity)
        {
            var serviceHelper = new CommonService();
            var userId = ctx.UserId;
            var orgId = ctx.CurrentOrganizationInfo.ID;
            var nowSysDate = Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(ctx).ToShortDateString());
            var dynamicObjectList = new List<DynamicObject>();
            FormMetadata formMetadata = MetaDataServiceHelper.Load(ctx, "JALMEREN_CRM_FreezeFunds") as FormMetadata;
            BusinessInfo businessInfo = (BusinessInfo)formMetadata.BusinessInfo;
            var serviceherBillNo = serviceHelper.GetBillNo(ctx, "JALMEREN_CRM_FreezeFunds", 1);
            var newDynamicObject = new DynamicObject(businessInfo.GetDynamicObjectType());
            newDynamicObject["FFormId"] = "JALMEREN_CRM_FreezeFunds".ToString();
            newDynamicObject["StoreBillFid"] = storeFreezeEntity.FSTOREBILLID;
            newDynamicObject["BillNo"] = serviceherBillNo[0].BillNo;
            newDynamicObject["GuestCardId_Id"] = storeFreezeEntity.FGUESTCARDID;
            newDynamicObject["FreezeReal"] = storeFreezeEntity.FFREEZEREAL;
            newDynamicObject["FreezePresent"] = storeFreezeEntity.FFREEZEPRESENT;
            newDynamicObject["FreezeState"] = storeFreezeEntity.FFREEZESTATE;
            newDynamicObject["FreezeDatetime"] = storeFreezeEntity.FFREEZEDATETIME;
            newDynamicObject["StoreBillNo"] = storeFreezeEntity.FSTOREBILLNO;
            newDynamicObject["UnFreezeCondition"] = storeFreezeEntity.FUNFREEZECONDITION;
            dynamicObjectList.Add(newDynamicObject);
            return BusinessDataServiceHelper.Save(ctx, dynamicObjectList.ToArray());

        }

        /// <summary>
        /// Requests exactly one bill number per entity up front and pairs them by position. All
        /// bills are saved in a single Save call, and an empty list requests no numbers and saves
        /// an empty array.
        /// </summary>
        public static DynamicObject[] AddFreezeBillBatch(Context ctx, List<StoreFreezeEntity> storeFreezeEntityList)
        {
            var serviceHelper = new CommonService();
            var userId = ctx.UserId;
            var orgId = ctx.CurrentOrganizationInfo.ID;
            var nowSysDate = Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(ctx).ToShortDateString());
            var dynamicObjectList = new List<DynamicObject>();

            FormMetadata formMetadata = MetaDataServiceHelper.Load(ctx, "JALMEREN_CRM_FreezeFunds") as FormMetadata;
            BusinessInfo businessInfo = (BusinessInfo)formMetadata.BusinessInfo;

            int numf = storeFreezeEntityList.Count;
            var serviceherBillNo = serviceHelper.GetBillNo(ctx, "JALMEREN_CRM_FreezeFunds", numf);

            DynamicObject newDynamicObject;
            var index = 0;
            foreach (StoreFreezeEntity storeFreezeEntity in storeFreezeEntityList)
            {
                newDynamicObject = new DynamicObject(businessInfo.GetDynamicObjectType());
                newDynamicObject["FFormId"] = "JALMEREN_CRM_FreezeFunds".ToString();
                newDynamicObject["StoreBillFid"] = storeFreezeEntity.FSTOREBILLID;
                newDynamicObject["BillNo"] = serviceherBillNo[index].BillNo;
                newDynamicObject["GuestCardId_Id"] = storeFreezeEntity.FGUESTCARDID;
                newDynamicObject["FreezeReal"] = storeFreezeEntity.FFREEZEREAL;
                newDynamicObject["FreezePresent"] = storeFreezeEntity.FFREEZEPRESENT;
                newDynamicObject["FreezeState"] = storeFreezeEntity.FFREEZESTATE;
                newDynamicObject["FreezeDatetime"] = storeFreezeEntity.FFREEZEDATETIME;
                newDynamicObject["UnFreezeDatetime"] = storeFreezeEntity.FUNFREEZEDATETIME;
                newDynamicObject["StoreBillNo"] = storeFreezeEntity.FSTOREBILLNO;
                newDynamicObject["UnFreezeCondition"] = storeFreezeEntity.FUNFREEZECONDITION;
                // index must advance once per entity so each bill gets its own number from the
                // pre-fetched list.
                index = index + 1;
                dynamicObjectList.Add(newDynamicObject);

            }


            return BusinessDataServiceHelper.Save(ctx, dynamicObjectList.ToArray());

        }

        /// <summary>
        /// 全款支付核销冻结的金额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="cardId"></param>
        /// <param name="storeBillId"></param>
        public static void WriteOffFreeze(Context ctx, long cardId, long storeBillId)
        {
            string sql = string.Format(@"/*dialect*/if EXISTS(select 1 from T_CRM_CARDFREEZEFUNDS where FGUESTCARDID={0} and FFREEZESTATE='1' and  FSTOREBILLFID={1})
begin
 declare  @freezeReal decimal(23,10);
 declare  @freezePresent decimal(23,10);
 select @freezeReal=FFREEZEREAL,@freezePresent=FFREEZEPRESENT from T_CRM_CARDFREEZEFUNDS where FGUESTCARDID={0} and FFREEZESTATE='1' and  FSTOREBILLFID={1};
 update T_CRM_CARDFREEZEFUNDS set FFREEZESTATE='3',FUNFREEZEDATETIME='{2}' where FGUESTCARDID={0} and FFREEZESTATE='1' and  FSTOREBILLFID={1};
 update T_CRM_GUESTCARD set  FFREEZEREAL= case when (FFREEZEREAL-@freezeReal)>0 then (FFREEZEREAL-@freezeReal) else 0 end ,
                          FFREEZEPRESENT= case when (FFREEZEPRESENT-@freezePresent)>0 then (FFREEZEPRESENT-@freezePresent) else 0 end where FID={0}
end
", cardId, storeBillId,DateTime.Now);
            DBUtils.Execute(ctx,sql);
        }
        /// <summary>
        /// Releases every active freeze with unfreeze condition '1' for the card. Their amounts are
        /// summed, subtracted from the card's frozen totals without clamping, and the rows are
        /// marked state '2'. When the released total is positive, the batch returns one row with
        /// that total, the card's third-party id and FAvaliAmt. A WeChat message with both amounts
        /// rounded is then queued if the third-party id is non-empty.
        /// </summary>
        public static void ConsumeOffFreeze(Context ctx,long cardId)
        {

            // The outer check accepts any active freeze, while the release only covers condition
            // '1'. When none qualify, both sums are 0, the updates change nothing and no row comes
            // back.
            string sql = string.Format(@"/*dialect*/if EXISTS(select 1 from T_CRM_CARDFREEZEFUNDS where FGUESTCARDID={0} and FFREEZESTATE='1' )
begin
 declare  @freezeReal decimal(23,10);
 declare  @freezePresent decimal(23,10);
 select   @freezeReal=isnull(sum(t.FFREEZEREAL),0) , @freezePresent=isnull(sum(t.FFREEZEPRESENT),0)  from T_CRM_CARDFREEZEFUNDS t where t.FUNFREEZECONDITION='1' and t.FFREEZESTATE='1'  and t.FGUESTCARDID={0};
 update T_CRM_GUESTCARD set FFREEZEREAL=FFREEZEREAL-@freezeReal,FFREEZEPRESENT=FFREEZEPRESENT-@freezePresent where FID={0};
 update T_CRM_CARDFREEZEFUNDS set FFREEZESTATE='2',FUNFREEZEDATETIME='{1}' where FGUESTCARDID={0} and FFREEZESTATE='1' and FUNFREEZECONDITION='1';
 if(@freezeReal+@freezePresent>0)
 begin
   select (@freezeReal+@freezePresent) as FreezeAmt ,FTHIRDPARTYID,FAvaliAmt from t_crm_guestcard where FID={0} 
  end 
end ",cardId,DateTime.Now);
            var obj = DBUtils.ExecuteDynamicObject(ctx, sql);
            if(obj.Count > 0)
            {
                decimal FreezeAmt = Convert.ToDecimal(obj[0]["FreezeAmt"]);
                decimal nowCardBanlance = Convert.ToDecimal(obj[0]["FAvaliAmt"]);
                string fthirdpartyId = (obj[0]["FTHIRDPARTYID"]).ToString();
                WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                if (FreezeAmt > 0 && !String.IsNullOrEmpty(fthirdpartyId))
                {
                    wechatMsg.ntype = 1;
                    wechatMsg.incode = fthirdpartyId;
                    wechatMsg.itype = 23;
                    wechatMsg.value = decimal.Round(nowCardBanlance, 2);
                    wechatMsg.curvalue = decimal.Round(FreezeAmt, 2);
                    // The post runs later from the message queue, using the captured ctx and
                    // message, so a posting failure is not seen here.
                    WechatMessageQueue.Instance.EnqueueItem(() => { WechatManager.Instance.PostMessage(ctx, wechatMsg); });

                }
            }
        }
        /// <summary>
        /// Computes the same releasable condition-'1' total and sends the same message as
        /// ConsumeOffFreeze, but changes neither the card nor the freeze rows.
        /// </summary>
        public static void ConsumeOffFreeze1(Context ctx, long cardId)
        {

            string sql = string.Format(@"/*dialect*/if EXISTS(select 1 from T_CRM_CARDFREEZEFUNDS where FGUESTCARDID={0} and FFREEZESTATE='1' )
begin
 declare  @freezeReal decimal(23,10);
 declare  @freezePresent decimal(23,10);
 select   @freezeReal=isnull(sum(t.FFREEZEREAL),0) , @freezePresent=isnull(sum(t.FFREEZEPRESENT),0)  from T_CRM_CARDFREEZEFUNDS t where t.FUNFREEZECONDITION='1' and t.FFREEZESTATE='1'  and t.FGUESTCARDID={0};
 if(@freezeReal+@freezePresent>0)
 begin
   select (@freezeReal+@freezePresent) as FreezeAmt ,FTHIRDPARTYID,FAvaliAmt from t_crm_guestcard where FID={0} 
  end 
end ", cardId, DateTime.Now);
            var obj = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (obj.Count > 0)
            {
                decimal FreezeAmt = Convert.ToDecimal(obj[0]["FreezeAmt"]);
                decimal nowCardBanlance = Convert.ToDecimal(obj[0]["FAvaliAmt"]);
                string fthirdpartyId = (obj[0]["FTHIRDPARTYID"]).ToString();
                WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                if (FreezeAmt > 0 && !String.IsNullOrEmpty(fthirdpartyId))
                {
                    wechatMsg.ntype = 1;
                    wechatMsg.incode = fthirdpartyId;
                    wechatMsg.itype = 23;
                    wechatMsg.value = decimal.Round(nowCardBanlance, 2);
                    wechatMsg.curvalue = decimal.Round(FreezeAmt, 2);
                    WechatMessageQueue.Instance.EnqueueItem(() => { WechatManager.Instance.PostMessage(ctx, wechatMsg); });

                }
            }
        }
        /// <summary>
        /// 写分享单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="shareJournalEntity"></param>
        /// <returns></returns>
        public static DynamicObject[] AddShareBill(Context ctx, ShareJournalEntity shareJournalEntity)
        {
            var userId = ctx.UserId;
            var orgId = ctx.CurrentOrganizationInfo.ID;
            var nowSysDate = Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(ctx).ToLongTimeString());
            var dynamicObjectList = new List<DynamicObject>();
            FormMetadata formMetadata = MetaDataServiceHelper.Load(ctx, "JALMEREN_DE_CRM_ShareJournal") as FormMetadata;
            BusinessInfo businessInfo = (BusinessInfo)formMetadata.BusinessInfo;
            var serviceherBillNo = new CommonService().GetBillNo(ctx, "JALMEREN_DE_CRM_ShareJournal", 1);
            var newDynamicObject = new DynamicObject(businessInfo.GetDynamicObjectType());
            newDynamicObject["ConsumeFlowId"] = shareJournalEntity.ConsumeFlowId;
            newDynamicObject["BillNo"] = serviceherBillNo[0].BillNo;
            newDynamicObject["UseOrgId_Id"] = shareJournalEntity.UseOrgId;
            newDynamicObject["GuestId_Id"] = shareJournalEntity.GuestId;
            newDynamicObject["Date"] = nowSysDate;
            newDynamicObject["BillAmt"] = shareJournalEntity.BillAmt;
            newDynamicObject["ShareAmt"] = shareJournalEntity.ShareAmt;
            newDynamicObject["ShareRule"] = shareJournalEntity.Sharerule;
            newDynamicObject["Referees_Id"] = shareJournalEntity.Referees;
            newDynamicObject["IsCancel"] = '0';
            newDynamicObject["DocumentStatus"] = 'C';
            dynamicObjectList.Add(newDynamicObject);
            return BusinessDataServiceHelper.Save(ctx, dynamicObjectList.ToArray());

        }
        /// <summary>
        /// 修改分享人金额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guestId"></param>
        /// <param name="amt"></param>
        public static void ModifyAgent(Context ctx, int guestId, decimal amt)
        {
            string sql = string.Format(@"/*dialect*/update T_CRM_Agent set FCOMMISSIONNOTGET=FCOMMISSIONNOTGET+{0},FCOMMISIONTOTAL=FCOMMISIONTOTAL+{0} where FGUESTID={1}", amt, guestId);
            DBUtils.Execute(ctx, sql);
        }
        /// <summary>
        /// 分享关系
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="guestId"></param>
        /// <param name="refereesId"></param>
        /// <param name="posBillAmt"></param>
        /// <returns></returns>

        public static bool CommissionRelation(Context ctx, long orgId, int guestId, int refereesId, decimal posBillAmt, string posFlowId)
        {
            bool result = false;

            if (guestId > 0 && refereesId > 0)
            {
                CommissionEntity commissionEntity = CRMParameter.GetFxSet(ctx); ////向参数设置了获取
                if (commissionEntity.FStatue == 1 && commissionEntity.FShareRule > 0)
                {


                    ShareJournalEntity shareJournalEntity = new ShareJournalEntity();
                    shareJournalEntity.UseOrgId = orgId;
                    shareJournalEntity.GuestId = guestId;
                    shareJournalEntity.Referees = refereesId;
                    shareJournalEntity.BillAmt = posBillAmt;
                    shareJournalEntity.Sharerule = commissionEntity.FShareRule;
                    if (commissionEntity.FShareRule == 1)
                    {
                        shareJournalEntity.ShareAmt = commissionEntity.FAmt;
                    }
                    else if (commissionEntity.FShareRule == 2)
                    {
                        shareJournalEntity.ShareAmt = posBillAmt * commissionEntity.FRate * System.Convert.ToDecimal(0.01);
                    }
                    shareJournalEntity.ConsumeFlowId = posFlowId;
                    result = true;
                    // The bill save and the agent update run on a background task. Their failures
                    // never reach the caller, and the true result does not depend on them.
                    Task.Factory.StartNew(() =>
                    {
                        var dyna = AddShareBill(ctx, shareJournalEntity);


                        ModifyAgent(ctx, refereesId, shareJournalEntity.ShareAmt);
                    });                   
                   
                }
            }
            return result;

        }
      /// <summary>
      /// 取消分享
      /// </summary>
      /// <param name="ctx"></param>
      /// <param name="flowId"></param>
        public static void ShareJournalCancel(Context ctx, string flowId)
        {
            string sql  = @"/*dialect*/declare @referee int;
declare @shareAmt decimal(23,8);
select @referee=tsj.FREFEREES,@shareAmt=FSHAREAMT from T_CRM_ShareJournal tsj where  tsj.FCONSUMEFLOWID=@FFlowId;
if(@referee>0 and @shareAmt>0)
begin 
update T_CRM_ShareJournal set FISCANCEL='1' where FCONSUMEFLOWID=@FFlowId;
update T_CRM_Agent set FCOMMISSIONNOTGET=FCOMMISSIONNOTGET-@shareAmt,FCOMMISIONTOTAL=FCOMMISIONTOTAL-@shareAmt where FGUESTID=@referee; 
end ";
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 0, 30)))
            {
                DBUtils.Execute(ctx, sql, new List<SqlParam>() { new SqlParam("@FFlowId", KDDbType.String, flowId) });
                // Without Complete, disposing the scope would roll the batch back.
                transactionScope.Complete();
            }


        }
        /// <summary>
        /// 判断密码正误
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="cardNo"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public static bool IsPwdTrue(Context ctx, string cardNo, string pwd)
        {
            bool result = false;
            string cardsql = @"select FPASSWORD, FID from T_CRM_GUESTCARD where FNUMBER =@FNumber;";
            var cardinfo = DBUtils.ExecuteDynamicObject(ctx, cardsql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, cardNo));
            if (cardinfo.Count <= 0)
            {
                throw new CustomerException((int)ErrorCode.CardCodeNotExist, string.Format("卡号'{0}'不存在。", cardNo));
            }
            if ((cardinfo[0]["FPASSWORD"]).ToString() == CRMCommonHelper.GetMD5Hash(pwd))
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// 提交小程序社区预约通知,
        /// 每个小程序提交一次，传入模型管理里的公众账号标识主键Id，及会员Id,用户Id，会员或用户姓名，电话，小区Id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fid"></param>
        /// <param name="name"></param>
        /// <param name="phone"></param>
        /// <param name="addressId"></param>
        public static void MoblieBooking(Context ctx, int fid, string name, string phone, int addressId, string publicId)
        {
            MemberAndUserInfo memberAndUserInfo = new MemberAndUserInfo();
            memberAndUserInfo.FID = fid;
            memberAndUserInfo.UserName = name;
            memberAndUserInfo.Phone = phone;
            memberAndUserInfo.AddressId = addressId;
            MemberAndUserInfo mui = MemberAndUserServiceHelper.MappingMemberAndUser(ctx, memberAndUserInfo);
            // The log line joins the input values with the service's code, id, name and message,
            // so a failed mapping can be traced from the log alone.
            Logger.Info("T_CRM_Addaddress_opencard", $"({memberAndUserInfo.FID};{memberAndUserInfo.UserName};{memberAndUserInfo.Phone};{memberAndUserInfo.AddressId}){mui.Code};{mui.FID};{mui.UserName};{mui.Code};{mui.Message}");

            if (mui.Code == (int)ErrorCode.Success)
            {
                WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                wechatMsg.ntype = 1;
                wechatMsg.itype = (int)MessageType.NoticeSuccess;
                wechatMsg.incode = memberAndUserInfo.FID.ToString();
                wechatMsg.shopname = mui.UserName;
                wechatMsg.fposflowid = mui.Password;
                wechatMsg.publicid = publicId;
                WechatMessageQueue.Instance.EnqueueItem(() =>
                {
                    WechatManager.Instance.PostMessage(ctx, wechatMsg);

                });

            }
            else if (mui.Code == (int)ErrorCode.FailNotice)
            {
                WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                wechatMsg.ntype = 1;
                wechatMsg.itype = (int)MessageType.NoticeFail;
                wechatMsg.incode = memberAndUserInfo.FID.ToString();
                wechatMsg.shopname = mui.UserName;
                wechatMsg.fposflowid = mui.Message;
                wechatMsg.publicid = publicId;
                WechatMessageQueue.Instance.EnqueueItem(() =>
                {
                    WechatManager.Instance.PostMessage(ctx, wechatMsg);

                });
            }


        }


    }
   
}
