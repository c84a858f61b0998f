/*
 * Adjusts mobile balance records when an operation runs on one of six supported document forms.
 * OnPreparePropertys asks the platform to load the fields each form needs.
 * BeginOperationTransaction then filters the documents and builds SQL into the sqls field, and
 * EndOperationTransaction executes that list, so the two must run in that order on the same
 * instance. For most forms, the builders group documents by organization through Common and load
 * current balances. They then adjust those balances in memory per document, queue one
 * T_MOB_BalanceDetail insert per document and queue one T_MOB_Balance update per organization.
 * Recharge bills instead update T_StoreOrderAccount rows directly, and failed checks throw
 * KDException so that nothing is queued.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.SCM.ServiceHelper;
using IxbeNo.SCM.App;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.BalanceDetail
{
    /// <summary>
    /// 通用反审核插件-生成余额流水记录
    /// </summary>
    
    [Description("通用反审核插件-生成余额流水记录")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Holds the documents left after Common.FilterEntitys and the DocumentStatus check. It is
        /// set in BeginOperationTransaction, so it holds the batch last handled by this instance.
        /// </summary>
        public DynamicObject[] dataEntitys;
        /// <summary>
        /// Statements built in BeginOperationTransaction and executed in EndOperationTransaction.
        /// It starts empty, so an unsupported form or an empty filter result executes nothing.
        /// </summary>
        private List<string> sqls = new List<string>();

        #region 公共方法

        /// <summary>
        /// Loads the field keys that each form's builder reads later. A form id not listed here
        /// adds nothing, and GenAddBalanceDetailSqls has no case for it either, so no statements
        /// are built.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            string formId = this.BusinessInfo.GetForm().Id;
            switch (formId)
            {
                case "DE_SCMS_ApplyGools":          //申请货款单
                    e.FieldKeys.Add("FApplicationOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FTotalAmount");
                    e.FieldKeys.Add("FIsUnFreeze");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    break;
                case "SAL_OUTSTOCK":                //销售出库单
                    e.FieldKeys.Add("FRecOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FSettleCurrID");
                    e.FieldKeys.Add("FBillAmount");
                    e.FieldKeys.Add("FBillAllAmount");
                    e.FieldKeys.Add("FIsIncludedTax");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    break;
                case "JALMEREN_Mobile_WithdrawCash":     //提现单
                    e.FieldKeys.Add("FWithdrawCashOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FWithdrawAmount");
                    e.FieldKeys.Add("FIsUnFreeze");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    break;
                // For payment bills, the organization comes from the contact unit, and the amount
                // comes from the REALPAYAMOUNT entry field rather than a header total.
                case "AP_PAYBILL":                  //付款单
                    e.FieldKeys.Add("FContactUnit");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("FBillNo");
                    e.FieldKeys.Add("FREALPAYAMOUNT");

                    break;
                case "SAL_RETURNSTOCK":             //销售退货单
                    e.FieldKeys.Add("FRecOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FSettleCurrId");
                    e.FieldKeys.Add("FBillAmount");
                    e.FieldKeys.Add("FBillAllAmount");
                    e.FieldKeys.Add("FIsIncludedTax");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    break;
                // Department and account type are loaded as well, because FromRechargeBill matches
                // store order accounts by organization, department and account type together.
                case "JALMEREN_Mobile_RechargeBill":     //充值单
                    e.FieldKeys.Add("FRechargeOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FRechargeAmount");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FTransStatus");
                    e.FieldKeys.Add("FRechargeDeptId");
                    e.FieldKeys.Add("FChargeAccType");
                    break;
            }
        }

        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            // The form-specific organization and create-date property names are passed in; the
            // filtering rule itself lives in Common.
            DynamicObject[] entitys = Common.FilterEntitys(this.Context, e.DataEntitys, this.GetOrgIdKey(), this.getCreateDateKey());
            // Only documents whose DocumentStatus is "C" go on to balance handling; the others get
            // no balance statements.
            dataEntitys = entitys.Where(item => item["DocumentStatus"].ToString() == "C").ToArray();
            if (dataEntitys.Length > 0)
            {
                // A KDException thrown by a builder leaves this method before sqls is assigned, so
                // the following EndOperationTransaction finds no statements from this batch.
                this.GenAddBalanceDetailSqls(dataEntitys);
            }
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            // All queued statements run in one batch of sqls.Count. Nothing runs when no document
            // qualified or when a builder returned an empty list.
            if (sqls.Count > 0)
            {
                DBUtils.ExecuteBatch(this.Context, sqls, sqls.Count);
            }
        }

        /// <summary>
        /// 根据不同单据生成余额流水记录脚本
        /// </summary>
        private void GenAddBalanceDetailSqls(DynamicObject[] entitys)
        {
            // Dispatches on the same form id as OnPreparePropertys. Each builder returns a new
            // list that replaces sqls rather than appending to it.
            string formId = this.BusinessInfo.GetForm().Id;
            switch (formId)
            {
                case "DE_SCMS_ApplyGools":
                    sqls = FromApplyGoods(entitys);
                    break;
                case "SAL_OUTSTOCK":
                    sqls = FromOutStock(entitys);
                    break;
                case "JALMEREN_Mobile_WithdrawCash":
                    sqls = FromWithdrawCash(entitys);
                    break;
                case "AP_PAYBILL":
                    sqls = FromPayBill(entitys);
                    break;
                case "SAL_RETURNSTOCK":
                    sqls = FromReturnStock(entitys);
                    break;
                case "JALMEREN_Mobile_RechargeBill":
                    sqls = FromRechargeBill(entitys);
                    break;
            }
        }
        /// <summary>
        /// First sums recharge amounts per organization, department and account-type key across the
        /// selected bills. It then checks each sum against the matching available balance, and
        /// finally queues one UPDATE per bill that subtracts that bill's amount from the account.
        /// </summary>
        private List<string> FromRechargeBill(DynamicObject[] entitys)
        {
            List<string> calBackSqls = new List<string>();
            StringBuilder errMsg = new StringBuilder();
            Hashtable hs = new Hashtable();
            foreach (DynamicObject entity in entitys)
            {
                Hashtable data = new Hashtable();
                string billno = entity["BILLNO"].ToString();
                string orgid = entity["FRECHARGEORGID_ID"].ToString();
                string deptid = entity["FRECHARGEDEPTID_ID"].ToString();
                string acctype = entity["FCHARGEACCTYPE"].ToString();    //充值账户类型
                decimal amt = Convert.ToDecimal(entity["FRECHARGEAMOUNT"]);

                // Example: bills R1 (100) and R2 (50) for org 1, department 2, type 0 share the
                // key "1-2-0" and end as BillNo "R1,R2" with Amt 150.
                var key = $@"{orgid}-{deptid}-{acctype}";
                if (!hs.ContainsKey(key))
                {
                    data.Add("BillNo", billno);
                    data.Add("Amt", amt);
                    hs.Add(key, data);
                }
                else
                {
                    // A new Hashtable replaces the stored one, carrying the comma-joined bill
                    // numbers and the running sum.
                    var tmpEntity = (Hashtable)hs[key];
                    data["BillNo"] = $@"{tmpEntity["BillNo"]},{billno}";
                    data["Amt"] = Convert.ToDecimal(tmpEntity["Amt"]) + amt;
                    hs[key] = data;
                }
            }


            // Every store order account row is read. A row takes part in the check only when its
            // organization and department produce a key that exists in hs.
            var balanceEntities = DBUtils.ExecuteDynamicObject(Context, $@"SELECT FID,FCREATEORGID,FOPENINGDEPARTMENT,FAVAILABLEBALANCE_S,FAVAILABLEBALANCE_B FROM T_StoreOrderAccount ");
            foreach (DynamicObject entity in balanceEntities)
            {
                //货币账号-订货账户余额
                string key_s = $@"{entity["FCREATEORGID"]}-{entity["FOPENINGDEPARTMENT"]}-0";
                // The key format must match the one built from the bills, with the account type as
                // the last part; otherwise the group is never found and never checked.
                decimal amt_s = Convert.ToDecimal(entity["FAVAILABLEBALANCE_S"]);

                //报单账号-订货账户余额
                string key_b = $@"{entity["FCREATEORGID"]}-{entity["FOPENINGDEPARTMENT"]}-3";
                decimal amt_b = Convert.ToDecimal(entity["FAVAILABLEBALANCE_B"]);

                //充值单据中货币账户类型为0
                if (hs.ContainsKey(key_s))
                {
                    var data = (Hashtable)hs[key_s];
                    var amt = Convert.ToDecimal(data["Amt"]);
                    // Example: bills totalling 150 against an available balance of 120 fail. The
                    // break stops scanning further account rows once one shortfall is recorded.
                    if (amt > amt_s)
                    {
                        errMsg.AppendLine($@"充值单[{data["BillNo"]}]，充值组织和部门对应的门店订货账户可用余额不足，不允许反审核！");
                        break;
                    }
                }
                //充值单据中货币账户类型为3
                if (hs.ContainsKey(key_b))
                {
                    var data = (Hashtable)hs[key_b];
                    var amt = Convert.ToDecimal(data["Amt"]);
                    if (amt > amt_b)
                    {
                        errMsg.AppendLine($@"充值单[{data["BillNo"]}]，充值组织和部门对应的门店订货账户可用余额不足，不允许反审核！");
                        break;
                    }
                }
            }

            // Any recorded shortfall aborts the whole batch, so no UPDATE is queued for any bill.
            if (errMsg.Length > 0)
                throw new KDException("", errMsg.ToString());

            //扣减门店订货账户账户余额
            foreach (DynamicObject entity in entitys)
            {
                string amt_fieldname = string.Empty;
                string av_amt_fieldname = string.Empty;
                if (Convert.ToInt32(entity["FCHARGEACCTYPE"]) == 0) //货币账户
                {
                    amt_fieldname = "FCURRENTBALANCE_S";
                    av_amt_fieldname = "FAVAILABLEBALANCE_S";
                }
                else if (Convert.ToInt32(entity["FCHARGEACCTYPE"]) == 3)//报单账户
                {
                    amt_fieldname = "FCURRENTBALANCE_B";
                    av_amt_fieldname = "FAVAILABLEBALANCE_B";
                }
                else
                {
                    // Any other account type is skipped and gets no UPDATE; documents after it
                    // are still processed.
                    continue;
                }
                // Each UPDATE uses the single bill's amount, not the grouped sum. It targets the
                // highest-FID account row for the bill's organization and department whose
                // available field still covers the amount; if no row qualifies, the statement
                // changes nothing.
                var amt = Convert.ToDecimal(entity["FRECHARGEAMOUNT"]);
                calBackSqls.Add($@"UPDATE T_StoreOrderAccount 
                                    SET {amt_fieldname}={amt_fieldname}-{entity["FRECHARGEAMOUNT"]},{av_amt_fieldname}={av_amt_fieldname}-{entity["FRECHARGEAMOUNT"]},FTOTALBALANCE=FTOTALBALANCE-{entity["FRECHARGEAMOUNT"]},FTOTALAMOUNTAVAILABLE=FTOTALAMOUNTAVAILABLE-{entity["FRECHARGEAMOUNT"]}  
                                    WHERE FID IN (SELECT TOP 1 FID FROM T_StoreOrderAccount WHERE FCREATEORGID={entity["FRECHARGEORGID_ID"]} AND FOPENINGDEPARTMENT={entity["FRECHARGEDEPTID_ID"]} AND {av_amt_fieldname}>={entity["FRECHARGEAMOUNT"]} ORDER BY FID DESC) ");
            }
            return calBackSqls;
        }
        /// <summary>
        /// 申请货款单
        /// </summary>
        private List<string> FromApplyGoods(DynamicObject[] entitys)
        {
            // Only bills whose FIsUnFreeze is 0 are handled. If none remain, an empty list is
            // returned and nothing runs.
            entitys = entitys.Where(e => Convert.ToInt32(e["FIsUnFreeze"]) == 0).ToArray();
            if (entitys.Length == 0)
                return new List<string>();

            // Groups bills per organization and loads each group's current available and frozen
            // amounts, which the loops below change in memory.
            var orgBalances = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, orgBalances);
            var errMsg = new StringBuilder();
            decimal amount = 0;
            foreach (var orgBalance in orgBalances)
            {
                // The whole group's total must fit within its frozen amount. For example, frozen
                // 300 with bills of 200 and 150 totals 350, so the group fails.
                amount = orgBalance.Entitys.Sum(e => Convert.ToDecimal(e["TotalAmount"]));
                if (orgBalance.FreezeAmount < amount) {
                    errMsg.AppendLine(string.Format("{0}：账户冻结金额小于要取消冻结的总金额", orgBalance.OrgName));
                }
            }
            var msg = errMsg.ToString();
            if (msg != string.Empty)
                throw new KDException("", msg);

            // One id is generated per bill and consumed in loop order through index, so the count
            // must equal the number of bills across all groups.
            var ids = Common.GenIds(this.Context, entitys.Length);
            var list = new List<string>();
            int index = 0;
            decimal entityAmount = 0;
            foreach (var orgBalance in orgBalances)
            {
                foreach (var entity in orgBalance.Entitys)
                {
                    entityAmount = Convert.ToDecimal(entity["TotalAmount"]);
                    // Each bill moves its amount from frozen to available, and the detail row
                    // records the running available amount. Example: available 500 with bills of
                    // 200 then 100 records 700, then 800.
                    orgBalance.AvailableAmount += entityAmount;
                    orgBalance.FreezeAmount -= entityAmount;
                    list.Add(string.Format("update T_SCMS_ApplyGools set FIsUnFreeze = '1' where FId = {0}", Convert.ToInt64(entity["Id"])));
                    // Values are positional, so their order must match the column order of
                    // T_MOB_BalanceDetail. Bill type and bill number go through EscapeSql because
                    // they sit inside quotes.
                    list.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)", ids[index], orgBalance.OrgId, 'E', entity["CurrencyId_Id"], entityAmount, orgBalance.AvailableAmount, EscapeSql(entity["BillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    index++;
                }
                // One update per organization writes the final in-memory totals as absolute values
                // rather than applying a difference.
                list.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}", orgBalance.OrgId, orgBalance.AvailableAmount, orgBalance.FreezeAmount));
            }
            
            return list;
        }
        /// <summary>
        /// 销售出库单
        /// </summary>
        private List<string> FromOutStock(DynamicObject[] entitys)
        {
            var orgBalances = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, orgBalances);
            var ids = Common.GenIds(this.Context, entitys.Length);
            var list = new List<string>();
            int index = 0;
            decimal amount = 0;
            foreach (var orgBalance in orgBalances)
            {
                foreach (var entity in orgBalance.Entitys)
                {
                    // Only the first finance row is read. Its tax flag chooses between the
                    // tax-inclusive and the tax-exclusive bill amount.
                    var financeEntity = (entity["SAL_OUTSTOCKFIN"] as DynamicObjectCollection)[0];
                    amount = Convert.ToBoolean(financeEntity["IsIncludedTax"]) ? Convert.ToDecimal(financeEntity["BillAllAmount"]) : Convert.ToDecimal(financeEntity["BillAmount"]);
                    // Outbound amounts are added to available, while the frozen amount is written
                    // back unchanged.
                    orgBalance.AvailableAmount += amount;
                    list.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)", ids[index], orgBalance.OrgId, 'F', financeEntity["SettleCurrID_Id"], amount, orgBalance.AvailableAmount, EscapeSql(entity["BillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    index++;
                }
                list.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}", orgBalance.OrgId, orgBalance.AvailableAmount, orgBalance.FreezeAmount));
            }
            return list;
        }
        /// <summary>
        /// 提现单
        /// </summary>
        private List<string> FromWithdrawCash(DynamicObject[] entitys)
        {
            //未解冻的提现单
            entitys = entitys.Where(e => Convert.ToInt32(e["FIsUnFreeze"]) == 0).ToArray();
            // As with apply-goods bills, no remaining bills means no statements.
            if (entitys.Length == 0)
                return new List<string>();

            var orgBalances = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, orgBalances);
            var errMsg = new StringBuilder();
            decimal amount = 0;
            foreach (var orgBalance in orgBalances)
            {
                // The frozen-amount check works per organization, as for apply-goods bills, but
                // sums FWithdrawAmount.
                amount = orgBalance.Entitys.Sum(e => Convert.ToDecimal(e["FWithdrawAmount"]));
                if (orgBalance.FreezeAmount < amount)
                {
                    errMsg.AppendLine(string.Format("{0}：账户冻结金额小于要取消冻结的总金额", orgBalance.OrgName));
                }
            }
            var msg = errMsg.ToString();
            if (msg != string.Empty)
                throw new KDException("", msg);

            var list = new List<string>();

            var ids = Common.GenIds(this.Context, entitys.Length);
            
            int index = 0;
            decimal entityAmount = 0;
            foreach (var orgBalance in orgBalances)
            {
                foreach (var entity in orgBalance.Entitys)
                {
                    entityAmount = Convert.ToDecimal(entity["FWithdrawAmount"]);
                    orgBalance.AvailableAmount += entityAmount;
                    orgBalance.FreezeAmount -= entityAmount;
                    // Setting FIsUnFreeze to 1 means a later run skips this bill, because only
                    // bills with 0 pass the filter above.
                    list.Add(string.Format("update T_MOB_WithdrawCash set FIsUnFreeze = '1' where FId = {0}", Convert.ToInt64(entity["Id"])));
                    list.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)", ids[index], orgBalance.OrgId, 'E', entity["FCurrencyId_Id"], entityAmount, orgBalance.AvailableAmount, EscapeSql(entity["FBillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    index++;
                }
                list.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}", orgBalance.OrgId, orgBalance.AvailableAmount, orgBalance.FreezeAmount));
            }

            return list;
        }
        /// <summary>
        /// 付款单
        /// </summary>
        private List<string> FromPayBill(DynamicObject[] entitys)
        {
            DynamicObject[] validEntitys = null;
            // Common.FilterPayBill fills validEntitys through ref. If it yields no bills, nothing
            // is built.
            Common.FilterPayBill(this.Context, entitys, ref validEntitys);
            if (validEntitys.Length == 0) { return new List<string>(); }
            var orgBalances = Common.GroupEntitys(validEntitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, orgBalances);
            var ids = Common.GenIds(this.Context, validEntitys.Length);

            var list = new List<string>();
            
            int index = 0;
            DynamicObjectCollection payRecords;
            decimal amount;
            foreach (var orgBalance in orgBalances)
            {
                foreach (var entity in orgBalance.Entitys)
                {
                    payRecords = entity["PAYBILLSRCENTRY"] as DynamicObjectCollection;
                    // The amount is the sum of REALPAYAMOUNT over all source entries. An empty
                    // entry collection gives 0 but still produces a detail row.
                    amount = payRecords.Sum(entry => Convert.ToDecimal(entry["REALPAYAMOUNT"]));
                    orgBalance.AvailableAmount += amount;
                    list.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)", ids[index], orgBalance.OrgId, 'F', entity["CurrencyId_Id"], amount, orgBalance.AvailableAmount, EscapeSql(entity["BillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    index++;
                }
                list.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}", orgBalance.OrgId, orgBalance.AvailableAmount, orgBalance.FreezeAmount));
            }
            return list;
        }

        /// <summary>
        /// Works like FromOutStock, but subtracts each return amount from available. It rejects the
        /// batch when any organization's final available amount is zero or below.
        /// </summary>
        private List<string> FromReturnStock(DynamicObject[] entitys)
        {
            var orgBalances = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, orgBalances);
            var ids = Common.GenIds(this.Context, entitys.Length);
            var list = new List<string>();
            int index = 0;
            decimal amount = 0;
            var sb = new StringBuilder();
            foreach (var orgBalance in orgBalances)
            {
                foreach (var entity in orgBalance.Entitys)
                {
                    var financeEntity = (entity["SAL_RETURNSTOCKFIN"] as DynamicObjectCollection)[0];
                    amount = Convert.ToBoolean(financeEntity["IsIncludedTax"]) ? Convert.ToDecimal(financeEntity["BillAllAmount"]) : Convert.ToDecimal(financeEntity["BillAmount"]);
                    orgBalance.AvailableAmount -= amount;
                    list.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)", ids[index], orgBalance.OrgId, 'C', financeEntity["SettleCurrId_Id"], amount, orgBalance.AvailableAmount, EscapeSql(entity["BillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    index++;
                }
                list.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}", orgBalance.OrgId, orgBalance.AvailableAmount, orgBalance.FreezeAmount));
                // The check uses the group's total after all its bills. Example: available 100
                // with returns of 60 and 40 ends at 0 and fails.
                if (orgBalance.AvailableAmount <= 0m) {
                    sb.AppendLine(string.Format("{0}：账户总额小于所选单据的总金额", orgBalance.OrgName));
                }
            }
            var msg = sb.ToString();
            // The exception comes after the list is built but before it is returned, so sqls is
            // not replaced and nothing from this call runs.
            if (msg != string.Empty) {
                throw new KDException("", msg);
            }
            return list;
        }
        private static string EscapeSql(object value)
        {
            // Doubling single quotes lets the value sit inside a quoted SQL literal. A null value
            // becomes an empty string.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Returns the entity property name that Common uses to read each form's organization.
        /// These names can differ from the field keys loaded in OnPreparePropertys, and an unknown
        /// form gives an empty string.
        /// </summary>
        private string GetOrgIdKey()
        {
            string formId = this.BusinessInfo.GetForm().Id;
            var orgIdKey = "";
            switch (formId)
            {
                case "DE_SCMS_ApplyGools":
                    orgIdKey = "ApplicationOrgId";
                    break;
                case "SAL_OUTSTOCK":
                    orgIdKey = "FRecOrgId";
                    break;
                case "JALMEREN_Mobile_WithdrawCash":
                    orgIdKey = "FWithdrawCashOrgId";
                    break;
                case "AP_PAYBILL":
                    orgIdKey = "ContactUnit";
                    break;
                case "SAL_RETURNSTOCK":
                    orgIdKey = "FRecOrgId";
                    break;
                case "JALMEREN_Mobile_RechargeBill":
                    orgIdKey = "FRechargeOrgId";
                    break;
            }
            return orgIdKey;
        }
        private string getCreateDateKey()
        {
            // Gives the create-date property name passed to Common.FilterEntitys. An unknown form
            // gives an empty string.
            string formId = this.BusinessInfo.GetForm().Id;
            var dateKey = "";
            switch (formId)
            {
                case "DE_SCMS_ApplyGools":
                    dateKey = "CreateDate";
                    break;
                case "SAL_OUTSTOCK":
                    dateKey = "FCreateDate";
                    break;
                case "JALMEREN_Mobile_RechargeBill":
                    dateKey = "FCreateDate";
                    break;
                case "JALMEREN_Mobile_WithdrawCash":
                    dateKey = "FCreateDate";
                    break;
                case "AP_PAYBILL":
                    dateKey = "CreateDate";
                    break;
                case "SAL_RETURNSTOCK":
                    dateKey = "CreateDate";
                    break;
            }
            return dateKey;
        }
        #endregion
    }
}
