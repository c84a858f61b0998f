/*
 * Keeps store ordering accounts in step with recharge bills. The audit and unaudit handlers group
 * bill entries into StoreOrderAccount objects, and StoreOrderAccountService.LoadAccount fills each
 * one from its organization's row in T_SCMS_StoreOrderAccount. Each positive entry amount is then
 * added or subtracted on the named account type and flagged as changed, and one flow record is
 * built per such entry. Flow records, changed balances and the bills' transaction status are then
 * written in that order. LoadAccount must run before any arithmetic: it overwrites every balance
 * and total and sets the Id that Save uses in its WHERE clause. The change flags are all that
 * tells Save which columns to write.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Contracts;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using IxbeNo.DE.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    /// <summary>
    /// 门店账户数据实体
    /// </summary>
    public class StoreOrderAccount
    {
        /// <summary>
        /// 账户ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 所属组织ID
        /// </summary>
        public int OrgId { get; set; }
        /// <summary>
        /// 所属部门ID
        /// </summary>
        public int DeptId { get; set; }
        /// <summary>
        /// 所属组织名称
        /// </summary>
        public string OrgName { get; set; }
        /// <summary>
        /// 所属部门名称
        /// </summary>
        public string DeptName { get; set; }

        /// <summary>
        /// 余额是否发生了改变
        /// </summary>
        public bool IsChanged { get; private set; }
        /// <summary>
        /// 账户积分是否发生了改变
        /// </summary>
        public bool IsPointsChanged { get; private set; }
        /// <summary>
        /// 账户储值额是否发生了改变
        /// </summary>
        public bool IsStoredValueChanged { get; private set; }
        /// <summary>
        /// 账户信用额度是否发生了改变
        /// </summary>
        public bool IsCreditChanged { get; private set; }
        /// <summary>
        /// 账户余额是否发生了改变
        /// </summary>
        public bool IsBalanceChanged { get; private set; }
        /// <summary>
        /// 备用额度是否发生了改变
        /// </summary>
        public bool IsReserveChanged { get; private set; }
        /// <summary>
        /// 授信额度是否发生了改变
        /// </summary>
        public bool IsCreditLineChanged { get; set; }

        /// <summary>
        /// 门店账户分录
        /// </summary>
        public List<DynamicObject> Entitys { get; set; }
        /// <summary>
        /// 账户当前积分
        /// </summary>
        public decimal CurrentPoints { get; set; }
        /// <summary>
        /// 储值额
        /// </summary>
        public decimal CurrentStoredValue { get; set; }
        /// <summary>
        /// 账户当前信用额度
        /// </summary>
        public decimal CurrentCredit { get; set; }
        /// <summary>
        /// 账户当前余额
        /// </summary>
        public decimal CurrentBalance { get; set; }
        /// <summary>
        /// 账户平台余额
        /// </summary>
        public decimal CurrentReserve { get; set; }

        /// <summary>
        /// 账户总金额
        /// </summary>
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// 账户总积分
        /// </summary>
        public decimal TotalPoints { get; set; }

        /// <summary>
        /// 授信额度
        /// </summary>
        public decimal CreditLine { get; set; }
        #region Public Method
        /// <summary>
        ///账户余额/积分增加
        /// </summary>
        /// <param name="accountType">账户类型</param>
        /// <param name="value">增加值</param>
        public void AddAvailableValue(AccountType accountType, decimal value)
        {
            // Stored value, credit and balance also move TotalAmount, points also move
            // TotalPoints, and reserve moves only CurrentReserve. For example, adding 100 to
            // Balance when CurrentBalance is 50 and TotalAmount is 300 gives 150 and 400. An
            // AccountType outside these five cases changes nothing.
            switch (accountType)
            {
                case AccountType.StoredValue:
                    this.CurrentStoredValue += value;
                    this.TotalAmount += value;
                    break;
                case AccountType.Credit:
                    this.CurrentCredit += value;
                    this.TotalAmount += value;
                    break;
                case AccountType.Points:
                    this.CurrentPoints += value;
                    this.TotalPoints += value;
                    break;
                case AccountType.Balance:
                    this.CurrentBalance += value;
                    this.TotalAmount += value;
                    break;
                case AccountType.Reserve:
                    this.CurrentReserve += value;
                    break;
            }
        }

        /// <summary>
        ///账户余额/积分减少
        /// </summary>
        /// <param name="accountType">账户类型</param>
        /// <param name="value">减少值</param>
        public void SubtractAvailableValue(AccountType accountType, decimal value)
        {
            // Moves the same fields as AddAvailableValue in the opposite direction, so subtracting
            // a value just added restores every field. No check here keeps a result from going
            // below zero.
            switch (accountType)
            {
                case AccountType.StoredValue:
                    this.CurrentStoredValue -= value;
                    this.TotalAmount -= value;
                    break;
                case AccountType.Credit:
                    this.CurrentCredit -= value;
                    this.TotalAmount -= value;
                    break;
                case AccountType.Points:
                    this.CurrentPoints -= value;
                    this.TotalPoints -= value;
                    break;
                case AccountType.Balance:
                    this.CurrentBalance -= value;
                    this.TotalAmount -= value;
                    break;
                case AccountType.Reserve:
                    this.CurrentReserve -= value;
                    break;
            }
        }

        /// <summary>
        /// 冻结分销账户余额
        /// </summary>
        /// <param name="accountType">账户类型</param>
        /// <param name="value">冻结值</param>
        public void FrozenValue(AccountType accountType, decimal value) {
        }

        /// <summary>
        /// 解冻分销账户余额
        /// </summary>
        /// <param name="accountType">账户类型</param>
        /// <param name="value">解冻值</param>

        public void UnFrozenValue(AccountType accountType, decimal value) {
        }

        /// <summary>
        /// 获取账户可用余额
        /// </summary>
        public decimal GetAvailableAmount(AccountType accountType)
        {
            // Returns the current field for the type, never a total; any type outside these five
            // gives 0.
            if (AccountType.StoredValue == accountType)
            {
                return this.CurrentStoredValue;
            }
            else if (AccountType.Credit == accountType)
            {
                return this.CurrentCredit;
            }
            else if (AccountType.Points == accountType)
            {
                return this.CurrentPoints;
            }
            else if (AccountType.Balance == accountType)
            {
                return this.CurrentBalance;
            }
            else if (AccountType.Reserve == accountType)
            {
                return this.CurrentReserve;
            }

            return 0;
        }

        /// <summary>
        /// 设置账户改变状态
        /// </summary>
        public void SetChangedStatus(AccountType accountType)
        {
            // Sets the overall IsChanged flag together with the per-type flag; Save reads both to
            // decide whether to emit an UPDATE and which columns it contains. Flags only ever
            // become true here. IsCreditLineChanged is not set by this method, only through its
            // public setter.
            if (AccountType.StoredValue == accountType)
            {
                IsChanged = IsStoredValueChanged = true;
            }
            else if (AccountType.Credit == accountType)
            {
                IsChanged = IsCreditChanged = true;
            }
            else if (AccountType.Points == accountType)
            {
                IsChanged = IsPointsChanged = true;
            }
            else if (AccountType.Balance == accountType)
            {
                IsChanged = IsBalanceChanged = true;
            }
            else if (AccountType.Reserve == accountType)
            {
                IsChanged = IsReserveChanged = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// 门店账户充值服务
    /// </summary>
    [HotUpdate]
    public class RechargeRecords : AbstractFlowRecords
    {
        /// <summary>
        /// Transaction status written to FTRANSSTATUS of the recharge bills after audit; unaudit
        /// writes "00" instead.
        /// </summary>
        private const string PaySuccess = "01"; //支付成功
        /// <summary>
        /// RechargeType value that marks a manual recharge; unaudit reverses only bills carrying
        /// it.
        /// </summary>
        private const string ManualPayType = "1";   // 手动充值
        public RechargeRecords()
        {
            // Adds the account types this recharge flow handles to the inherited accountTypes
            // collection.
            this.accountTypes.Add(AccountType.StoredValue);
            this.accountTypes.Add(AccountType.Balance);
            this.accountTypes.Add(AccountType.Credit);
            this.accountTypes.Add(AccountType.Reserve);
        }

        /// <summary>
        /// Bill field holding the recharging organization; it is passed to GroupEntitys to group
        /// entries per organization.
        /// </summary>
        public override string OrgIdKey => "FRechargeOrgId";

        public override string CreateDateKey => "FCreateDate";

        /// <summary>
        /// 审核充值单
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="billDatas">单据数据集合</param>
        /// <param name="formId">单据标识</param>
        /// <param name="operationId">操作记录Id</param>
        public override void Audit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            // The base audit runs first, before any account is loaded or changed.
            base.Audit(ctx, billDatas, formId, operationId);

            // 按组织分类
            List<StoreOrderAccount> balances = GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService orderAccountService = new StoreOrderAccountService();
            // LoadAccount throws on an empty group list or on an organization with no matching
            // account row, so in either case nothing below is saved.
            orderAccountService.LoadAccount(ctx, balances);

            // Holds the Id of every entry, including those skipped for a zero or negative amount,
            // so all of them receive the success status.
            List<long> entryIds = new List<long>();
            List<FlowRecords> paymentRecords = new List<FlowRecords>();
            foreach (StoreOrderAccount item in balances)
            {
                foreach (DynamicObject entry in item.Entitys)
                {
                    decimal rechargeAmount = Convert.ToDecimal(entry["FRechargeAmount"]);
                    // The integer in FChargeAccType is cast straight to AccountType; a value
                    // outside the five handled cases leaves the balances unchanged.
                    AccountType accountType = (AccountType)Convert.ToInt32(entry["FChargeAccType"]);

                    // Only positive amounts change the account and produce a flow record.
                    if (rechargeAmount > 0)
                    {
                        // The value is added before GetAvailableAmount is read, so the record
                        // shows the balance after this recharge. Entries of one organization
                        // accumulate on the same object: recharges of 100 and 50 on a stored value
                        // of 0 log 100, then 150.
                        item.AddAvailableValue(accountType, rechargeAmount);
                        item.SetChangedStatus(accountType);

                        // Recharge records carry the amount added and the resulting available
                        // amount of that account type.
                        FlowRecords record = new FlowRecords();
                        record.OrgId = item.OrgId;
                        record.FlowRecordsType = FlowRecordsType.Recharge;
                        record.AccountType = accountType;
                        record.CurrencyId = Convert.ToInt32(entry["FCurrencyId_Id"]);
                        record.PayAmount = rechargeAmount;
                        record.AvailableAmount = item.GetAvailableAmount(accountType);
                        record.BillTypeId = Convert.ToString(entry["FBillTypeID_Id"]);
                        record.BillNO = Convert.ToString(entry["BillNo"]);
                        record.FormOperationTypeId = operationId;

                        paymentRecords.Add(record);
                    }
                    // Added outside the amount check, so every entry gets its status updated.
                    entryIds.Add(Convert.ToInt64(entry["Id"]));
                }
            }

            

            FlowRecordsService recordsService = new FlowRecordsService();
            // Flow records are saved before balances and status; an exception from LoadAccount
            // above stops all three.
            recordsService.Save(ctx, paymentRecords);

            // Writes only the accounts that SetChangedStatus flagged.
            orderAccountService.Save(ctx, balances);

            // Marks the processed entries with the success status.
            UpdateStatus(ctx, entryIds, PaySuccess);

            
        }
        /// <summary>
        /// 更新状态
        /// </summary>
        private void UpdateStatus(Context ctx, List<long> needUpdateEntrys, string transStatus)
        {
            // An empty list writes nothing. The ids are joined into the IN list; for example, ids
            // 5 and 9 give FID IN(5,9).
            if (needUpdateEntrys.Count > 0)
            {
                string sql = string.Format("UPDATE T_MOB_RECHARGEBILL SET FTRANSSTATUS='{0}' WHERE FID IN({1}) ", transStatus, string.Join(",", needUpdateEntrys));
                DBUtils.Execute(ctx, sql);
            }
        }
        /// <summary>
        /// 反审核充值单
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="billDatas">单据数据集合</param>
        /// <param name="formId">单据标识</param>
        /// <param name="operationId">操作记录Id</param>
        public override void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
            // As in audit, the base unaudit runs before anything else.
            base.UnAudit(ctx, billDatas, formId, operationId);
            // Keeps only bills whose RechargeType equals ManualPayType, ignoring case; other
            // recharge bills keep their balances and status on unaudit.
            billDatas = billDatas.Where(o => o["RechargeType"].ToString().Equals(ManualPayType, StringComparison.OrdinalIgnoreCase)).ToArray();//只反审充值类型为手动充值的充值单

            // If no manual bill remains, the method returns before LoadAccount, which would
            // otherwise throw on an empty list.
            if (billDatas == null || billDatas.Length <= 0)
            {
                return;
            }
            List<StoreOrderAccount> balances = GroupEntitys(billDatas, OrgIdKey);
            StoreOrderAccountService orderAccountService = new StoreOrderAccountService();
            orderAccountService.LoadAccount(ctx, balances);
            List<long> entryIds = new List<long>();
            List<FlowRecords> paymentRecords = new List<FlowRecords>();
            foreach (StoreOrderAccount item in balances)
            {
                foreach (DynamicObject entry in item.Entitys)
                {
                    decimal rechargeAmount = Convert.ToDecimal(entry["FRechargeAmount"]);
                    AccountType accountType = (AccountType)Convert.ToInt32(entry["FChargeAccType"]);

                    if (rechargeAmount > 0)
                    {
                        // Reverses the recharge by subtracting the same amount. For example, a
                        // stored value of 150 after a 100 recharge returns to 50, and the Pay
                        // record logs 50 as available.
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
                    // Every remaining manual entry is reset, whatever its amount.
                    entryIds.Add(Convert.ToInt64(entry["Id"]));
                }

                // 验证账户数据
                ValidateAccount(item);
            }

            FlowRecordsService recordsService = new FlowRecordsService();
            // Same save order as audit: flow records, then balances, then status.
            recordsService.Save(ctx, paymentRecords);

            orderAccountService.Save(ctx, balances);

            // Status "00" replaces the success status written on audit.
            UpdateStatus(ctx, entryIds, "00");

        }
    }

    /// <summary>
    /// 门店账户服务
    /// </summary>
    public class StoreOrderAccountService
    {
        /// <summary>
        /// 保存（更新、删除、新增）积分账户
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="storeOrderAccounts">门店订货账户</param>
        public void Save(Context ctx, List<StoreOrderAccount> storeOrderAccounts)
        {
            // A null or empty list returns without touching the database.
            if (storeOrderAccounts == null || storeOrderAccounts.Count <= 0)
            {
                return;
            }

            #region 批量执行SQL

            List<SqlObject> sqlObjects = new List<SqlObject>();

            foreach (StoreOrderAccount balance in storeOrderAccounts)
            {
                // Accounts with IsChanged false produce no statement at all.
                if (balance.IsChanged)
                {
                    StringBuilder builder = new StringBuilder();
                    List<SqlParam> sqlParams = new List<SqlParam>();
                    // Each set flag appends one "column=@param," fragment. The two totals are
                    // always appended last, so every trailing comma is followed by another
                    // assignment.
                    builder.AppendFormat(" UPDATE T_SCMS_StoreOrderAccount SET ");

                    if (balance.IsStoredValueChanged)
                    {
                        // Column names match the aliases LoadAccount reads, so each field is
                        // written back to the column it came from.
                        builder.AppendFormat(" FCURRENTBALANCE_S=@CurrentStoredValue,");
                        sqlParams.Add(new SqlParam("@CurrentStoredValue", KDDbType.Decimal, balance.CurrentStoredValue));
                    }
                    if (balance.IsCreditChanged)
                    {
                        builder.AppendFormat(" FCREDITLINE_C=@CurrentCredit, ");
                        sqlParams.Add(new SqlParam("@CurrentCredit", KDDbType.Decimal, balance.CurrentCredit));
                    }
                    if (balance.IsPointsChanged)
                    {
                        builder.AppendFormat(" FPOINTBALANCE=@CurrentPoints,");
                        sqlParams.Add(new SqlParam("@CurrentPoints", KDDbType.Decimal, balance.CurrentPoints));
                    }
                    if (balance.IsBalanceChanged)
                    {
                        builder.AppendFormat(" FCURRENTBALANCE_B=@CurrentBalance, ");
                        sqlParams.Add(new SqlParam("@CurrentBalance", KDDbType.Decimal, balance.CurrentBalance));
                    }

                    if (balance.IsReserveChanged)
                    {
                        builder.AppendFormat(" FCURRENTBALANCE_R=@CurrentReserve, ");
                        sqlParams.Add(new SqlParam("@CurrentReserve", KDDbType.Decimal, balance.CurrentReserve));
                    }

                    // CreditLine is written only if a caller set IsCreditLineChanged directly.
                    if (balance.IsCreditLineChanged)
                    {
                        builder.AppendFormat(" FCreditLineAmount_C=@CreditLine, ");
                        sqlParams.Add(new SqlParam("@CreditLine", KDDbType.Decimal, balance.CreditLine));
                    }

                    // Both totals are written for every changed account, whichever type changed,
                    // from the loaded values plus the in-memory adjustments.
                    builder.AppendFormat(" FTOTALCURRENTBALANCE=@TotalPoints, ");
                    builder.AppendFormat(" FTOTALBALANCE=@TotalAmount ");
                    builder.AppendFormat(" WHERE FID=@FID");
                    sqlParams.Add(new SqlParam("@TotalPoints", KDDbType.Decimal, balance.TotalPoints));
                    sqlParams.Add(new SqlParam("@TotalAmount", KDDbType.Decimal, balance.TotalAmount));
                    // FID is the Id that LoadAccount copied from the account row.
                    sqlParams.Add(new SqlParam("@FID", KDDbType.Int32, balance.Id));

                    sqlObjects.Add(new SqlObject(builder.ToString(), sqlParams));
                }
            }

            if (sqlObjects.Count > 0)
            {
                // All UPDATEs are sent in one batch; nothing executes when no account changed.
                DBUtils.ExecuteBatch(ctx, sqlObjects);
            }

            #endregion
        }

        /// <summary>
        /// 加载账户数据
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="balances">门店账户数据</param>
        public void LoadAccount(Context ctx, List<StoreOrderAccount> balances)
        {
            // One organization id per StoreOrderAccount. An empty list throws
            // ArgumentOutOfRangeException instead of building an empty IN clause.
            List<int> orgIds = balances.Select(b => b.OrgId).ToList();
            if (orgIds.Count == 0)
            {
                throw new ArgumentOutOfRangeException("orgIds");
            }

            StringBuilder sqlBuilder = new StringBuilder();
            // The column aliases match the keys read back below.
            sqlBuilder.AppendFormat("/*dialect*/select FID,FUSEORGID OrgId,");
            sqlBuilder.AppendFormat(" FCURRENTBALANCE_S CurrentStoredValue,  ");
            sqlBuilder.AppendFormat(" FCREDITLINE_C CurrentCredit, ");
            sqlBuilder.AppendFormat(" FPOINTBALANCE CurrentPoints, ");
            sqlBuilder.AppendFormat(" FCURRENTBALANCE_B CurrentBalance,  ");
            sqlBuilder.AppendFormat(" FCURRENTBALANCE_R CurrentReserve,  ");
            sqlBuilder.AppendFormat(" FTOTALBALANCE TotalAmount, ");
            sqlBuilder.AppendFormat(" FTOTALCURRENTBALANCE TotalPoints,");
            sqlBuilder.AppendFormat(" FCreditLineAmount_C CreditLine ");
            // Only rows that pass the FDOCUMENTSTATUS and FFORBIDSTATUS filter are read. The
            // UPDLOCK hint asks SQL Server for update locks on them. The organization ids are
            // joined straight into the IN list.
            sqlBuilder.AppendFormat(" from T_SCMS_StoreOrderAccount(UPDLOCK) where FUSEORGID in ({0}) and FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' ", string.Join(",", orgIds));

            DynamicObjectCollection results = DBUtils.ExecuteDynamicObject(ctx, sqlBuilder.ToString());
            foreach (StoreOrderAccount balance in balances)
            {
                // Takes the first row whose OrgId matches; other rows for the same organization
                // are ignored.
                DynamicObject balanceObj = results.FirstOrDefault(b => Convert.ToInt64(b["OrgId"]) == balance.OrgId);
                if (balanceObj == null)
                {
                    // A missing row aborts the whole load with a KDException naming the
                    // organization, so later accounts are left unfilled.
                    throw new KDException("MobilePay", string.Format("组织【{0}】未设置门店订货账户信息！", balance.OrgName));

                }
                // Every balance and total is overwritten with stored values, so any in-memory
                // change made before LoadAccount is lost.
                balance.Id = Convert.ToInt32(balanceObj["FID"]);
                balance.CurrentStoredValue = Convert.ToDecimal(balanceObj["CurrentStoredValue"]);
                balance.CurrentCredit = Convert.ToDecimal(balanceObj["CurrentCredit"]);
                balance.CurrentPoints = Convert.ToDecimal(balanceObj["CurrentPoints"]);
                balance.CurrentBalance = Convert.ToDecimal(balanceObj["CurrentBalance"]);
                balance.CurrentReserve = Convert.ToDecimal(balanceObj["CurrentReserve"]);
                balance.TotalAmount = Convert.ToDecimal(balanceObj["TotalAmount"]);
                balance.TotalPoints = Convert.ToDecimal(balanceObj["TotalPoints"]);
                balance.CreditLine = Convert.ToDecimal(balanceObj["CreditLine"]);
            }
        }
    }
}
