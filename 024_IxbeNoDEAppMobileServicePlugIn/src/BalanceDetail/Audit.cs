/*
 * Turns the audit of six kinds of bill into bookkeeping on per-organisation balances. For the form
 * being audited, it loads the needed fields and keeps only the bills that Common.FilterEntitys
 * passes. It then builds SQL that moves money between available and frozen amounts, adds a detail
 * row with the running balance for each movement, and rewrites each organisation's balance row.
 * The statements are built in BeginOperationTransaction, held in the sqls field and run as one
 * batch in EndOperationTransaction, so building must finish first. Sales out-stock and payment
 * bills first release amounts frozen earlier by need or withdrawal bills, and any shortfalls are
 * gathered across organisations into one KDException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.BalanceDetail
{
    /// <summary>
    /// 通用审核插件
    /// </summary>
    [Description("通用审核插件-生成余额流水记录")]
    public class Audit : AbstractOperationServicePlugIn
    {
        // 订单出库单关系
        public List<OutStockEntry> osEntries = new List<OutStockEntry>();
        // 物料需求单
        public List<ApplyGood> applyGoods = new List<ApplyGood>();
        /// <summary>
        /// Bills kept by Common.FilterEntitys in BeginOperationTransaction. PreparForOutStock reads
        /// this field, so it must be assigned before that call.
        /// </summary>
        public DynamicObject[] dataEntitys;
        // 需要执行的SQL
        private List<string> sqls = new List<string>();

        /// <summary>
        /// Adds the fields each supported form needs to the loaded set, so the generators below can
        /// read them from the bill objects. A form not listed gets no extra fields, and the later
        /// switches do nothing for it either.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            string formId = this.BusinessInfo.GetForm().Id;
            switch (formId)
            {
                case "DE_SCMS_ApplyGools"://物料需求单
                    e.FieldKeys.Add("FApplicationOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FApproveDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FTotalAmount");
                    e.FieldKeys.Add("FIsUnFreeze");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    break;
                case "SAL_OUTSTOCK"://销售出库单
                    e.FieldKeys.Add("FRecOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FApproveDate");
                    e.FieldKeys.Add("FSettleCurrID");
                    e.FieldKeys.Add("FBillAmount");
                    e.FieldKeys.Add("FBillAllAmount");
                    e.FieldKeys.Add("FIsIncludedTax");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    break;
                case "JALMEREN_Mobile_RechargeBill"://充值单
                    e.FieldKeys.Add("FRechargeOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FRechargeAmount");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FTransStatus");//划款状态
                    e.FieldKeys.Add("FRechargeDeptId");
                    e.FieldKeys.Add("FChargeAccType");
                    break;
                case "JALMEREN_Mobile_WithdrawCash"://提现申请单
                    e.FieldKeys.Add("FWithdrawCashOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FApproveDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FWithdrawAmount");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    break;
                case "AP_PAYBILL"://付款单
                    e.FieldKeys.Add("FContactUnit");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FApproveDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("FBillNo");
                    e.FieldKeys.Add("FREALPAYAMOUNT");
                    break;
                case "SAL_RETURNSTOCK"://销售退货单，销售换货单
                    e.FieldKeys.Add("FRecOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FApproveDate");
                    e.FieldKeys.Add("FSettleCurrId");
                    e.FieldKeys.Add("FBillAmount");
                    e.FieldKeys.Add("FBillAllAmount");
                    e.FieldKeys.Add("FIsIncludedTax");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    break;
            }
        }

        /// <summary>
        /// Filters the bills by the form's organisation and create-date keys. When none remain it
        /// returns without building SQL, which leaves sqls empty so EndOperationTransaction runs
        /// nothing.
        /// </summary>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            this.dataEntitys = Common.FilterEntitys(this.Context, e.DataEntitys, this.GetOrgIdKey(), this.getCreateDateKey());
            if (this.dataEntitys.Length == 0)
            {
                return;
            }
            string formId = this.BusinessInfo.GetForm().Id;
            // FromOutStock reads osEntries and applyGoods, which only PreparForOutStock fills, so
            // this call must come before generation.
            if (formId == "SAL_OUTSTOCK")
            {
                this.PreparForOutStock();
            }

            this.GenAddBalanceDetailSqls(this.dataEntitys);
        }

        /// <summary>
        /// Runs every statement built during BeginOperationTransaction, passing the list length as
        /// the batch size so the whole list goes in one batch.
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            if (this.sqls.Count > 0)
            {
                DBUtils.ExecuteBatch(this.Context, this.sqls, this.sqls.Count);
            }
        }

        /// <summary>
        /// Chooses the generator for the current form and replaces the sqls field with its result.
        /// If the generator throws, sqls is not assigned and keeps its earlier value.
        /// </summary>
        private void GenAddBalanceDetailSqls(DynamicObject[] entitys)
        {
            string formId = this.BusinessInfo.GetForm().Id;
            switch (formId)
            {
                case "DE_SCMS_ApplyGools":
                    this.sqls = this.FromApplyGoods(entitys);
                    break;
                case "SAL_OUTSTOCK":
                    this.sqls = this.FromOutStock(entitys);
                    break;
                case "JALMEREN_Mobile_RechargeBill":
                    this.sqls = this.FromRechargeBill(entitys);
                    break;
                case "JALMEREN_Mobile_WithdrawCash":
                    this.sqls = this.FromWithdrawCash(entitys);
                    break;
                case "AP_PAYBILL":
                    this.sqls = this.FromPayBill(entitys);
                    break;
                case "SAL_RETURNSTOCK":
                    this.sqls = this.FromReturnStock(entitys);
                    break;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. Convert.ToString turns null into an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Freezes each need bill's total. It first checks, per organisation, that the bills fit in
        /// the available balance, and lists every failing organisation in one message. It then
        /// moves each amount from available to frozen. Example: with 1000 available and 0 frozen,
        /// bills of 300 and 200 give detail balances of 700 then 500, and a final update to 500
        /// available and 500 frozen.
        /// </summary>
        private List<string> FromApplyGoods(DynamicObject[] entitys)
        {
            List<OrgBalance> groupEntitys = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, groupEntitys);
            StringBuilder msg = new StringBuilder();
            decimal totalAmount = 0;
            foreach (OrgBalance item in groupEntitys)
            {
                // The sum covers all of this organisation's bills, so two bills of 600 against
                // 1000 available fail together even though each would fit alone.
                totalAmount = item.Entitys.Sum(e => Convert.ToDecimal(e["TotalAmount"]));
                if (item.AvailableAmount < totalAmount)
                {
                    msg.AppendLine(string.Format("{0}：账户可用余额小于所选单据的总金额", item.OrgName));
                }
            }
            string s = msg.ToString();
            if (s != string.Empty)
            {
                // Thrown before any statement is built, so nothing is written for any organisation
                // when even one falls short.
                throw new KDException("", s);
            }
            // One detail ID per bill, used in the order the nested loops visit them through idIndex.
            List<long> balanceDetailIds = Common.GenIds(this.Context, entitys.Length);
            List<string> sqls = new List<string>();
            int idIndex = 0;
            decimal amount = 0;
            foreach (OrgBalance item in groupEntitys)
            {
                foreach (var entity in item.Entitys)
                {
                    amount = Convert.ToDecimal(entity["TotalAmount"]);
                    item.AvailableAmount -= amount;
                    item.FreezeAmount += amount;
                    // Marks the need bill as frozen with '0'. PreparForOutStock later reads this
                    // flag, and FromOutStock releases only bills whose flag is not 1.
                    sqls.Add(string.Format("update T_SCMS_ApplyGools set FIsUnFreeze = '0' where FId = {0}", 
                        Convert.ToInt64(entity["Id"])));
                    // Values are positional: id, organisation, time, type letter, currency,
                    // amount, available balance after this bill, bill type, bill number, operation
                    // id and a trailing 0. Their order must therefore match the table's columns.
                    sqls.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)",
                        balanceDetailIds[idIndex], item.OrgId, 'D', entity["CurrencyId_Id"], amount, item.AvailableAmount, EscapeSql(entity["BillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    idIndex++;
                }
                // One balance update per organisation, written after all its bills, carrying the
                // totals reached by the in-memory running amounts.
                sqls.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}",
                        item.OrgId, item.AvailableAmount, item.FreezeAmount));
            }
            return sqls;
        }

        /// <summary>
        /// Charges each sales out-stock bill against its organisation's available balance, first
        /// releasing any linked need bill that is still frozen. The checks come only after all
        /// statements are built: a negative frozen or available amount for any organisation is
        /// collected and thrown, so no list is returned. Example: with 100 available and 500
        /// frozen, releasing a 500 need bill gives 600 and 0, then a 550 out-stock bill leaves 50.
        /// </summary>
        private List<string> FromOutStock(DynamicObject[] entitys)
        {
            List<OrgBalance> groupEntitys = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, groupEntitys);

            // Allocates one ID per out-stock bill plus one per linked need bill not yet released.
            // Since each need bill is released at most once below, idIndex never runs past this
            // count.
            int count = entitys.Length+applyGoods.Where(a=>!a.IsUnFreeze).Count();
            List<long> balanceDetailIds = Common.GenIds(this.Context, count);
            List<string> sqls = new List<string>();
            int idIndex = 0;
            StringBuilder msg = new StringBuilder();
            foreach (OrgBalance item in groupEntitys)
            {
                foreach (var entity in item.Entitys)
                {
                    // Local list of this bill's recorded lines, matched by out-stock Id; it
                    // shadows the field of the same name.
                    List<OutStockEntry> osEntries = this.osEntries.FindAll(e => e.OutStockId == Convert.ToInt32(entity["Id"]));
                    decimal applyGoodAmount = 0;
                    foreach (OutStockEntry osEntry in osEntries)
                    {
                        ApplyGood applyGood = applyGoods.Find(a => a.Id == osEntry.ApplyGoodId);
                        // Setting IsUnFreeze in memory stops a need bill linked from several lines
                        // or bills from being released twice in one run.
                        if (applyGood != null && !applyGood.IsUnFreeze)
                        {
                            applyGood.IsUnFreeze = true;
                            applyGoodAmount = applyGood.TotalAmount;//取消冻结
                            item.AvailableAmount += applyGoodAmount;
                            item.FreezeAmount -= applyGoodAmount;
                            sqls.Add(string.Format("update T_SCMS_ApplyGools set FIsUnFreeze = '1' where FId = {0}", applyGood.Id));
                            // Release row with type 'E' and operation id 0. Its currency, bill
                            // type and number come from the need bill, not the out-stock bill.
                            sqls.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)",
                                balanceDetailIds[idIndex], item.OrgId, 'E', applyGood.CurrencyId, applyGoodAmount, item.AvailableAmount, EscapeSql(applyGood.BillTypeId), EscapeSql(applyGood.BillNo), 0));
                            idIndex++;
                        }
                    }
                    // Reads the first finance row. The amount is BillAllAmount when IsIncludedTax
                    // is true, otherwise BillAmount. Only the available amount drops here; the
                    // frozen amount is untouched.
                    DynamicObject finance = (entity["SAL_OUTSTOCKFIN"] as DynamicObjectCollection)[0];
                    decimal amount = Convert.ToBoolean(finance["IsIncludedTax"]) ? Convert.ToDecimal(finance["BillAllAmount"]) : Convert.ToDecimal(finance["BillAmount"]);
                    item.AvailableAmount -= amount;
                    sqls.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)",
                        balanceDetailIds[idIndex], item.OrgId, 'C', finance["SettleCurrID_Id"], amount, item.AvailableAmount, EscapeSql(entity["BillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    idIndex++;
                }
                sqls.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}",
                        item.OrgId, item.AvailableAmount, item.FreezeAmount));
                // Checked after the balance update is built; the throw below still stops any
                // statement from being returned.
                if(item.FreezeAmount < 0)
                {
                    msg.AppendLine(string.Format("{0}：账户冻结金额小于要取消冻结的总金额", item.OrgName));
                }
                if (item.AvailableAmount < 0)
                {
                    msg.AppendLine(string.Format("{0}：账户总额小于所选单据的总金额", item.OrgName));
                }
            }
            string s = msg.ToString();
            if (s != string.Empty)
            {
                throw new KDException("", s);
            }
            return sqls;
        }

        /// <summary>
        /// Credits only recharge bills whose transfer status equals "01". Detail rows use the
        /// bill's own FCreateDate, quoted, instead of GETDATE(), with type 'A'. Example: on an
        /// existing 20 available, bills of 100 and 50 give detail balances of 120 and 170, and 170
        /// is written back.
        /// </summary>
        private List<string> FromRechargeBill(DynamicObject[] entitys)//充值单
        {
            // 划款状态为成功的
            entitys = entitys.Where(e => e["FTransStatus"].ToString() == "01").ToArray();
            // With no qualifying bill, an empty list is returned, and ReChargeAccount is skipped
            // as well.
            if (entitys.Length == 0)
            {
                return new List<string>();
            }
            List<OrgBalance> groupEntitys = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            var dy = Common.GetBalanceAmount(this.Context, groupEntitys);
            List<long> balanceDetailIds = Common.GenIds(this.Context, entitys.Length);
            List<string> sqls = new List<string>();
            int idIndex = 0;
            decimal amount = 0;
            foreach (OrgBalance item in groupEntitys)
            {
                foreach (var entity in item.Entitys)
                {
                    amount = Convert.ToDecimal(entity["FRechargeAmount"]); ;
                    item.AvailableAmount += amount;
                    sqls.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, '{2}', '{3}', {4}, {5}, {6}, '{7}', '{8}', {9}, 0)",
                        balanceDetailIds[idIndex], item.OrgId, entity["FCreateDate"], 'A', entity["FCurrencyId_Id"], amount, item.AvailableAmount, EscapeSql(entity["FBillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    idIndex++;
                }
                // A returned row with a matching FOrgId means the organisation already has a
                // balance record, so it is updated; otherwise a new one is inserted.
                var blance = dy.FirstOrDefault(b => Convert.ToInt64(b["FOrgId"]) == item.OrgId);
                if (blance != null)
                {
                    sqls.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}",
                        item.OrgId, item.AvailableAmount, item.FreezeAmount));
                }
                else
                {
                    // Column order: organisation, currency of the organisation's first bill,
                    // available, frozen and a trailing 0.
                    sqls.Add(string.Format("insert into T_MOB_Balance values ({0}, {1}, {2}, {3}, 0)", item.OrgId, item.Entitys[0]["FCurrencyId_Id"], item.AvailableAmount, item.FreezeAmount));
                }
            }
            // Store-account statements go after all balance statements, for the same filtered
            // bills.
            this.ReChargeAccount(entitys,ref sqls);
            return sqls;
        }

        /// <summary>
        /// 充值马上到账
        /// </summary>
        private void ReChargeAccount(DynamicObject[] entitys,ref List<string> sqls)
        {
            // For each bill, charge type 0 selects the _S current and available columns and type 3
            // selects the _B ones; any other type adds nothing. The amount is added to the chosen
            // pair and to both total columns of the store account with the highest FID for the
            // bill's organisation and department. If no account matches, the update changes no
            // rows.
            string zhLie = string.Empty;
            string kyLie = string.Empty;
            foreach (var item in entitys)
            {
                if (Convert.ToInt32(item["FCHARGEACCTYPE"]) == 0)
                {
                    zhLie = "FCURRENTBALANCE_S";
                    kyLie = "FAVAILABLEBALANCE_S";
                }
                else if(Convert.ToInt32(item["FCHARGEACCTYPE"]) == 3)
                {
                    zhLie = "FCURRENTBALANCE_B";
                    kyLie = "FAVAILABLEBALANCE_B";
                }
                else
                {
                    // Skipping here also keeps column names picked for an earlier bill from being
                    // reused for this one.
                    continue;
                }
                sqls.Add($@"UPDATE T_StoreOrderAccount 
                                        SET {zhLie}={zhLie}+{item["FRECHARGEAMOUNT"]},{kyLie}={kyLie}+{item["FRECHARGEAMOUNT"]},FTOTALBALANCE=FTOTALBALANCE+{item["FRECHARGEAMOUNT"]},FTOTALAMOUNTAVAILABLE=FTOTALAMOUNTAVAILABLE+{item["FRECHARGEAMOUNT"]}  
                                        WHERE FID IN (SELECT TOP 1 FID FROM T_StoreOrderAccount WHERE FCREATEORGID={item["FRECHARGEORGID_ID"]} AND FOPENINGDEPARTMENT={item["FRECHARGEDEPTID_ID"]} ORDER BY FID DESC) ");
            }
        }
        /// <summary>
        /// Freezes withdrawal amounts the same way FromApplyGoods freezes need bills. Every
        /// organisation's summed FWithdrawAmount is checked before any statement is built. Then
        /// each amount moves from available to frozen, and the withdrawal bill's FIsUnFreeze is set
        /// to '0'; FromPayBill's release later sets it to '1'.
        /// </summary>
        private List<string> FromWithdrawCash(DynamicObject[] entitys)
        {
            List<OrgBalance> groupEntitys = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, groupEntitys);
            StringBuilder msg = new StringBuilder();
            decimal totalAmount = 0;
            foreach (OrgBalance item in groupEntitys)
            {
                totalAmount = item.Entitys.Sum(e => Convert.ToDecimal(e["FWithdrawAmount"]));
                if (item.AvailableAmount < totalAmount)
                {
                    msg.AppendLine(string.Format("{0}：账户可用余额小于所选单据的总金额", item.OrgName));
                }
            }
            string s = msg.ToString();
            if (s != string.Empty)
            {
                throw new KDException("", s);
            }
            List<long> balanceDetailIds = Common.GenIds(this.Context, entitys.Length);
            List<string> sqls = new List<string>();
            int idIndex = 0;
            decimal amount = 0;
            foreach (OrgBalance item in groupEntitys)
            {
                foreach (var entity in item.Entitys)
                {
                    amount = Convert.ToDecimal(entity["FWithdrawAmount"]);
                    item.AvailableAmount -= amount;
                    item.FreezeAmount += amount;
                    sqls.Add(string.Format("update T_MOB_WithdrawCash set FIsUnFreeze = '0' where FId = {0}",
                        Convert.ToInt64(entity["Id"])));
                    sqls.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)",
                        balanceDetailIds[idIndex], item.OrgId, 'D', entity["FCurrencyId_Id"], amount, item.AvailableAmount, EscapeSql(entity["FBillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    idIndex++;
                }
                sqls.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}",
                        item.OrgId, item.AvailableAmount, item.FreezeAmount));
            }
            return sqls;
        }

        /// <summary>
        /// Charges the payment bills that Common.FilterPayBill returns through wcEntitys. It first
        /// releases any still-frozen withdrawal bill whose PayBillId contains the payment bill's
        /// Id. As in FromOutStock, negative frozen or available amounts are checked only after
        /// building, then thrown together. Example: with 300 frozen by one withdrawal and 0
        /// available, the release gives 300 available and 0 frozen, and a 300 payment leaves 0
        /// available.
        /// </summary>
        private List<string> FromPayBill(DynamicObject[] entitys)
        {
            DynamicObject[] wcEntitys = null;
            List<WithdrawCash> wcBills = Common.FilterPayBill(this.Context, entitys, ref wcEntitys);
            // wcEntitys must be set by FilterPayBill; if it were null, reading Length would throw.
            // With no bills left, nothing is written.
            if (wcEntitys.Length == 0)
            {
                return new List<string>();
            }
            List<OrgBalance> groupEntitys = Common.GroupEntitys(wcEntitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, groupEntitys);

            // One ID per payment bill plus one per withdrawal still frozen. Each withdrawal is
            // released once, so idIndex stays within range.
            int count = wcEntitys.Length + wcBills.Count(wc => !wc.IsUnFreeze);
            List<long> balanceDetailIds = Common.GenIds(this.Context, count);
            List<string> sqls = new List<string>();
            int idIndex = 0;
            StringBuilder msg = new StringBuilder();
            decimal applyGoodAmount = 0;
            List<WithdrawCash> wbs;
            DynamicObjectCollection payBillEntries;
            decimal amount = 0;
            foreach (OrgBalance item in groupEntitys)
            {
                foreach (var entity in item.Entitys)
                {
                    applyGoodAmount = 0;
                    int entityId = Convert.ToInt32(entity["Id"]);
                    // A withdrawal linked to several payment bills is found for each of them, but
                    // the IsUnFreeze check releases it only for the first.
                    wbs = wcBills.Where(c => c.PayBillId.Contains(entityId)).ToList();
                    foreach (WithdrawCash wb in wbs)
                    {
                        if (!wb.IsUnFreeze)
                        {
                            wb.IsUnFreeze = true;
                            applyGoodAmount = wb.TotalAmount;//取消冻结
                            item.AvailableAmount += applyGoodAmount;
                            item.FreezeAmount -= applyGoodAmount;
                            sqls.Add(string.Format("update T_MOB_WithdrawCash set FIsUnFreeze = '1' where FId = {0}", wb.Id));
                            sqls.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)",
                                balanceDetailIds[idIndex], item.OrgId, 'E', wb.CurrencyId, applyGoodAmount, item.AvailableAmount, EscapeSql(wb.BillTypeId), EscapeSql(wb.BillNo), 0));
                            idIndex++;
                        }
                    }
                    payBillEntries = entity["PAYBILLSRCENTRY"] as DynamicObjectCollection;
                    // The charged amount sums REALPAYAMOUNT over all source rows. An empty
                    // collection gives 0, while a missing one makes Sum throw.
                    amount = payBillEntries.Sum(entry => Convert.ToDecimal(entry["REALPAYAMOUNT"]));
                    item.AvailableAmount -= amount;
                    sqls.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)",
                        balanceDetailIds[idIndex], item.OrgId, 'B', entity["CurrencyId_Id"], amount, item.AvailableAmount, EscapeSql(entity["BillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    idIndex++;
                }
                sqls.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}",
                        item.OrgId, item.AvailableAmount, item.FreezeAmount));
                if (item.FreezeAmount < 0)
                {
                    msg.AppendLine(string.Format("{0}：账户冻结金额小于要取消冻结的总金额", item.OrgName));
                }
                if (item.AvailableAmount < 0)
                {
                    msg.AppendLine(string.Format("{0}：账户总额小于所选单据的总金额", item.OrgName));
                }
            }
            string s = msg.ToString();
            if (s != string.Empty)
            {
                throw new KDException("", s);
            }
            return sqls;
        }

        /// <summary>
        /// Credits each return bill's amount to the available balance with type 'F', using the
        /// tax-inclusive total when IsIncludedTax is true. There is no shortfall check, and frozen
        /// amounts are written back as read. Example: with 40 available, returns of 10 and 5 give
        /// detail balances of 50 and 55.
        /// </summary>
        private List<string> FromReturnStock(DynamicObject[] entitys)
        {
            List<OrgBalance> groupEntitys = Common.GroupEntitys(entitys, this.GetOrgIdKey());
            Common.GetBalanceAmount(this.Context, groupEntitys);

            List<long> balanceDetailIds = Common.GenIds(this.Context, entitys.Length);
            List<string> sqls = new List<string>();
            int idIndex = 0;
            decimal amount = 0;
            DynamicObject finance = null;
            foreach (OrgBalance item in groupEntitys)
            {
                foreach (var entity in item.Entitys)
                {
                    finance = (entity["SAL_RETURNSTOCKFIN"] as DynamicObjectCollection)[0];
                    amount = Convert.ToBoolean(finance["IsIncludedTax"]) ? Convert.ToDecimal(finance["BillAllAmount"]) : Convert.ToDecimal(finance["BillAmount"]);
                    item.AvailableAmount += amount;
                    sqls.Add(string.Format("insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)",
                        balanceDetailIds[idIndex], item.OrgId, 'F', finance["SettleCurrId_Id"], amount, item.AvailableAmount, EscapeSql(entity["BillTypeID_Id"]), EscapeSql(entity["BillNo"]), this.FormOperation.OperationId));
                    idIndex++;
                }
                sqls.Add(string.Format("update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}",
                        item.OrgId, item.AvailableAmount, item.FreezeAmount));
            }
            return sqls;
        }

        /// <summary>
        /// Maps the form to the bill property holding its organisation; FilterEntitys and every
        /// GroupEntitys call use this key. An unlisted form yields an empty string.
        /// </summary>
        private string GetOrgIdKey()
        {
            string formId = this.BusinessInfo.GetForm().Id;
            string orgId = "";
            switch (formId)
            {
                case "DE_SCMS_ApplyGools"://物料需求单
                    orgId = "ApplicationOrgId";
                    break;
                case "SAL_OUTSTOCK"://销售出库单
                    orgId = "FRecOrgId";
                    break;
                case "JALMEREN_Mobile_RechargeBill"://充值单
                    orgId = "FRechargeOrgId";
                    break;
                case "JALMEREN_Mobile_WithdrawCash"://提现申请单
                    orgId = "FWithdrawCashOrgId";
                    break;
                case "AP_PAYBILL"://付款单
                    orgId = "ContactUnit";
                    break;
                case "SAL_RETURNSTOCK"://销售退货单、销售换货单
                    orgId = "FRecOrgId";
                    break;
            }
            return orgId;
        }

        /// <summary>
        /// Maps the form to the property holding the create date that FilterEntitys receives. An
        /// unlisted form yields an empty string.
        /// </summary>
        private string getCreateDateKey()
        {
            string formId = this.BusinessInfo.GetForm().Id;
            string createDate = "";
            switch (formId)
            {
                case "DE_SCMS_ApplyGools"://物料需求单
                    createDate = "CreateDate";
                    break;
                case "SAL_OUTSTOCK"://销售出库单
                    createDate = "FCreateDate";
                    break;
                case "JALMEREN_Mobile_RechargeBill"://充值单
                    createDate = "FCreateDate";
                    break;
                case "JALMEREN_Mobile_WithdrawCash"://提现申请单
                    createDate = "FCreateDate";
                    break;
                case "AP_PAYBILL"://付款单
                    createDate = "CreateDate";
                    break;

                case "SAL_RETURNSTOCK"://销售退货单、销售换货单
                    createDate = "CreateDate";
                    break;
            }
            return createDate;
        }

        #region 出库单准备数据
        /// <summary>
        /// Builds the two lists FromOutStock uses. Each out-stock line gets an OutStockEntry
        /// carrying its bill Id, and the need bill behind the line's first link is cached in
        /// applyGoods, so each need bill enters the list only once. Lines without links, or whose
        /// source type is neither listed form, get no ApplyGoodId. Taking [0] of a query result
        /// assumes the linked record exists.
        /// </summary>
        private void PreparForOutStock()
        {
            foreach (var entity in this.dataEntitys)
            {
                DynamicObjectCollection entries = entity["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
                foreach (var entry in entries)
                {
                    OutStockEntry osEntry = new OutStockEntry();
                    osEntry.OutStockId = Convert.ToInt32(entity["Id"]);
                    osEntries.Add(osEntry);
                    DynamicObjectCollection links = entry["FEntity_Link"] as DynamicObjectCollection;
                    if (links.Count != 0)
                    {
                        DynamicObject link = links[0];
                        DynamicObject dyApplyGood = null;
                        string srcType = (entry["SrcType"]).ToString();
                        switch (srcType)
                        {
                            // 当前行的来源是物料需求汇总表
                            case "DE_SCMH_ApplyGoodsSum":
                                // SId is matched against FEntryId in the summary link table, which
                                // joins through FSBILLID to the need bill the summary entry came
                                // from.
                                int toid = Convert.ToInt32(link["SId"]);
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("select");
                                sb.AppendLine("ag.FId, ag.FBillNo, ag.FBillTypeId, ag.FCurrencyId, ag.FTotalAmount, ag.FIsUnFreeze");
                                sb.AppendLine("from T_SCMH_ApplyGoolsSumEntry_LK ags");
                                sb.AppendLine("inner join T_SCMS_ApplyGools ag on ags.FSBILLID = ag.FID");
                                sb.AppendLine(string.Format("where ags.FEntryId = {0}", toid));
                                dyApplyGood = DBUtils.ExecuteDynamicObject(Context, sb.ToString())[0];
                                break;
                            // 当前行的来源是物料需求单
                            case "DE_SCMS_ApplyGools":
                                // When the line comes straight from a need bill, SBillId is that
                                // bill's FID.
                                int applyGoodId = Convert.ToInt32(link["SBillId"]);
                                string sql = $@"select FId, FBillNo, FBillTypeId, FCurrencyId, FTotalAmount, FIsUnFreeze from T_SCMS_ApplyGools where FID = {applyGoodId}";
                                dyApplyGood = DBUtils.ExecuteDynamicObject(Context, sql)[0];
                                break;
                        }
                        if(dyApplyGood!= null)
                        {
                            // Reuses an already cached need bill, so all lines linking to it share
                            // one in-memory IsUnFreeze flag.
                            ApplyGood tmpApplyGood = applyGoods.Find(a => a.Id == Convert.ToInt32(dyApplyGood["FId"]));
                            if (tmpApplyGood == null)
                            {
                                tmpApplyGood = new ApplyGood();
                                tmpApplyGood.Id = Convert.ToInt32(dyApplyGood["FId"]);
                                tmpApplyGood.BillNo = dyApplyGood["FBillNo"].ToString();
                                tmpApplyGood.BillTypeId = dyApplyGood["FBillTypeId"].ToString();
                                tmpApplyGood.CurrencyId = Convert.ToInt32(dyApplyGood["FCurrencyId"]);
                                tmpApplyGood.TotalAmount = Convert.ToDecimal(dyApplyGood["FTotalAmount"]);
                                // Only a stored flag of 1 counts as released; FromApplyGoods
                                // writes '0' when freezing.
                                tmpApplyGood.IsUnFreeze = Convert.ToInt32(dyApplyGood["FIsUnFreeze"]) == 1;
                                applyGoods.Add(tmpApplyGood);
                            }
                            osEntry.ApplyGoodId = tmpApplyGood.Id;
                        }
                    }
                }
            }
        }
        #endregion

    }
}
