/*
 * Applies and reverses points recharges. On audit, each entry row's FIntegral value is added to
 * its organization's points account and recorded as a Recharge flow. On unaudit, the same value is
 * subtracted and recorded as a Pay flow. Both operations group entry rows by organization, load
 * the accounts, change them row by row, and then save flow records and accounts in that order.
 * Unaudit also runs the inherited account check for each organization before anything is saved.
 */
using System;
using System.Collections.Generic;

using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    // 积分充值单
    public class PointsRechargeRecords : AbstractFlowRecords
    {
        public PointsRechargeRecords()
        {
            // Points is the only account type registered for this bill.
            this.accountTypes.Add(AccountType.Points);
        }

        public override string OrgIdKey => "FOrgId";

        public override string CreateDateKey => "FCreateDate";

        /// <summary>
        /// Uses the same grouping as the credit adjustment. FEntity rows are grouped by the org id
        /// in each row's idKey + "_Id" field, so Entitys holds entry rows and header fields are
        /// read through Parent. Bills without entries contribute nothing, and an empty input gives
        /// an empty list.
        /// </summary>
        protected override List<StoreOrderAccount> GroupEntitys(DynamicObject[] entitys, string idKey)
        {
            List<StoreOrderAccount> list = new List<StoreOrderAccount>();
            foreach (DynamicObject bill in entitys)
            {
                DynamicObjectCollection entryRows = bill["FEntity"] as DynamicObjectCollection;
                if (entryRows != null && entryRows.Count != 0)
                {
                    foreach (DynamicObject obj in entryRows)
                    {
                        int orgId = Convert.ToInt32(obj[idKey + "_Id"]);
                        string orgName = (obj[idKey] as DynamicObject)["Name"].ToString();
                        StoreOrderAccount storeOrderAccount = list.Find((StoreOrderAccount b) => b.OrgId == orgId);
                        if (storeOrderAccount == null)
                        {

                            storeOrderAccount = new StoreOrderAccount();
                            storeOrderAccount.OrgId = orgId;
                            storeOrderAccount.OrgName = orgName;
                            storeOrderAccount.Entitys = new List<DynamicObject>();
                            list.Add(storeOrderAccount);
                        }
                        storeOrderAccount.Entitys.Add(obj);
                    }
                }
            }
            return list;
        }

        public override void Audit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            base.Audit(ctx, billDatas, formId, operationId);
            List<StoreOrderAccount> orgs = GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService accountService = new StoreOrderAccountService();
            // Accounts are loaded for every grouped org before any balance is changed.
            accountService.LoadAccount(ctx, orgs);
            List<FlowRecords> flowRecords = new List<FlowRecords>();
            foreach (var org in orgs)
            {
                foreach (var item in org.Entitys)
                {
                    decimal amt = Convert.ToDecimal(item["FIntegral"]);
                    AccountType accountType = AccountType.Points;
                    // 如果充值金额为0，则不处理
                    if (amt > 0)
                    {
                        org.AddAvailableValue(accountType, amt);
                        org.SetChangedStatus(accountType);

                        var headEntity = item.Parent as DynamicObject;
                        // 写入流水账
                        FlowRecords flow = new FlowRecords();
                        flow.OrgId = org.OrgId;
                        flow.FlowRecordsType = FlowRecordsType.Recharge;
                        flow.AccountType = accountType;
                        flow.CurrencyId = 0;
                        flow.PayAmount = amt;
                        // AvailableAmount records the balance after this row. Example: two rows of
                        // 50 on a balance of 100 record 150 and then 200.
                        flow.AvailableAmount = org.GetAvailableAmount(accountType);
                        flow.BillTypeId = Convert.ToString(headEntity["FBillTypeID_Id"]);
                        flow.BillNO = Convert.ToString(headEntity["BillNo"]);
                        // Unlike the credit adjustment, this flow carries the id of the operation
                        // that triggered it.
                        flow.FormOperationTypeId = operationId;
                        flowRecords.Add(flow);
                    }
                }
            }

            FlowRecordsService flowService = new FlowRecordsService();
            flowService.Save(ctx, flowRecords);
            accountService.Save(ctx, orgs);
        }

        public override void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            base.UnAudit(ctx, billDatas, formId, operationId);
            List<StoreOrderAccount> orgs = GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService accountService = new StoreOrderAccountService();
            accountService.LoadAccount(ctx, orgs);
            List<FlowRecords> flowRecords = new List<FlowRecords>();
            foreach (var org in orgs)
            {
                foreach (var item in org.Entitys)
                {
                    decimal amt = Convert.ToDecimal(item["FIntegral"]);
                    AccountType accountType = AccountType.Points;
                    if (amt > 0)
                    {
                        // The reversal subtracts the same FIntegral amount that audit added.
                        org.SubtractAvailableValue(accountType, amt);
                        org.SetChangedStatus(accountType);

                        var headEntity = item.Parent as DynamicObject;
                        // 写入流水账
                        FlowRecords flow = new FlowRecords();
                        flow.OrgId = org.OrgId;
                        // The reversal is recorded as a Pay flow, so the Recharge flow written on
                        // audit stays in place alongside it.
                        flow.FlowRecordsType = FlowRecordsType.Pay;
                        flow.AccountType = accountType;
                        flow.CurrencyId = 0;
                        flow.PayAmount = amt;
                        flow.AvailableAmount = org.GetAvailableAmount(accountType);
                        flow.BillTypeId = Convert.ToString(headEntity["FBillTypeID_Id"]);
                        flow.BillNO = Convert.ToString(headEntity["BillNo"]);
                        flow.FormOperationTypeId = operationId;
                        flowRecords.Add(flow);
                    }
                }
                // Runs once per org, after all its rows are reversed and before any save, so the
                // inherited check sees the final points balance.
                ValidateAccount(org);
            }

            FlowRecordsService flowService = new FlowRecordsService();
            flowService.Save(ctx, flowRecords);
            accountService.Save(ctx, orgs);
        }
    }
}
