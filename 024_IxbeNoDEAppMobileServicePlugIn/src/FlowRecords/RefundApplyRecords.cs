/*
 * Reverses the account payments of a refund application on unaudit. Only bills still marked as
 * unrefunded that contain at least one payment row settled through an account are kept. These are
 * grouped by ApplicationOrgId, and each account payment row's amount is added back to the account
 * that matches its settlement type, with a Return flow record. Flow records and then accounts are
 * saved, and audit is left to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    public class RefundApplyRecords : AbstractFlowRecords
    {
        /// <summary>
        /// Only bills whose RefundType equals this value, ignoring case, are reversed.
        /// </summary>
        private const string UnRefunded = "0";

        public RefundApplyRecords()
        {
        }

        public override string OrgIdKey => "ApplicationOrgId";

        public override void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            base.UnAudit(ctx, billDatas, formId, operationId);
            // 只处理未退款且包含账户支付明细的单据
            billDatas = (from e in billDatas where e["RefundType"].ToString().Equals(UnRefunded, System.StringComparison.OrdinalIgnoreCase) && ((e["PaymentEntity"] as DynamicObjectCollection).Any(p => IsAccountPay(p["SettleTypeId"] as DynamicObject)))
                         select e).ToArray();
            // Filtering happens after the base call, so the base still sees every bill. When no
            // bill is left, nothing is loaded or saved.
            if (billDatas == null || billDatas.Length <= 0)
            {
                return;
            }
            var orgs = GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService accountService = new StoreOrderAccountService();
            accountService.LoadAccount(ctx, orgs);

            List<FlowRecords> flowRecords = new List<FlowRecords>();
            foreach (var org in orgs)
            {
                foreach (var item in org.Entitys)
                {
                    var payments = item["PaymentEntity"] as DynamicObjectCollection;
                    // A bill can carry several account payment rows, and each is reversed into its
                    // own account type; rows settled by other means are ignored.
                    var entity = payments.Where(p => IsAccountPay(p["SettleTypeId"] as DynamicObject)).ToList();
                    foreach (var payment in entity)
                    {
                        decimal amt = GetAmountByKey(payment);
                        AccountType accountType = GetAccountType(payment);
                        // Example: rows of 80 in stored value and 20 in points add 80 and 20 to
                        // those two accounts and write two flows, while a zero row writes nothing.
                        if (amt > 0)
                        {
                            org.AddAvailableValue(accountType, amt);
                            org.SetChangedStatus(accountType);

                            // 写入流水账
                            FlowRecords flow = new FlowRecords();
                            flow.OrgId = org.OrgId;
                            flow.FlowRecordsType = FlowRecordsType.Return;
                            flow.AccountType = accountType;
                            // The currency is taken from the bill header, so every payment row of
                            // one bill records the same currency.
                            flow.CurrencyId = Convert.ToInt32(item["CurrencyId_Id"]);
                            flow.PayAmount = amt;
                            flow.AvailableAmount = org.GetAvailableAmount(accountType);
                            flow.BillTypeId = Convert.ToString(item["BillTypeID_Id"]);
                            flow.BillNO = Convert.ToString(item["BillNo"]);
                            flow.FormOperationTypeId = 0;
                            flowRecords.Add(flow);
                        }
                    }
                }
            }

            FlowRecordsService flowService = new FlowRecordsService();
            flowService.Save(ctx, flowRecords);
            accountService.Save(ctx, orgs);
        }

        /// <summary>
        /// Maps the settlement type Number to an account type using the inherited number constants.
        /// UnAudit never reaches the default throw, because IsAccountPay admits only these same
        /// four numbers.
        /// </summary>
        private AccountType GetAccountType(DynamicObject entity)
        {
            AccountType accType;
            string number = (entity["SettleTypeId"] as DynamicObject)["Number"].ToString();
            switch (number)
            {
                case StoredValueNumber:
                    accType = AccountType.StoredValue;
                    break;
                case CreditNumber:
                    accType = AccountType.Credit;
                    break;
                case PointsNumber:
                    accType = AccountType.Points;
                    break;
                case BalanceNumber:
                    accType = AccountType.Balance;
                    break;
                default:
                    throw new System.ArithmeticException("该结算方式不属于账户支付类别！");
            }
            return accType;
        }

        private decimal GetAmountByKey(DynamicObject entity)
        {
            return Convert.ToDecimal(entity["PaymentAmount"]);
        }

        /// <summary>
        /// Performs an exact, ordinal match on the four account settlement numbers, the same set
        /// GetAccountType switches on, so the filter and the mapping agree.
        /// </summary>
        private bool IsAccountPay(DynamicObject paymentType)
        {
            string number = paymentType["Number"].ToString();
            return number.Equals(StoredValueNumber, System.StringComparison.Ordinal) || number.Equals(CreditNumber, System.StringComparison.Ordinal) || number.Equals(PointsNumber, System.StringComparison.Ordinal) || number.Equals(BalanceNumber, System.StringComparison.Ordinal);
        }
    }

}
