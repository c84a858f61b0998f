/*
 * Handles audit of a credit balance adjustment bill. Entry rows are grouped by the organization
 * named in each row, those organizations' accounts are loaded, and each row's new credit amount is
 * compared with the organization's current credit line. A raise adds the difference to the
 * available credit. A cut first checks that the new amount is not below the credit already used,
 * then subtracts the difference. Both cases write a flow record and store the old line on the row.
 * Flow records, then accounts, then the bills themselves are saved in that order, and unaudit only
 * calls the base class.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    // 授信余额调整单
    public class CreditAdjustRecords : AbstractFlowRecords
    {
        public CreditAdjustRecords()
        {
            // Credit is the only account type registered in the inherited accountTypes list for
            // this bill.
            this.accountTypes.Add(AccountType.Credit);
        }

        public override string OrgIdKey => "FOrgId";

        public override string CreateDateKey => "FCreateDate";

        /// <summary>
        /// Groups entry rows, not bill headers, so each StoreOrderAccount.Entitys holds FEntity
        /// rows, and callers reach header fields through item.Parent. The org id comes from the
        /// row's idKey + "_Id" field and the name from the referenced object's Name. Bills with no
        /// entry rows add nothing, and an empty input gives an empty list. Example: two bills whose
        /// three rows point at orgs 5, 7 and 5 give two groups: org 5 with two rows and org 7 with
        /// one.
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
                        // A linear search keeps one group per org id, in first-seen order.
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
            var orgs = this.GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService accountService = new StoreOrderAccountService();
            // Accounts are loaded for every grouped org before the loop, because CreditLine,
            // CurrentCredit and the available amounts read below belong to them.
            accountService.LoadAccount(ctx, orgs);
            List<FlowRecords> flowRecords = new List<FlowRecords>();
            foreach (var org in orgs)
            {
                foreach (var item in org.Entitys)
                {
                    AccountType accountType = AccountType.Credit;
                    decimal newCreditAmt = Convert.ToDecimal(item["FNewCreditAmt"]);
                    // An equal amount also takes this branch, and the amt > 0 check then skips it,
                    // so an unchanged line writes no flow and leaves FOldCreditAmt untouched.
                    if (newCreditAmt >= org.CreditLine)
                    {
                        // 新额度大于等于授信金额，则变更授信额度，增加可用额度，记录流水
                        decimal amt = newCreditAmt - org.CreditLine;
                        // 如果调整金额为0，则不处理
                        if (amt > 0)
                        {
                            org.AddAvailableValue(accountType, amt);
                            org.SetChangedStatus(accountType);

                            var headEntity = item.Parent as DynamicObject;
                            // 写入流水账
                            FlowRecords altFlow = new FlowRecords();
                            altFlow.OrgId = org.OrgId;
                            altFlow.FlowRecordsType = FlowRecordsType.IncreaseCredit;
                            altFlow.AccountType = accountType;
                            altFlow.CurrencyId = 0;
                            altFlow.PayAmount = amt;
                            altFlow.AvailableAmount = org.GetAvailableAmount(accountType);
                            altFlow.BillTypeId = Convert.ToString(headEntity["FBillTypeID_Id"]);
                            altFlow.BillNO = Convert.ToString(headEntity["BillNo"]);
                            altFlow.FormOperationTypeId = 0;
                            flowRecords.Add(altFlow);

                            item["FOldCreditAmt"] = org.CreditLine;
                            // CreditLine is updated per row, so a second row for the same org is
                            // compared with the line set by the first. Example: with a line of
                            // 1000, rows of 1500 and then 1200 give an increase of 500 and then a
                            // cut of 300.
                            org.CreditLine = newCreditAmt;
                            org.IsCreditLineChanged = true;
                        }
                    }
                    else
                    {
                        // 新额度小于授信金额，则变更授信额度，减少可用额度，记录流水
                        decimal usedCredit = org.CreditLine - org.CurrentCredit;
                        // Used credit is the line minus the current credit. Example: a line of
                        // 1000 and a current credit of 300 give 700 used, so a new amount of 600
                        // throws while 800 cuts 200. The throw comes before any save, so nothing
                        // from this audit is written.
                        if (newCreditAmt < usedCredit)
                        {
                            throw new KDException("MobilePay", string.Format("组织【{0}】授信额度不允许小于对应授信账户的已用额度！", org.OrgName));
                        }
                        // 计算调减金额
                        decimal amt = org.CreditLine - newCreditAmt;
                        org.SubtractAvailableValue(accountType, amt);
                        org.SetChangedStatus(accountType);

                        var headEntity = item.Parent as DynamicObject;
                        // 写入流水账
                        FlowRecords altFlow = new FlowRecords();
                        altFlow.OrgId = org.OrgId;
                        altFlow.FlowRecordsType = FlowRecordsType.ReduceCredit;
                        altFlow.AccountType = accountType;
                        altFlow.CurrencyId = 0;
                        altFlow.PayAmount = amt;
                        altFlow.AvailableAmount = org.GetAvailableAmount(accountType);
                        altFlow.BillTypeId = Convert.ToString(headEntity["FBillTypeID_Id"]);
                        altFlow.BillNO = Convert.ToString(headEntity["BillNo"]);
                        altFlow.FormOperationTypeId = 0;
                        flowRecords.Add(altFlow);

                        // The old line is stored on the row before CreditLine is overwritten, so
                        // the row keeps the value it replaced.
                        item["FOldCreditAmt"] = org.CreditLine;
                        org.CreditLine = newCreditAmt;
                        org.IsCreditLineChanged = true;
                    }
                }
            }

            // Flow records are saved first and the changed accounts second.
            FlowRecordsService flowService = new FlowRecordsService();
            flowService.Save(ctx, flowRecords);
            accountService.Save(ctx, orgs);
            // The bills are saved again so that the FOldCreditAmt values written into their entry
            // rows are kept.
            var save = ServiceFactory.GetSaveService(ctx);
            save.Save(ctx, billDatas);
        }

        /// <summary>
        /// Only calls the base class; no account or flow changes are made here.
        /// </summary>
        public override void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            base.UnAudit(ctx, billDatas, formId, operationId);
        }
    }
}
