/*
 * Applies credit account initialization entries to organization accounts when the bill is audited.
 * Audit keeps only bills with entries whose FStatus is "0", groups those entries by the
 * organization in FOrg, and loads the accounts through StoreOrderAccountService. Each entry with a
 * positive FCREDITAMOUNT passes its FREMAININGAMOUNT to the account's available credit, produces a
 * CreditInitialize flow record, sets the credit line and is marked "1". The flow records, the
 * accounts and the entry statuses in T_SCMS_CREDITACCOUNTINIT are then saved in that order.
 */
using System.Linq;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Data;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords {
    public class CreditInitRecords : AbstractFlowRecords
    {
        #region 属性
        /// <summary>
        ///  业务组织
        /// </summary>
        public override string OrgIdKey
        {
            get
            {
                // Read on the entry rows, not on the bill header: GroupEntitys takes "FOrg_Id" and
                // "FOrg" from each entry.
                return "FOrg";

            }
        }
        /// <summary>
        ///  创建日期
        /// </summary>
        public override string CreateDateKey
        {
            get
            {
                return "FCreateDate";
            }
        }
        #endregion
        #region 方法
        public CreditInitRecords() {
            // Limits this handler to the credit account type.
            accountTypes.Add(AccountType.Credit);
        }

        /// <summary>
        /// Unlike the base method, this groups entry rows rather than bills, and only those with
        /// FStatus "0"; bills without such entries add nothing.
        /// </summary>
        protected override List<StoreOrderAccount> GroupEntitys(DynamicObject[] entitys, string idKey) {

            List<StoreOrderAccount> sOAccounts = new List<StoreOrderAccount>();
            foreach (DynamicObject dy in entitys) {
                DynamicObjectCollection fcreditEntry = dy["FSCMS_CreditAccountInit"] as DynamicObjectCollection;
                if (fcreditEntry == null || fcreditEntry.Count == 0) {
                    continue;
                }
                //未审核的条目
                DynamicObject[] fentrys = fcreditEntry.Where(e => e["FStatus"].ToString().Equals("0")).ToArray();
                if (fentrys == null || fentrys.Length == 0) {
                    continue;
                }

                foreach (DynamicObject f in fentrys) {

                    int orgId = Convert.ToInt32(f[idKey + "_Id"]);
                    string orgName = ((DynamicObject)f[idKey])["Name"].ToString();

                    StoreOrderAccount sOAccount = sOAccounts.Find(new Predicate<StoreOrderAccount>(b => b.OrgId == orgId));
                    if (sOAccount == null) {
                        sOAccount = new StoreOrderAccount();
                        sOAccount.OrgId = orgId;
                        sOAccount.OrgName = orgName;
                        sOAccount.Entitys = new List<DynamicObject>();
                        sOAccounts.Add(sOAccount);
                    }
                    sOAccount.Entitys.Add(f);
                }
            }
            return sOAccounts;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billDatas">审核的单据数据包</param>
        /// <param name="formId">审核的单据标识</param>
        /// <param name="operationId">操作标识：订单终止AutoCloseOrder，订单反审核操作为UnAudit</param>
        public override void Audit(Context ctx, DynamicObject[] billDatas, string formId, long operationId) {
            base.Audit(ctx, billDatas, formId, operationId);
            //只保留含未审核条目的单据
            billDatas = billDatas.Where(e => {
                DynamicObjectCollection fcreditEntry = e["FSCMS_CreditAccountInit"] as DynamicObjectCollection;
                if (fcreditEntry == null || fcreditEntry.Count == 0) {
                    return false;
                }
                return fcreditEntry.Any(p => p["FStatus"].ToString().Equals("0"));
            }).ToArray();
            if (billDatas == null || billDatas.Length == 0) {
                return;
            }
            // Grouping comes after the filter, so an organization with only audited entries gets
            // no account and is not loaded.
            List<StoreOrderAccount> balances = GroupEntitys(billDatas, OrgIdKey);
            //加载账户余额
            StoreOrderAccountService accountService = new StoreOrderAccountService();
            accountService.LoadAccount(ctx, balances);
            //需要更新状态的条目
            List<int> needUpdateEntrys = new List<int>();
            //生成流水记录
            List<FlowRecords> datas = new List<FlowRecords>();
            foreach (StoreOrderAccount sOAccount in balances) {
                foreach (DynamicObject entity in sOAccount.Entitys) {
                    var accountType = AccountType.Credit;
                    decimal amount = Convert.ToDecimal(entity["FCREDITAMOUNT"]);
                    decimal bActual = Convert.ToDecimal(entity["FREMAININGAMOUNT"]);
                    // Entries with a credit amount of zero or less are skipped and keep FStatus
                    // "0", so the next audit picks them up again.
                    if (amount <= 0)
                    {
                        continue;
                    }
                    sOAccount.AddAvailableValue(accountType, bActual);
                    sOAccount.SetChangedStatus(accountType);
                    FlowRecords data = new FlowRecords();
                    data.OrgId = sOAccount.OrgId;
                    data.FlowRecordsType = FlowRecordsType.CreditInitialize;
                    data.AccountType = accountType;
                    data.CurrencyId = 0;
                    data.PayAmount = bActual;
                    // Read after AddAvailableValue, so the record holds the available amount that
                    // includes this entry.
                    data.AvailableAmount = sOAccount.GetAvailableAmount(accountType);
                    data.BillTypeId = "";
                    data.BillNO = "";
                    data.FormOperationTypeId = 0;
                    datas.Add(data);
                    //赋额度
                    sOAccount.CreditLine = amount;
                    sOAccount.IsCreditLineChanged = true;
                    //更新状态
                    entity["FStatus"] = "1";
                    needUpdateEntrys.Add(Convert.ToInt32(entity["FID"]));
                }
            }
            FlowRecordsService service = new FlowRecordsService();
            service.Save(ctx, datas);
            // Accounts are saved after the flow records, and the entry statuses are updated last.
            accountService.Save(ctx, balances);
            UpdateStatus(ctx, needUpdateEntrys);
        }
        /// <summary>
        /// Does nothing for an empty list, which would otherwise give an empty IN clause; the ids
        /// are ints, so the list holds only numbers.
        /// </summary>
        private void UpdateStatus(Context ctx, List<int> needUpdateEntrys) {
            if (needUpdateEntrys.Count > 0) {
                string strSQL = string.Format("update T_SCMS_CREDITACCOUNTINIT set FSTATUS='1' where FID IN({0}) ", string.Join(",", needUpdateEntrys));
                DBUtils.Execute(ctx, strSQL);
            }
        }

        /// <summary>
        /// 反审核操作
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billDatas">反审核的单据数据包</param>
        /// <param name="formId">反审核的单据标识</param>
        /// <param name="operationId">操作标识：订单反审核操作为UnAudit</param>
        public override void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId) {
            // Only calls the base method, which is empty, so unaudit changes no account.
            base.UnAudit(ctx, billDatas, formId, operationId);
        }
        #endregion
    }

}
