/*
 * Records a member stored-value recharge whose bonus is paid out in monthly instalments instead of
 * all at once. Request fields are read from the posted JSON and validated. The POS flow id is
 * checked against existing journals and also held in an in-process set, so a concurrent duplicate
 * is refused, and the card is then locked. The matching stored-value scheme gives the bonus amount
 * and the number of months; a journal row, a card balance update, an optional invoice and two
 * frozen-bonus updates run together in one transaction. After commit the bonus is split into
 * monthly freeze bills, a WeChat message may be queued, and the finally block releases the lock
 * and the flow id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.Wechat;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// Returns Result true with the wrapped journal entry on success; every validation or
        /// business failure is reported by throwing rather than by setting Result false.
        /// </summary>
        private ResponseInfo ChargeReturn(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo responseInfo = new ResponseInfo
            {
                Result = true,
                ReturnValue = string.Empty
            };
            // Request values are captured by the HandleToken callback below, so each is declared
            // first with a default that stays in place for any field the callback does not assign.
            long orgId = 0L;
            long waiter = 0L;
            long creditGuest = 0L;
            int userId = 0;
            int sourceType = 0;
            int receiptId = 0;
            int workspaceid = 0;
            int isCreditStore = 0;
            // Defaults to '1' and is copied unchanged into the journal's FPOSCardless.
            char cardless = '1';
            string posFlowId = string.Empty;
            string thirdFlowId = string.Empty;
            string guestCardNo = string.Empty;
            string morecount = string.Empty;
            string creditDesc = string.Empty;
            decimal amt = default(decimal);
            decimal invoiceAmt = default(decimal);
            DateTime shopDay = DateTime.MinValue;
            // Taken once so the card lookup, the journal date and the receipt time all carry the
            // same instant.
            DateTime opTime = DateTime.Now;
            string wechatPublicName = string.Empty;
            string wechatPublicAPPID = string.Empty;
            string invoiceNo = string.Empty;
            string couponNo = string.Empty;
            // The delegate writes into the locals above; the checks that follow only see values
            // after this call returns.
            ContactExtension.HandleToken(contactInfo.PostData, delegate (JToken filter)
            {
                orgId = ContactExtension.GetValue<long>(filter, "FOrgId");
                guestCardNo = ContactExtension.GetValue<string>(filter, "FGuestCardID");
                userId = ContactExtension.GetValue<int>(filter, "FUserID");
                cardless = ContactExtension.GetValue<char>(filter, "FCardless");
                shopDay = ContactExtension.GetValue<DateTime>(filter, "FShopDay");
                amt = ContactExtension.GetValue<decimal>(filter, "FAmt");
                posFlowId = ContactExtension.GetValue<string>(filter, "FPOSFlowId");
                thirdFlowId = ContactExtension.GetValue<string>(filter, "FThirdFlowId");
                waiter = ContactExtension.GetValue<long>(filter, "FWaiter");
                sourceType = ContactExtension.GetValue<int>(filter, "FOpSourceType");
                receiptId = ContactExtension.GetValue<int>(filter, "FReceiptID");
                workspaceid = ContactExtension.GetValue<int>(filter, "FWorkSpaceID");
                morecount = ContactExtension.GetValue<string>(filter, "FMoreCount");
                invoiceAmt = ContactExtension.GetValue<decimal>(filter, "FInvoicedAmount");
                isCreditStore = ContactExtension.GetValue<int>(filter, "FIsCreditStore");
                creditGuest = ContactExtension.GetValue<long>(filter, "FCreditGuest");
                creditDesc = ContactExtension.GetValue<string>(filter, "FAbstract");
                wechatPublicName = ContactExtension.GetValue<string>(filter, "FWechatPublicName");
                wechatPublicAPPID = ContactExtension.GetValue<string>(filter, "FWechatPublicAPPID");
                invoiceNo = ContactExtension.GetValue<string>(filter, "FInvoiceNo");
                couponNo = ContactExtension.GetValue<string>(filter, "FCouponNo");
            });
            // Organisation, flow id, card number and a positive amount are mandatory; a zero or
            // negative amount is rejected here, before any lock is taken.
            if (orgId <= 0 || string.IsNullOrEmpty(posFlowId) || string.IsNullOrEmpty(guestCardNo) || amt <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS);
            }
            // The same bill type id is written to the journal entry below, so this lookup matches
            // earlier journals of this recharge kind with the same flow id in the organisation.
            if (cardJournalService.FPosFlowIdIsExists(ctx, posFlowId, orgId, "f3d3e2e688c441abb293c80a83666f76"))
            {
                throw new CustomerException(MessageHelper.ERROR_POSFLOWISEXISTS);
            }
            // Recharge coupons are refused for this recharge mode; a non-empty coupon number ends
            // the call before anything is written.
            if (!string.IsNullOrEmpty(couponNo))
            {
                throw new Exception("分月返还充值,不支持充值券充值!");
            }
            // Catches a second request with the same flow id that is still in progress in this
            // process and has not yet written a journal, which the database check above cannot
            // see.
            if (CRMCommonService.ContainsFlowId(posFlowId))
            {
                throw new CustomerException(MessageHelper.ERROR_BILLPROCESSING);
            }
            // A missing or non-positive receipt id falls back to the default CRM receipt.
            if (receiptId <= 0)
            {
                receiptId = CardCommon.GetDefCRMReceiptId(ctx);
            }
            DynamicObjectCollection cardInfo = cardJournalService.GetCardInfo(ctx, guestCardNo, orgId, opTime);
            // Only the first row returned is used as the card.
            DynamicObject card = (cardInfo.Count > 0) ? cardInfo[0] : null;
            if (card == null)
            {
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND);
            }
            // Card status is checked before any lock or write.
            CardCommon.VerifyCardStatus(card);
            List<long> lockedCardIds = new List<long>();
            List<SqlObject> journalSqlObjects = new List<SqlObject>();
            List<SqlObject> cardSqlObjects = new List<SqlObject>();
            List<SqlObject> otherSqlObjects = new List<SqlObject>();
            long guestCardId = Convert.ToInt64(card["FGuestCardId"]);

            // Registered before the try so that the finally block, which removes it, runs for
            // every path past this point, including failures while locking.
            CRMCommonService.AddPosFlowId(posFlowId);
            try
            {
                // Lock ids are collected in lockedCardIds so the finally block can release exactly
                // what was locked.
                LockCard(ctx, guestCardNo, guestCardId, ref lockedCardIds);
                decimal presentAmt = 0;//当前充值方案赠送金额
                decimal presentRate = 0;//当前充值方案赠送比例
                int returnNum = 0;//返还期数 分月数
                // Schemes are fetched for the card type, amount, shop day and organisation with
                // kind 4, and only a row whose FPrefKind is "4" is used.
                DynamicObjectCollection presentAmount = common.GetPresentAmount(ctx, card["FGuestCardType"].ToString(), amt, shopDay, orgId, 4);
                DynamicObject storeScheme = null;
                #region 计算金额、积分等
                if (presentAmount.Count > 0)
                {
                    List<DynamicObject> dos = presentAmount.ToList();
                    storeScheme = dos.Find((DynamicObject p) => p["FPrefKind"].ToString() == "4");
                }
                if (storeScheme != null)
                {
                    presentAmt = Convert.ToDecimal(storeScheme["FPRESENTAMT"]);
                    returnNum = Convert.ToInt32(storeScheme["FRETURNNUM"]);//分月返还期数
                    // Both a positive bonus and at least one return month are required; a zero
                    // month count would otherwise divide by zero in the instalment split.
                    if (presentAmt <= 0 || returnNum <= 0)
                        throw new Exception("储值方案参数错误!");
                }
                else
                {
                    throw new Exception("没有适用该会员的储值方案!");
                }

                // Pre-recharge balances and scores are kept so the journal records both the before
                // and after values.
                decimal FLastCurrentBalance = Convert.ToDecimal(card["FCurrentBalance"]);
                decimal FLastPresentBalance = Convert.ToDecimal(card["FPresentBalance"]);
                decimal FLastPrincipalBalance = Convert.ToDecimal(card["FPrincipalBalance"]);
                decimal FLastTotalScore = Convert.ToDecimal(card["FTotalScore"]);
                decimal FLastAccumulativeTotalScore = Convert.ToDecimal(card["FAccumulativeTotalScore"]);
                decimal FLastUsableTotalScore = Convert.ToDecimal(card["FUsableTotalScore"]);
                decimal FLastPledgeAmount = Convert.ToDecimal(card["FPledgeAmount"]);
                JournalEntry journalEntry = new JournalEntry();
                // One sequence call supplies both the journal id and the bill number; the bill
                // number is also the key for the frozen-bonus update and the freeze bills.
                CardJournalSequence cardJournalSequences = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_StoreCard);
                journalEntry.FID = cardJournalSequences.FID;
                journalEntry.FBillNo = cardJournalSequences.FBillNo;
                journalEntry.FBillTypeID = "f3d3e2e688c441abb293c80a83666f76";
                journalEntry.FOpType = "A";
                journalEntry.FPOSFlowId = posFlowId;
                journalEntry.FPOSBillNo = string.Empty;
                journalEntry.FDate = opTime;
                journalEntry.FOrgID = orgId;
                journalEntry.FSerialNo = card["FCardSeriNo"].ToString();
                journalEntry.FGuestID = Convert.ToInt32(card["FGuestID"]);
                journalEntry.FGuestCardID = guestCardId;
                journalEntry.FCardNumber = card["FCardNo"].ToString();
                CurrencyInfo defCurrencyInfo = common.GetDefCurrencyInfo(ctx, orgId, 0);
                journalEntry.FSettleCurrID = defCurrencyInfo.SettleCurrID;
                journalEntry.FExchangeTypeID = defCurrencyInfo.ExchangeTypeID;
                journalEntry.FReceiptTime = opTime;
                journalEntry.FReceiptUserID = userId;
                journalEntry.FWaiter = waiter;
                // Only the first character of the source type's decimal text is stored, e.g. 0
                // gives '0' and 12 gives '1'.
                journalEntry.FOpSourceType = sourceType.ToString()[0];
                journalEntry.FReceiptID = receiptId;
                journalEntry.FWechatPublicName = wechatPublicName;
                journalEntry.FWechatPublicAPPID = wechatPublicAPPID;
                journalEntry.FLastCurrentBalance = FLastCurrentBalance;
                journalEntry.FLastPresentBalance = FLastPresentBalance;
                journalEntry.FLastPrincipalBalance = FLastPrincipalBalance;
                journalEntry.FLastTotalScore = FLastTotalScore;
                journalEntry.FLastAccumulativeTotalScore = FLastAccumulativeTotalScore;
                journalEntry.FLastUsableTotalScore = FLastUsableTotalScore;
                journalEntry.FRealFillingAmount = amt;
                journalEntry.FReceiptAmount = amt;
                journalEntry.FDirectionID = "1";
                journalEntry.FPresentAmount = presentAmt;
                // Stays 0 because this mode uses the scheme's fixed bonus amount, not a rate.
                journalEntry.FPresentRate = presentRate;
                // Example: previous current balance 500, amt 1000, bonus 200 gives store amount
                // 1200, current balance 1700, present balance plus 200 and principal balance plus
                // 1000.
                journalEntry.FStoreAmount = amt + presentAmt;
                journalEntry.FCurrentBalance = FLastCurrentBalance + journalEntry.FStoreAmount;
                journalEntry.FPresentBalance = FLastPresentBalance + presentAmt;
                journalEntry.FPrincipalBalance = FLastPrincipalBalance + amt;
                journalEntry.FPointDecimal = 0;
                journalEntry.FPointRate = 0;
                // This recharge awards no points, so every score carries over unchanged.
                journalEntry.FTotalScore = FLastTotalScore + 0;
                journalEntry.FAccumulativeTotalScore = FLastAccumulativeTotalScore + 0;
                journalEntry.FUsableTotalScore = FLastUsableTotalScore + 0;
                journalEntry.FUserID = userId;
                journalEntry.FWorkSpaceID = workspaceid;
                journalEntry.FShopDay = shopDay;
                journalEntry.FMoreCount = morecount;
                journalEntry.FInvoicedAmount = invoiceAmt;
                journalEntry.FPOSCardless = cardless;
                // A null abstract is stored as an empty string.
                journalEntry.FAbstract = (creditDesc == null) ? "" : creditDesc;
                journalEntry.FThirdFlowId = thirdFlowId;
                CardEntry cardEntry = new CardEntry();
                cardEntry.FID = guestCardId;
                cardEntry.FCurrentBalance = journalEntry.FCurrentBalance;
                cardEntry.FPresentBalance = journalEntry.FPresentBalance;
                cardEntry.FPrincipalBalance = journalEntry.FPrincipalBalance;
                cardEntry.FTotalScore = journalEntry.FTotalScore;
                cardEntry.FAccumulativeTotalScore = journalEntry.FAccumulativeTotalScore;
                cardEntry.FUsableTotalScore = journalEntry.FUsableTotalScore;
                cardEntry.FPresentAmount = presentAmt;
                cardEntry.FStoreAmount = journalEntry.FStoreAmount;
                cardEntry.FPrincipalAmount = amt;
                cardEntry.FPledgeAmount = FLastPledgeAmount;
                // Example: amt 1000 with 300 already invoiced leaves 700 uninvoiced.
                cardEntry.FUnInvoicedAmount = amt - journalEntry.FInvoicedAmount;
                cardEntry.FInvoicedAmount = journalEntry.FInvoicedAmount;
                // The version read with the card goes with the update, and the transaction below
                // treats a row-count mismatch on the card update as a changed account.
                cardEntry.FVersion = Convert.ToInt32(card["FVersion"]);
                // An invoice record is only created when part of the recharge is already invoiced;
                // its SQL goes in the journal batch so it commits or rolls back with the recharge.
                if (cardEntry.FInvoicedAmount > 0)
                {
                    long[] invoiceIds = new SequenceReader(ctx).GetSequence<long>("CRM_MakeInvoice", 1).ToArray();
                    long[] invoiceEntryIds = new SequenceReader(ctx).GetSequence<long>("T_CRM_MAKEINVOICEENTRY", 1).ToArray();
                    List<BillNoInfo> billNo = common.GetBillNo(ctx, "CRM_MakeInvoice", 1);
                    Dictionary<string, object> invoiceData = new Dictionary<string, object>();
                    invoiceData.Add("FID", invoiceIds[0]);
                    invoiceData.Add("FENTRYID", invoiceEntryIds[0]);
                    invoiceData.Add("FBILLNO", billNo[0].BillNo);
                    invoiceData.Add("FORGID", orgId);
                    invoiceData.Add("FGUESTCARDID", guestCardId);
                    invoiceData.Add("FGUESTID", card["FGuestId"]);
                    invoiceData.Add("FINVOICEAMT", cardEntry.FInvoicedAmount);
                    if (string.IsNullOrEmpty(invoiceNo))
                    {
                        invoiceData.Add("FINVOICENO", "");
                    }
                    else
                    {
                        invoiceData.Add("FINVOICENO", invoiceNo);
                    }

                    // The flow id is stored as the invoice note.
                    invoiceData.Add("FNOTE", journalEntry.FPOSFlowId);
                    journalSqlObjects.AddRange(CardCommon.GetInvoiceSqlObj(ctx, invoiceData, false));
                }
                journalSqlObjects.Add(cardJournalService.GetCardJournalSqlObject(journalEntry));
                cardSqlObjects.Add(cardJournalService.GetCardSqlObject(cardEntry));
                #endregion
                #region 分月返还赠送金额

                List<SqlObject> lstSql = new List<SqlObject>();
                // Adds the whole bonus to the card's frozen bonus; the monthly freeze bills
                // created after commit spread this amount over the return months.
                string sql = "update T_CRM_GUESTCARD set FFREEZEPRESENT=FFREEZEPRESENT+@FreezePresent where FID=@FID";
                lstSql.Add(new SqlObject(sql, new List<SqlParam>
                {
                    new SqlParam("@FreezePresent", KDDbType.Decimal, presentAmt),
                    new SqlParam("@FID", KDDbType.Int64, guestCardId)
                }));
                // Targets the journal row by the bill number generated above, so it must run after
                // the journal insert in the same transaction.
                string journalsql = "update T_CRM_CARDJOURNALACCOUNT set FFREEZEPRESENT=@FreezePresent where FBILLNO=@FBillNo";
                lstSql.Add(new SqlObject(journalsql, new List<SqlParam>
                {
                    new SqlParam("@FreezePresent", KDDbType.Decimal, presentAmt),
                    new SqlParam("@FBillNo", KDDbType.String, journalEntry.FBillNo)
                }));

                #endregion
                // The scope has a 10 second timeout, and if Complete is not reached every batch
                // inside is rolled back.
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 0, 10)))
                {
                    int cardRowCount = cardSqlObjects.Count;
                    // The number of affected rows must equal the number of card statements; any
                    // shortfall throws and nothing in the scope is kept.
                    if (cardRowCount != DBUtils.ExecuteBatch(ctx, cardSqlObjects))
                    {
                        throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED);
                    }
                    DBUtils.ExecuteBatch(ctx, journalSqlObjects);
                    if (otherSqlObjects.Count > 0)
                    {
                        DBUtils.ExecuteBatch(ctx, otherSqlObjects);
                    }
                    // The frozen-bonus updates run last, after the journal row they target has
                    // been written.
                    DBUtils.ExecuteBatch(ctx, lstSql);
                    transactionScope.Complete();
                }
                // The response is set right after commit, so failures in the block below no longer
                // change what the caller receives.
                responseInfo.ReturnValue = ContactExtension.Warp(journalEntry);
                #region 截断金额生成冻结账单

                // Errors in the freeze-bill setup or the WeChat message are only logged; the
                // recharge is already committed.
                try
                {
                    // Example: bonus 100 over 3 months gives 33 for the first two months and 100 -
                    // 33*2 = 34 for the last, so the instalments always add up to the bonus.
                    int divedePreAmt = (int)(presentAmt / returnNum);//前面期数返还金额  向下取整
                    decimal lastPreAmt = presentAmt - (divedePreAmt * (returnNum - 1));//最后一期/余数
                    List<StoreFreezeEntity> storeFreezeEntityLst = new List<StoreFreezeEntity>();

                    DateTime today = DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00");//当前日期
                    // Steps back to the first day of the current month so each instalment falls on
                    // the first of a later month.
                    DateTime lastDate = today.AddDays(1 - today.Day);//当前月第一天

                    for (int i = 0; i < returnNum; i++)
                    {
                        StoreFreezeEntity storeFreeze = new StoreFreezeEntity();
                        storeFreeze.FGUESTCARDID = guestCardId.ToString();
                        storeFreeze.FSTOREBILLNO = journalEntry.FBillNo;
                        storeFreeze.FSTOREBILLID = cardJournalSequences.FID.ToString();
                        storeFreeze.FFREEZESTATE = "1";
                        storeFreeze.FUNFREEZECONDITION = "2";
                        storeFreeze.FFREEZEREAL = 0;
                        // Every month but the last takes the truncated share; the last takes the
                        // remainder.
                        if (i < returnNum - 1)
                        {
                            storeFreeze.FFREEZEPRESENT = divedePreAmt;
                            storeFreeze.FFREEZEAMT = divedePreAmt;
                        }
                        else//最后一份,余额
                        {
                            storeFreeze.FFREEZEPRESENT = lastPreAmt;
                            storeFreeze.FFREEZEAMT = lastPreAmt;
                        }
                        storeFreeze.FFREEZEDATETIME = DateTime.Now;
                        // Month i unfreezes on the first day of month i+1 after the current one,
                        // so the first instalment is due on the first of next month.
                        storeFreeze.FUNFREEZEDATETIME = lastDate.AddMonths(i + 1);
                        storeFreezeEntityLst.Add(storeFreeze);
                    }
                    // Freeze bills are written on a separate task outside the committed
                    // transaction, and this method does not wait for it to finish.
                    Task.Factory.StartNew(() =>
                    {
                        CardCommon.AddFreezeBillBatch(ctx, storeFreezeEntityLst);
                    });

                    //微信消息推送
                    if (card["FThirdPartyType"].ToString().Equals("1") && !string.IsNullOrEmpty(card["FThirdPartyId"].ToString()))
                    {
                        WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                        wechatMsg.ntype = 1;
                        wechatMsg.incode = card["FThirdPartyId"].ToString();
                        wechatMsg.itype = 2;
                        wechatMsg.value = Decimal.Round(amt, 2);
                        wechatMsg.curvalue = Decimal.Round(cardEntry.FCurrentBalance, 2);
                        wechatMsg.score = Decimal.Round(0, 2);
                        wechatMsg.curscore = Decimal.Round(cardEntry.FUsableTotalScore, 2);
                        wechatMsg.shopname = OrganizationHelper.Instance.GetOrgName(ctx, orgId);
                        wechatMsg.presentvalue = Decimal.Round(journalEntry.FPresentAmount, 2);
                        wechatMsg.beforevalue = Decimal.Round(journalEntry.FLastCurrentBalance, 2);
                        wechatMsg.shopid = (long)((int)orgId);
                        wechatMsg.fposflowid = posFlowId;
                        wechatMsg.freezeamt = presentAmt;
                        // Posting is queued rather than done inline, so the response does not wait
                        // for WeChat.
                        WechatMessageQueue.Instance.EnqueueItem(() =>
                        {
                            WechatManager.Instance.PostMessage(ctx, wechatMsg);
                        });
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("StoreCardError", "储值成功后，送券或推送微信消息出错：", ex);
                }
                #endregion
            }
            finally
            {
                // Runs on success and on every exception after the flow id was registered, so
                // neither the card lock nor the flow id stays held.
                UnlockCard(ctx, lockedCardIds);
                CRMCommonService.RemoveFlowId(posFlowId);
            }
            return responseInfo;
        }
    }
}
