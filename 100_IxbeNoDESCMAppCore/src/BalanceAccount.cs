/*
 * Builds the list of balance accounts for an organisation, and optionally a department, for the
 * mobile client. ExecuteService stores the context and the deserialized argument in fields that
 * GetAccounts, GetBalance and GetAccountSetting read, so it must run before them. GetAccounts
 * reads one balance row and maps the organisation's payment methods to account types. For each of
 * the four account types found, it builds an account object from the matching balance columns and
 * that type's withdrawal setting. Any exception becomes an error response carrying the message and
 * stack trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Core.Mobile;
using IxbeNo.DE.SCM.Contracts;

namespace IxbeNo.DE.SCM.App.Core
{
    public class BalanceAccountService
    {
        /// <summary>
        /// Set on every ExecuteService call together with arg, and read by all the private query
        /// methods.
        /// </summary>
        Context ctx;

        private BalanceArg arg;

        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            this.ctx = ctx;
            var result = new JSONObject();
            try
            {
                arg = parameter.DeserializeObject<BalanceArg>();
                var accounts = GetAccounts();
                return MobileCommonService.WrapSuccess(accounts);
            }
            catch (Exception ex)
            {
                result = MobileCommonService.WrapError($"{ex.Message},{ex.StackTrace}");
            }
            return result;
        }

        private JSONArray GetAccounts()
        {
            var result = new JSONArray();
            // 获取授信信息
            var balance = GetBalance();
            // With no balance row the result is an empty array, whatever payment methods exist.
            if (balance != null)
            {
                List<int> settleTypes = new List<int>(); // 授信信息中付款方式
                IStoreOrderPaymentService storeOrderPaymentService = ServiceFactory.GetService<IStoreOrderPaymentService>(ctx);
                var paymentInfos = storeOrderPaymentService.GetStoreOrderPayment(ctx, arg.FOrgId);
                if (paymentInfos != null)
                {
                    // settleTypes stays parallel to paymentInfos, so an index found in settleTypes
                    // also selects the matching payment row below; IndexOf returns the first
                    // match, so if two payment methods map to one type, only the first is used.
                    settleTypes = paymentInfos.Select(item => BalanceAccountTypeHelper.GetAccountType(Convert.ToInt32(item["FMASTERID"]))).ToList();
                }
                // When GetStoreOrderPayment returns null, settleTypes stays empty and no account
                // is added.
                if (settleTypes.Count > 0)
                {
                    int index;
                    // 货款账户
                    index = settleTypes.IndexOf((int)BalanceAccountType.Balance);
                    if (index != -1)
                    {
                        // The goods-payment account uses FCURRENTBALANCE_S for both the total and
                        // the available amount.
                        result.Add(CreateAccount(BalanceAccountType.Balance, Convert.ToDecimal(balance["FCURRENTBALANCE_S"]), Convert.ToDecimal(balance["FCURRENTBALANCE_S"]), paymentInfos[index]));
                    }
                    // 信用账户
                    index = settleTypes.IndexOf((int)BalanceAccountType.CreditLine);
                    if (index != -1)
                    {
                        // Only the credit account takes its total and available amounts from
                        // different columns: FCREDITLINEAMOUNT_C is the total and FCREDITLINE_C is
                        // the available amount.
                        result.Add(CreateAccount(BalanceAccountType.CreditLine, Convert.ToDecimal(balance["FCREDITLINEAMOUNT_C"]), Convert.ToDecimal(balance["FCREDITLINE_C"]), paymentInfos[index]));
                    }
                    // 保证金
                    index = settleTypes.IndexOf((int)BalanceAccountType.Margin);
                    if (index != -1)
                    {
                        result.Add(CreateAccount(BalanceAccountType.Margin, Convert.ToDecimal(balance["FCURRENTBALANCE_B"]), Convert.ToDecimal(balance["FCURRENTBALANCE_B"]), paymentInfos[index]));
                    }
                    // 返利账户
                    index = settleTypes.IndexOf((int)BalanceAccountType.Rebate);
                    if (index != -1)
                    {
                        result.Add(CreateAccount(BalanceAccountType.Rebate, Convert.ToDecimal(balance["FPOINTBALANCE"]), Convert.ToDecimal(balance["FPOINTBALANCE"]), paymentInfos[index]));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Create a new account.
        /// </summary>
        /// <param name="type">Account type.</param>
        /// <param name="totalAmt">Balance amount.</param>
        /// <param name="availableAmt">Available balance amount.</param>
        /// <param name="dyPament">付款方式</param>
        /// <returns></returns>
        private JSONObject CreateAccount(BalanceAccountType type, decimal totalAmt, decimal availableAmt, DynamicObject dyPament)
        {
            // Unpacks the payment row's FID and FMASTERID as ints and passes them on as the settle
            // type ids.
            return CreateAccount(type, totalAmt, availableAmt, Convert.ToInt32(dyPament["FID"]), Convert.ToInt32(dyPament["FMASTERID"]));
        }


        /// <summary>
        /// Create a new account.
        /// </summary>
        /// <param name="type">Account type.</param>
        /// <param name="totalAmt">Balance amount.</param>
        /// <param name="availableAmt">Avaiable amount.</param>
        /// <returns></returns>
        private JSONObject CreateAccount(BalanceAccountType type, decimal totalAmt, decimal availableAmt, int settleTypeId, int settleTypeMasterId)
        {
            // 是否可提现
            var accountSetting = GetAccountSetting(type);
            // Defaults apply when no matching setting row exists: withdrawal not allowed and
            // deduction org 0.
            bool canWithdrawCash = false;
            long accountDeductionOrgId = 0;
            if (accountSetting != null)
            {
                // Only a value whose string form is exactly "1" allows withdrawal; any other value
                // gives false.
                canWithdrawCash = (accountSetting["FALLOWTOWITHDRAW"]).ToString() == "1";
                accountDeductionOrgId = Convert.ToInt64(accountSetting["FACCOUNTDEDUCTIONORGID"]);
            }
            var account = new JSONObject();
            account.Add("FType", (int)type);
            account.Add("FTotalAmt", totalAmt);
            account.Add("FAvailableAmt", availableAmt);
            account.Add("FCanWithdrawCash", canWithdrawCash);
            account.Add("FAccountDeductionOrgId", accountDeductionOrgId);
            account.Add("FSettleTypeId", settleTypeId);
            account.Add("FSettleTypeMasterId", settleTypeMasterId);
            // Every account gets the same pay mode value of 10.
            account.Add("FPayMode", 10); /*账户类型*/
            return account;
        }
        private DynamicObject GetBalance()
        {

            // Filters by creating org. The department filter is added only for a nonzero FDeptId,
            // so 0 matches all departments, and only the first row is returned when several match.
            string sqlstr = $"select * from T_SCMS_StoreOrderAccount where FCreateOrgId = {arg.FOrgId}";
            if (arg.FDeptId != 0)
            {
                sqlstr += $" and FOpeningDepartment = {arg.FDeptId}";
            }
            var dy = DBUtils.ExecuteDynamicObject(ctx, sqlstr);
            if (dy.Count <= 0)
            {
                return null;
            }
            return dy[0];
        }
        private DynamicObject GetAccountSetting(BalanceAccountType accountType)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("select");
            sb.AppendLine("sos.FALLOWTOWITHDRAW,");
            sb.AppendLine("sos.FACCOUNTDEDUCTIONORGID");
            sb.AppendLine("from T_SCMS_StoreOrderSet sos");
            sb.AppendLine("left join T_SCMS_StoreOrderSetEntry sose on sos.FID = sose.FID");
            sb.AppendLine("where sos.FDOCUMENTSTATUS = 'C' and sos.FFORBIDSTATUS = 'A'");
            // Unlike GetBalance, the department is always compared here, so FDeptId 0 matches only
            // entries whose apply department is 0; the first matching row wins.
            sb.Append($" and sos.FACCOUNTTYPE = {(int)accountType} and sose.FAPPLYORGID = {arg.FOrgId} and sose.FAPPLYDEPID = {arg.FDeptId}");
            var dy = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            if (dy.Count <= 0)
            {
                return null;
            }
            return dy[0];
        }
    }

    /// <summary>
    /// Request body for BalanceAccountService, deserialized from the JSON parameter.
    /// </summary>
    public class BalanceArg
    {
        public int FOrgId { get; set; }

        public int FDeptId { get; set; }
    }
}
