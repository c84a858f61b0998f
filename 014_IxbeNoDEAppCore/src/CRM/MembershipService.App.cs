/*
 * Dispatches member-center requests: Process takes the second '/'-separated segment of the action
 * name, lower-cases it and calls the matching handler. For the get, getcardanddiscinfo, getwxcard,
 * consume and checkposcardstatus actions, a VIP platform setting of "1" sends the call to the
 * retail VIPCardService instead of the local method. The handler's ResponseInfo replaces the
 * initial failed one, and thrown exceptions are turned into failed responses with a built message.
 * After a guest card is returned, the local getwxcard path also starts background tasks.
 * GetCardByWechatCode finds a card from a filter built from the post data, and GetGuestCardObject
 * runs a guest-card query for one organization.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.RETAIL;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.CRM.App.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 名称：MembershipService
    /// 摘要：会员中心服务 
    /// </summary>
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// Entry point for every member-center action; it returns a ResponseInfo and does not
        /// rethrow, because both catch blocks below convert exceptions into a failed response.
        /// </summary>
        public ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            // Starts as a failure so that an unmatched action or an exception still yields Result
            // = false; a matched case overwrites the whole object with the handler's result.
            var responseInfo = new ResponseInfo() { Result = false };
            try
            {
                // For an action name such as "membership/get" this yields "get". A name without
                // '/' makes ElementAt(1) throw, and the general catch turns that into a failed
                // response.
                var serviceEntity = contactInfo.ActionName.Split('/').ElementAt(1);
                // Lower-casing makes matching case-insensitive, so "GetWxCard" reaches the
                // "getwxcard" case.
                switch (serviceEntity.ToLower())
                {
                    case "get":
                        // The platform setting is re-read on every request, so a change in the
                        // setting takes effect on the next call.
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                        {
                            var startTime = DateTime.Now;
                            responseInfo = RETAIL.VIPCardService.GetGuestCardls(ctx, contactInfo);
                            // Logs the elapsed seconds with the "F" format plus the serialized
                            // request, so a call of 1.234 s is logged as "1.23s-{...}".
                            Logger.Info("CY_GetCardInfo", $"{(DateTime.Now - startTime).TotalSeconds.ToString("F")}s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        }
                        else
                        {
                            var startTime = DateTime.Now;
                            responseInfo = GetGuestCard(ctx, contactInfo);
                            Logger.Info("CY_GetCardInfo", $"{(DateTime.Now - startTime).TotalSeconds.ToString("F")}s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        }
                        break;
                    case "getguestinfobyphone":
                        responseInfo = GetGuestInfoByPhone(ctx, contactInfo);
                        break;
                    case "getguestconsumelist":
                        responseInfo = GetGuestConsumeList(ctx, contactInfo);
                        break;
                    case "getguestconsumestatistics":
                        responseInfo = GetGuestConsumeStatistics(ctx, contactInfo);
                        break;
                    case "binding":
                        responseInfo = BindingThirdPartyAccount(ctx, contactInfo);
                        break;
                    case "exchangebind":
                        responseInfo = ExchangeBind(ctx, contactInfo);
                        break;
                    case "exbindofflinecard":
                        responseInfo = ExchangeBindOfflineCard(ctx, contactInfo);
                        break;
                    case "add":
                        responseInfo = AddGuestAndCard(ctx, contactInfo);
                        break;
                    case "getcardjournal":
                        var st = DateTime.Now;
                        responseInfo = GetCardJournal(ctx, contactInfo);
                        Logger.Info("CY_GetCardJournal", $"{(DateTime.Now - st).TotalSeconds.ToString("F")}s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        break;
                    case "getposbillfood":
                        responseInfo = GetCardJournalFoodDetail(ctx, contactInfo);
                        break;
                    case "getcardjournalandfooddetail":
                        responseInfo = GetCardJournalAndFoodDetail(ctx, contactInfo);
                        break;
                    case "getposbillinfo":
                        responseInfo = GetPosBillInfo(ctx, contactInfo);
                        break;
                    case "getcardanddiscinfo":
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                            responseInfo = RETAIL.VIPCardService.GetCardAndDiscInfols(ctx, contactInfo);
                        else
                            responseInfo = GetCardAndDiscInfo(ctx, contactInfo);
                        break;
                    case "guestcardpointchange":
                        responseInfo = GuestCardPointChange(ctx, contactInfo);
                        break;
                    case "balancepay":
                        responseInfo = CardBalancePay(ctx, contactInfo);
                        break;
                    case "getbycode":
                        responseInfo = GetCardByWechatCode(ctx, contactInfo);
                        break;
                    case "getwxcard":
                        // With the VIP platform setting "1", the retail service does the work and
                        // none of the background follow-up below runs.
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                        {
                            var callStart = DateTime.Now;
                            responseInfo = RETAIL.VIPCardService.GetOrCreateGuestCard(ctx, contactInfo);
                            Logger.Info("CY_GetOrCreateGuestCard", $"{(DateTime.Now - callStart).TotalSeconds.ToString("F")}s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        }
                        else
                        {
                            var callStart = DateTime.Now;
                            // On success, the follow-up below reads the app id and staff id from
                            // the post data, takes the guest from the first returned row, and
                            // queues work without waiting for it.
                            responseInfo = GetOrCreateGuestCard(ctx, contactInfo); //通过交易会员信息返回交易会员资料和交易会员卡信息
                            if (responseInfo.Result)
                            {
                                var publicId = "";
                                var staffId = 0;
                                ContactExtension.HandleToken(contactInfo.PostData, filter =>
                                {
                                    // A missing FAppID becomes an empty string, which later skips
                                    // the booking step.
                                    publicId = filter.Value<string>("FAppID") ?? string.Empty;
                                    staffId = filter.Value<int>("FStaffId");
                                });
                                var fId = 0;
                                var guestName = "";
                                var phone = "";
                                // The result may be either a DynamicObjectCollection or a
                                // List<DynamicObject>. If it is neither, fId stays 0 and the name
                                // and phone stay empty. An empty collection makes [0] throw, and
                                // the general catch handles that.
                                if (responseInfo.ReturnValue is DynamicObjectCollection)
                                {
                                    fId = Convert.ToInt32((responseInfo.ReturnValue as DynamicObjectCollection)[0]["FGuestId"]);
                                    guestName = (responseInfo.ReturnValue as DynamicObjectCollection)[0]["FGuestName"].ToString();
                                    phone = (responseInfo.ReturnValue as DynamicObjectCollection)[0]["FMobile"].ToString();
                                }
                                if (responseInfo.ReturnValue is List<DynamicObject>)
                                {
                                    fId = Convert.ToInt32((responseInfo.ReturnValue as List<DynamicObject>)[0]["FGuestId"]);
                                    guestName = (responseInfo.ReturnValue as List<DynamicObject>)[0]["FGuestName"].ToString();
                                    phone = (responseInfo.ReturnValue as List<DynamicObject>)[0]["FMobile"].ToString();
                                }
                                // Runs on the thread pool without being awaited, so the response
                                // returns at once. Exceptions inside these tasks do not reach the
                                // catch blocks of Process.
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    GuestTran(ctx, fId.ToString());
                                });
                                // Staff linking is only queued when the post data carries a
                                // positive FStaffId.
                                if (staffId > 0)
                                {
                                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                                    {
                                        AddStaff(ctx, fId, staffId);
                                    });
                                }
                                // The booking step needs all three: a non-empty app id, a resolved
                                // guest id, and an app that CardCommon.GetIsBookApp reports as a
                                // booking app.
                                if (!string.IsNullOrEmpty(publicId) && fId > 0 && CardCommon.GetIsBookApp(ctx, publicId))
                                {
                                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                                    {
                                        //app预约单信息
                                        string sql = $"/*dialect*/select FBASEADDRESS from T_CRM_GUESTADDRESS where FID={fId} order by FADDRDEFAULT desc";
                                        // Ordering by FADDRDEFAULT descending puts the
                                        // highest-flagged address first, and the scalar reads that
                                        // first row. A guest with no address gives the default 0,
                                        // and no booking is made.
                                        int permanentaddress = DBUtils.ExecuteScalar<int>(ctx, sql, 0);
                                        if (permanentaddress > 0)
                                        {
                                            // Blocks this pool thread for 10 seconds before the
                                            // booking call; the response to the caller is not
                                            // delayed.
                                            System.Threading.Thread.Sleep(10000);
                                            CardCommon.MoblieBooking(ctx, fId, guestName, phone, permanentaddress, publicId);
                                        }
                                    });
                                }
                            }
                            // Logged whether or not the lookup succeeded, because it sits outside
                            // the Result check.
                            Logger.Info("CY_GetOrCreateGuestCard", $"{(DateTime.Now - callStart).TotalSeconds.ToString("F")}s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        }
                        break;
                    case "charge":
                        responseInfo = Charge(ctx, contactInfo);
                        break;
                    case "chargereturn":
                        var startTimess = DateTime.Now;
                        responseInfo = ChargeReturn(ctx, contactInfo);
                        Logger.Info("CY_ChargeReturn", $"{(DateTime.Now - startTimess).TotalSeconds.ToString("F")}s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        break;
                    case "chargeoff":
                        responseInfo = ChargeOff(ctx, contactInfo);
                        break;
                    case "consume":
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                            responseInfo = RETAIL.VIPCardService.ConsumeCardwx(ctx, contactInfo);
                        else
                            responseInfo = ConsumeCard(ctx, contactInfo);
                        break;
                    case "checkposcardstatus":
                        if (CardCommon.GetVipPlatform(ctx) == "1")
                            responseInfo = RETAIL.VIPCardService.VerifyPOSCardStatusls(ctx, contactInfo);
                        else
                            responseInfo = VerifyPOSCardStatus(ctx, contactInfo);
                        break;
                    case "poscreatecard":
                        responseInfo = POSCreateCard(ctx, contactInfo);
                        break;
                    case "queryposflowid":
                        responseInfo = crmCommonService.QueryPOSFlowId(ctx, contactInfo);
                        break;
                    case "transpledge":
                        responseInfo = TransPledgeAndBalance(ctx, contactInfo);
                        break;
                    case "gettransinfo":
                        responseInfo = GetTransInfo(ctx, contactInfo);
                        break;
                    case "changebalance":
                        var startTimes = DateTime.Now;
                        responseInfo = ChangeBalance(ctx, contactInfo);
                        // Unlike the other timing logs, this one writes TotalMilliseconds.
                        Logger.Info("CY_CRM_changebalance", $"{(DateTime.Now - startTimes).TotalMilliseconds}s-{KDObjectConverter.SerializeObject(contactInfo)}");
                        break;
                    case "wxpaymsg":
                        responseInfo = SendWxPayMsg(ctx, contactInfo);
                        break;
                    case "freeze":
                        responseInfo = FreezeCard(ctx, contactInfo);
                        break;
                    case "freezepara":
                        responseInfo = GetFreezedPara(ctx, contactInfo);
                        break;
                    case "makeinvoice":
                        responseInfo = MakeInvoice(ctx, contactInfo);
                        break;
                    case "getinvoicelist":
                        responseInfo = GetInvoiceList(ctx, contactInfo);
                        break;
                    case "modifypassword":
                        responseInfo = ModifyPassword(ctx, contactInfo);
                        break;
                    case "password":
                        responseInfo = Password(ctx, contactInfo);
                        break;
                    case "writeoff":
                        responseInfo = WriteOff(ctx, contactInfo);
                        break;
                    case "waitermsg":
                        responseInfo = GetWaiterMsg(ctx, contactInfo);
                        break;
                    case "staffmsg":
                        responseInfo = GetStaffMsg(ctx, contactInfo);
                        break;
                    case "test":
                        responseInfo = TEST(ctx, contactInfo);
                        break;
                    case "getcardstatueinfo":
                        responseInfo = GetCardStatueInfo(ctx, contactInfo);
                        break;
                    case "modifycardstatue":
                        responseInfo = ModifyCardStatue(ctx, contactInfo);
                        break;
                    case "getcardannuityinfo":
                        responseInfo = GetAnnuityCard(ctx, contactInfo);
                        break;
                    case "getcardannuitysettings":
                        responseInfo = GetCardTypeAnnuity(ctx, contactInfo);
                        break;
                    case "addthirdflowid":
                        responseInfo = AddThirdFlowId(ctx, contactInfo);
                        break;
                    case "querychargebill":
                        responseInfo = GetChargeBill(ctx, contactInfo);
                        break;
                    case "getvipsummary":
                        responseInfo = GetVipSummary(ctx, contactInfo);
                        break;
                    default:
                        // An unknown action leaves Result false and returns message code 303.
                        responseInfo.ReturnValue = MessageHelper.BuildMessage(303, "");
                        break;
                }
            }
            catch (CustomerException ex)
            {
                Logger.Error("CY_MembershipServiceError_CustEx", KDObjectConverter.SerializeObject(contactInfo) + MessageHelper.BuildMessage(ex.errorCode, ""), ex);
                responseInfo.Result = false;
                responseInfo.ReturnValue = MessageHelper.BuildMessage(ex.errorCode, ex.errorMsg);
            }
            catch (Exception ex)
            {
                Logger.Error("CY_MembershipServiceError_Ex", KDObjectConverter.SerializeObject(contactInfo), ex);
                responseInfo.Result = false;
                responseInfo.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
            }
            return responseInfo;
        }

        /// <summary>
        /// 本方法仅供内部测试使用
        /// </summary>
        private ResponseInfo TEST(Context ctx, ContactInfo contactInfo)
        {
            // The two values are read from the post data, but the method then always throws, so
            // the "test" action always comes back from Process as a failed response.
            int timeout = 0;
            string timeStr = "";
            ContactExtension.HandleToken(contactInfo.PostData, filter =>
            {
                timeout = filter.Value<int>("timeout");
                timeStr = filter.Value<string>("times");
            });
            throw new NotImplementedException("本方法仅供内部测试使用！");
        }

        /// <summary>
        /// 条码查询会员信息
        /// </summary>
        private ResponseInfo GetCardByWechatCode(Context ctx, ContactInfo contactInfo)
        {
            // Stays a failure with an empty ReturnValue if the filter callback never assigns it.
            var res = new ResponseInfo()
            {
                Result = false,
                ReturnValue = string.Empty
            };
            ContactExtension.HandleToken(contactInfo.PostData, filter =>
            {
                // Builds the SQL condition from the filter with the table alias "a".
                string whereStr = CardCommon.GetFilterField(ctx, filter, "a");
                // A condition containing the literal FTHIRDPARTYID='null' is rejected before any
                // card query runs.
                if (whereStr.IndexOf("FTHIRDPARTYID='null'") != -1)
                {
                    throw new CustomerException(MessageHelper.ERROR_WECHATDECODEFAILED, "");//二维码已过期，请重新生成
                }
                var orgId = ContactExtension.GetValue<int>(filter, "FOrgId");
                // Only the date part of FShopDay is passed on, so 2:30 pm on a given day is
                // treated as that day at midnight.
                var shopDate = ContactExtension.GetValue<DateTime>(filter, "FShopDay");

                var cardInfo = CardCommon.GetCardInfo(ctx, whereStr, orgId, shopDate.Date);
                // No matching card raises ERROR_MEMBERNOTFOUND. Because of this check, Result
                // below is always true when it is reached.
                if (cardInfo.Count <= 0)
                {
                    throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "ERROR_MEMBERNOTFOUND");
                }
                res.Result = cardInfo.Count > 0;
                // Only the first matching card is returned, even when the condition matches
                // several.
                res.ReturnValue = cardInfo[0];
            });
            return res;
        }

        /// <summary>
        /// Returns the raw rows of a guest-card query. The caller's condition is appended after
        /// selectSql and lastSql.
        /// </summary>
        public static DynamicObjectCollection GetGuestCardObject(Kingdee.BOS.Context ctx, int orgId, string whereStr)
        {
            // A null or empty condition, or an orgId of 0 or less, throws a plain Exception rather
            // than a CustomerException, so Process reports it through its general catch.
            if (string.IsNullOrEmpty(whereStr) || orgId <= 0)
            {
                throw new Exception("参数错误");
            }
            // whereStr is concatenated before string.Format runs, so orgId fills any {0} in the
            // combined text, and any brace inside whereStr is also parsed as a format item.
            return DBUtils.ExecuteDynamicObject(ctx, string.Format(selectSql + lastSql + whereStr, orgId));
        }

    }
}
