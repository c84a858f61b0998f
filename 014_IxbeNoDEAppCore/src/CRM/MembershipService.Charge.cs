/*
 * Records a top-up on a member's stored-value card. Request fields are read from the posted token,
 * and a POS flow id already in the card journal or already registered in process ends the call
 * early with a marker value. Otherwise the card is locked, present rules matching the card type,
 * amount and date set the bonus amount, points and coupon, and the card row update and journal
 * insert run in one transaction. An invoice row is added when an invoiced amount is given. After
 * commit, a WeChat billing message is queued and present coupons are issued, with failures there
 * only logged; card locks and the flow id registration are released on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.CRM.App.Core;
using Newtonsoft.Json.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.Core.CRM;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Log;
using Kingdee.BOS.JSON;
using Newtonsoft.Json;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        #region 储值
        /// <summary>
        /// 会员储值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo Charge(Context ctx, ContactInfo contactInfo)
        {
            // Start time for the elapsed seconds written to the info log at the end.
            DateTime bTime = DateTime.Now;
            // Result is true on every path that returns; ReturnValue becomes "1" or "2" for the
            // two duplicate cases, or the wrapped journal entry on success.
            ResponseInfo resData = new ResponseInfo { Result = true, ReturnValue = string.Empty };
            int orgId = 0;
            string guestCardNo = string.Empty;
            decimal amt = 0;
            string FPOSFlowId = string.Empty;
            int employeeFlag = 0;
            string employeeFlagName = string.Empty;
            decimal invoiceAmt = 0;
            int waiterId = 0;
            string thirdFlowId = "";//餐云储值流水ID
            // The callback copies the posted values into these locals, and everything below reads
            // only the locals.
            contactInfo.PostData.HandleToken((filter) =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                guestCardNo = filter.GetValue<string>("FGuestCardNo");
                amt = filter.GetValue<decimal>("FAmt");
                FPOSFlowId = filter.GetValue<string>("FPOSFlowId");
                employeeFlag = filter.GetValue<int>("FEmployeeFlag");
                employeeFlagName = filter.GetValue<string>("FEmployeeFlagName");
                invoiceAmt = filter.GetValue<decimal>("FInvoicedAmount");
                waiterId = filter.GetValue<int>("FWaiter");
                thirdFlowId = filter.GetValue<string>("FTHIRDFLOWID");
            });
            // The lock serializes the persisted-journal lookup among threads sharing
            // consumeCardlockObj. When a journal with this flow id, org and bill type already
            // exists, the call returns "1" without touching the card, so a resent request is not
            // charged twice.
            lock (consumeCardlockObj)
            {
                if (cardJournalService.FPosFlowIdIsExists(ctx, FPOSFlowId, orgId, "f3d3e2e688c441abb293c80a83666f76"))
                {
                    resData.Result = true;
                    resData.ReturnValue = "1";
                    return resData;
                }
            }
            // Single quotes in the card number are doubled before it goes into the filter, and
            // null becomes an empty string; only the first returned row is used.
            DynamicObjectCollection objs = GetGuestCardObject(ctx, orgId, string.Format(" and t.FNUMBER in ('{0}')", (guestCardNo ?? string.Empty).Replace("'", "''")));
            DynamicObject guestCardObj = objs.Count > 0 ? objs[0] : null;
            if (guestCardObj == null)
            {
                // Thrown before the try block, so no card lock or flow id has been taken yet and
                // the finally block does not run.
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND, "");
            }
            // Status is verified before the card is locked or anything is written.
            CardCommon.VerifyCardStatus(guestCardObj);

            // updateSql holds the card row update and insertSql the journal row plus any invoice
            // rows; the transaction below runs the update batch first.
            List<SqlObject> insertSql = new List<SqlObject>();
            List<SqlObject> updateSql = new List<SqlObject>();
            List<long> cardIds = new List<long>();
            long guestCardId = Convert.ToInt64(guestCardObj["FGuestCardId"]);
            // Marks whether this call registered the flow id, so the finally block removes only
            // its own registration.
            bool flowIdAdded = false;
            try
            {
                // LockCard fills cardIds with what it locked; the finally block passes the same
                // list to UnlockCard, so the list must not be replaced.
                LockCard(ctx, guestCardNo, guestCardId, ref cardIds);
                // An empty flow id skips the in-process check, so such requests are not
                // deduplicated here (the journal lookup above also got an empty id).
                if (!string.IsNullOrEmpty(FPOSFlowId))
                {
                    // Second guard: an id already added through AddPosFlowId and not yet removed
                    // returns "2". The finally block still unlocks the card, but leaves that
                    // registration in place because flowIdAdded is still false.
                    if (CRMCommonService.ContainsFlowId(FPOSFlowId))
                    {
                        resData.Result = true;
                        resData.ReturnValue = "2";
                        return resData;
                    }
                    CRMCommonService.AddPosFlowId(FPOSFlowId);
                    flowIdAdded = true;
                }

                // Rules are matched on card type, top-up amount, today's date and org; the last
                // argument is passed as 0.
                DynamicObjectCollection presentRuleObjs = common.GetPresentAmount(ctx, guestCardObj["FCardTypeId"].ToString(), amt, DateTime.Now.Date, orgId, 0);
                DynamicObject amountPresentRuleObj = null;      //赠送金额规则
                DynamicObject pointPresentRuleObj = null;       //赠送积分规则
                DynamicObject couponPresentRuleObj = null;       //赠送优惠券
                if (presentRuleObjs.Count > 0)
                {
                    // Find keeps the first rule of each kind, so later rules of the same kind are
                    // ignored.
                    var ruleList = presentRuleObjs.ToList();
                    amountPresentRuleObj = ruleList.Find(p => p["FPrefKind"].ToString() == "1");
                    pointPresentRuleObj = ruleList.Find(p => p["FPrefKind"].ToString() == "2");
                    couponPresentRuleObj = ruleList.Find(p => p["FPrefKind"].ToString() == "3");
                }
                // All stay zero when no rule of a kind matched, which means no bonus of that kind.
                decimal presentAmount = 0;          //赠送金额
                decimal presentAmountRate = 0;      //赠送金额比率
                decimal pointDecimal = 0;           //赠送积分
                decimal pointRate = 0;              //赠送积分比率
                int couponId = 0;                   //优惠券ID
                int couponQty = 0;                  //优惠券数量
                if (amountPresentRuleObj != null)
                {
                    presentAmount = Convert.ToDecimal(amountPresentRuleObj["FPRESENTAMT"]);
                    presentAmountRate = Convert.ToDecimal(amountPresentRuleObj["FRATE"]);
                }
                if (pointPresentRuleObj != null)
                {
                    pointDecimal = Convert.ToDecimal(pointPresentRuleObj["FPRESENTAMT"]);
                    pointRate = Convert.ToDecimal(pointPresentRuleObj["FRATE"]);
                }
                if (couponPresentRuleObj != null)
                {
                    couponId = Convert.ToInt32(couponPresentRuleObj["FCOUPONID"]);
                    couponQty = Convert.ToInt32(couponPresentRuleObj["FCOUPONQTY"]);
                }

                // Balances and scores before the top-up; they are copied into the FLast fields so
                // the journal keeps both the before and after values.
                decimal currentBalance = Convert.ToDecimal(guestCardObj["FCurrentBalance"]);                        //储值卡当前余额
                decimal presentBalance = Convert.ToDecimal(guestCardObj["FPresentBalance"]);                        //储值卡当前赠送金额余额
                decimal principalBalance = Convert.ToDecimal(guestCardObj["FPrincipalBalance"]);                    //储值卡当前本金余额
                decimal totalScore = Convert.ToDecimal(guestCardObj["FAccumulativeTotalScore"]);                    //储值卡本次消费前总积分
                decimal accumulativeTotalScore = Convert.ToDecimal(guestCardObj["FAccumulativeTotalScore"]);        //储值卡本次消费前累计总积分
                decimal usableTotalScore = Convert.ToDecimal(guestCardObj["FUsableTotalScore"]);                    //储值卡本次消费前可用积分
                decimal pledgeAmount = Convert.ToDecimal(guestCardObj["FPledgeAmount"]);                    //储值卡当前质押金额
                //准备变动账户信息
                JournalEntry cardJournalEntry = new JournalEntry();
                // The journal id and bill number come from the store-card journal sequence; the
                // coupon write-back below finds the row by this bill number.
                CardJournalSequence cardJournalSequence = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_StoreCard);
                cardJournalEntry.FID = cardJournalSequence.FID;
                cardJournalEntry.FBillNo = cardJournalSequence.FBillNo;

                // The same bill type id the duplicate lookup at the top searches for; the two must
                // match or resent requests will be charged again.
                cardJournalEntry.FBillTypeID = "f3d3e2e688c441abb293c80a83666f76";   //单据类型 account1
                cardJournalEntry.FOpType = "A";            //操作类型 account2
                cardJournalEntry.FPOSFlowId = FPOSFlowId;                        //当值点单号 account3
                cardJournalEntry.FPOSBillNo = string.Empty;                      //请使用FPOSFlowId，这个字段目前不使用。
                cardJournalEntry.FDate = DateTime.Now;                           //单据日期 account4
                cardJournalEntry.FOrgID = orgId;                                 //发生门店 account5
                cardJournalEntry.FSerialNo = guestCardObj["FSerialNo"].ToString();    //会员卡ID topic1
                cardJournalEntry.FGuestID = Convert.ToInt32(guestCardObj["FGuestId"]);        //会员ID topic2
                cardJournalEntry.FGuestCardID = guestCardId;                    //会员卡ID topic3
                cardJournalEntry.FCardNumber = guestCardNo;                         //卡号 topic4
                CurrencyInfo defCurrencyInfo = commonService.GetDefCurrencyInfo(ctx, orgId);
                cardJournalEntry.FSettleCurrID = defCurrencyInfo.SettleCurrID;                 //结算币别 account6
                cardJournalEntry.FExchangeTypeID = defCurrencyInfo.ExchangeTypeID;            //汇率 account7
                cardJournalEntry.FReceiptTime = DateTime.Now;                        //收银时间 account8
                cardJournalEntry.FReceiptUserID = (int)ctx.UserId;                          //收银员 account9
                cardJournalEntry.FWaiter = waiterId;                            //账户服务员MT添加
                cardJournalEntry.FOpSourceType = '2';       //储值来源 account10
                cardJournalEntry.FReceiptID = GetReceiptId(ctx, employeeFlag, employeeFlagName);           //实收方式 account11
                cardJournalEntry.FLastCurrentBalance = currentBalance;           //上笔余额 account12
                cardJournalEntry.FLastPresentBalance = presentBalance;
                cardJournalEntry.FLastPrincipalBalance = principalBalance;
                cardJournalEntry.FLastTotalScore = totalScore;
                cardJournalEntry.FLastAccumulativeTotalScore = accumulativeTotalScore;
                cardJournalEntry.FLastUsableTotalScore = usableTotalScore;

                //**RealFillingAmount:门店储值收取金额，sum(ReceiptAmount)这个是记录卡的流水表单的金额
                cardJournalEntry.FRealFillingAmount = amt;                                //储值收取金额 account13
                cardJournalEntry.FReceiptAmount = amt;                                    //本金储值 account14
                cardJournalEntry.FDirectionID = "1";          //变动方向 account15
                cardJournalEntry.FPresentAmount = presentAmount;                             //赠送储值 account16
                cardJournalEntry.FPresentRate = presentAmountRate;                         //赠送储值比率 account17
                // Example: amt 100 and presentAmount 20 give FStoreAmount 120; a current balance
                // of 50 becomes 170, the present balance rises by 20 and the principal balance by
                // 100.
                cardJournalEntry.FStoreAmount = amt + presentAmount;                         //实际储值总额 account18
                cardJournalEntry.FCurrentBalance = currentBalance + cardJournalEntry.FStoreAmount; //实际卡当前余额 account19
                cardJournalEntry.FPresentBalance = presentBalance + presentAmount;           //实际卡赠送金额余额 account20
                cardJournalEntry.FPrincipalBalance = principalBalance + amt;               //实际卡本金金额余额 account21
                // The present points are added to all three score totals below.
                cardJournalEntry.FPointDecimal = pointDecimal;                               //本次消费赠送积分 account22
                cardJournalEntry.FPointRate = pointRate;                                    //本次消费赠送积分比率 account23
                cardJournalEntry.FTotalScore = totalScore + pointDecimal;                //本次消费后总积分 account24
                cardJournalEntry.FAccumulativeTotalScore = accumulativeTotalScore + pointDecimal;            //本次消费后累计总积分 account25
                cardJournalEntry.FUsableTotalScore = usableTotalScore + pointDecimal;                  //本次消费后可用积分 account26
                cardJournalEntry.FUserID = (int)ctx.UserId;                                    //当前登录用户 account27
                cardJournalEntry.FShopDay = DateTime.Now.Date;                               //营业日期 account28
                cardJournalEntry.FAbstract = string.Empty;                            //备注 account29
                cardJournalEntry.FUserToken = contactInfo.UserToken;                    //account30
                cardJournalEntry.FCouponId = couponId;                                  //赠送优惠券 account33
                cardJournalEntry.FCouponQty = couponQty;                                  //赠送优惠券数量 account34
                cardJournalEntry.FThirdFlowId = thirdFlowId;//餐云储值流水ID account35
                //当前变动账户的卡信息
                CardEntry cardEntry = new CardEntry
                {
                    FID = guestCardId
                   ,
                    FCurrentBalance = cardJournalEntry.FCurrentBalance
                   ,
                    FPresentBalance = cardJournalEntry.FPresentBalance
                   ,
                    FPrincipalBalance = cardJournalEntry.FPrincipalBalance
                   ,
                    FTotalScore = cardJournalEntry.FTotalScore
                   ,
                    FAccumulativeTotalScore = cardJournalEntry.FAccumulativeTotalScore
                   ,
                    FUsableTotalScore = cardJournalEntry.FUsableTotalScore
                   ,
                    FPresentAmount = presentAmount
                   ,
                    FStoreAmount = cardJournalEntry.FStoreAmount
                   ,
                    FPrincipalAmount = amt
                   , FPledgeAmount = pledgeAmount
                   ,
                    FUnInvoicedAmount = amt - invoiceAmt //未开票金额
                   ,
                    FInvoicedAmount = invoiceAmt  //已开票金额
                   ,
                    FVersion = Convert.ToInt32(guestCardObj["FVersion"])
                };

                //发票信息
                if (invoiceAmt > 0)
                {
                    // One id is drawn from each of two sequences, plus one bill number. The
                    // invoice number stays empty and the note holds the POS flow id.
                    long[] invoices = new SequenceReader(ctx).GetSequence<long>("CRM_MakeInvoice", 1).ToArray();
                    long[] invoiceEntrys = new SequenceReader(ctx).GetSequence<long>("T_CRM_MAKEINVOICEENTRY", 1).ToArray();
                    List<BillNoInfo> invoiceBillnos = commonService.GetBillNo(ctx, "CRM_MakeInvoice", 1, null);
                    Dictionary<string, object> invoice = new Dictionary<string, object>();
                    invoice.Add("FID", invoices[0]);
                    invoice.Add("FENTRYID", invoiceEntrys[0]);
                    invoice.Add("FBILLNO", invoiceBillnos[0].BillNo);
                    invoice.Add("FORGID", orgId);
                    invoice.Add("FGUESTCARDID", guestCardId);
                    invoice.Add("FGUESTID", guestCardObj["FGuestId"]);
                    invoice.Add("FINVOICEAMT", invoiceAmt);
                    invoice.Add("FINVOICENO", "");
                    invoice.Add("FNOTE", FPOSFlowId);
                    insertSql.AddRange(CardCommon.GetInvoiceSqlObj(ctx, invoice));
                };


                insertSql.Add(cardJournalService.GetCardJournalSqlObject(cardJournalEntry));
                // The card update carries the new balances, the FVersion read with the card, and
                // the uninvoiced amount amt minus invoiceAmt (for example 100 - 30 = 70).
                updateSql.Add(cardJournalService.GetCardSqlObject(cardEntry));

                using (KDTransactionScope scope = new KDTransactionScope())
                {
                    // A row count different from the statement count means the card changed since
                    // it was read. The throw leaves the scope uncompleted, so nothing is committed
                    // and the journal and invoice inserts never run.
                    if ((updateSql.Count > 0) && (updateSql.Count != DBUtils.ExecuteBatch(ctx, updateSql)))
                    {
                        throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED, "");
                    }
                    // The inserts run only after the card update matched; their row count is not
                    // checked.
                    DBUtils.ExecuteBatch(ctx, insertSql);
                    scope.Complete();
                }
                // On success ReturnValue is the journal entry's Warp output, cast to a list.
                resData.ReturnValue = (List<object>)cardJournalEntry.Warp();

                #region 储值相关微信模板消息  10021988
                // Everything in this try runs after the commit. Errors are only logged, so the
                // caller still gets success and the top-up stays recorded.
                try
                {
                    // Only for cards whose third-party type is "1" and whose third-party id is
                    // non-empty.
                    if (guestCardObj["FThirdPartyType"].ToString() == "1" && !string.IsNullOrEmpty(guestCardObj["FThirdPartyId"].ToString()))
                    {
                        WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                        wechatMsg.ntype = (int)WechatMessageType.Billing;
                        wechatMsg.incode = guestCardObj["FThirdPartyId"].ToString();
                        wechatMsg.itype = (int)MemberOpType.Topup;
                        // Values are rounded to two decimals; beforevalue is the balance before
                        // this top-up and curvalue the balance after it.
                        wechatMsg.value = decimal.Round(amt, 2);
                        wechatMsg.curvalue = decimal.Round(cardEntry.FCurrentBalance, 2);
                        wechatMsg.score = decimal.Round(pointDecimal, 2);
                        wechatMsg.curscore = decimal.Round(cardEntry.FUsableTotalScore, 2);
                        wechatMsg.presentvalue = decimal.Round(cardJournalEntry.FPresentAmount, 2);//赠送金额
                        wechatMsg.beforevalue = decimal.Round(cardJournalEntry.FLastCurrentBalance, 2);
                        wechatMsg.shopid = orgId;
                        wechatMsg.shopname = OrganizationHelper.Instance.GetOrgName(ctx, orgId);
                        wechatMsg.fposflowid = FPOSFlowId;
                        // Posting is deferred to the message queue, and the lambda captures ctx
                        // and wechatMsg; a failure inside it is not caught by the surrounding try.
                        WechatMessageQueue.Instance.EnqueueItem(() =>
                        {
                            WechatManager.Instance.PostMessage(ctx, wechatMsg);
                        });//异步发送消息
                    }
                    //发放优惠券
                    if (couponId > 0 && couponQty > 0)
                    {
                        // Coupons are issued only when both the coupon id and quantity from the
                        // rule are positive, and the journal FID is passed to the service.
                        IxbeNo.DE.CRM.App.Core.CouponService couponService = new IxbeNo.DE.CRM.App.Core.CouponService();
                        List<DynamicObject> couponList = couponService.DistributeCouponToGuest(ctx, couponId, couponQty, guestCardNo, (int)cardJournalEntry.FID, "", "");
                        if (couponList.Count > 0)
                        {
                            // Issued coupon numbers are joined with commas and written onto the
                            // journal row by bill number, as a separate statement outside the
                            // committed transaction.
                            string updateCoupon = string.Format("/*dailect*/update T_CRM_CARDJOURNALACCOUNT set FCouponNumber='{0}' where FBILLNO='{1}';",
                                string.Join(",", couponList.Select(s => s["FCouponNo"]).ToList()), cardJournalEntry.FBillNo);
                            DBUtils.Execute(ctx, updateCoupon);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Logged and swallowed, so a notification or coupon failure never undoes the
                    // committed top-up.
                    Logger.Error("CY_MembershipCharge_ERROR", "Error orrcurs when do sth after store successed:", ex);
                }
                #endregion
            }
            finally
            {
                // Runs on every exit, including the early "2" return and exceptions, so card locks
                // and the in-process flow id never linger. The flow id is removed only when this
                // call added it, so the "2" path leaves the running request's registration alone.
                UnlockCard(ctx, cardIds);
                if (flowIdAdded)
                {
                    CRMCommonService.RemoveFlowId(FPOSFlowId);
                }
            }
            // Logs the elapsed seconds and the serialized request. Only a successful charge
            // reaches this line; the early returns and exceptions skip it.
            Logger.Info("CY_Membership_charge", (DateTime.Now - bTime).TotalSeconds.ToString("F") + "s-" + KDObjectConverter.SerializeObject(contactInfo));
            return resData;
        }
        #endregion

    }
}
