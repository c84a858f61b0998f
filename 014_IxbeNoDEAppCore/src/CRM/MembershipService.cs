/*
 * Moves an amount between a guest card's pledge balance and its principal balances, and reads back
 * the log of such moves. TransPledgeAndBalance reads the posted parameters, loads and checks the
 * card, and locks it. It then re-reads the card, computes the new balances and writes the card
 * update and a log row in one transaction, releasing the locks in a finally block. GetTransInfo
 * returns the logged rows for one card from the same log table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.VerificationHelper;

using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;

using IxbeNo.DE.ExchangeData;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {
        //会员控制码
        private const string NetCtrlCode = "44dde5a4-9555-4063-a294-52b87ee1f0e5";

        /// <summary>
        /// 质押余额转换
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo TransPledgeAndBalance(Context ctx, ContactInfo contactInfo)
        {
            // Result stays false unless the batch commits; failures surface as exceptions, not
            // through res.
            ResponseInfo res = new ResponseInfo() { Result = false, ReturnValue = "" };

            #region 接收参数

            // Zero defaults let the check below reject any value the token handler leaves unset.
            long guestCardId = 0;
            decimal amount = 0;
            int direction = 0;
            long orgId = 0;
            contactInfo.PostData.HandleToken((filter) =>
            {
                guestCardId = filter.GetValue<long>("FGuestCardId");//卡内码
                amount = filter.GetValue<decimal>("FAmount");//转换额度
                direction = filter.GetValue<int>("FDirection");//方向 1：储值转质押 2：质押转储值
                orgId = filter.GetValue<long>("FOrgId");//门店
            });
            // Direction is only checked for being positive here; values other than 1 or 2 are
            // rejected later, after the card is already locked.
            if (guestCardId <= 0 || amount <= 0 || direction <= 0)
            {
                throw new CustomerException(ResponseCodes.ParamEmptyError, "");
            }
            #endregion

            // lockKeys gathers what LockCard registers so the finally block releases exactly
            // those; lDyn queues the SQL statements run together later.
            List<long> lockKeys = new List<long>();
            List<string> lDyn = new List<string>();
            try
            {
                // The card is located by its inner id, narrowed to int for this constructor.
                CardIdentify cdFrom = new CardIdentify(ESCardChannel.InnerId, (int)guestCardId, "", '1', "", "");//会员储值卡用Inner
                //查询卡信息，并校验状态
                var odsCardFrom = GetGuestCardObject(ctx, (int)orgId, " and " + cdFrom.GetWhereStr("t"));//查出储值卡储信分信息
                // An empty result covers both an unknown card id and a card not found for this
                // store.
                if (odsCardFrom.Count <= 0)
                {
                    throw new CustomerException(ResponseCodes.GuestCardDoesNotExistOrHasBeenLost, "");
                }
                var objCardFrom = odsCardFrom[0];
                CardCommon.VerifyCardStatus(objCardFrom);
                // The lock is taken before any balance is used in arithmetic.
                LockCard(ctx, objCardFrom["FGuestCardNo"].ToString(), guestCardId, ref lockKeys);
                //加锁后重新读取卡余额
                odsCardFrom = GetGuestCardObject(ctx, (int)orgId, " and " + cdFrom.GetWhereStr("t"));
                // Balances are read again under the lock; the first read only served to verify
                // status and get the card number.
                objCardFrom = odsCardFrom[0];
                //持卡账户
                decimal cardPledgeAmount = Convert.ToDecimal(objCardFrom["FPledgeAmount"]);
                decimal principalBalance = Convert.ToDecimal(objCardFrom["FPrincipalBalance"]);
                decimal ndzpzyye = Convert.ToDecimal(objCardFrom["FCurrentBalance"]);//持卡账户

                //持卡账户变化值
                decimal toFPledgeAmount = 0;//质押余额
                decimal toCurrentBalance = 0;//本店本金
                decimal toPrincipalBalance = 0;//持卡账户本金
                //判断是储值转质押还是质押转储值
                if (direction == 1)
                {
                    // Example: principal 500, current 300, pledge 100, amount 200 gives principal
                    // 300, current 100, pledge 300; only principal is checked against the amount.
                    if (amount > principalBalance) throw new CustomerException(ResponseCodes.StoredValueAccountBalance, "");//储值本金账户余额不足
                    toPrincipalBalance = principalBalance - amount;//持卡账户变化值
                    toCurrentBalance = ndzpzyye - amount;//本店本金账户金额变化值
                    toFPledgeAmount = cardPledgeAmount + amount;//质押余额变化值
                }
                else if (direction == 2)
                {
                    // Example: pledge 100, amount 50 gives pledge 50, and both principal and
                    // current grow by 50.
                    if (cardPledgeAmount < amount) throw new CustomerException(ResponseCodes.PledgeAccountBalanceInsufficient, "");//质押账户余额不足
                    toFPledgeAmount = cardPledgeAmount - amount;//质押账户变化值
                    toPrincipalBalance = principalBalance + amount;//持卡账户变化值
                    toCurrentBalance = ndzpzyye + amount;//持卡账户变化值
                }
                else
                {
                    // Thrown inside the try, so the card locks are still released.
                    throw new Exception("转换方向编码错误！");
                }
                //更新会员信息Sql
                string updateGuestCardSql = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"/*dialect*/ update T_CRM_GUESTCARD 
						set FPLEDGEAMOUNT={0}, FCURRENTBALANCE={1}, FPRINCIPALBALANCE={2}
						where FID={3}; ", toFPledgeAmount, toCurrentBalance, toPrincipalBalance, guestCardId);
                // Only queued here; nothing is written until the batch runs. The response then
                // reports the new pledge amount as privateBalance, the new current balance as
                // publicBalance and the new principal as pledgeBalance.
                lDyn.Add(updateGuestCardSql);

                //返回储值账户
                var objReturnValue = new
                {
                    guestCardId = guestCardId,
                    guestCardNo = objCardFrom["FGuestCardNo"],
                    privateBalance = toFPledgeAmount,
                    publicBalance = toCurrentBalance,
                    pledgeBalance = toPrincipalBalance,
                    presentBalance = objCardFrom["FPresentBalance"],
                };


                //记录质押余额和本金余额转换
                TransEntity addTrans = new TransEntity();
                // The log row keeps before and after values of every balance; present balance is
                // copied to both because the transfer never changes it.
                addTrans.FOrgId = (int)orgId;
                addTrans.FGuestCardId = (int)guestCardId;
                addTrans.FGuestCardNo = Convert.ToString(objCardFrom["FGuestCardNo"]);
                addTrans.FDirection = direction;
                addTrans.FAmount = amount;
                addTrans.FLastCurrentBalance = ndzpzyye;
                addTrans.FLastPrincipalBalance = principalBalance;
                addTrans.FLastPresentBalance = Convert.ToDecimal(objCardFrom["FPresentBalance"]);
                addTrans.FLastPledgeAmount = cardPledgeAmount;
                addTrans.FCurrentBalance = toCurrentBalance;
                addTrans.FPrincipalBalance = toPrincipalBalance;
                addTrans.FPresentBalance = Convert.ToDecimal(objCardFrom["FPresentBalance"]);
                addTrans.FPledgeAmount = toFPledgeAmount;
                addTrans.FUserId = (int)ctx.UserId;
                addTrans.FDate = DateTime.Now;
                addTrans.FUserToken = contactInfo.UserToken;

                //拼接记录日志
                lDyn.Add(addTrans.GetRecordSql());
                //事务提交
                using (KDTransactionScope ts = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    // The card update and the log insert share one transaction, so if either
                    // fails, Complete is skipped and disposing the scope rolls both back.
                    DBUtils.ExecuteBatch(ctx, lDyn, lDyn.Count);
                    ts.Complete();
                }
                res.Result = true;
                res.ReturnValue = objReturnValue;
            }
            finally
            {
                // Runs on success and on every exception thrown after locking, including the
                // balance checks.
                UnlockCard(ctx, lockKeys);
            }
            return res;
        }

        /// <summary>
        /// 获取储值质押转换记录
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo GetTransInfo(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo res = new ResponseInfo() { Result = false, ReturnValue = "" };

            #region 接收参数
            // Logged conversions are read for one card only, so a positive card id is required.
            int guestCardId = 0;
            contactInfo.PostData.HandleToken((filter) =>
            {
                guestCardId = filter.GetValue<int>("FGuestCardId");//卡内码
            });
            if (guestCardId <= 0)
            {
                throw new CustomerException(ResponseCodes.ParamEmptyError, "");
            }
            #endregion

            // The left join adds store names in locale 2052 without dropping rows whose store
            // lacks a name there; rows come back in no set order.
            string sql = string.Format(@"/*dialect*/
				select 
				FId	,	
				t.FOrgId,	
				orgl.FNAME FOrgName,
				FGuestCardId ,
				FGuestCardNo,
				FDirection,
				FAmount,
				FLastCurrentBalance ,
				FLastPrincipalBalance	,
				FLastPresentBalance	,
				FLastPledgeAmount	,
				FCurrentBalance	,
				FPrincipalBalance	,
				FPresentBalance	,
				FPledgeAmount	,
				FUserId	,	
				FDate
				from T_CRM_PLEDGEBALANCETRANS t
				left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = t.FOrgId and orgl.FLOCALEID=2052
				where FGuestCardId = {0};", guestCardId);

            DynamicObjectCollection odc = DBUtils.ExecuteDynamicObject(ctx, sql);
            // False only means the card has no logged conversions; the empty collection is still
            // returned.
            res.Result = odc.Count > 0;
            res.ReturnValue = odc;
            return res;
        }
    }
}
