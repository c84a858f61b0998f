/*
 * Applies withdrawal bills to store ordering accounts. Audit subtracts each positive withdrawal
 * amount from the account type the entry names and logs a Pay flow record; unaudit adds it back
 * and logs a Return record. Both paths load accounts through StoreOrderAccountService before
 * changing them and save flow records before balances. No bill status column is updated here.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    /// <summary>
    /// 门店账户提现服务
    /// </summary>
    public class WithdrawCashRecords : AbstractFlowRecords
    {

        public WithdrawCashRecords()
        {
            // Only stored value and balance are registered for this flow.
            this.accountTypes.Add(AccountType.StoredValue);
            this.accountTypes.Add(AccountType.Balance);
        }

        /// <summary>
        /// Bill field holding the withdrawing organization, used to group entries per organization.
        /// </summary>
        public override string OrgIdKey => "FWithdrawCashOrgId";

        public override string CreateDateKey => "FCreateDate";

        /// <summary>
        /// 审核提现单
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="billDatas">单据数据集合</param>
        /// <param name="formId">单据标识</param>
        /// <param name="operationId">操作记录Id</param>
        public override void Audit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            // The base audit runs before any account is loaded.
            base.Audit(ctx, billDatas, formId, operationId);

            // 按组织分类
            List<StoreOrderAccount> balances = GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService orderAccountService = new StoreOrderAccountService();
            // Throws if no group exists or an organization has no account row, so no partial save
            // happens.
            orderAccountService.LoadAccount(ctx, balances);

            List<FlowRecords> paymentRecords = new List<FlowRecords>();
            foreach (StoreOrderAccount item in balances)
            {
                foreach (DynamicObject entry in item.Entitys)
                {
                    // Amount and account type come from FWithdrawAmount and FDrawCashAccType.
                    decimal rechargeAmount = Convert.ToDecimal(entry["FWithdrawAmount"]);
                    AccountType accountType = (AccountType)Convert.ToInt32(entry["FDrawCashAccType"]);

                    // Zero or negative amounts leave the account unchanged and produce no record.
                    if (rechargeAmount > 0)
                    {
                        // The value is subtracted before GetAvailableAmount is read, so the record
                        // shows what remains. A balance of 500 with withdrawals of 200 and 100
                        // logs 300, then 200.
                        item.SubtractAvailableValue(accountType, rechargeAmount);
                        item.SetChangedStatus(accountType);

                        FlowRecords record = new FlowRecords();
                        record.OrgId = item.OrgId;
                        record.FlowRecordsType = FlowRecordsType.Pay;
                        record.AccountType = accountType;
                        record.CurrencyId = Convert.ToInt32(entry["FCurrencyId_Id"]);
                        record.PayAmount = rechargeAmount;
                        record.AvailableAmount = item.GetAvailableAmount(accountType);
                        record.BillTypeId = Convert.ToString(entry["FBillTypeID_Id"]);
                        record.BillNO = Convert.ToString(entry["BillNo"]);
                        record.FormOperationTypeId = operationId;

                        paymentRecords.Add(record);
                    }
                }

                // 验证账户数据
                ValidateAccount(item);
            }

            FlowRecordsService recordsService = new FlowRecordsService();
            // Flow records are saved before the changed balances.
            recordsService.Save(ctx, paymentRecords);

            orderAccountService.Save(ctx, balances);
        }

        /// <summary>
        /// 反审核提现单
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="billDatas">单据数据集合</param>
        /// <param name="formId">单据标识</param>
        /// <param name="operationId">操作记录Id</param>
        public override void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            // Every bill is reversed; there is no recharge-type filter here.
            base.UnAudit(ctx, billDatas, formId, operationId);
            
            // An empty array returns before LoadAccount, which would throw on an empty list.
            if (billDatas == null || billDatas.Length <= 0)
            {
                return;
            }
            List<StoreOrderAccount> balances = GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService orderAccountService = new StoreOrderAccountService();
            orderAccountService.LoadAccount(ctx, balances);
            List<FlowRecords> paymentRecords = new List<FlowRecords>();
            foreach (StoreOrderAccount item in balances)
            {
                foreach (DynamicObject entry in item.Entitys)
                {
                    decimal rechargeAmount = Convert.ToDecimal(entry["FWithdrawAmount"]);
                    AccountType accountType = (AccountType)Convert.ToInt32(entry["FDrawCashAccType"]);

                    if (rechargeAmount > 0)
                    {
                        // Adds the withdrawn amount back, so 300 left after a 200 withdrawal
                        // returns to 500.
                        item.AddAvailableValue(accountType, rechargeAmount);
                        item.SetChangedStatus(accountType);

                        FlowRecords record = new FlowRecords();
                        record.OrgId = item.OrgId;
                        // Reversals are logged as Return records carrying the restored available
                        // amount.
                        record.FlowRecordsType = FlowRecordsType.Return;
                        record.AccountType = accountType;
                        record.CurrencyId = Convert.ToInt32(entry["FCurrencyId_Id"]);
                        record.PayAmount = rechargeAmount;
                        record.AvailableAmount = item.GetAvailableAmount(accountType);
                        record.BillTypeId = Convert.ToString(entry["FBillTypeID_Id"]);
                        record.BillNO = Convert.ToString(entry["BillNo"]);
                        record.FormOperationTypeId = operationId;

                        paymentRecords.Add(record);
                    }
                }
            }

            FlowRecordsService recordsService = new FlowRecordsService();
            recordsService.Save(ctx, paymentRecords);

            // Only accounts flagged by SetChangedStatus are written.
            orderAccountService.Save(ctx, balances);
        }
    }
}
