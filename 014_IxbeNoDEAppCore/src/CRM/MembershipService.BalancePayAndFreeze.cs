/*
 * Handles member card money operations: paying from the card balance or reversing such a payment,
 * checking coupons and building their state updates, pushing a WeChat payment notice, resolving a
 * settlement type id, freezing or unfreezing a card, and reading freeze settings. For a payment,
 * the request is parsed, the card is loaded and checked, the POS flow id is claimed in the shared
 * CRMCommonService.ConsumeFlowId set and the card is locked. The deduction or reversal SQL is then
 * built and run in one transaction, after which a background freeze task and a queued WeChat
 * message follow. The finally block releases the card locks and, only if this call claimed it, the
 * flow id. FreezeCard writes the freeze status straight to the card table, and GetFreezedPara
 * echoes the org id with global freeze settings.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.CRM.ServiceHelper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        #region 会员-卡账户-余额支付
        /// <summary>
        /// Direction 1 deducts a discounted bill amount from the card and returns a detailed
        /// payload, and direction 2 reverses an earlier deduction for the same flow id. For any
        /// other direction value no SQL is built, res keeps Result false, and an empty batch still
        /// runs inside the transaction.
        /// </summary>
        private ResponseInfo CardBalancePay(Context ctx, ContactInfo contactInfo)
        {
            // Captured so the final log line can report the elapsed seconds for the whole call.
            DateTime start = DateTime.Now;
            // Stays false unless one of the two direction branches completes and sets it.
            ResponseInfo res = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            contactInfo.PostData.HandleToken(filter =>
            {
                int orgId = filter.GetValue<int>("FOrgId");
                DateTime shopDay = filter.GetValue<DateTime>("FShopDay");

                //验证&获取会员卡信息
                string filterStr = CardCommon.GetFilterField(ctx, filter, "t");
                // The card filter comes from CardCommon.GetFilterField with table alias "t". Only
                // the first row returned is used.
                DynamicObjectCollection dycGuestCard = GetGuestCardObject(ctx, orgId, " and " + filterStr);
                if (dycGuestCard.Count <= 0)
                {
                    // No matching card ends the request before any flow id is claimed or any card
                    // is locked, so the finally block below is not involved.
                    throw new CustomerException((int)BussException.CRM_PARAM_CARD_UNFOUND, "");
                }
                DynamicObject guestCardObj = dycGuestCard[0];
                long guestCardId = Convert.ToInt64(guestCardObj["FGuestCardId"]);
                string guestCardNo = guestCardObj["FGuestCardNo"].ToString();

                //会员卡状态验证
                CardCommon.VerifyCardStatus(guestCardObj);

                // These reads tolerate null, and the ids feed the discount lookup and the response
                // payload.
                string levelId = guestCardObj["FLevelId"] == null ? "" : guestCardObj["FLevelId"].ToString();
                string cardTypeId = guestCardObj["FCardTypeId"] == null ? "" : guestCardObj["FCardTypeId"].ToString();
                string cardTypeName = guestCardObj["FCardTypeName"] == null ? "" : guestCardObj["FCardTypeName"].ToString();
                // The frozen real and present amounts are passed into CalculateDeductRate together
                // with the balances when the deduction is split.
                decimal freezeReal = Convert.ToDecimal(guestCardObj["FFreezereal"]);
                decimal freezePresent = Convert.ToDecimal(guestCardObj["FFreezepresent"]);
                string posFlowId = filter.GetValue<string>("FPOSFlowId");
                if (string.IsNullOrEmpty(posFlowId))
                {
                    // A flow id is required because it keys the in-process duplicate guard, the
                    // journal duplicate check and any later reversal.
                    throw new CustomerException((int)BussException.CRM_PARAM_POSFLOWID_NULL, "");
                }
                string posBillId = filter.GetValue<string>("FPOSBillId");
                string posBillNo = filter.GetValue<string>("FPOSBillNo");
                decimal posBillAmt = filter.GetValue<decimal>("FPOSBillAmt");
                // bfAmt keeps the amount before discount, because posBillAmt is overwritten with
                // the discounted amount further down.
                decimal bfAmt = posBillAmt;//折前
                List<SqlObject> sqlObjs = new List<SqlObject>();
                List<SqlObject> cashPointSObjs = new List<SqlObject>();
                // LockCard fills lockCardIds and the finally block hands the list to UnlockCard.
                // flowIdAdded records whether this call owns the ConsumeFlowId entry.
                List<long> lockCardIds = new List<long>();
                bool flowIdAdded = false;
                try
                {
                    //加入单号队列
                    if (!CRMCommonService.ConsumeFlowId.Add(posFlowId))
                    {
                        // Add returned false, so ConsumeFlowId already holds this flow id. A
                        // request with the same flow id is still running, and this one is rejected
                        // without removing the other request's entry.
                        throw new CustomerException((int)BussException.CRM_PARAM_POSFLOWID_PROCESSING, "");
                    }
                    // Set only after a successful Add, so the finally block never removes an entry
                    // that another request put in the set.
                    flowIdAdded = true;

                    #region 执行余额支付计算
                    //微信通知模型
                    var wechatMsg = new WechatTemplateMessage();
                    int userId = filter.GetValue<int>("FUserID");
                    // These bf_ values are the balances before payment. In the deduction branch,
                    // the principal, present, current and usable score values are later
                    // overwritten with the balances after payment.
                    decimal bf_curbalance = Convert.ToDecimal(guestCardObj["FCurrentBalance"]);
                    decimal bf_prebalance = Convert.ToDecimal(guestCardObj["FPresentBalance"]);
                    decimal bf_pribalance = Convert.ToDecimal(guestCardObj["FPrincipalBalance"]);
                    decimal bf_AccScore = Convert.ToDecimal(guestCardObj["FAccumulativeTotalScore"]);
                    decimal bf_usab = Convert.ToDecimal(guestCardObj["FUsableTotalScore"]);
                    decimal bf_pledge = Convert.ToDecimal(guestCardObj["FPledgeAmount"]);
                    var pushCards = new List<CardEntry>();
                    //消费流水
                    var pushJournals = new List<JournalEntry>();

                    #region 锁定当前卡 进行消费计算
                    // Runs before any balance check. From here on, the finally block unlocks
                    // whatever ids LockCard added to the list.
                    LockCard(ctx, guestCardNo, guestCardId, ref lockCardIds);
                    #endregion

                    //1消费扣减
                    int balanceDirection = filter.GetValue<int>("FDirectionId");
                    if (balanceDirection == 1)
                    {
                        // The shared lock covers only the journal lookup. The balance checks and
                        // SQL building below run outside it.
                        lock (consumeCardlockObj)
                        {
                            // A count above zero means a journal with this flow id, direction and
                            // bill type already exists, so the payment would be posted twice.
                            if (CardCommon.CheckJournalAcountRecord(ctx, posFlowId, balanceDirection.ToString(), CardCommon.KXF_BILLTYPEID) > 0)
                            {
                                throw new CustomerException((int)BussException.CRM_PARAM_POSFLOWID_EXISTS, "ERROR_POSFLOWISEXISTS");
                            }
                        }
                        if (bf_curbalance < posBillAmt)
                        {
                            throw new Exception(string.Format("当前账户余额不足以进行消费扣减，当前卡余额：{0}，当前需扣账单金额：{1}。", bf_curbalance, posBillAmt));
                        }
                        //消费
                        var jrlEntry = new JournalEntry()
                        {
                            FOrgID = orgId,
                            FPOSFlowId = posFlowId,
                            FDirectionID = balanceDirection.ToString(),
                            FGuestCardID = guestCardId,
                            FCardNumber = guestCardNo,
                            FLastCurrentBalance = bf_curbalance,
                            FLastPrincipalBalance = bf_pribalance,
                            FLastPresentBalance = bf_prebalance,
                            FLastAccumulativeTotalScore = bf_AccScore,
                            FLastUsableTotalScore = bf_usab,
                            FGuestID = Convert.ToInt32(guestCardObj["FGuestId"])
                        };
                        //计算折扣方案并应用当次
                        var discEntity = CardCommon.GetCardDisc(ctx, levelId, cardTypeId, orgId, shopDay, filter, guestCardId);
                        // From here, posBillAmt holds the discounted amount. That value flows into
                        // info.FAmt, the deduction split, the discount record and the FAFAmt field
                        // of the response.
                        posBillAmt = CardCommon.CalculateAmtAfterDisc(discEntity, posBillAmt);

                        // Gets the default currency for the org, which ParseJournalEntry uses when
                        // it builds the persisted journal entry.
                        CurrencyInfo currencyInfo = commonService.GetDefCurrencyInfo(ctx, orgId, 0);
                        ReceiptInfo info = new ReceiptInfo();
                        //解析JToken中的支付信息 当前支付方式
                        info.FPayType = filter.GetValue<int>("FPayType");
                        info.FReceiptID = filter.GetValue<int>("FReceiptID");
                        info.FAmt = posBillAmt;

                        //检查账户本金与赠送金额之和是否足够
                        string errMsg = string.Empty;
                        // CalculateDeductRate splits the discounted amount into a principal part
                        // and a present part, written to info.cardBalanceReceiptInfo. When it
                        // returns false, errMsg explains why and the payment stops before any SQL
                        // is built.
                        if (!CardCommon.CalculateDeductRate(ctx, orgId, posBillAmt, bf_pribalance, bf_prebalance,
                            out info.cardBalanceReceiptInfo, out errMsg, freezeReal, freezePresent))
                        {
                            throw new Exception(errMsg);
                        }

                        // This entry is the one written to the database, and it also carries the
                        // points earned (FPointDecimal) that are added to the score totals below.
                        JournalEntry activeJrlEntry = CardCommon.ParseJournalEntry(ctx, guestCardObj, filter, currencyInfo, info);

                        // Example: principal 100, present 50 and a split of 60 principal and 20
                        // present leave principal 40 and present 30. The current balance is then
                        // recomputed as their sum, 70, rather than reduced from the old current
                        // balance.
                        bf_pribalance = bf_pribalance - info.cardBalanceReceiptInfo.FPrincipalAmt;
                        bf_prebalance = bf_prebalance - info.cardBalanceReceiptInfo.FPresentAmt;
                        bf_curbalance = bf_pribalance + bf_prebalance;
                        // Points earned by this payment are added to the usable score. The
                        // accumulative score in the card entry below gets the same points added.
                        bf_usab = bf_usab + activeJrlEntry.FPointDecimal;

                        //会员卡
                        pushCards.Add(new CardEntry
                        {
                            FID = guestCardId,
                            FCurrentBalance = bf_curbalance,
                            FPresentBalance = bf_prebalance,
                            FPrincipalBalance = bf_pribalance,
                            FTotalScore = bf_AccScore,
                            FAccumulativeTotalScore = bf_AccScore + activeJrlEntry.FPointDecimal,
                            FUsableTotalScore = bf_usab,
                            FPresentConsumeAmount = info.cardBalanceReceiptInfo.FPresentAmt,
                            FRelConsumeAmount = info.cardBalanceReceiptInfo.FPrincipalAmt,
                            FPledgeAmount = bf_pledge,
                            FVersion = Convert.ToInt32(guestCardObj["FVersion"])
                        });

                        // Each card entry becomes an update statement in cashPointSObjs, a batch
                        // kept apart from the other SQL because its affected-row count is checked
                        // before commit. FVersion is copied from the loaded card row into the
                        // entry.
                        foreach (CardEntry item in pushCards)
                        {
                            cashPointSObjs.Add(cardJournalService.GetCardSqlObject(item));
                        }
                        //会员卡流水
                        jrlEntry.FPrincipalBalance = bf_pribalance;
                        // jrlEntry receives the balances and points after payment. It supplies the
                        // response payload, while the previous values it was created with remain
                        // in its FLast* fields.
                        jrlEntry.FPresentBalance = bf_prebalance;
                        jrlEntry.FUsableTotalScore = bf_usab;
                        jrlEntry.FPointDecimal = activeJrlEntry.FPointDecimal;
                        pushJournals.Add(jrlEntry);
                        //生成单号ID
                        CardJournalSequence cardJournalSequence = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_ConsumeCard);
                        // The sequence helper supplies the id and bill number for the persisted
                        // journal entry, and only activeJrlEntry is turned into SQL.
                        activeJrlEntry.FID = cardJournalSequence.FID;
                        activeJrlEntry.FBillNo = cardJournalSequence.FBillNo;
                        sqlObjs.Add(cardJournalService.GetCardJournalSqlObject(activeJrlEntry));

                        //解析JToken:FoodDetail
                        if (filter["FoodDetail"] != null)
                        {
                            // Each FoodDetail item is recorded against the POS bill. posBillId
                            // must parse as an int here, or int.Parse throws before any SQL runs.
                            filter["FoodDetail"].HandleToken(jt =>
                            {
                                sqlObjs.Add(crmCommonService.RecordPosBillFoodDetail(
                                    orgId,
                                    int.Parse(posBillId),
                                    jt.GetValue<string>("FNumber"),
                                    jt.GetValue<string>("FoodName"),
                                    jt.GetValue<decimal>("FAmt"),
                                    jt.GetValue<int>("FQty")));
                            });
                        }

                        //优惠明细
                        if (discEntity != null)
                        {
                            // Saves the amount before discount, the amount after discount and the
                            // discount scheme under the flow id. This happens only when a discount
                            // scheme was found.
                            sqlObjs.Add(crmCommonService.RecordPosBillDiscInfo(posFlowId, bfAmt, posBillAmt, discEntity));
                        }

                        //返回信息
                        var jel = jrlEntry;
                        // useStore is the discounted amount actually charged. It is reported as
                        // FAFAmt and in the WeChat value.
                        var useStore = posBillAmt;
                        // The FLast* fields hold the values before payment. FLastTotalBalance,
                        // despite its name, is the sum of principal and present after payment.
                        var payResult = new
                        {
                            FOrgID = jel.FOrgID,
                            FPOSFlowId = jel.FPOSFlowId,
                            FGuestCardID = jel.FGuestCardID,
                            FCardNumber = jel.FCardNumber,
                            FDirectionID = jel.FDirectionID,
                            FLastCurrentBalance = jel.FLastCurrentBalance,
                            FLastPrincipalBalance = jel.FLastPrincipalBalance,
                            FLastPresentBalance = jel.FLastPresentBalance,
                            FLastAccumulativeTotalScore = jel.FLastAccumulativeTotalScore,
                            FLastUsableTotalScore = jel.FLastUsableTotalScore,
                            FLastTotalBalance = jel.FPrincipalBalance + jel.FPresentBalance,
                            FPrincipalBalance = jel.FPrincipalBalance,
                            FPresentBalance = jel.FPresentBalance,
                            FPointDecimal = jel.FPointDecimal,
                            FUsableTotalScore = jel.FUsableTotalScore,
                            FGuestID = jel.FGuestID,
                            FGuestNo = guestCardObj["FGuestNo"],
                            FGuestName = guestCardObj["FGuestName"],
                            FCardTypeID = cardTypeId,
                            FCardTypeName = cardTypeName,
                            HasRate = discEntity?.HasRate ?? false,
                            FDiscKind = discEntity?.FDiscKind ?? 0,
                            FDiscRate = discEntity?.FDiscRate ?? 0,
                            FBFAmt = bfAmt,
                            FAFAmt = useStore,
                            FDiscInfo = discEntity?.FDiscInfo
                        };
                        //微信通知
                        if (guestCardObj["FThirdPartyType"].ToString() == "1" && !string.IsNullOrEmpty(guestCardObj["FThirdPartyId"].ToString()))
                        {
                            wechatMsg.ntype = 1;
                            wechatMsg.incode = guestCardObj["FThirdPartyId"].ToString();
                            wechatMsg.itype = 1;
                            wechatMsg.value = Math.Round(useStore, 2);
                            wechatMsg.curvalue = Math.Round(bf_curbalance, 2);
                            wechatMsg.score = Math.Round(activeJrlEntry.FPointDecimal, 2);
                            wechatMsg.curscore = Math.Round(bf_usab, 2);
                            // Looks up the org's display name for the WeChat message.
                            wechatMsg.shopname = OrganizationHelper.Instance.GetOrgName(ctx, orgId);
                            wechatMsg.shopid = orgId;
                            wechatMsg.fposflowid = posFlowId;
                        }

                        //返回
                        res.Result = true;
                        res.ReturnValue = payResult;
                    }
                    else if (balanceDirection == 2)
                    {
                        //2冲销加值
                        lock (consumeCardlockObj)
                        {
                            // A reversal requires an existing direction-1 journal for this flow
                            // id. The check is made under the same lock as the duplicate check for
                            // deductions.
                            if (CardCommon.CheckJournalAcountRecord(ctx, posFlowId, "1", CardCommon.KXF_BILLTYPEID) <= 0)
                            {
                                throw new Exception(string.Format("当前流水号不存在：{0}。", posFlowId));
                            }
                        }

                        // Besides building the reversal SQL, GetWriteoffSqlObj replaces wechatMsg
                        // through its out parameter, so the reversal notice comes from that
                        // method.
                        sqlObjs.AddRange(CardCommon.GetWriteoffSqlObj(ctx, orgId, posFlowId, DateTime.Now, userId, out wechatMsg));
                        // Also reverses the recorded food details of the POS bill, so posBillId
                        // must parse as an int here as well.
                        sqlObjs.AddRange(CardCommon.GetCRMPosBillFoodWriteOffSql(ctx, orgId, int.Parse(posBillId)));
                        res.Result = true;
                        // Returns a localized success string instead of a detailed payload.
                        res.ReturnValue = ResManager.LoadKDString("冲销成功", "016002000000841", SubSystemType.GRC);
                    }
                    //执行SQL
                    using (KDTransactionScope tx = new KDTransactionScope(TransactionScopeOption.Required))
                    {
                        // If the card update batch reports a different affected count from the
                        // number of statements, the exception leaves the scope before Complete, so
                        // neither batch is committed.
                        if (cashPointSObjs.Count > 0 && cashPointSObjs.Count != DBUtils.ExecuteBatch(ctx, cashPointSObjs))
                        {
                            throw new CustomerException((int)BussException.CRM_OP_SAVE_DB_ERROR, "");
                        }
                        // The journal, detail and reversal statements run in the same transaction,
                        // but their returned count is not checked.
                        DBUtils.ExecuteBatch(ctx, sqlObjs);
                        // Commits the transaction. Everything below happens only after the changes
                        // are stored.
                        tx.Complete();
                    }

                    //消费赠送金额倒扣任务
                    if (balanceDirection == 1)
                    {
                        // Runs only after a committed deduction, on a background task. This method
                        // neither waits for it nor observes its exceptions.
                        Task.Factory.StartNew(() =>
                        {
                            CardCommon.ConsumeOffFreeze(ctx, guestCardId);
                        });
                    }

                    // Failures while logging or queuing the WeChat message are logged here and do
                    // not change res. The payment or reversal has already been committed at this
                    // point.
                    try
                    {
                        // Logs the message fields even when no message will be sent.
                        Logger.Info("CRM_CardBlancePay1", wechatMsg.ntype + "--" + wechatMsg.incode + "--" + wechatMsg.itype + "--"
                        + wechatMsg.shopname + "--" + wechatMsg.fposflowid);
                        if (!string.IsNullOrEmpty(wechatMsg.incode))
                        {
                            Logger.Info("CRM_CardBlancePay2", wechatMsg.ntype + "--" + wechatMsg.incode + "--" + wechatMsg.itype + "--"
                            + wechatMsg.shopname + "--" + wechatMsg.fposflowid);
                            // The post to WeChat runs later from the shared queue and does not
                            // delay the response.
                            WechatMessageQueue.Instance.EnqueueItem(() =>
                            {
                                WechatManager.Instance.PostMessage(ctx, wechatMsg);
                            });
                        }
                    }
                    catch (Exception wexp)
                    {
                        Logger.Error("CY_CardBalancePay", "sendwechatmsg", wexp);
                    }

                    #endregion
                }
                finally
                {
                    // 解除单号占用
                    UnlockCard(ctx, lockCardIds);
                    // Removes the flow id only if this call added it, which frees the id for a
                    // retry after failure or completion.
                    if (flowIdAdded)
                    {
                        CRMCommonService.ConsumeFlowId.Remove(posFlowId);
                    }
                }

            });
            // Logs the elapsed seconds and the whole serialized request. This line is reached only
            // when HandleToken returns normally.
            Logger.Info("CY_Membership_BalancePay", string.Format("{0}s-{1}", (DateTime.Now - start).TotalSeconds.ToString("F"), KDObjectConverter.SerializeObject(contactInfo)));
            return res;
        }

        /// <summary>
        /// Checks every coupon in FCoupons against its stored state and builds one state-update SQL
        /// object per coupon. fOpState 1 marks coupons used, with full bill details. Any other
        /// value requires coupons to be already used and builds a minimal entry. With no coupons
        /// the method returns an empty list, and any invalid coupon throws before any SQL is
        /// returned.
        /// </summary>
        private List<SqlObject> BuildCouponUsed(Context ctx, JToken filter, int fOpState, long orgId, long userID, DateTime opDate,
            string posBillId, string posBillNo, decimal posBillAmt)
        {
            List<SqlObject> sqlObjs = new List<SqlObject>();
            if (filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
            {
                List<CouponStateEntry> stateEntrys = new List<CouponStateEntry>();
                CouponStateEntry stateEntry = null;
                // Missing WeChat and source values become empty strings, and they are stored only
                // for fOpState 1.
                string wechatPublicName = filter.GetValue<string>("FWechatPublicName") ?? "";
                string wechatPublicAPPID = filter.GetValue<string>("FWechatPublicAPPID") ?? "";
                string opSourceType = filter.GetValue<string>("FOpSourceType") ?? "";

                filter["FCoupons"].HandleToken(coupon =>
                {
                    // FCouponId must be present and numeric, or int.Parse throws.
                    int couponId = int.Parse(coupon["FCouponId"].ToString());
                    DataTable dt = CouponService.GetCouponInfo(ctx, orgId, couponId);
                    // Only the first row is used. When no row is found, the coupon is treated as
                    // not found.
                    DataRow dr = dt.Rows.Count > 0 ? dt.Rows[0] : null;
                    if (dr != null)
                    {
                        string couponNo = dr["FCouponNo"].ToString();
                        int state = int.Parse(dr["FState"].ToString());
                        string fpDate, endDateStr, useByShare;
                        fpDate = Convert.ToDateTime(dr["FPublishDate"]).ToString("yyyy-MM-dd");
                        endDateStr = Convert.ToDateTime(dr["FEndTimeStr"]).ToString("yyyy-MM-dd");

                        // Both of the two low bits must be set. Example: state 3 or 7 passes,
                        // while state 1 or 2 throws.
                        if ((state & 3) != 3)
                        {
                            throw new Exception(string.Format(COUPONNOTDISTRIBUTE, couponNo));
                        }
                        // For use (fOpState 1), bit 4 must still be clear, so a coupon is never
                        // marked used twice.
                        if (fOpState == 1)
                        {
                            if ((state & 4) == 4)
                            {
                                throw new Exception(string.Format(COUPONUSED, couponNo));
                            }
                            useByShare = dr["FUSEBYSHARE"].ToString();
                            // With FUSEBYSHARE "1", the share count must reach FUseByShareNum.
                            // Example: FSHARENUM 2 and FUseByShareNum 3 throw, while 3 and 3 pass.
                            if (useByShare == "1" && Convert.ToInt32(dr["FSHARENUM"]) < Convert.ToInt32(dr["FUseByShareNum"]))
                            {
                                throw new Exception(string.Format(COUPONSHAREBYUSE, couponNo));
                            }
                            // The valid window runs from the start of the publish day up to the
                            // end of the end day. AddDays(1) makes the whole end day count.
                            if (opDate < Convert.ToDateTime(fpDate) || opDate >= Convert.ToDateTime(endDateStr).AddDays(1))
                            {
                                throw new Exception(string.Format(COUPONEFFICEDAY, couponNo));
                            }
                            // Only the use path records the operator, time, POS bill, bill amount,
                            // discount from the coupon's "Amt", and the WeChat and source details.
                            stateEntry = new CouponStateEntry
                            {
                                FOrgID = orgId,
                                FOperaterId = userID,
                                FOpTime = opDate,
                                FPOSBillId = posBillId,
                                FPOSBillNo = posBillNo,
                                FPOSBillAmt = posBillAmt,
                                FDiscAmt = decimal.Parse(coupon["Amt"].ToString()),
                                FCouponState = 2,
                                FOpState = fOpState,
                                FWechatPublicName = wechatPublicName,
                                FWechatPublicAPPID = wechatPublicAPPID,
                                FOpSourceType = opSourceType,
                            };

                        }
                        else if (fOpState == 2)
                        {
                            // For fOpState 2, the coupon must already be used, and the entry
                            // carries only the coupon state and the op state.
                            if ((state & 4) != 4)
                            {
                                throw new Exception(string.Format(COUPONNOTUSED, couponNo));
                            }
                            stateEntry = new CouponStateEntry
                            {
                                FCouponState = 2,
                                FOpState = fOpState
                            };
                        }
                        else
                        {
                            // Any other op state value also requires a used coupon and, in
                            // addition, records the POS bill id.
                            if ((state & 4) != 4)
                            {
                                throw new Exception(string.Format(COUPONNOTUSED, couponNo));
                            }
                            stateEntry = new CouponStateEntry
                            {
                                FPOSBillId = posBillId,
                                FCouponState = 2,
                                FOpState = fOpState
                            };
                        }
                        // Medium "1" with type "5" is rejected for every op state, and this check
                        // runs after the state checks. Note that the message here is formatted
                        // with couponId instead of the coupon number.
                        if (dr["FCouponMedium"].ToString() == "1" && dr["FCouponType"].ToString() == "5")
                        {
                            throw new Exception(string.Format(COUPONISRECHARGE, couponId));
                        }

                        // The coupon id is set here for all three branches, each of which left
                        // stateEntry non-null.
                        stateEntry.FCouponId = couponId;
                        stateEntrys.Add(stateEntry);
                    }
                    else
                    {
                        throw new Exception(string.Format(COUPONNOTFOUD, couponId));
                    }
                });
                // SQL is built only after every coupon passed validation, so a single failing
                // coupon yields no updates at all.
                foreach (var item in stateEntrys)
                {
                    sqlObjs.Add(CouponService.GetUpStateSqlObject(item));
                }
            }
            return sqlObjs;
        }

        //记录抽奖结果日志
        private void LogRandomInfo(Context ctx, int forgid, int fguestcardid, decimal frandomrate, DateTime fshopday)
        {
            // Inserts one random-discount log row. Failures are logged and swallowed, so the
            // caller carries on regardless.
            try
            {
                string sqlSelect = string.Format(@"/*dialect*/ insert into T_CRM_GUESTCARDRANDOMLOG(forgid, fshopday, fguestcardid, frandomrate)
									values({0}, '{1}', {2}, {3});", forgid, fshopday, fguestcardid, frandomrate);
                DBUtils.Execute(ctx, sqlSelect);
            }
            catch (Exception exc)
            {
                Logger.Error("CY_logError", "records random discount log error.", exc);
            }
        }

        #endregion

        #region 推送微信支付信息
        /// <summary>
        /// Always returns Result true. The message is only queued, so the response says nothing
        /// about whether WeChat accepted it.
        /// </summary>
        private ResponseInfo SendWxPayMsg(Context ctx, ContactInfo contactInfo)
        {
            var res = new ResponseInfo() { Result = true, ReturnValue = string.Empty };
            contactInfo.PostData.HandleToken(filter =>
            {
                WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                wechatMsg.ntype = 0;
                wechatMsg.incode = filter.GetValue<string>("FThirdPartyId");
                wechatMsg.itype = 1;
                wechatMsg.value = filter.GetValue<decimal>("FAmt");
                wechatMsg.shopid = filter.GetValue<int>("FOrgId");
                wechatMsg.shopname = OrganizationHelper.Instance.GetOrgName(ctx, filter.GetValue<int>("FOrgId"));
                wechatMsg.fposflowid = filter.GetValue<string>("FPOSFlowId");
                // Uses fixed event tags, and ntype 0 here differs from the value 1 set in the
                // payment branch.
                wechatMsg.event_tag = "event_nverguo";
                wechatMsg.action_name = "event_push";
                WechatMessageQueue.Instance.EnqueueItem(() =>
                {
                    WechatManager.Instance.PostMessage(ctx, wechatMsg);
                });

            });
            return res;
        }
        #endregion

        #region 获取receiptId
        /// <summary>
        /// With employeeFlag 1 and a non-empty name, the settlement type is looked up by the
        /// trimmed name, and a result of zero or less throws. All other cases fall back to the
        /// default CRM receipt id.
        /// </summary>
        private int GetReceiptId(Context ctx, int employeeFlag, string employeeFlagName)
        {
            if (employeeFlag == 1 && !string.IsNullOrEmpty(employeeFlagName))
            {
                string strSql = @"/*dialect*/ select top 1 FID from T_BD_SETTLETYPE_L where FNAME = @FName; ";
                // The name is passed as a SQL parameter rather than placed in the statement text.
                int isExists = DBUtils.ExecuteScalar<int>(ctx, strSql, 0, new SqlParam("@FName", KDDbType.String, employeeFlagName.Trim()));
                if (isExists <= 0)
                {
                    throw new Exception(string.Format("当前系统中不存在‘{0}’的结算方式，请先添加！", employeeFlagName.Trim()));
                }
                return isExists;
            }
            return CardCommon.GetDefCRMReceiptId(ctx);
        }
        #endregion

        #region 会员-卡账户-冻结/解冻 FreezeCard
        /// <summary>
        /// Status "B" freezes the card and "A" unfreezes it. The card is identified by its id when
        /// that is positive, otherwise by its number. The result reports success only if the update
        /// touched at least one row.
        /// </summary>
        private ResponseInfo FreezeCard(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo response = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            #region 实体赋值
            int orgId = 0;
            int guestCardId = 0;
            string guestCardNo = string.Empty;
            string status = string.Empty;//A解冻，B冻结
            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                guestCardId = filter.GetValue<int>("FGuestCardId");
                guestCardNo = filter.GetValue<string>("FGuestCardNo");
                status = filter.GetValue<string>("FFreezeStatus");
            });
            // Requires a positive org, either a card id or a card number, and a status of exactly
            // "A" or "B".
            if (orgId <= 0 || (guestCardId <= 0 && string.IsNullOrEmpty(guestCardNo)) || string.IsNullOrEmpty(status) || (status != "B" && status != "A"))
            {
                throw new CustomerException((int)BussException.CRM_PARAM_ERROR, "");
            }
            #endregion
            #region 查询会员卡信息
            // Single quotes in the card number are doubled before it is placed into the filter
            // text.
            string cardFilter = guestCardId > 0 ? string.Format(" and t.FID={0};", guestCardId) : string.Format(" and t.FNUMBER='{0}';", guestCardNo.Replace("'", "''"));
            DynamicObjectCollection dbos = GetGuestCardObject(ctx, orgId, cardFilter);
            if (dbos.Count <= 0)
            {
                throw new CustomerException((int)BussException.CRM_PARAM_CARD_UNFOUND, "");
            }
            // Cards that are forbidden or reported lost cannot change freeze state.
            if (dbos[0]["FForbidStatus"].ToString() == "B" ||
                dbos[0]["FRptLostStatus"].ToString() == "B")
            {
                throw new Exception("卡已被禁用或挂失，不能进行冻结/解冻操作。");
            }
            #endregion
            #region 调用内核命令更新会员冻结表
            // Uses the same id-or-number choice as the lookup, so the update targets the card that
            // was checked above.
            string cardWhere = guestCardId > 0 ? string.Format(" FID={0};", guestCardId) : string.Format(" FNUMBER='{0}';", guestCardNo.Replace("'", "''"));
            string strSql = string.Empty;
            string returnStr = string.Empty;
            if (status == "B")//冻结
            {
                returnStr = "冻结操作成功";
                // Freezing records the current user id and the current time.
                strSql = string.Format(@"/*dialect*/ update T_CRM_GUESTCARD set FFREEZESTATUS='{0}', FFREEZEID={1}, FFREEZEDATE='{2}' where {3}",
                    status, ctx.UserId, DateTime.Now, cardWhere);
            }
            else if (status == "A")//解冻
            {
                returnStr = "解冻操作成功";
                // Unfreezing resets the freeze user to 0 and writes an empty string as the freeze
                // date.
                strSql = string.Format(@"/*dialect*/ update T_CRM_GUESTCARD set FFREEZESTATUS='{0}', FFREEZEID={1}, FFREEZEDATE='{2}' where {3}",
                    status, 0, "", cardWhere);
            }
            else
            {
                throw new Exception("状态参数异常！");
            }

            // Zero affected rows produce Result false with a message instead of an exception.
            var resultCount = DBUtils.Execute(ctx, strSql);
            if (resultCount > 0)
            {
                response = new ResponseInfo { Result = true, ReturnValue = returnStr };
            }
            else
            {
                response = new ResponseInfo { Result = false, ReturnValue = "操作失败，请检查卡状态。" };
            }
            #endregion
            return response;
        }
        #endregion

        #region 查询冻结参数信息
        /// <summary>
        /// The org id is only validated and echoed back. The freeze settings are always read with
        /// the fixed argument 1, whatever org was given.
        /// </summary>
        private ResponseInfo GetFreezedPara(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo res = new ResponseInfo() { Result = false, ReturnValue = string.Empty };
            long orgId = 0;
            contactInfo.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<long>("FOrgId");

            });
            if (orgId <= 0)
            {
                throw new Exception("组织ID参数错误!");
            }
            // The returned object exposes FIsFreeze, StoreFreezeRate and StoreFreezeNum, which are
            // copied into the response under F-prefixed names.
            var dynamic = CardCommon.GetFreezeSettings(ctx, 1);
            var result = new
            {
                FOrgId = orgId,
                FIsFreeze = dynamic.FIsFreeze,
                FStoreFreezeRate = dynamic.StoreFreezeRate,
                FStoreFreezeNum = dynamic.StoreFreezeNum
            };
            res.Result = true;
            res.ReturnValue = result;
            return res;
        }
        #endregion
    }
}
