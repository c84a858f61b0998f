/*
 * Base for classes that turn bill data into account flow changes. The virtual key properties name
 * the bill fields that hold the organization, the creation date and the per-account amounts, and
 * subclasses override them to fit their bill. FilterEntitys keeps bills from organizations with
 * online payment enabled, and GroupEntitys collects bills into one StoreOrderAccount per
 * organization. ValidateAccountAvailable and ValidateAccount check amounts against those accounts.
 * Audit and UnAudit are empty hooks, and accountTypes lists the account types a subclass handles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords {
    public abstract class AbstractFlowRecords
    {
        #region 字段
        /// <summary>
        /// Starts empty; subclasses add the account types they handle, for example in their
        /// constructor.
        /// </summary>
        protected List<AccountType> accountTypes = new List<AccountType>();
        /// <summary>
        /// 储值支付
        /// </summary>
        protected const string StoredValueNumber = "JSFS180_CY";
        /// <summary>
        /// 信用支付
        /// </summary>
        protected const string CreditNumber = "JSFS181_CY";
        /// <summary>
        /// 积分支付
        /// </summary>
        protected const string PointsNumber = "JSFS182_CY";
        /// <summary>
        /// 余额支付
        /// </summary>
        protected const string BalanceNumber = "JSFS183_CY";
        #endregion
        #region 属性
        /// <summary>
        ///  业务组织
        /// </summary>
        public virtual string OrgIdKey
        {
            get
            {
                // The numeric organization id is read from this key plus "_Id", for example
                // "StockOrgId_Id".
                return "StockOrgId";

            }
        }
        /// <summary>
        ///  创建日期
        /// </summary>
        public virtual string CreateDateKey
        {
            get
            {
                return "CreateDate";
            }
        }
        public virtual string StoredValueAmountKey
        {
            get
            {
                return "StoredValueAmount";
            }
        }
        public virtual string CreditAmountKey
        {
            get
            {
                return "CreditAmount";
            }
        }
        public virtual string PointsKey
        {
            get
            {
                return "Points";
            }
        }
        public virtual string PointsAmountKey
        {
            get
            {
                return "PointsAmount";
            }
        }
        public virtual string BalanceAmountKey
        {
            get
            {
                return "BalanceAmount";
            }
        }
        #endregion
        #region 方法

        /// <summary>
        /// Returns null, not an empty array, for null or empty input. One query loads the settings
        /// of all distinct organizations in the bills. A bill is kept when its organization has
        /// FPayOnline '1' and the bill's creation date is on or after FFirstEnablePayOnlineDate.
        /// Example: organization 100 enabled online payment on the first of a month. Its bill
        /// created the day before is dropped, and one created that day or later is kept. A bill of
        /// an organization with no such row is dropped.
        /// </summary>
        public virtual DynamicObject[] FilterEntitys(Context ctx, DynamicObject[] entitys)
        {
            if (entitys == null || entitys.Length == 0)
            {
                return null;
            }
            List<long> orgidList = entitys.Select(e => Convert.ToInt64(e[OrgIdKey + "_Id"])).Distinct().ToList();
            // The ids joined into the IN list come from Convert.ToInt64, so the list holds only
            // numbers.
            string sqlParms = string.Format(@"select FOrgId, FFirstEnablePayOnlineDate from T_MOB_OrderParam where FPayOnline = '1' and FOrgId in ({0})",
                string.Join(",", orgidList));

            List<DynamicObject> dataMObOrderParam = DBUtils.ExecuteDynamicObject(ctx, sqlParms).ToList();
            return entitys.Where(e =>
            {
                long oId = Convert.ToInt64(e[OrgIdKey + "_Id"]);
                return dataMObOrderParam.Exists(r =>
               {
                   return Convert.ToInt64(r["FOrgId"]) == oId && DateTime.Compare(Convert.ToDateTime(e[CreateDateKey]), Convert.ToDateTime(r["FFirstEnablePayOnlineDate"])) >= 0;
               });
            }).ToArray();
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billDatas">审核的单据数据包</param>
        /// <param name="formId">审核的单据标识</param>
        /// <param name="operationId">操作标识：订单终止AutoCloseOrder，订单反审核操作为UnAudit</param>
        public virtual void Audit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
        }

        /// <summary>
        /// 反审核操作
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="billDatas">反审核的单据数据包</param>
        /// <param name="formId">反审核的单据标识</param>
        /// <param name="operationId">操作标识：订单反审核操作为UnAudit</param>
        public virtual void UnAudit(Context ctx, DynamicObject[] billDatas, string formId, long operationId)
        {
        }

        /// <summary>
        /// Groups bills by the organization id read under idKey plus "_Id", keeping the order in
        /// which organizations first appear. The group's name is the Name of the reference object
        /// under idKey, taken from the first bill of that organization.
        /// </summary>
        protected virtual List<StoreOrderAccount> GroupEntitys(DynamicObject[] entitys, string idKey)
        {
            List<StoreOrderAccount> sOAccounts = new List<StoreOrderAccount>();
            StoreOrderAccount sOAccount;
            foreach (DynamicObject dy in entitys)
            {
                int orgId = Convert.ToInt32(dy[idKey + "_Id"]);

                string orgName = ((DynamicObject)dy[idKey])["Name"].ToString();

                // Linear search over the groups built so far.
                sOAccount = sOAccounts.Find(new Predicate<StoreOrderAccount>(b => b.OrgId == orgId));
                if (sOAccount == null)
                {
                    sOAccount = new StoreOrderAccount();
                    sOAccount.OrgId = orgId;
                    sOAccount.OrgName = orgName;
                    sOAccount.Entitys = new List<DynamicObject>();
                    sOAccounts.Add(sOAccount);
                }
                sOAccount.Entitys.Add(dy);
            }
            return sOAccounts;
        }

        /// <summary>
        /// 校验账户可用额：各账户类型下单据金额的合计不能超过账户当前的可用额，不足的组织写入错误信息。
        /// </summary>
        protected virtual bool ValidateAccountAvailable(List<StoreOrderAccount> balances, List<AccountType> accountTypes, ref string errorMessage)
        {
            StringBuilder sbErr = new StringBuilder();
            foreach (StoreOrderAccount balance in balances)
            {
                foreach (AccountType accountType in accountTypes)
                {
                    // Sums this account type's amount over all bills of the organization.
                    decimal amount = balance.Entitys.Sum(e => GetAmountByKey(e, accountType));
                    // Account types whose summed amount is zero or less are not checked. Example:
                    // credit bills of 300 and 500 sum to 800, so an available amount of 600 adds a
                    // line for that organization.
                    if (amount > 0 && balance.GetAvailableAmount(accountType) < amount)
                    {
                        sbErr.AppendLine(string.Format("{0}：{1}账户的可用余额不足。", balance.OrgName, accountType));
                    }
                }
            }
            errorMessage = sbErr.ToString();
            // True only when no line was written, in which case errorMessage is empty.
            return sbErr.Length == 0;
        }

        /// <summary>
        /// 单据在某账户类型下的金额，取该账户类型的金额属性。
        /// </summary>
        protected virtual decimal GetAmountByKey(DynamicObject entity, AccountType accountType)
        {
            // Points reads the PointsKey property; any account type not listed gives 0.
            switch (accountType)
            {
                case AccountType.StoredValue: return Convert.ToDecimal(entity[StoredValueAmountKey]);
                case AccountType.Credit: return Convert.ToDecimal(entity[CreditAmountKey]);
                case AccountType.Points: return Convert.ToDecimal(entity[PointsKey]);
                case AccountType.Balance: return Convert.ToDecimal(entity[BalanceAmountKey]);
            }
            return 0;
        }

        /// <summary>
        /// 校验账户是否能操作
        /// </summary>
        /// <param name="balance"></param>
        protected virtual void ValidateAccount(StoreOrderAccount balance)
        {
            // Only accounts flagged as changed are checked. The first negative one throws, so the
            // later checks in this method do not run.
            if (balance.IsStoredValueChanged && balance.CurrentStoredValue < 0)
            {
                string errmsg = string.Format("{0}：储值账户的当前余额不足。", balance.OrgName);
                throw new KDException("MobilePay", errmsg);
            }
            if (balance.IsCreditChanged && balance.CurrentCredit < 0)
            {
                string errmsg = string.Format("{0}：信用账户的剩余额度不足。", balance.OrgName);
                throw new KDException("MobilePay", errmsg);
            }
            if (balance.IsPointsChanged && balance.CurrentPoints < 0)
            {
                string errmsg = string.Format("{0}：积分账户的积分余额不足。", balance.OrgName);
                throw new KDException("MobilePay", errmsg);
            }
            if (balance.IsBalanceChanged && balance.CurrentBalance < 0)
            {
                string errmsg = string.Format("{0}：余额账户的当前余额不足。", balance.OrgName);
                throw new KDException("MobilePay", errmsg);
            }
            //储备账户的相关校验
            if (balance.IsReserveChanged && balance.CurrentReserve < 0)
            {
                string errmsg = string.Format("{0}：储备账户的当前余额不足。", balance.OrgName);
                throw new KDException("MobilePay", errmsg);
            }
        }
        #endregion
    }
}
