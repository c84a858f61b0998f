/*
 * Moves money in and out of stored-value, credit, points and balance accounts when bills that use
 * those settle types are audited or unaudited. Audit takes paying bills with at least one
 * account-settled payment line and builds account objects from them, keyed by OrgIdKey. It loads
 * those accounts, checks that each one covers its summed payments, deducts the amounts, writes a
 * Pay flow record per bill and account type, saves the accounts and marks paying bills as paid.
 * UnAudit reverses this for bills already marked paid: it adds the amounts back, writes Return
 * flow records, saves the accounts and resets the pay state. GetAmountByKey,
 * ValidateAccountAvailable and IsAccountPay share one rule: a payment line belongs to an account
 * type when its settle type Number equals that type's number constant.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    /// <summary>
    /// 申请领货单。
    /// </summary>
    public class ApplyGoolsRecords : AbstractFlowRecords
    {
        /// <summary>
        /// Values written to the bill's PayState field; UnAudit only reverses bills whose state
        /// equals PaidStatus, compared ignoring case.
        /// </summary>
        private const String PaidStatus = "1";
        private const String UnPaidStatus = "0";
        /// <summary>
        /// Payment-line field holding the money amount for stored-value, credit and balance lines;
        /// points lines are summed from PointsProperty instead.
        /// </summary>
        private const String PaymentAmountProperty = "FPaymentAmount";
        private const String PointsProperty = "FUsePoint";
        /// <summary>
        /// The order added here is the order in which Audit and UnAudit visit account types, so a
        /// bill's flow records come out as stored value, credit, points, balance. The same list
        /// goes to ValidateAccountAvailable, which skips any type missing from it.
        /// </summary>
        public ApplyGoolsRecords() { accountTypes.Add(AccountType.StoredValue); accountTypes.Add(AccountType.Credit); accountTypes.Add(AccountType.Points); accountTypes.Add(AccountType.Balance); }
        public override string OrgIdKey { get { return "ApplicationOrgId"; } }
        public override string CreateDateKey { get { return "CreateDate"; } }
        public override void Audit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            base.Audit(ctx, billDatas, formId, operationId);
            // Only bills flagged IsPayment that have at least one account-settled payment line
            // touch accounts; bills paid only by other settle types go straight to the pay-state
            // update below.
            DynamicObject[] needProcessNewPayBills = billDatas.Where(o => Convert.ToBoolean(o["IsPayment"])
            && (o["FPaymentEntity"] as DynamicObjectCollection).Any(p => IsAccountPay(p["SettleTypeId"] as DynamicObject))).ToArray();
            if (needProcessNewPayBills.Length > 0)
            {
                List<StoreOrderAccount> balances = GroupEntitys(needProcessNewPayBills, OrgIdKey);
                StoreOrderAccountService service = new StoreOrderAccountService();
                service.LoadAccount(ctx, balances);
                String errorMessage = string.Empty;
                // Validation runs before any deduction or write, so a shortfall in any org throws
                // and leaves all accounts and bills unsaved; the message holds one line per
                // shortfall found.
                if (!ValidateAccountAvailable(balances, accountTypes, ref errorMessage))
                {
                    throw new KDException("MobilePay", errorMessage);
                }
                List<FlowRecords> flowRecordsList = new List<FlowRecords>();
                foreach (var balance in balances)
                {
                    foreach (var e in balance.Entitys)
                    {

                        foreach (var accountType in accountTypes)
                        {
                            // A zero sum means the bill has no line of this type, so no deduction
                            // or record is made; e.g. a bill paying 50 by stored value and 20 by
                            // points yields two records.
                            decimal amount = GetAmountByKey(e, accountType);
                            if (amount > 0)
                            {
                                balance.SubtractAvailableValue(accountType, amount);
                                balance.SetChangedStatus(accountType);
                                FlowRecords flowRecords = new FlowRecords();
                                flowRecords.OrgId = balance.OrgId;
                                flowRecords.FlowRecordsType = FlowRecordsType.Pay;
                                flowRecords.AccountType = accountType;
                                flowRecords.CurrencyId = Convert.ToInt32(e["CurrencyId_Id"]);
                                flowRecords.PayAmount = amount;
                                // Read after the subtraction, so when several bills share one
                                // account object each record carries the amount left after that
                                // bill's deduction.
                                flowRecords.AvailableAmount = balance.GetAvailableAmount(accountType);
                                flowRecords.BillTypeId = Convert.ToString(e["BillTypeID_Id"]);
                                flowRecords.BillNO = Convert.ToString(e["BillNo"]);
                                flowRecords.FormOperationTypeId = operationId;
                                flowRecordsList.Add(flowRecords);
                            }
                        }
                    }
                }
                // 保存流水记录。
                FlowRecordsService flowRecordsService = new FlowRecordsService();
                // Flow records are written before the accounts are saved, both with the same ctx.
                flowRecordsService.Save(ctx, flowRecordsList);
                // 保存账户。
                service.Save(ctx, balances);
            }

            // 修改支付状态。
            DynamicObject[] needUpdatePayments = billDatas.Where(o => Convert.ToBoolean(o["IsPayment"]) && Convert.ToDecimal(o["SumAmount"]) > 0).ToArray();
            foreach (var o in needUpdatePayments)
            {
                o["PayState"] = PaidStatus;
                ISaveService saveService = ServiceFactory.GetSaveService(ctx);
                saveService.Save(ctx, needUpdatePayments);
            }
        }

        public override void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            base.UnAudit(ctx, billDatas, formId, operationId);
            // 过滤出支付方式包含储值、信用、积分或余额且已标记为已支付的单据。
            billDatas = billDatas.Where(e => e["PayState"].ToString().Equals(PaidStatus, StringComparison.OrdinalIgnoreCase)
            && (e["FPaymentEntity"] as DynamicObjectCollection).Any(p => IsAccountPay(p["SettleTypeId"] as DynamicObject))).ToArray();
            // If nothing passes the filter, the method returns before any account is loaded, so
            // unpaid bills cause no account change here beyond the base call.
            if (billDatas == null || billDatas.Length <= 0)
            {
                return;
            }
            List<StoreOrderAccount> balances = GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService service = new StoreOrderAccountService();
            service.LoadAccount(ctx, balances);
            List<FlowRecords> flowRecordsList = new List<FlowRecords>();
            foreach (var balance in balances)
            {
                foreach (var e in balance.Entitys)
                {
                    foreach (var accountType in accountTypes)
                    {
                        decimal amount = GetAmountByKey(e, accountType);
                        if (amount > 0)
                        {
                            // Mirrors Audit with the same per-type sums from GetAmountByKey, added
                            // back instead of subtracted; no availability check is made before
                            // adding.
                            balance.AddAvailableValue(accountType, amount);
                            balance.SetChangedStatus(accountType);
                            FlowRecords flowRecords = new FlowRecords();
                            flowRecords.OrgId = balance.OrgId;
                            flowRecords.FlowRecordsType = FlowRecordsType.Return;
                            flowRecords.AccountType = accountType;
                            flowRecords.CurrencyId = Convert.ToInt32(e["CurrencyId_Id"]);
                            flowRecords.PayAmount = amount;
                            flowRecords.AvailableAmount = balance.GetAvailableAmount(accountType);
                            flowRecords.BillTypeId = Convert.ToString(e["BillTypeID_Id"]);
                            flowRecords.BillNO = Convert.ToString(e["BillNo"]);
                            // Return records carry 0 as the operation type id, whereas Audit
                            // records its operationId.
                            flowRecords.FormOperationTypeId = 0;
                            flowRecordsList.Add(flowRecords);
                        }
                    }
                }
            }
            // 保存流水记录。
            FlowRecordsService flowRecordsService = new FlowRecordsService();
            flowRecordsService.Save(ctx, flowRecordsList);
            // 保存账户。
            service.Save(ctx, balances);
            // 保存单据。
            ISaveService saveService = ServiceFactory.GetSaveService(ctx);
            // The bills are saved with their pay state set back to unpaid.
            foreach (var o in billDatas)
            {
                o["PayState"] = UnPaidStatus;
            }
            saveService.Save(ctx, billDatas);
        }

        /// <summary>
        /// Checks each account object as a whole, not each bill: the payments of all its bills are
        /// summed per type and compared with the current value. E.g. two bills on one account
        /// paying 60 and 50 by stored value against a current 100 fail together at 110, though each
        /// alone would fit. A type is checked only if it is in accountTypes and its sum is
        /// positive; once any check fails, result stays false, but every account and type is still
        /// checked so errorMessage lists all shortfalls.
        /// </summary>
        protected override bool ValidateAccountAvailable(List<StoreOrderAccount> balances, List<AccountType> accountTypes, ref String errorMessage)
        {
            StringBuilder sbErr = new StringBuilder();
            Boolean result = true;
            foreach (var balance in balances)
            {
                //只检查付款单中的信息。
                List<DynamicObject> paymentEntities = balance.Entitys.SelectMany(o => o["FPaymentEntity"] as DynamicObjectCollection).Where(p => IsAccountPay(p["SettleTypeId"] as DynamicObject)).ToList();

                if (accountTypes.Contains(AccountType.StoredValue))
                {
                    var storedValueEntities = paymentEntities.Where(o => (o["SettleTypeId"] as DynamicObject)["Number"].ToString().Equals(StoredValueNumber, StringComparison.Ordinal)).ToArray();
                    var totalStoredValuePayment = storedValueEntities.Sum(e => Convert.ToDecimal(e[PaymentAmountProperty]));
                    if (totalStoredValuePayment > 0)
                    {
                        if (balance.CurrentStoredValue < totalStoredValuePayment)
                        {
                            result = false;
                            sbErr.AppendLine(String.Format("{0}：储值账户的当前余额不足。", balance.OrgName));
                        }
                    }
                }
                if (accountTypes.Contains(AccountType.Credit))
                {
                    var creditValueEntities = paymentEntities.Where(o => (o["SettleTypeId"] as DynamicObject)["Number"].ToString().Equals(CreditNumber, StringComparison.Ordinal)).ToArray();
                    var totalCreditPayment = creditValueEntities.Sum(e => Convert.ToDecimal(e[PaymentAmountProperty]));
                    if (totalCreditPayment > 0)
                    {
                        if (balance.CurrentCredit < totalCreditPayment)
                        {
                            result = false;
                            sbErr.AppendLine(String.Format("{0}：信用账户的剩余额度不足。", balance.OrgName));
                        }
                    }
                }
                if (accountTypes.Contains(AccountType.Points))
                {
                    var pointsEntities = paymentEntities.Where(o => (o["SettleTypeId"] as DynamicObject)["Number"].ToString().Equals(PointsNumber, StringComparison.Ordinal)).ToArray();
                    // Points are compared using the points field, not the money amount.
                    var totalPoints = pointsEntities.Sum(e => Convert.ToDecimal(e[PointsProperty]));
                    if (totalPoints > 0)
                    {
                        if (balance.CurrentPoints < totalPoints)
                        {
                            result = false;
                            sbErr.AppendLine(String.Format("{0}：积分账户的积分余额不足。", balance.OrgName));
                        }
                    }
                }
                if (accountTypes.Contains(AccountType.Balance))
                {
                    var balanceEntities = paymentEntities.Where(o => (o["SettleTypeId"] as DynamicObject)["Number"].ToString().Equals(BalanceNumber, StringComparison.Ordinal)).ToArray();
                    var balancePayment = balanceEntities.Sum(e => Convert.ToDecimal(e[PaymentAmountProperty]));
                    if (balancePayment > 0)
                    {
                        if (balance.CurrentBalance < balancePayment)
                        {
                            result = false;
                            sbErr.AppendLine(String.Format("{0}：余额账户的当前余额不足。", balance.OrgName));
                        }
                    }
                }
            }
            errorMessage = sbErr.ToString();
            return result;
        }
        /// <summary>
        /// Sums one bill's payment lines whose settle type Number matches the requested type; e.g.
        /// two credit lines of 30 and 20 return 50. Points use PointsProperty. Any other account
        /// type, or no matching line, returns 0.
        /// </summary>
        protected override decimal GetAmountByKey(DynamicObject entity, AccountType accountType)
        {
            var entities = entity["FPaymentEntity"] as DynamicObjectCollection;
            if (accountType == AccountType.StoredValue)
            {
                var storedValueEntities = entities.Where(o => (o["SettleTypeId"] as DynamicObject)["Number"].ToString().Equals(StoredValueNumber, StringComparison.Ordinal)).ToArray();
                return storedValueEntities.Sum(e => Convert.ToDecimal(e[PaymentAmountProperty]));
            }
            else if (accountType == AccountType.Credit)
            {
                var creditValueEntities = entities.Where(o => (o["SettleTypeId"] as DynamicObject)["Number"].ToString().Equals(CreditNumber, StringComparison.Ordinal)).ToArray();
                return creditValueEntities.Sum(e => Convert.ToDecimal(e[PaymentAmountProperty]));
            }
            else if (accountType == AccountType.Points)
            {
                var pointsEntities = entities.Where(o => (o["SettleTypeId"] as DynamicObject)["Number"].ToString().Equals(PointsNumber, StringComparison.Ordinal)).ToArray();
                return pointsEntities.Sum(e => Convert.ToDecimal(e[PointsProperty]));
            }
            else if (accountType == AccountType.Balance)
            {
                var balanceEntities = entities.Where(o => (o["SettleTypeId"] as DynamicObject)["Number"].ToString().Equals(BalanceNumber, StringComparison.Ordinal)).ToArray();
                return balanceEntities.Sum(e => Convert.ToDecimal(e[PaymentAmountProperty]));
            }
            return 0;
        }
        /// <summary>
        /// True when the settle type Number equals any of the four account numbers, compared
        /// case-sensitively; the settle type object and its Number must be non-null or this throws.
        /// </summary>
        private bool IsAccountPay(DynamicObject paymentType)
        {
            var number = paymentType["Number"].ToString();
            return number.Equals(StoredValueNumber, StringComparison.Ordinal) || number.Equals(CreditNumber, StringComparison.Ordinal) || number.Equals(PointsNumber, StringComparison.Ordinal) || number.Equals(BalanceNumber, StringComparison.Ordinal);
        }
    }
}
