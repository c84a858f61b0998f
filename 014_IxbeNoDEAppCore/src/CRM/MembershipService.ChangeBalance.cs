/*
 * Applies a direct signed change to a member card's principal balance, gift balance, points and
 * uninvoiced recharge amount, with no points calculation and no consumption document.
 * ChangeBalance reads the request fields, may check the card password, and returns early if the
 * POS flow id is already recorded. It then locks the card through network control, rereads
 * balances, validates the change by direction and business type, and commits the card update and a
 * journal row as one batch. LockCard records each lock it takes in the list that the finally block
 * hands to DeleteNetworkCtrl, and consumeCardlockObj serializes the duplicate check and the batch
 * write inside this process.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.ServiceHelper.CRM;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using IxbeNo.Core;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.VerificationHelper;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.CRM;


namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 会员服务层
    /// </summary>
    public partial class MembershipService : IMembershipService
    {
        /// <summary>
        /// 变更会员卡金额
        /// 本金、赠金正数:充值增加;本金、赠金负数:消费减少
        /// 积分正数:积分增加消费返积分;积分负数:支付消耗积分
        /// 仅做金额变更,不计算积分、不生成消费单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo ChangeBalance(Context ctx, ContactInfo contactInfo)
        {
            // Result starts false and is set true only on the duplicate-flow path or after a
            // successful commit; every failure throws instead of returning false.
            ResponseInfo responseInfo = new ResponseInfo { Result = false, ReturnValue = string.Empty };

            long orgId = 0;
            string guestCardNo = string.Empty;

            // The modu values are signed deltas taken from the request; for a consumption request
            // the principal and gift deltas are later replaced by the split that
            // CalculateDeductRate returns.
            decimal moduPricipalAmt = 0;    //本次变化的本金增加为正,减少为负"
            decimal moduPresentAmt = 0;//本次变化的赠金增加为正,减少为负"
            decimal moduScore = 0;  //本次变化的积分增加为正,减少为负"
            decimal moduUnInvoicedAmount = 0;   //本次变化的未开票充值挂账增加为正,减少为负"

            string posFlowId = string.Empty;
            string note = string.Empty;
            string sendMessage = string.Empty;
            string opSourceType = "0";

            // Together with drection this picks the validation branch: drection "1" branches move
            // money and require zero points, drection "2" branches move points and require zero
            // principal and gift.
            string bType = "0"; //业务类型：消费、充值(1消费,2充值)
            string needDString = string.Empty;
            string dString = string.Empty;

            string drection = "0";
            // The lambda assigns the outer locals, so everything below sees the request values
            // that HandleToken passed to it through the filter.
            ContactExtension.HandleToken(contactInfo.PostData, (filter) =>
            {
                orgId = ContactExtension.GetValue<long>(filter, "FOrgId");
                guestCardNo = ContactExtension.GetValue<string>(filter, "FGuestCardNo");

                posFlowId = ContactExtension.GetValue<string>(filter, "FPOSFlowId");
                moduPricipalAmt = ContactExtension.GetValue<decimal>(filter, "FModuPricipalAmt");
                moduPresentAmt = ContactExtension.GetValue<decimal>(filter, "FModuPresentAmt");
                moduScore = ContactExtension.GetValue<decimal>(filter, "FModuScore");
                moduUnInvoicedAmount = ContactExtension.GetValue<decimal>(filter, "FModuUnInvoicedAmount");
                note = ContactExtension.GetValue<string>(filter, "FNote");
                sendMessage = ContactExtension.GetValue<string>(filter, "FSendMessage");
                opSourceType = ContactExtension.GetValue<string>(filter, "FOpSourceType");
                drection = ContactExtension.GetValue<string>(filter, "FDrection");
                bType = ContactExtension.GetValue<string>(filter, "FBType");
                // An empty type falls back to "0", which matches none of the four branches below,
                // so no type-specific validation runs and the deltas are applied as sent, subject
                // only to the later points and availability checks.
                if (string.IsNullOrEmpty(bType))
                {
                    bType = "0";
                }
                needDString = ContactExtension.GetValue<string>(filter, "FNeedDString");
                dString = ContactExtension.GetValue<string>(filter, "FDString");
            });

            // 安全密码
            if (needDString == "1")
            {
                // The password is checked only when the request sets FNeedDString to "1", and the
                // check runs before any lock is taken.
                if (!CardCommon.IsPwdTrue(ctx, guestCardNo, dString))
                {
                    throw new CustomerException(MessageHelper.ERROR_FPASSWORD);
                }
            }

            // The same POS flow id and constant string were checked before, so the request is
            // treated as already applied: it returns Result true with ReturnValue "1" and changes
            // nothing, except that source type "7" gets ERROR_ORDEREXIST instead.
            lock (consumeCardlockObj)
            {
                if (cardJournalService.FPosFlowIdIsExists(ctx, posFlowId, orgId, "005056946b2ebeee11e405a9473aed76"))
                {
                    if (opSourceType == "7")
                    {
                        throw new CustomerException(MessageHelper.ERROR_ORDEREXIST);
                    }
                    responseInfo.Result = true;
                    responseInfo.ReturnValue = "1";    //变更流水已经存在
                    return responseInfo;
                }
            }

            List<long> lockCards = new List<long>();
            // This first read only proves the card exists for this card number, org and current
            // time, and supplies FGuestCardId and the status needed before locking.
            DynamicObjectCollection cardInfos = cardJournalService.GetCardInfo(ctx, guestCardNo, orgId, DateTime.Now);
            DynamicObject cardInfo = cardInfos.Count > 0 ? cardInfos[0] : null;
            if (cardInfo == null)
            {
                throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND);
            }


            #region 需要提交后更新卡账户
            List<Kingdee.BOS.App.Data.SqlObject> insertSqlObject = new List<SqlObject>();

            long guestCardId = Convert.ToInt64(cardInfo["FGuestCardId"]);

            try
            {
                // The status is verified on the pre-lock read; the post-lock reread below is used
                // for balances only.
                CardCommon.VerifyCardStatus(cardInfo);

                // Throws ERROR_CARDLOCKED if the card is already held; the id enters lockCards
                // only when the lock succeeds.
                LockCard(ctx, guestCardNo, guestCardId, ref lockCards);

                // 锁卡后重新读取卡账户余额
                cardInfos = cardJournalService.GetCardInfo(ctx, guestCardNo, orgId, DateTime.Now);
                cardInfo = cardInfos.Count > 0 ? cardInfos[0] : null;
                if (cardInfo == null)
                {
                    throw new CustomerException(MessageHelper.ERROR_MEMBERNOTFOUND);
                }

                // These pre-change values become the "last" columns in the journal and the
                // response; for example principal 100, gift 20 and a principal delta of +50 give
                // new principal 150 and new total 170.
                decimal currentBalance = Convert.ToDecimal(cardInfo["FCurrentBalance"]);
                decimal principalBalance = Convert.ToDecimal(cardInfo["FPrincipalBalance"]);
                decimal presentBalance = Convert.ToDecimal(cardInfo["FPresentBalance"]);
                decimal usableTotalScore = Convert.ToDecimal(cardInfo["FUsableTotalScore"]);
                decimal unInvoicedAmount = Convert.ToDecimal(cardInfo["FUnInvoicedAmount"]);

                decimal newPrincipalBalance = principalBalance + moduPricipalAmt;   //新本金余额
                decimal newPresentBalance = presentBalance + moduPresentAmt; //新赠金余额
                decimal newTotalBalance = newPrincipalBalance + newPresentBalance;  //新的总的余额
                decimal newUsableTotalScore = usableTotalScore + moduScore;   //新的可用总积分 

                // Frozen amounts are not spendable; the availability check below subtracts them
                // from the new balances.
                decimal frPrincipalAmount = Convert.ToDecimal(cardInfo["FFreezereal"]);  //已冻结本金
                decimal frPresentAmount = Convert.ToDecimal(cardInfo["FFreezepresent"]);  //已冻结赠金

                #region 业务类型：消费

                CardBalanceReceiptInfo info = new CardBalanceReceiptInfo();
                // For a money consumption the caller sends the total to deduct as a negative
                // principal delta with gift and points zero. CalculateDeductRate splits the
                // absolute amount between principal and gift, using the current and frozen
                // balances. If it returns principal 25 and gift 5 for a request of -30, the deltas
                // become -25 and -5.
                if (drection == "1" && bType == "1")
                {
                    if (moduPricipalAmt >= 0) { throw new Exception(string.Format("账户本金减少类型:{0},本金参数应小于0!", moduPricipalAmt)); }
                    if (moduPresentAmt != 0) { throw new Exception(string.Format("账户本金减少类型:{0},赠金参数应为0!", moduPresentAmt)); }
                    if (moduScore != 0) { throw new Exception(string.Format("账户本金减少类型:{0},积分参数应为0!", moduScore)); }

                    string ret = string.Empty;
                    if (!CardCommon.CalculateDeductRate(ctx, (int)orgId,
                                                             Math.Abs(moduPricipalAmt), principalBalance, presentBalance,
                                                             out info, out ret, frPrincipalAmount, frPresentAmount))
                    {
                        // On failure CalculateDeductRate reports its reason through ret, which
                        // becomes the exception message.
                        throw new Exception(ret);
                    }
                    //获赠方向为正
                    moduPricipalAmt = -info.FPrincipalAmt;
                    // The new balances must be recomputed here because the values set earlier used
                    // the raw request delta, not the principal/gift split.
                    newPrincipalBalance = principalBalance + moduPricipalAmt;

                    moduPresentAmt = -info.FPresentAmt;
                    newPresentBalance = presentBalance + moduPresentAmt;

                    newTotalBalance = newPrincipalBalance + newPresentBalance;

                }
                //业务类型：充值
                else if (drection == "1" && bType == "2")
                {
                    // A money recharge needs non-negative principal and gift deltas, at least one
                    // of them non-zero, and no points delta.
                    if (moduPricipalAmt < 0) { throw new Exception(string.Format("账户金额增加类型:{0},本金参数应大于或等于0!", moduPricipalAmt)); }
                    if (moduPresentAmt < 0) { throw new Exception(string.Format("账户金额增加类型:{0},赠金参数应大于或等于0!", moduPresentAmt)); }
                    if (moduPricipalAmt == 0 && moduPresentAmt == 0) { throw new Exception("账户金额增加类型,本金参数、赠金参数不能全为0!"); }
                    if (moduScore != 0) { throw new Exception(string.Format("账户金额增加类型:{0},积分参数应为0!", moduScore)); }
                }
                //业务类型：积分减少，本金赠金为0，积分为负数
                else if (drection == "2" && bType == "1")
                {
                    // A points deduction leaves both money balances untouched and requires a
                    // strictly negative points delta.
                    if (moduPricipalAmt != 0) { throw new Exception(string.Format("账户积分减少类型:{0},本金参数应为0!", moduPricipalAmt)); }
                    if (moduPresentAmt != 0) { throw new Exception(string.Format("账户积分减少类型:{0},赠金参数应为0!", moduPresentAmt)); }
                    if (moduScore >= 0) { throw new Exception(string.Format("账户积分减少类型:{0},积分参数应小于0!", moduScore)); }
                }
                //业务类型：积分增加，本金赠金为0，积分增加为正数
                else if (drection == "2" && bType == "2")
                {
                    // A points addition leaves both money balances untouched and requires a
                    // strictly positive points delta.
                    if (moduPricipalAmt != 0) { throw new Exception(string.Format("账户积分增加类型:{0},本金参数应为0!", moduPricipalAmt)); }
                    if (moduPresentAmt != 0) { throw new Exception(string.Format("账户积分增加类型:{0},赠金参数应为0!", moduPresentAmt)); }
                    if (moduScore <= 0) { throw new Exception(string.Format("账户积分增加类型:{0},积分参数应大于0!", moduScore)); }
                }
                // These two checks run for any negative points delta, whatever the branch: points
                // already below zero are rejected, and so is a result below zero, e.g. points 40
                // with delta -50 gives -10 and throws.
                if (moduScore < 0 && usableTotalScore < 0)
                {
                    throw new Exception("调整负积分时调整前积分不能为负数，调整前积分:" + usableTotalScore);
                }
                if (moduScore < 0 && newUsableTotalScore < 0)
                {
                    throw new Exception("调整负积分额度不能小于调整前积分，调整前积分:" + usableTotalScore);
                }

                // No branch validates the uninvoiced delta; it is added as sent.
                decimal newUnInvoicedAmount = unInvoicedAmount + moduUnInvoicedAmount;

                #region 校验发生额与可用额
                // The check uses available balance, the new balance minus the frozen amount, and
                // it runs for recharges too; principal 100, frozen 30 and a delta of -80 give 20 -
                // 30 < 0, so it throws.
                if ((newPrincipalBalance - frPrincipalAmount) < 0)
                {
                    throw new Exception("可用本金不足或本金金额异常!");
                }

                if ((newPresentBalance - frPresentAmount) < 0)
                {
                    throw new Exception("可用赠金不足或赠金金额异常!");
                }
                #endregion

                decimal fAccumulativePrincipalAmount = Convert.ToDecimal(cardInfo["FAccumulativePrincipalAmount"]);  //累计获得本金
                decimal fAccumulativePresent = Convert.ToDecimal(cardInfo["FAccumulativePresent"]);  //累计获得赠送金额
                decimal fAccumulativeTotalScore = Convert.ToDecimal(cardInfo["FAccumulativeTotalScore"]);  //累计获得积分 

                // The accumulated figures are not increased by the delta: each is raised to the
                // new balance only when the new balance exceeds it, so accumulated principal 500
                // with new principal 150 stays 500.
                decimal newAccumulativePrincipalAmount = newPrincipalBalance > fAccumulativePrincipalAmount ? newPrincipalBalance : fAccumulativePrincipalAmount;
                decimal newAccumulativePresent = newPresentBalance > fAccumulativePresent ? newPresentBalance : fAccumulativePresent;
                decimal newAccumulativeTotalScore = newUsableTotalScore > fAccumulativeTotalScore ? newUsableTotalScore : fAccumulativeTotalScore;

                // FCURRENTBALANCE is written as new principal plus new gift, so the stored total
                // always matches its two parts after this update.
                string modifyBalanceSql = @"/*dialect*/update T_CRM_GUESTCARD set FCURRENTBALANCE=@FCURRENTBALANCE, FPRINCIPALBALANCE=@FPRINCIPALBALANCE, 
											FPRESENTBALANCE=@FPRESENTBALANCE, FUSABLETOTALSCORE=@FUSABLETOTALSCORE, FUNINVOICEDAMOUNT=@FUNINVOICEDAMOUNT,
											FAccumulativePrincipalAmount=@FAccumulativePrincipalAmount,FAccumulativePresent=@FAccumulativePresent, FAccumulativeTotalScore=@FAccumulativeTotalScore
											where FID=@FGUESTCARDID;";
                List<SqlParam> modifyBalanceObject = new List<SqlParam>() 
				{
                    new SqlParam("@FCURRENTBALANCE", KDDbType.Decimal, newTotalBalance),
					new SqlParam("@FPRINCIPALBALANCE", KDDbType.Decimal, newPrincipalBalance),
					new SqlParam("@FPRESENTBALANCE", KDDbType.Decimal, newPresentBalance),
					new SqlParam("@FUSABLETOTALSCORE", KDDbType.Decimal, newUsableTotalScore),
					new SqlParam("@FUNINVOICEDAMOUNT", KDDbType.Decimal, newUnInvoicedAmount),
					new SqlParam("@FAccumulativePrincipalAmount", KDDbType.Decimal, newAccumulativePrincipalAmount),
                    new SqlParam("@FAccumulativePresent", KDDbType.Decimal, newAccumulativePresent),
					new SqlParam("@FAccumulativeTotalScore", KDDbType.Decimal, newAccumulativeTotalScore),
					new SqlParam("@FGUESTCARDID", KDDbType.Int64, guestCardId)
				};

                // The update is only queued here; it runs later in the same batch as the journal
                // insert, so neither is written without the other.
                insertSqlObject.Add(new SqlObject(modifyBalanceSql, modifyBalanceObject));
                #endregion
                #region 插入储值卡账户调整日志
                // The journal row's id comes from the CRM_CARDJOURNALACCOUNT sequence, and its
                // bill number comes from the DE_CRM_CardModulate numbering rule.
                long seq = new SequenceReader(ctx).GetSequence<long>("CRM_CARDJOURNALACCOUNT", 1).ToArray().ElementAt(0);

                string billno = common.GetBillNo(ctx, "DE_CRM_CardModulate", 1).FirstOrDefault().BillNo;    //储值卡账户调整
                // The row records before and after values for balances, points and uninvoiced
                // amount, plus the final deltas (after any consumption split). FOPTYPE is fixed at
                // 'I', the direction at 0 and the status at 'C'. FBILLTYPEID takes the same
                // constant string passed to FPosFlowIdIsExists.
                string insertBalanceSql = @"/*dialect*/
								INSERT INTO  T_CRM_CARDJOURNALACCOUNT 
									   ( FID 
									   , FBILLTYPEID 
									   , FBILLNO 
									   , FORGID 
									   , FDATE 
									   , FGUESTID 
									   , FUSERID 
									   , FOPTYPE 
									   , FGUESTCARDID 
									   , FCARDNUMBER 
									   , FSERIALNO 
									   , FDIRECTIONID 
									   , FLASTCURRENTBALANCE 
									   , FLASTPRINCIPALBALANCE 
									   , FLASTPRESENTBALANCE 
									   , FCURRENTBALANCE 
									   , FPRINCIPALBALANCE 
									   , FPRESENTBALANCE 
									   , FLASTUSABLETOTALSCORE 
									   , FUSABLETOTALSCORE           
									   , FNOTE 
									   , FDOCUMENTSTATUS 
									   , FCREATORID 
									   , FCREATEDATE 
									   , FMODIFIERID 
									   , FMODIFYDATE 
									   , FAPPROVERID 
									   , FAPPROVEDATE 
									   , FPOSFLOWID 
									   , FGUESTCARDINTERID 
									   , FMODUPRINCIPALAMT 
									   , FMODUPRESENTAMT 
									   , FMODUSCORE 
									   , FLASTUNINVOICEDAMOUNT 
									   , FMODUUNINVOICEDAMOUNT
									   , FUNINVOICEDAMOUNT 
									   , FOPSOURCETYPE 
									   , FUSERTOKEN
                                       , FBTYPE 
									)
								 VALUES
									   (
										 @FID 
										,'005056946b2ebeee11e405a9473aed76' 
										,@FBILLNO 
										,@FORGID 
										,@FDATE 
										,@FGUESTID 
										,@FUSERID 
										,'I' 
										,@FGUESTCARDID 
										,@FCARDNUMBER 
										,@FSERIALNO 
										,0 
										,@FLASTCURRENTBALANCE 
										,@FLASTPRINCIPALBALANCE 
										,@FLASTPRESENTBALANCE 
										,@FCURRENTBALANCE 
										,@FPRINCIPALBALANCE 
										,@FPRESENTBALANCE 
										,@FLASTUSABLETOTALSCORE 
										,@FUSABLETOTALSCORE           
										,@FNOTE 
										,'C' 
										,@FUSERID 
										,@FDATE 
										,@FUSERID 
										,@FDATE 
										,@FUSERID 
										,@FDATE 
										,@FPOSFLOWID 
										,@FGUESTCARDID 
										,@FMODUPRINCIPALAMT 
										,@FMODUPRESENTAMT 
										,@FMODUSCORE 
										,@FLASTUNINVOICEDAMOUNT 
										,@FMODUUNINVOICEDAMOUNT
										,@FUNINVOICEDAMOUNT 
										,@FOPSOURCETYPE
										,@FUSERTOKEN 
                                        ,@FBTYPE
									   );";
                // One DateTime.Now value is used for FDATE and for the create, modify and approve
                // dates, all by the context user; an empty source type is stored as "0".
                List<SqlParam> insertParameterBalance = new List<
                    SqlParam>() 
				{
					new SqlParam("@FID", KDDbType.Int64, seq),
					new SqlParam("@FBILLNO", KDDbType.String, billno),
					new SqlParam("@FORGID", KDDbType.Int64, orgId),
					new SqlParam("@FDATE", KDDbType.DateTime, DateTime.Now),
					new SqlParam("@FGUESTID", KDDbType.Int64, cardInfo["FGuestID"]),
					new SqlParam("@FUSERID", KDDbType.Int64, ctx.UserId),
					new SqlParam("@FGUESTCARDID", KDDbType.Int64, guestCardId),
					new SqlParam("@FCARDNUMBER", KDDbType.String, guestCardNo),
					new SqlParam("@FSERIALNO", KDDbType.String, cardInfo["FCardSeriNo"]),
					new SqlParam("@FLASTCURRENTBALANCE", KDDbType.Decimal, currentBalance),
					new SqlParam("@FLASTPRINCIPALBALANCE", KDDbType.Decimal, principalBalance),
					new SqlParam("@FLASTPRESENTBALANCE", KDDbType.Decimal, presentBalance),
					new SqlParam("@FLASTUSABLETOTALSCORE", KDDbType.Decimal, usableTotalScore),
					new SqlParam("@FCURRENTBALANCE", KDDbType.Decimal, newTotalBalance),
					new SqlParam("@FPRINCIPALBALANCE", KDDbType.Decimal, newPrincipalBalance),
					new SqlParam("@FPRESENTBALANCE", KDDbType.Decimal, newPresentBalance),
					new SqlParam("@FUSABLETOTALSCORE", KDDbType.Decimal, newUsableTotalScore),
					new SqlParam("@FNOTE", KDDbType.String, note),
					new SqlParam("@FPOSFLOWID", KDDbType.String, posFlowId),
					new SqlParam("@FMODUPRINCIPALAMT", KDDbType.Decimal, moduPricipalAmt),
					new SqlParam("@FMODUPRESENTAMT", KDDbType.Decimal, moduPresentAmt),
					new SqlParam("@FMODUSCORE", KDDbType.Decimal, moduScore),
					new SqlParam("@FLASTUNINVOICEDAMOUNT", KDDbType.Decimal, unInvoicedAmount),
					new SqlParam("@FUNINVOICEDAMOUNT", KDDbType.Decimal, newUnInvoicedAmount),
					new SqlParam("@FMODUUNINVOICEDAMOUNT", KDDbType.Decimal, moduUnInvoicedAmount),
                    new SqlParam("@FOPSOURCETYPE", KDDbType.String, string.IsNullOrEmpty(opSourceType) ? "0" : opSourceType),
					new SqlParam("@FUSERTOKEN", KDDbType.String, contactInfo.UserToken),
                    new SqlParam("@FBTYPE", KDDbType.String, bType),

				};
                insertSqlObject.Add(new SqlObject(insertBalanceSql, insertParameterBalance));
                #endregion
                // Complete is reached only when ExecuteBatch returns, so the card update and the
                // journal insert commit together or not at all.
                lock (consumeCardlockObj)
                {
                    using (KDTransactionScope ts = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                    {
                        DBUtils.ExecuteBatch(ctx, insertSqlObject);
                        ts.Complete();
                    }
                }
                //返回变更前后的余额
                responseInfo.ReturnValue = new
                {
                    FGuestCardId = guestCardId,
                    FGuestCardNo = guestCardNo,
                    FLastCurrentBalance = currentBalance,
                    FLastPrincipalBalance = principalBalance,
                    FLastPresentBalance = presentBalance,
                    FLastUsableTotalScore = usableTotalScore,
                    FLastUnInvoiedAmount = unInvoicedAmount,
                    FModuPricipalAmt = moduPricipalAmt,
                    FModuPresentAmt = moduPresentAmt,
                    FModuScore = moduScore,

                    FCurrentBalance = newTotalBalance,
                    FPrincipalBalance = newPrincipalBalance,
                    FPresentBalance = newPresentBalance,
                    FUsableTotalScore = newUsableTotalScore,
                    FUnInvoicedAmount = newUnInvoicedAmount,
                };
                // Result becomes true only after the commit; anything thrown by the notification
                // below reaches the catch blocks after the balances are already saved.
                responseInfo.Result = true;
                #region 会员变动通知
                // The notification is sent only when FSendMessage is "1". Its target is the card's
                // FTHIRDPARTYID where FTHIRDPARTYTYPE is '1'. Its amount is the combined money
                // delta rounded to two places, e.g. -25 and -5 give -30.00.
                if (sendMessage == "1")
                {
                    string getThirdpartyidsql = string.Format(@"/*dialect*/ select FTHIRDPARTYID from T_CRM_GUESTCARD where FID = {0} and FTHIRDPARTYTYPE='1' ;", guestCardId);
                    WechatTemplateMessage msgModel = new WechatTemplateMessage();
                    msgModel.ntype = 1;
                    msgModel.incode = DBUtils.ExecuteScalar<string>(ctx, getThirdpartyidsql, "");
                    msgModel.itype = 8;
                    msgModel.value = decimal.Round(moduPricipalAmt + moduPresentAmt, 2);
                    msgModel.curvalue = decimal.Round(newTotalBalance, 2);
                    msgModel.score = decimal.Round(moduScore, 2);
                    msgModel.curscore = decimal.Round(newUsableTotalScore, 2);
                    msgModel.shopid = orgId;
                    msgModel.shopname = OrganizationHelper.Instance.GetOrgName(ctx, orgId);
                    WechatManager.Instance.PostMessage(ctx, msgModel);
                }
                #endregion
            }
            catch (CustomerException cex)
            {
                // Only the error code is carried into the new exception.
                throw new CustomerException(cex.errorCode);
            }
            catch (Exception ex)
            {
                // The log entry records org, card number and POS flow id; the rethrown exception
                // carries only the original message.
                Logger.Error("CY_MembershipCharge_ERROR", string.Format("FOrgId={0},FGuestCardNo={1},FPOSFlowId={2}", orgId, guestCardNo, posFlowId), ex);
                throw new Exception(ex.Message);
            }
            finally
            {
                // This releases whatever LockCard added; if locking never succeeded the list is
                // empty.
                netWorkCtrl.DeleteNetworkCtrl(ctx, lockCards, NetCtrlCode);
            }
            #endregion

            return responseInfo;
        }

        /// <summary>
        /// 锁卡
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guestCardNo"></param>
        /// <param name="lockCards"></param>
        internal static void LockCard(Context ctx, string guestCardNo, long guestCardId, ref List<long> lockCards)
        {
            // The lock row uses the context's current organization, not the org id from the
            // request; a false result means the card is already held.
            if (!netWorkCtrl.InsertNetworkCtrl(ctx, guestCardId, guestCardNo, NetCtrlCode, ctx.CurrentOrganizationInfo.ID))
            {
                throw new CustomerException(MessageHelper.ERROR_CARDLOCKED);
            }

            // The id is added only after a successful insert, so callers that release lockCards
            // free only locks this call actually took.
            lockCards.Add(guestCardId);
        }

        /// <summary>
        /// 解锁卡
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="cardIds"></param>
        internal static void UnlockCard(Context ctx, List<long> cardIds)
        {
            // An empty list skips the DeleteNetworkCtrl call entirely.
            if (cardIds.Count > 0)
            {
                netWorkCtrl.DeleteNetworkCtrl(ctx, cardIds, NetCtrlCode);
            }
        }

        /// <summary>
        /// 构建错误信息
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static JSONObject BuildErrorJsonObject(string errorCode, string errorMessage)
        {
            // The returned object always has exactly the two keys ErrorCode and ErrorMessage,
            // holding the values as given.
            JSONObject errorObject = new JSONObject();
            errorObject.Add("ErrorCode", errorCode);
            errorObject.Add("ErrorMessage", errorMessage);
            return errorObject;
        }

    }
}
