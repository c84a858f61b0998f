/*
 * Handles stored-value card operations for a membership service: writing off a recharge by its POS
 * flow id, attaching a third-party flow id to journal rows, reporting whether a flow id is known,
 * and booking a card consumption. Each entry point reads its arguments from contactInfo.PostData
 * through HandleToken and checks them against journal and card rows. Each returns a ResponseInfo
 * whose Result starts false and is set true only on success. The write-off and the consumption
 * take LockCard before changing balances and release it through UnlockCard in a finally block.
 * Both run their writes inside a KDTransactionScope, and most failures are raised as exceptions
 * rather than returned.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        #region 储值扣回
        /// <summary>
        /// 储值扣回
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo ChargeOff(Context ctx, ContactInfo contactInfo)
        {
            // res starts as a failure with an empty value, and only the successful path at the end
            // replaces it.
            ResponseInfo res = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };
            int orgId = 0;
            string posFlowId = string.Empty;
            // orgId and posFlowId stay 0 and empty if the token lacks them, and the check below
            // turns that into an invalid-params error.
            contactInfo.PostData.HandleToken(token =>
            {
                orgId = token.GetValue<int>("FOrgId");
                posFlowId = token.GetValue<string>("FPOSFlowId");
            });
            if (orgId <= 0 || string.IsNullOrEmpty(posFlowId))
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }

            DynamicObjectCollection dyc = null;
            // The journal read is serialised through the shared consumeCardlockObj monitor. The
            // card itself is locked later, and the data is read again at that point.
            lock (MembershipService.consumeCardlockObj)
            {
                dyc = cardJournalService.GetChargeJournalInfoDetail(ctx, posFlowId, orgId);
            }
            List<SqlObject> sqlArray = new List<SqlObject>();
            StringBuilder errors = new StringBuilder();
            // An unknown flow id fails at once, before the other checks, because those checks
            // index dyc[0].
            if (dyc.Count <= 0)
            {
                throw new Exception(string.Format("当前流水号不存在：{0}。", posFlowId));
            }

            // A row with direction "2" fails the whole request immediately with
            // ERROR_POSBILLRECALLED. The rules after it only collect messages.
            if (dyc.Any(r => r["FDirectionId"].ToString() == "2"))
            {
                throw new CustomerException(MessageHelper.ERROR_POSBILLRECALLED, "");
            }

            // From here each failed rule appends a line to errors instead of throwing, so the
            // caller gets every reason in one exception once all the checks have run.
            if (dyc.Any(r => Convert.ToInt32(r["FPushedToOtherRecAmt"]) > 0 || Convert.ToInt32(r["FPushedToRecAmt"]) > 0))
            {
                errors.AppendLine("当前单据已下推其他应收单或收款单，不能被冲销。");
            }

            if (dyc.Any(r => r["FOpSourceType"].ToString() == "0"))
            {
                errors.AppendLine("储值冲销仅限于非Cloud端操作的记录。");
            }

            // The card must report status "0"; any other value adds the card-state message.
            if (dyc.Any(r => r["CardStatus"].ToString() != "0"))
            {
                errors.AppendLine("业务会员卡不处于已审核、未禁用、未挂失、未冻结状态。");
            }

            // One journal row is expected per flow id and organisation. A second row is reported
            // as a data error, and the balance checks below still look only at the first row.
            if (dyc.Count > 1)
            {
                errors.AppendLine("当前储值单据数据异常，请联系管理员处理。");
            }

            if (dyc.Any(r => r["FUNFREEZECONDITION"].ToString() == "2"))
            {
                errors.AppendLine("此单参与了分月返还活动,不允许冲销!");
            }

            // The write-off takes the recharge's amounts back off the card, so each balance must
            // cover what is being removed. Example: a principal balance of 80 against a real
            // filling amount of 100 adds the principal shortage message.
            DynamicObject crjObj = dyc[0];
            if (Convert.ToDecimal(crjObj["CardPrincipalBalance"]) < Convert.ToDecimal(crjObj["FRealFillingAmount"]))
            {
                errors.AppendLine("会员卡本金余额不足，不能冲销。");
            }

            if (Convert.ToDecimal(crjObj["CardPresentBalance"]) < Convert.ToDecimal(crjObj["FPresentAmount"]))
            {
                errors.AppendLine("会员卡赠金余额不足，不能冲销。");
            }

            if (Convert.ToDecimal(crjObj["CardUsableTotalScore"]) < Convert.ToDecimal(crjObj["FPointDecimal"]))
            {
                errors.AppendLine("会员卡积分不足，不能冲销。");
            }

            if (dyc.Any(r => Convert.ToInt32(r["FSETTLECATEGORY"]) == 201))
            {
                errors.AppendLine("充值券储值不能被冲销");
            }
            if (errors.Length > 0)
            {
                throw new Exception(errors.ToString());
            }
            // Gift coupons are handled only when the journal row carries both a coupon id and a
            // guest id greater than zero.
            if (Convert.ToInt64(dyc[0]["FCouponId"]) > 0 && Convert.ToInt64(dyc[0]["FGuestId"]) > 0)
            {
                string couponQuery = string.Format(@"/*dialect*/select FID, FCardJournalId, FUseStatus, FGuestId from T_CRM_COUPON  where FCARDJOURNALID={0};", crjObj["FID"]);
                DynamicObjectCollection dcollection = DBUtils.ExecuteDynamicObject(ctx, couponQuery);
                if (dcollection.Count > 0)
                {
                    // If any linked coupon has FUseStatus "B", the write-off stops with the
                    // coupon-used message, and nothing has been written yet.
                    if (dcollection.Any(r => r["FUseStatus"].ToString() == "B"))
                    {
                        throw new Exception("储值赠送优惠券已使用，不能冲销。");
                    }

                    List<long> couponIds = dcollection.Select(r => Convert.ToInt64(r["FID"])).ToList();

                    // The coupons are detached from the guest and given forbid status 'B'. This
                    // update is only queued here and runs in the same batch as the write-off.
                    string couponUpStr = string.Format(@"/*dialect*/update T_CRM_COUPON SET FGuestID=0, FFORBIDSTATUS='B' where FID in ({0});", string.Join(",", couponIds));
                    sqlArray.Add(new SqlObject(couponUpStr, new List<SqlParam>()));
                }
            }

            #region 更改会员卡状态
            // LockCard fills lockNumbers through ref, so the finally block releases exactly what
            // was taken, even when LockCard or a later step throws.
            List<long> lockNumbers = new List<long>();
            try
            {
                LockCard(ctx, crjObj["FCardNumber"].ToString(), Convert.ToInt64(crjObj["FGuestCardId"]), ref lockNumbers);
                // The journal and card figures are read again under the card lock; the checks
                // above only hold if nothing has changed since the first read.
                DynamicObjectCollection lockedDyc = cardJournalService.GetChargeJournalInfoDetail(ctx, posFlowId, orgId);
                // A difference in row count, card status or any of the four card figures on the
                // first row aborts with a retry message before any SQL runs.
                if (lockedDyc.Count != dyc.Count
                    || lockedDyc[0]["CardStatus"].ToString() != crjObj["CardStatus"].ToString()
                    || Convert.ToDecimal(lockedDyc[0]["CardCurrentBalance"]) != Convert.ToDecimal(crjObj["CardCurrentBalance"])
                    || Convert.ToDecimal(lockedDyc[0]["CardPrincipalBalance"]) != Convert.ToDecimal(crjObj["CardPrincipalBalance"])
                    || Convert.ToDecimal(lockedDyc[0]["CardPresentBalance"]) != Convert.ToDecimal(crjObj["CardPresentBalance"])
                    || Convert.ToDecimal(lockedDyc[0]["CardUsableTotalScore"]) != Convert.ToDecimal(crjObj["CardUsableTotalScore"]))
                {
                    throw new Exception("会员卡数据已变更，请重试。");
                }
               
                // CardChargeWriteOff returns the statements that reverse the recharge. The update
                // that marks the journal row cancelled is appended after them, so both run in one
                // batch.
                sqlArray.AddRange(cardJournalService.CardChargeWriteOff(ctx, dyc.ToList()));
                sqlArray.Add(new SqlObject(@"/*dialect*/update T_CRM_CARDJOURNALACCOUNT set FISCANCELED=1 where FID=@FID;", new SqlParam("@FID", KDDbType.Int64, crjObj["FID"])));
                // The result reports old and new figures computed from the first read. Example: a
                // current balance of 500 with a store amount of 200 gives CurrentBalance 300.
                // Usable points of 40 with FPointDecimal 15 give ChangedScore -15 and
                // UsableTotalScore 25.
                var resultInfo = new
                {
                    OrgId = orgId,
                    POSFlowId = posFlowId,
                    GuestCardId = crjObj["FGuestCardId"],
                    CardNumber = crjObj["FCardNumber"],
                    ActionType = 2,
                    OldCurrentBalance = crjObj["CardCurrentBalance"],
                    OldPrincipalBalance = crjObj["CardPrincipalBalance"],
                    OldPresentBalance = crjObj["CardPresentBalance"],
                    OldAccumulativeTotalScore = crjObj["CardAccumulativeTotalScore"],
                    OldUsableTotalScore = crjObj["CardUsableTotalScore"],
                    CurrentBalance = Convert.ToDecimal(crjObj["CardCurrentBalance"]) -
                                     Convert.ToDecimal(crjObj["FStoreAmount"]),
                    PrincipalBalance = Convert.ToDecimal(crjObj["CardPrincipalBalance"]) -
                                       Convert.ToDecimal(crjObj["FRealFillingAmount"]),
                    PresentBalance = Convert.ToDecimal(crjObj["CardPresentBalance"]) -
                                     Convert.ToDecimal(crjObj["FPresentAmount"]),
                    ChangedScore = Convert.ToDecimal(crjObj["FPointDecimal"]) * -1,
                    UsableTotalScore = Convert.ToDecimal(crjObj["CardUsableTotalScore"]) -
                                       Convert.ToDecimal(crjObj["FPointDecimal"])
                };
                
                // The queued statements, including any coupon update, execute in one scope opened
                // with TransactionScopeOption.Required and commit only if Complete is reached.
                using (KDTransactionScope tx = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    DBUtils.ExecuteBatch(ctx, sqlArray);
                    tx.Complete();
                }
                // Result is set only after the batch has run. WriteOffFreeze and the notification
                // that follow are outside the transaction scope.
                res.Result = true;
                res.ReturnValue = resultInfo;
                CardCommon.WriteOffFreeze(ctx, Convert.ToInt64(crjObj["FGuestCardId"]), Convert.ToInt64(crjObj["FID"]));
                string wechatquery = "/*dialect*/select FTHIRDPARTYID from T_CRM_GUESTCARD where FNUMBER=@FNUMBER;";
                // The message carries the written-off principal and points as absolute values
                // rounded to two places. curvalue uses the current balance read before the
                // write-off, while curscore subtracts the points.
                WechatTemplateMessage wechatMsg = new WechatTemplateMessage();
                wechatMsg.ntype = 1;
                // incode is the card's FTHIRDPARTYID, looked up by card number, with "" passed as
                // the default.
                wechatMsg.incode = DBUtils.ExecuteScalar<string>(ctx, wechatquery, "", new SqlParam("@FNUMBER", KDDbType.String, crjObj["FCardNumber"].ToString()));
                wechatMsg.itype = 12;
                wechatMsg.value = Math.Abs(decimal.Round(Convert.ToDecimal(crjObj["FRealFillingAmount"]), 2));
                wechatMsg.curvalue = decimal.Round(Convert.ToDecimal(crjObj["CardCurrentBalance"]), 2);
                wechatMsg.score = Math.Abs(decimal.Round(Convert.ToDecimal(crjObj["FPointDecimal"]), 2));
                wechatMsg.curscore = decimal.Round(Convert.ToDecimal(crjObj["CardUsableTotalScore"])
                                                                            - Convert.ToDecimal(crjObj["FPointDecimal"]), 2);
                wechatMsg.shopname = OrganizationHelper.Instance.GetOrgName(ctx, orgId);
                wechatMsg.shopid = orgId;
                wechatMsg.fposflowid = posFlowId;
                // The post is handed to WechatMessageQueue as a delegate instead of being called
                // here. The delegate captures ctx and wechatMsg.
                WechatMessageQueue.Instance.EnqueueItem(() =>
                {
                    WechatManager.Instance.PostMessage(ctx, wechatMsg);
                });
            }
            finally
            {
                // UnlockCard runs on every exit from the try, including the stale-data case and
                // batch failures.
                UnlockCard(ctx, lockNumbers);
            }
            #endregion
            return res;
        }
        #endregion

        #region 储值添加第三方交易流水
        /// <summary>
        /// 储值添加第三方交易流水号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo AddThirdFlowId(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo res = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };
            string thirdFlowId = string.Empty;
            string posFlowId = string.Empty;
            // Neither value is checked for empty; an empty flow id simply matches no row and ends
            // in the not-found error.
            contactInfo.PostData.HandleToken(token =>
            {
                posFlowId = token.GetValue<string>("FPOSFlowId");
                thirdFlowId = token.GetValue<string>("FThirdFlowId");
            });

            // Only rows with direction '2' count, both for this existence check and for the update
            // and read-back below. Other rows with the same flow id are left untouched.
            string queryStr = @"/*dialect*/select  FPOSFLOWID from T_CRM_CARDJOURNALACCOUNT t where FPOSFLOWID=@FPOSFLOWID and FDIRECTIONID='2'";
            DynamicObjectCollection dyresult = DBUtils.ExecuteDynamicObject(ctx, queryStr, null, null, CommandType.Text, new SqlParam("@FPOSFLOWID", KDDbType.String, posFlowId));
            if (dyresult.Count <= 0)
            {
                throw new Exception(string.Format("当前流水号不存在：{0}。", posFlowId));
            }
            string upStr = @"/*dialect*/update T_CRM_CARDJOURNALACCOUNT set FTHIRDFLOWID=@FTHIRDFLOWID where FPOSFLOWID=@FPOSFLOWID and FDIRECTIONID='2'";
            try
            {
                // The update changes every direction-'2' row that shares the flow id, so more than
                // one row can receive the same third-party id.
                DBUtils.Execute(ctx, upStr, new List<SqlParam>
                {
                    new SqlParam("@FTHIRDFLOWID", KDDbType.String, thirdFlowId),
                    new SqlParam("@FPOSFLOWID", KDDbType.String, posFlowId)
                });
            }
            catch (Exception)
            {
                // Any exception from the update is replaced by a failure message that contains the
                // flow id.
                throw new Exception(string.Format("{0}交易流水号写入失败!：。", posFlowId));
            }
            // The read-back returns the stored values under the aliases FPOSFlowId and
            // FThirdFlowId, and only its first row goes back to the caller.
            string getQuery = @"/*dialect*/select FPOSFLOWID as FPOSFlowId, FTHIRDFLOWID as FThirdFlowId from T_CRM_CARDJOURNALACCOUNT  where FPOSFLOWID=@FPOSFLOWID and FDIRECTIONID='2' ";
            DynamicObjectCollection dy = DBUtils.ExecuteDynamicObject(ctx, getQuery, null, null, CommandType.Text, new SqlParam("@FPOSFLOWID", KDDbType.String, posFlowId));
            res.Result = true;
            res.ReturnValue = dy[0];

            return res;
        }
        #endregion
        #region 获取储值单数据
        /// <summary>
        /// 获取储值单数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetChargeBill(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo res = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };
            string posFlowId = string.Empty;
            contactInfo.PostData.HandleToken(token =>
            {
                // The key here is read as "FPosFlowId", with a different casing from the other
                // entry points in this file.
                posFlowId = token.GetValue<string>("FPosFlowId");
            });

            // An empty flow id is returned as a failed response with a message instead of being
            // thrown.
            if (string.IsNullOrEmpty(posFlowId))
            {
                res.Result = false;
                res.ReturnValue = "充值单流水号为空";
            }
            else
            {
                string query = @"/*dialect*/select COUNT(1) from T_CRM_CARDJOURNALACCOUNT where FPOSFLOWID=@FPOSFLOWID and FOPTYPE='A'";
                int count = DBUtils.ExecuteScalar<int>(ctx, query, 0, new SqlParam("@FPOSFLOWID", KDDbType.String, posFlowId));
                dynamic result = null;
                // Name is "0" when the journal already has a row for this flow id with FOPTYPE
                // 'A'. Otherwise it is "1" when CRMCommonService.ContainsFlowId accepts the flow
                // id, and "2" when neither holds. The checks run in that order, so a flow id known
                // to both reports "0".
                if (count > 0)
                {
                    result = new
                    {
                        Name = "0"
                    };
                }
                else if (CRMCommonService.ContainsFlowId(posFlowId))
                {
                    result = new
                    {
                        Name = "1"
                    };
                }
                else
                {
                    result = new
                    {
                        Name = "2"
                    };
                }

                res.Result = true;
                res.ReturnValue = result;
            }

            return res;
        }

        #endregion 获取储值单数据

        #region 存储台账表数据
        #region 并发处理商业版
        /// <summary>
        /// Books a card consumption. All work runs inside the token callback, so res is only filled
        /// once the callback has finished. Balance problems collected in errors are passed on to
        /// cardJournalService.ConsumeCard.
        /// </summary>
        private ResponseInfo ConsumeCard(Context ctx, ContactInfo contactInfo)
        {
            // st is the start time for the duration log written at the end.
            DateTime st = DateTime.Now;
            #region 参数
            char opSourceType = ' ';
            ResponseInfo res = new ResponseInfo
            {
                Result = false,
                ReturnValue = string.Empty
            };
            // Everything, including the permission check and the booking, runs inside this
            // callback. An exception thrown in it leaves ConsumeCard directly and skips the log
            // line.
            contactInfo.PostData.HandleToken(token =>
            {
                int orgId = 0;
                string fSourceBillNo = string.Empty;
                long fPrepareFileId = 0;
                int fSourceBillType = 0;
                decimal fPresentConsumeAmount = 0.00M;
                decimal fTotalConsumeAmount = 0.00M;
                decimal fCountingCardAmount = 0.00M;
                long guestCardId = 0;
                string cardNumber = string.Empty;
                string thirdFlowId = string.Empty;
                string posFlowId = string.Empty;
                //获取消费使用的积分 计次次数
                decimal fUsedScore = 0.00M;

                //活动奖励
                List<CouponMessage> activityRewardList = null;
                //问卷奖励
                QuestionnaireMessage questionnaireReward = null;
                //pos端临时充值信息
                string tempRechargeJsonStr = string.Empty;

                orgId = token.GetValue<int>("FOrgId");
                // The requested organisation must appear in ctx.OrgList; otherwise the call fails
                // with code 208 and the localised no-permission text.
                if (!ctx.OrgList.Any(org => org.Id == orgId))
                {
                    string errMsg = ResManager.LoadKDString("当前组织没有权限", "0066989800000916", SubSystemType.CRM);
                    throw new CustomerException(208, errMsg);
                }
                posFlowId = token.GetValue<string>("FPOSFlowId");
                thirdFlowId = token.GetValue<string>("FThirdFlowId");
                fSourceBillNo = token.GetValue<string>("FSourceBillNo");
                fPrepareFileId = token.GetValue<Int64>("FPrepareFileId");
                fSourceBillType = token.GetValue<int>("FSourceBillType");
                fTotalConsumeAmount = token.GetValue<decimal>("FTotalConsumeAmount");
                fPresentConsumeAmount = token.GetValue<decimal>("FPresentConsumeAmount");
                fCountingCardAmount = token.GetValue<decimal>("FCountingCardAmount");
                guestCardId = token.GetValue<long>("FGuestCardId");
                cardNumber = token.GetValue<string>("FCARDNUMBER");
                fUsedScore = token.GetValue<decimal>("FUsedScore");
                // Only the POS source value maps to '1'. Every other value, including a missing
                // one read as 0, maps to '0'.
                opSourceType = (token.GetValue<int>("FOpSourceType") == (int)OpSourceType.POS) ? '1' : '0';
                activityRewardList = token.GetValue<List<CouponMessage>>("FActivityConsumeList");
                questionnaireReward = token.GetValue<QuestionnaireMessage>("FQuestionnaireMessage");
                // The whole token text is kept only for temporary recharges, where it is passed on
                // to ChargeCard.
                tempRechargeJsonStr = (fSourceBillType == (int)CRMSourceBillType.TempRecharge) ? token.ToString() : string.Empty;
                #endregion
                List<ChargeCardResultInfo> resultInfoList = null;
                // Temporary recharges first go through ChargeCard, which fills resultInfoList, and
                // a non-empty list sets a success response. Execution then continues into the
                // consumption booking below, whose own result replaces res.
                if (fSourceBillType == (int)CRMSourceBillType.TempRecharge)
                {
                    res.Result = false;
                    res.ReturnValue = string.Empty;
                    #region 储值
                    ChargeCard(ctx, contactInfo, out resultInfoList, tempRechargeJsonStr);
                    try
                    {
                        if (resultInfoList.Count > 0)
                        {
                            res.Result = true;
                            res.ReturnValue = new
                            {
                                resultInfoList
                            };
                        }
                    }
                    catch (CustomerException cex)
                    {
                        // CustomerException keeps its code and message here, while any other
                        // exception becomes code 290 with the original message.
                        res.Result = false;
                        res.ReturnValue = string.Empty;
                        throw new CustomerException(cex.errorCode, cex.errorMsg);
                    }
                    catch (Exception ex)
                    {
                        res.Result = false;
                        res.ReturnValue = string.Empty;
                        throw new CustomerException(290, ex.Message);
                    }
                    #endregion
                }
                #region 数据写入
                DynamicObjectType objType = Kingdee.BOS.Contracts.GlobalContextService.GetBizObjectType(ctx, "T_CRM_CARDJOURNALACCOUNT");
                DynamicObject cj = new DynamicObject(objType);
                List<CouponMessage> CouponList = null;
                List<string> couponNumList = new List<string>();
                List<Int64> couponIdList = new List<long>();
                List<string> couponIdStr = new List<string>();
                // FUNDIFFAMOUNT records the points used exactly as the client sent them.
                cj["FUNDIFFAMOUNT"] = fUsedScore;
                // When points are used, they replace the counted card amount. Example:
                // FCountingCardAmount 50 with FUsedScore 30 leaves fCountingCardAmount at 30 for
                // every later sum.
                if (fUsedScore > 0) { fCountingCardAmount = fUsedScore; }
                string cFilterString = "/*dialect*/select * from T_CRM_GuestCard where FNumber =@FNumber";
                DynamicObjectCollection cCollection = DBUtils.ExecuteDynamicObject(ctx, cFilterString, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, cardNumber));
                StringBuilder errors = new StringBuilder();
                if (cCollection.Count > 0)
                {
                    DynamicObject cardObj = cCollection[0];
                    if (cardObj != null)
                    {
                        cj["FGuestCardId"] = cardObj["FID"]; ;
                        cj["FMembershipCardCategoryId"] = cardObj["FMembershipCardCategoryId"];
                        decimal clientCardBal = Convert.ToDecimal(cardObj["FTotalAmount"]);
                        // The client's total must match the card's FTotalAmount exactly, and the
                        // balance rules are checked only when it does. Example: balance 50 and
                        // used score 30, so the counted amount is 30. 50 < 30 is false but 50 < 60
                        // is true, so the combined-quota message is added.
                        if (Convert.ToDecimal(cardObj["FTotalAmount"]) != Convert.ToDecimal(fTotalConsumeAmount))
                        {
                            errors.AppendLine("会员卡金额与客户发送的交易金额不一致。");
                            errors.AppendLine(string.Format("会员卡：{0} ,储值余额:{1} ,客户发送的交易金额：{2}", cardNumber, cardObj["FTotalAmount"], fTotalConsumeAmount));
                        }
                        else if (clientCardBal < fCountingCardAmount && clientCardBal < (fCountingCardAmount + fUsedScore))
                        {
                            errors.AppendLine("储值余额不足");
                        }
                        else if (clientCardBal < (fCountingCardAmount + fUsedScore))
                        {
                            errors.AppendLine("储值金额与积分兑换额度不足");
                        }

                        string aaaa = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        decimal fAmount = Convert.ToDecimal(fCountingCardAmount) + Convert.ToDecimal(fPresentConsumeAmount);
                        // The validation JSON uses single quotes. ToQuotedJsonValue quotes the
                        // card number and flow id, while the numbers are appended in their default
                        // string form.
                        string json = @"{ 'FCARDNUMBER':" + ToQuotedJsonValue(cardNumber) + ",'FMEMBERSHIPCARDID':" + Convert.ToInt64(cardObj["FID"]) + ",'FAMOUNT':" + fAmount + ",'FTOTALCONSUMEAMOUNT':" + fTotalConsumeAmount + ",'FREALCONSUMEAMOUNT':" + fCountingCardAmount + ",'FPRESENTCONSUMEAMOUNT':" + fPresentConsumeAmount + ",'FConsumeCategoryId':" + Convert.ToInt64(cj["FMembershipCardCategoryId"]) + ",'FAPPCODE':" + ToQuotedJsonValue(posFlowId) + "}";
                        if (opSourceType == '0')
                        {
                            // For source '0' the payload sends FUsedScore instead of FAMOUNT and
                            // rounds each amount with ComLangDesignationData.NonNegative.
                            json = @"{ 'FCARDNUMBER':" + ToQuotedJsonValue(cardNumber) + ",'FMEMBERSHIPCARDID':" + Convert.ToInt64(cardObj["FID"]) + ",'FUsedScore':" + Convert.ToDecimal(fUsedScore) + ",'FTOTALCONSUMEAMOUNT':" + decimal.Round(fTotalConsumeAmount, ComLangDesignationData.NonNegative).ToString() + ",'FREALCONSUMEAMOUNT':" + decimal.Round(fCountingCardAmount, ComLangDesignationData.NonNegative).ToString() + ",'FPRESENTCONSUMEAMOUNT':" + decimal.Round(fPresentConsumeAmount, ComLangDesignationData.NonNegative).ToString() + ",'FConsumeCategoryId':" + Convert.ToInt64(cj["FMembershipCardCategoryId"]) + ",'FAPPCODE':" + ToQuotedJsonValue(posFlowId) + "}";
                        }
                        // CRM_CheckCardIsEnough receives the JSON as @validate. If any result row
                        // has FIsSufficient equal to 1, the first row's FErrMs is added to errors.
                        DynamicObjectCollection cleck = DBUtils.ExecuteDynamicObject(ctx, "exec CRM_CheckCardIsEnough @validate= @validateJson", null, null, CommandType.Text, new SqlParam("@validateJson", KDDbType.String, json));
                        if (cleck.Any(r => Convert.ToInt32(r["FIsSufficient"]) == 1))
                        {
                            errors.AppendLine(cleck[0]["FErrMs"].ToString());
                        }
                    }
                }
                else
                {
                    // An unknown card number is only recorded as a message here. The booking below
                    // still receives errors.
                    errors.AppendLine($@"CRM会员卡:{cardNumber}不存在。");
                }
                string finishTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                cj["FCARDNUMBER"] = cardNumber;//卡号
                cj["FOPSOURCETYPE"] = opSourceType;
                cj["FCrmSource"] = '1';
                cj["FOrgID"] = orgId;
                cj["FPrepareFileId"] = fPrepareFileId;
                cj["FPOSFlowId"] = posFlowId;
                // Operation time is set to DateTime.MinValue, and the UTC field copies that same
                // value.
                cj["FOperationTime"] = DateTime.MinValue;
                cj["FUTCOPERATIONTIME"] = Convert.ToDateTime(cj["FOperationTime"]);
                cj["FFingerCardNO"] = string.Empty;//卡的指纹数据（以十六进制字符串上传）
                cj["FOPERATIONTYPE"] = CRMStoredValue.Consume;//操作类型
                cj["FCHARGEDSOURCE"] = CRMChargeSource.Undefined;//收费类型
                cj["FOrganizationId"] = 0;//操作组织
                cj["FOLDAMOUNT"] = decimal.Round(fPresentConsumeAmount + Convert.ToDecimal(fCountingCardAmount), ComLangDesignationData.NonNegative);
                cj["FOPERATIONSALEAMOUNT"] = decimal.Round(fTotalConsumeAmount, ComLangDesignationData.NonNegative);
                cj["FOPERATIONSALEDESC"] = string.Concat("POS会员消费，来源单据：", fSourceBillNo);//操作销售摘要	最大长度:250
                cj["FISCANCELED"] = false;//是否被消费冲正
                cj["FCONSUMEAMOUNT"] = decimal.Round(fPresentConsumeAmount + fCountingCardAmount, ComLangDesignationData.NonNegative);//消费金额
                cj["FSENDAMOUNT"] = 0;//赠送金额
                // FCALAMOUNT is the present amount plus the counted amount, floored at zero, and
                // FRealFillingAmount is then copied from it. Example: 10 + 30 gives 40, and a sum
                // of -5 gives 0.
                cj["FCALAMOUNT"] = decimal.Round(fPresentConsumeAmount + fCountingCardAmount > 0 ? fCountingCardAmount + fPresentConsumeAmount : 0, ComLangDesignationData.NonNegative);
                cj["FDirectionId"] = (int)CRMChargeCardDirection.Out;//方向
                cj["FSettleCategory"] = (int)CRMBalType.Card;//收款类型
                cj["FRemark"] = string.Empty;//备注
                cj["FBusinessID"] = string.Empty;
                cj["FBusinessSourceNumber"] = string.Empty;
                cj["FExpandInfo"] = string.Empty;
                cj["FTHIRDFLOWID"] = thirdFlowId;
                cj["FRealFillingAmount"] = decimal.Round(cj["FCALAMOUNT"].ToDecimal(), ComLangDesignationData.NonNegative);
                decimal realAmount = Convert.ToDecimal(cj["FRealFillingAmount"]);
                // FPresentAmount and FSFAMOUNT are not assigned in this method, so fPresentsAmt
                // and FCardPrincipal use whatever the new DynamicObject holds for them.
                decimal fPresentsAmt = Convert.ToDecimal(cj["FPresentAmount"]);
                // fSFAmount is the sale amount when the present amount is zero or less, otherwise
                // the real amount. It is written to the checkout journal and steers the coupon
                // handling below.
                decimal fSFAmount = Convert.ToDecimal(fPresentsAmt <= 0 ? Convert.ToDecimal(cj["FOPERATIONSALEAMOUNT"]) : realAmount);
                cj["FPointDeline"] = string.Empty;//积分受限券号
                cj["FPointDecimal"] = fUsedScore;//积分消耗点数
                cj["FTopic"] = "--";//退卡原因
                cj["FServiceType"] = 0;//服务类型
                cj["FOpSourceType"] = opSourceType;
                cj["FSourceBillId"] = 0;//来源技能单据ID
                cj["FSourceBillNo"] = fSourceBillNo;//来源技能单据编码
                cj["FSourceBillType"] = fSourceBillType;//来源技能单据类型
                cj["FCreateDate"] = DateTime.Now;//操作时间
                cj["FBaseStatus"] = 1;
                cj["FCardPrincipal"] = Convert.ToDecimal(cj["FSFAMOUNT"]) - Convert.ToDecimal(cj["FPresentAmount"]);
                #region 活动赠券
                // The two coupon flags record whether any activity rewards were sent, and whether
                // a questionnaire reward names a paper id other than blank or "0".
                cj["FActivityCreateCoupon"] = activityRewardList != null && activityRewardList.Count > 0;
                #endregion
                #region 问卷赠券
                cj["FQuestCreateCoupon"] = questionnaireReward != null && (!string.IsNullOrWhiteSpace(questionnaireReward.FQuestPaperID) && questionnaireReward.FQuestPaperID != "0");
                #endregion

                List<long> lockNumbers = new List<long>();
                // Locking, booking, coupon creation and the checkout-journal update share one
                // transaction scope. Complete is reached only if that update changes at least one
                // row.
                using (KDTransactionScope trans = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    try
                    {
                        // The card lock is taken inside the scope, and the finally block passes
                        // lockNumbers to UnlockCard on every exit.
                        LockCard(ctx, cardNumber, Convert.ToInt64(cj["FGuestCardId"]), ref lockNumbers);
                        // Besides booking cj, this call fills resultInfoList and CouponList, which
                        // the code below reads from index 0 onward.
                        cardJournalService.ConsumeCard(ctx, cj, objType, out resultInfoList, out CouponList, errors);
                        // Coupon numbers are built from the first result's coupon numbers plus the
                        // activity and questionnaire rewards, and added to couponNumList through
                        // ref.
                        ChargeCreateCurrentCoupon(ctx, resultInfoList[0].CouponNumber, ref couponNumList, activityRewardList, questionnaireReward);
                        if (CouponList != null && CouponList.Count > 0)
                        {
                            foreach (CouponMessage item in CouponList)
                            {
                                // With more than one coupon, both single and multiple issue kinds
                                // remove their number from couponNumList. Multiple-issue coupons
                                // also add their id and FNumber to the id lists. With exactly one
                                // coupon, only a multiple-issue coupon changes anything, and only
                                // the id lists.
                                if (item.RecCprIssue == (int)RecYY.RecSingle && CouponList.Count > 1)
                                {
                                    couponNumList.Remove(item.CouponNumber);
                                }
                                else if (item.RecCprIssue == (int)RecYY.RecMul)
                                {
                                    couponIdList.Add(item.FMemberCouponId);
                                    couponIdStr.Add(item.FNumber);
                                    if (CouponList.Count > 1)
                                    {
                                        couponNumList.Remove(item.CouponNumber);
                                    }
                                }
                            }
                            // When fSFAmount is 0 and the first result has no coupon numbers, the
                            // first coupon's number is returned instead.
                            if (fSFAmount==0 && resultInfoList[0].CouponNumber.Count == 0 && CouponList.Count > 0) 
                            {
                                couponNumList.Add(CouponList[0].CouponNumber);
                            }
                        }
                        else if (CouponList != null && CouponList.Count == 0 && fSFAmount == 0 && resultInfoList.Count > 0) 
                        {
                            // With an empty coupon list, fSFAmount 0 and no coupon numbers on the
                            // first result, the card number is placed in couponNumList.
                            if (resultInfoList[0].CouponNumber.Count==0)
                            {
                                couponNumList.Add(cardNumber.ToString());
                            }
                        }
                        res.Result = true;
                        res.ReturnValue = new
                        {
                            resultInfoList,
                            couponNumList,
                            couponIdList,
                            couponIdStr
                        };

                        // finishTime, fSFAmount and fPresentsAmt are written into the SQL text,
                        // and only the flow id is a parameter. The update targets checkout-journal
                        // rows with CRM source '1' and direction '2'.
                        string sql = $"/*dialect*/update T_CRM_CheckOutJournal set FFINISHTIME='{finishTime}' ,FSFAMOUNT='{fSFAmount}',FPresentsAmount='{fPresentsAmt}' where FPOSFLOWID=@FPOSFLOWID  and FCRMSOURCE='1' and FDIRECTIONID='2'";
                        int ff = DBUtils.Execute(ctx, sql, new List<SqlParam> { new SqlParam("@FPOSFLOWID", KDDbType.String, posFlowId) });
                        // If no row was updated, the exception is turned into code 290 by the
                        // generic catch, and the scope is left without Complete.
                        if (ff <= 0)
                            throw new Exception(string.Format("更新流水{0} 交易金额{1}数据更新失败!", posFlowId, cj["FOPERATIONSALEAMOUNT"].ToString()));
                        trans.Complete();
                    }
                    catch (CustomerException cex)
                    {
                        // CustomerException is rethrown with its code kept, while other exceptions
                        // are wrapped as code 290 with the original message.
                        res.Result = false;
                        res.ReturnValue = string.Empty;
                        throw cex;
                    }
                    catch (Exception ex)
                    {
                        res.Result = false;
                        res.ReturnValue = string.Empty;
                        throw new CustomerException(290, ex.Message);
                    }
                    finally
                    {
                        UnlockCard(ctx, lockNumbers);
                    }

                }
                #endregion
            });
            // Logs the elapsed seconds, formatted with "F", and the serialised request under the
            // CY_Membership_Consume key.
            Logger.Info("CY_Membership_Consume", $"{(DateTime.Now - st).TotalSeconds.ToString("F")}s-{KDObjectConverter.SerializeObject(contactInfo)}");
            return res;
        }

        /// <summary>
        /// Produces a JSON string literal in single quotes, escaped as JsonTextWriter does it, and
        /// null becomes ''. Example: A1'2 becomes 'A1\'2'.
        /// </summary>
        private static string ToQuotedJsonValue(string value)
        {
            using (System.IO.StringWriter sw = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            using (Newtonsoft.Json.JsonTextWriter writer = new Newtonsoft.Json.JsonTextWriter(sw) { QuoteChar = '\'' })
            {
                writer.WriteValue(value ?? string.Empty);
                writer.Flush();
                return sw.ToString();
            }
        }
        #endregion
        #endregion
    }
}
