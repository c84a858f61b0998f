/*
 * Reverses a store return bill on unaudit. Bills are grouped by their StockOrgId organization.
 * Each bill's total amount, taken from its first PUR_MRBFIN row, is added back to the stored value
 * account, and a Return flow record is written for it. Flow records and then accounts are saved,
 * and audit is left to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    public class DRBRecords : AbstractFlowRecords
    {
        public DRBRecords()
        {
            // Stored value is the only account type registered for this bill.
            accountTypes.Add(AccountType.StoredValue);
        }

        public override string OrgIdKey => "StockOrgId";

        public override void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            base.UnAudit(ctx, billDatas, formId, operationId);
            // Empty or missing input returns right after the base call, before any account is
            // loaded.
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
                    // Each grouped item is read as a bill header here, since PUR_MRBFIN, BillNo
                    // and BillTypeID_Id come straight from it. First() throws when that collection
                    // is empty.
                    var billDetail = (item["PUR_MRBFIN"] as DynamicObjectCollection).First();
                    decimal amt = Convert.ToDecimal(billDetail["FBILLALLAMOUNT"]);
                    AccountType accountType = AccountType.StoredValue;
                    // A zero or negative total leaves the account unchanged and writes no flow.
                    if (amt > 0)
                    {
                        org.AddAvailableValue(accountType, amt);
                        org.SetChangedStatus(accountType);

                        // 写入流水账
                        FlowRecords flow = new FlowRecords();
                        flow.OrgId = org.OrgId;
                        flow.FlowRecordsType = FlowRecordsType.Return;
                        flow.AccountType = accountType;
                        // The currency comes from the settlement currency of the same finance row
                        // that supplied the amount.
                        flow.CurrencyId = Convert.ToInt32(billDetail["SettleCurrId_Id"]);
                        flow.PayAmount = amt;
                        flow.AvailableAmount = org.GetAvailableAmount(accountType);
                        flow.BillTypeId = Convert.ToString(item["BillTypeID_Id"]);
                        flow.BillNO = Convert.ToString(item["BillNo"]);
                        flow.FormOperationTypeId = 0;
                        flowRecords.Add(flow);
                    }
                }
            }

            FlowRecordsService flowService = new FlowRecordsService();
            flowService.Save(ctx, flowRecords);
            accountService.Save(ctx, orgs);
        }
    }
}
