/*
 * Posts a card consumption (direction 1) or reverses one (direction 2) for a POS flow id against a
 * guest card. It looks up and verifies the card, reserves the flow id in the shared ConsumeFlowId
 * set and locks the card. It then builds card-update and journal SQL in memory. Card updates and
 * journal rows commit together in one transaction scope. WeChat messages, freeze release, coupon
 * notices and commission then run outside the transaction, and their errors are only logged. A
 * finally block always unlocks the card and releases the flow id this call reserved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Kingdee.BOS;
using IxbeNo.DE.Contracts.CRM;
using Newtonsoft.Json.Linq;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.CRM.Contracts;
using System.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.App;
using IxbeNo.DE.Core;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Common;
using Kingdee.BOS.Orm;
using System.Data.Common;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using Kingdee.BOS.Log;
using Kingdee.BOS.Resource;
using IxbeNo.DE.App.Core.Entry;

namespace IxbeNo.DE.App.Core.CRM
{
	public partial class MembershipService : IMembershipService
	{
		/// <summary>
		/// opSourceType is overwritten with the first character of FOpSourceType only when that
		/// field is non-empty. Otherwise the caller's value is kept and stamped on every journal
		/// entry.
		/// </summary>
		private void ConsumeCard(Context ctx, JToken filter, ResponseInfo responseInfo, ref char opSourceType)
		{
			long FOrgId = filter.GetValue<long>("FOrgId");
			if (!(filter.GetValue<DateTime>("FShopDay") == null))
			{
				DateTime FDate = DateTime.Now;
				string posFlowId = filter.GetValue<string>("FPOSFlowId");
				string posBillId = filter.GetValue<string>("FPOSBillId");
				// The flow id is required because it keys the in-flight set, the duplicate check
				// and the reversal lookup.
				if (string.IsNullOrEmpty(posFlowId))
				{
					throw new CustomerException(MessageHelper.ERROR_FLOWIDISNULL);
				}
				string FPOSBillNo = filter.GetValue<string>("FPOSBillNo");
				decimal fposBillAmt = filter.GetValue<decimal>("FPOSBillAmt");
				string opSourceTypeText = filter.GetValue<string>("FOpSourceType");
				if (!string.IsNullOrEmpty(opSourceTypeText))
				{
					opSourceType = filter.GetValue<string>("FOpSourceType")[0];
				}
				string guestCardNo = filter.GetValue<string>("FGuestCardNo");
				// A null card number becomes an empty string, and quotes are doubled before the
				// number is embedded in the filter.
				DynamicObjectCollection guestCards = GetGuestCardObject(ctx, (int)FOrgId, string.Format(" and t.FNUMBER in ('{0}')", (guestCardNo ?? string.Empty).Replace("'", "''")));
				DynamicObject guestCard = guestCards.Count > 0 ? guestCards[0] : null;
				if (guestCard == null)
				{
					throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND);
				}
				CardCommon.VerifyCardStatus(guestCard);
				int guestId = Convert.ToInt32(guestCard["FGuestId"]);
				long guestCardId = Convert.ToInt64(guestCard["FGuestCardId"]);
				int referees = Convert.ToInt32(guestCard["FREFEREES"]);
				decimal freezeReal = Convert.ToDecimal(guestCard["FFreezereal"]);
				decimal freezePresent = Convert.ToDecimal(guestCard["FFreezepresent"]);

				WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
				List<long> couponIds = new List<long>();
				List<SqlObject> journalSqlObjects = new List<SqlObject>();
				List<SqlObject> cardSqlObjects = new List<SqlObject>();
				List<long> lockedCardIds = new List<long>();
				bool flowIdAdded = false;
				try
				{
					// A false result from Add is treated as the same flow id already being
					// processed, and the call is rejected.
					if (!CRMCommonService.ConsumeFlowId.Add(posFlowId))
					{
						throw new CustomerException(MessageHelper.ERROR_BILLPROCESSING);
					}
					// This flag lets the finally block remove the flow id only when this call
					// added it. A rejected duplicate therefore cannot free another call's
					// reservation.
					flowIdAdded = true;
					// LockCard fills lockedCardIds. The finally block passes that list to
					// UnlockCard even when later steps throw.
					LockCard(ctx, guestCardNo, guestCardId, ref lockedCardIds);
					bool singleResult = false;
					int directionId = filter.GetValue<int>("FDirectionId");
					if (directionId == 1)
					{
						/*加独占锁，防止相同流水号重复提交多次*/
						lock (consumeCardlockObj)
						{
							// The existence check runs under consumeCardlockObj. A flow id already
							// journalled as a consumption of this bill type is rejected.
							int recordCount = CardCommon.CheckJournalAcountRecord(ctx, posFlowId, directionId.ToString(), CardCommon.KXF_BILLTYPEID);
							if (recordCount > 0)
							{
								throw new CustomerException(MessageHelper.ERROR_POSFLOWISEXISTS, "ERROR_POSFLOWISEXISTS");
							}
						}

						// The singleResult out flag decides below whether the response holds one
						// total entry or a list.
						List<ReceiptInfo> receiptInfos = CardCommon.GetReceiptInfos(filter, out singleResult);
						if (receiptInfos.Count <= 0)
						{
							throw new Exception("缺少支付信息参数");
						}
						foreach (ReceiptInfo receiptInfo in receiptInfos)
						{
							string deductMessage = string.Empty;
							// For pay type 49, CalculateDeductRate fills cardBalanceReceiptInfo.
							// Its principal and present parts are later subtracted from the card
							// balances. A false result aborts with the helper's message.
							if (receiptInfo.FPayType == 49)
							{
								if (!CardCommon.CalculateDeductRate(ctx, (int)FOrgId, receiptInfo.FAmt, Convert.ToDecimal(guestCard["FPrincipalBalance"]), Convert.ToDecimal(guestCard["FPresentBalance"]), out receiptInfo.cardBalanceReceiptInfo, out deductMessage, freezeReal, freezePresent))
								{
									throw new Exception(deductMessage);
								}
							}
						}
						List<JournalEntry> journalEntries = new List<JournalEntry>();
						List<CardEntry> cardEntries = new List<CardEntry>();
						List<JournalEntry> resultEntries = new List<JournalEntry>();
						decimal pointTotal = default(decimal);
						decimal presentAmt = default(decimal);
						decimal deductionTotal = default(decimal);
						decimal principalAmt = default(decimal);
						decimal currentBalance = Convert.ToDecimal(guestCard["FCurrentBalance"]);
						decimal presentBalance = Convert.ToDecimal(guestCard["FPresentBalance"]);
						decimal principalBalance = Convert.ToDecimal(guestCard["FPrincipalBalance"]);
						Convert.ToDecimal(guestCard["FAccumulativeTotalScore"]);
						decimal lastAccumulativeTotalScore = Convert.ToDecimal(guestCard["FAccumulativeTotalScore"]);
						decimal lastUsableTotalScore = Convert.ToDecimal(guestCard["FUsableTotalScore"]);
						decimal pledgeAmount = Convert.ToDecimal(guestCard["FPledgeAmount"]);
						string cardNumber = guestCard["FGuestCardNo"].ToString();
						guestCard["FSerialNo"].ToString();
						// totalEntry keeps the balances and scores as read before this
						// consumption. The consumed amounts are derived from it, and it is the
						// entry returned to the caller.
						JournalEntry totalEntry = new JournalEntry
						{
							FOrgID = FOrgId,
							FPOSFlowId = posFlowId,
							FDirectionID = directionId.ToString(),
							FGuestCardID = guestCardId,
							FCardNumber = cardNumber,
							FLastCurrentBalance = currentBalance,
							FLastPrincipalBalance = principalBalance,
							FLastPresentBalance = presentBalance,
							FLastAccumulativeTotalScore = lastAccumulativeTotalScore,
							FLastUsableTotalScore = lastUsableTotalScore
						};
						CurrencyInfo defCurrencyInfo = commonService.GetDefCurrencyInfo(ctx, FOrgId, 0L);
						foreach (ReceiptInfo payInfo in receiptInfos)
						{
							JournalEntry entry = CardCommon.ParseJournalEntry(ctx, guestCard, filter, defCurrencyInfo, payInfo);
							journalEntries.Add(entry);
							// Deductions are summed only for pay type 55. Points are summed for
							// every receipt.
							if (payInfo.FPayType == 55)
							{
								deductionTotal += entry.FDeductionDecimal;
							}
							pointTotal += entry.FPointDecimal;
							if (payInfo.FPayType == 49)
							{
								principalAmt += payInfo.cardBalanceReceiptInfo.FPrincipalAmt;
								presentAmt += payInfo.cardBalanceReceiptInfo.FPresentAmt;
							}
						}
						// Example: principal 100, present 20, and a receipt split 25 principal and
						// 5 present give principal 75, present 15 and current 90.
						principalBalance -= principalAmt;
						presentBalance -= presentAmt;
						currentBalance = principalBalance + presentBalance;
						// Example: usable 50, points 10 and deduction 70 give -10, which is
						// rejected before any SQL runs.
						lastUsableTotalScore = lastUsableTotalScore + pointTotal - deductionTotal;
						if (lastUsableTotalScore < decimal.Zero)
						{
							throw new CustomerException(MessageHelper.ERROR_SCORECONSUME);
						}
						lastAccumulativeTotalScore += pointTotal;
						// One CardEntry is built for the card. It carries FVersion as read, and
						// the consumed amounts are the before-minus-after differences (25 and 5 in
						// the example above).
						cardEntries.Add(new CardEntry
						{
							FID = guestCardId,
							FCurrentBalance = currentBalance,
							FPresentBalance = presentBalance,
							FPrincipalBalance = principalBalance,
							FAccumulativeTotalScore = lastAccumulativeTotalScore,
							FUsableTotalScore = lastUsableTotalScore,
							FPresentConsumeAmount = totalEntry.FLastPresentBalance - presentBalance,
							FRelConsumeAmount = totalEntry.FLastPrincipalBalance - principalBalance,
							FPledgeAmount = pledgeAmount,
							FVersion = Convert.ToInt32(guestCard["FVersion"])
						});
						foreach (CardEntry card in cardEntries)
						{
							cardSqlObjects.Add(cardJournalService.GetCardSqlObject(card));
						}
						totalEntry.FPrincipalBalance = principalBalance;
						totalEntry.FPresentBalance = presentBalance;
						totalEntry.FCurrentBalance = totalEntry.FPrincipalBalance + totalEntry.FPresentBalance;
						totalEntry.FUsableTotalScore = lastUsableTotalScore;
						totalEntry.FPointDecimal = pointTotal;
						resultEntries.Add(totalEntry);
						// Entries are sorted first, so the running score chain follows
						// JournalEntry.Compare order. Each entry after the first takes its Last*
						// scores from the previous entry's results. The first entry keeps the
						// Last* values ParseJournalEntry gave it.
						journalEntries.Sort(JournalEntry.Compare);
						for (int i = 0; i < journalEntries.Count; i++)
						{
							journalEntries[i].FOpSourceType = opSourceType;
							// Each journal entry gets its own id and bill number from the sequence
							// helper.
							CardJournalSequence cardJournalSequences = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_ConsumeCard);
							journalEntries[i].FID = cardJournalSequences.FID;
							journalEntries[i].FBillNo = cardJournalSequences.FBillNo;
							journalEntries[i].FDate = DateTime.Now;
							if (i > 0)
							{
								journalEntries[i].FLastTotalScore = journalEntries[i - 1].FTotalScore;
								journalEntries[i].FLastAccumulativeTotalScore = journalEntries[i - 1].FAccumulativeTotalScore;
								journalEntries[i].FLastUsableTotalScore = journalEntries[i - 1].FUsableTotalScore;
								journalEntries[i].FTotalScore = journalEntries[i].FLastTotalScore + journalEntries[i].FPointDecimal - journalEntries[i].FDeductionDecimal;
								journalEntries[i].FAccumulativeTotalScore = journalEntries[i].FLastAccumulativeTotalScore + journalEntries[i].FPointDecimal;
								journalEntries[i].FUsableTotalScore = journalEntries[i].FLastUsableTotalScore + journalEntries[i].FPointDecimal - journalEntries[i].FDeductionDecimal;
							}
							else
							{
								journalEntries[i].FTotalScore = journalEntries[i].FLastTotalScore + journalEntries[i].FPointDecimal - journalEntries[i].FDeductionDecimal;
								journalEntries[i].FAccumulativeTotalScore = journalEntries[i].FLastAccumulativeTotalScore + journalEntries[i].FPointDecimal;
								journalEntries[i].FUsableTotalScore = journalEntries[i].FLastUsableTotalScore + journalEntries[i].FPointDecimal - journalEntries[i].FDeductionDecimal;
							}
							journalSqlObjects.Add(cardJournalService.GetCardJournalSqlObject(journalEntries[i]));
						}
						// posBillId must parse as an int here, or int.Parse throws before anything
						// is written.
						journalSqlObjects.AddRange(crmCommonService.GetBillFoodSqlObjests(ctx, (int)FOrgId, int.Parse(posBillId), filter["FOrderDetail"]));
						// The WeChat message is filled only for third-party type "1" with a
						// non-empty third-party id. Otherwise incode stays empty and no message is
						// queued after commit.
						if (guestCard["FThirdPartyType"].ToString() == "1" && !string.IsNullOrEmpty(guestCard["FThirdPartyId"].ToString()))
						{
							wechatMsg.ntype = 1;
							wechatMsg.incode = guestCard["FThirdPartyId"].ToString();
							wechatMsg.itype = 1;
							wechatMsg.value = decimal.Round(fposBillAmt, 2);
							wechatMsg.curvalue = decimal.Round(currentBalance, 2);
							wechatMsg.score = decimal.Round(pointTotal, 2);
							wechatMsg.curscore = decimal.Round(lastUsableTotalScore, 2);
							wechatMsg.shopname = OrganizationHelper.Instance.GetOrgName(ctx, FOrgId);
							wechatMsg.shopid = (int)FOrgId;
							wechatMsg.fposflowid = posFlowId;
						}
						responseInfo.Result = true;
						if (singleResult)
						{
							responseInfo.ReturnValue = resultEntries.ElementAt(0);
						}
						else
						{
							responseInfo.ReturnValue = resultEntries;
						}
					}
					else if (directionId == 2)
					{
						/*加独占锁，防止相同流水号重复提交多次*/
						lock (consumeCardlockObj)
						{
							int recordCount = CardCommon.CheckJournalAcountRecord(ctx, posFlowId, "1", CardCommon.KXF_BILLTYPEID);
							if (recordCount <= 0)
							{
								throw new Exception(string.Format("当前流水号不存在：{0}。", posFlowId));
							}
						}
						// GetWriteoffSqlObj also supplies the WeChat message through its out
						// parameter, replacing the one created above.
						journalSqlObjects.AddRange(CardCommon.GetWriteoffSqlObj(ctx, (int)FOrgId, posFlowId, FDate, (int)ctx.UserId, out wechatMsg));
						journalSqlObjects.AddRange(CardCommon.GetCRMPosBillFoodWriteOffSql(ctx, (int)FOrgId, int.Parse(posBillId)));
						responseInfo.Result = true;
						responseInfo.ReturnValue = ResManager.LoadKDString("冲销成功", "016002000000841", SubSystemType.BOS);
					}
					// Coupon-usage SQL is added for both directions. The coupon ids used for
					// notices are collected only for consumption.
					journalSqlObjects.AddRange(BuildCouponUsed(ctx, filter, directionId, FOrgId, (int)ctx.UserId, FDate, posBillId, FPOSBillNo, fposBillAmt));
					if (directionId == 1 && filter["FCoupons"] != null && filter["FCoupons"].Count() > 0)
					{
						filter["FCoupons"].HandleToken(delegate (JToken coupon)
						{
							couponIds.Add(coupon.GetValue<long>("FCouponId"));
						});
					}

					// The card batch must affect exactly one row per statement. A mismatch throws
					// before Complete, so the journal rows are not committed either. Reversals
					// build no card statements and skip this check.
					using (KDTransactionScope kdTransactionScope = new KDTransactionScope(TransactionScopeOption.Required))
					{
						if (cardSqlObjects.Count > 0 && cardSqlObjects.Count != DBUtils.ExecuteBatch(ctx, cardSqlObjects))
						{
							throw new CustomerException(MessageHelper.ERROR_ACCOUNTCHANGED);
						}
						DBUtils.ExecuteBatch(ctx, journalSqlObjects);
						kdTransactionScope.Complete();
					}
					// Everything after commit is best-effort. A failure here is logged, while the
					// response already set still reports success.
					try
					{
						if (!string.IsNullOrEmpty(wechatMsg.incode))
						{
							WechatMessageQueue.Instance.EnqueueItem(delegate
							{
								WechatManager.Instance.PostMessage(ctx, wechatMsg);
							});
						}
						if (directionId == 1)
						{
							// The freeze release runs on a background task that is not awaited.
							Task.Factory.StartNew(delegate
							{
								CardCommon.ConsumeOffFreeze(ctx, guestCardId);
							});
							foreach (long couponId in couponIds)
							{
								string couponSql = string.Format("/*dialect*/select t.FNUMBER, ISNULL(t.FBATCHRULEID,0)FBATCHRULEID,t.FCouponType ,a.FACTIVITYID,CONVERT(DECIMAL(23,10),t.FPUBLISHDATE) FPublishDate,CONVERT(DECIMAL(23,10), t.FENDTIME) FEndTime,t.FPrizeString from T_CRM_COUPON t left join T_CRM_CouponBatchCreate a on a.FID= t.FBATCHRULEID where t.FID={0}", couponId);
								DynamicObjectCollection couponRows = DBUtils.ExecuteDynamicObject(ctx, couponSql);
								if (couponRows.Count > 0)
								{
									DynamicObject dy = couponRows[0];
									int ruleId = Convert.ToInt32(dy["FBATCHRULEID"]);
									string activeId = Convert.ToString(dy["FACTIVITYID"]);
									decimal publishDate = Convert.ToDecimal(dy["FPublishDate"]);
									decimal endDate = Convert.ToDecimal(dy["FEndTime"]);
									string prizeString = Convert.ToString(dy["FPrizeString"]);
									// ISNULL in the query turns a missing batch rule into 0, and
									// those coupons get no WeChat notice.
									if (ruleId > 0)
									{
										WechatMessageQueue.Instance.EnqueueItem(delegate
										{
											WechatManager.Instance.ConsumeCoupon(ctx, ruleId, Convert.ToInt32(dy["FCouponType"]), Convert.ToString(dy["FNUMBER"]), activeId, publishDate, endDate, prizeString);
										});
									}
								}
							}
							// Commission is recorded only when both the guest id and the referee
							// id are positive.
							if (guestId > 0 && referees > 0)
							{
								CardCommon.CommissionRelation(ctx, FOrgId, guestId, referees, fposBillAmt, posFlowId);
							}
						}
						if (directionId == 2 && guestId > 0 && referees > 0)
						{
							CardCommon.ShareJournalCancel(ctx, posFlowId);
						}
					}
					catch (Exception ex)
					{
						Logger.Error("CY_CONSUMESENDWXMSG", "ConsumeCard", ex);
					}
				}
				finally
				{
					// This runs on success and on every exception, including the duplicate-flow
					// rejection. In that case flowIdAdded is false and the other call's entry
					// stays.
					UnlockCard(ctx, lockedCardIds);
					if (flowIdAdded)
					{
						CRMCommonService.ConsumeFlowId.Remove(posFlowId);
					}
				}
			}
		}
	}
}
