/*
 * Hooks into a document audit operation and turns the audited documents into balance flow records.
 * For a known set of form ids it registers one validator and asks the ORM to load the fields that
 * later steps read. After the operation transaction ends, it passes the documents to a flow-record
 * object that the factory picks by form id. Common holds form id constants and SQL templates for
 * the balance and balance detail tables. Its static helpers group documents by organisation, read
 * current balances, keep only documents from organisations with online payment enabled, and map
 * payment bills back to their withdrawal source bills. OrgBalance, ApplyGood, OutStockEntry and
 * WithdrawCash are plain carriers for those helpers.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.BalanceDetail
{
    /// <summary>
    /// 审核流水处理类
    /// </summary>
    [HotUpdate]
    [Description("通用审核插件-生成余额流水记录")]
    public class AuditMobilePay : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 添加校验器
        /// </summary>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);

            // The form id picks which validator is added on top of those from the base call; a
            // form not listed in the switch gets no extra validator.
            string formId = this.BusinessInfo.GetForm().Id;// 获取当前FormId
            AbstractFlowAuditValidator validator = null;

            switch (formId)
            {
                // Every case sets the same two properties before adding the validator; only the
                // validator type and EntityKey differ. Most forms validate the head entity, while
                // the integral recharge and credit init forms validate the FEntity entry entity.
                case Common.FORM_APPLYGOOD:
                    validator = new ApplyGoolsValidator();
                    validator.AlwaysValidate = true;
                    validator.EntityKey = "FBillHead";//单据头
                    e.Validators.Add(validator);
                    break;
                case "JALMEREN_Mobile_IntegralRechargeBill":
                    validator = new PointsRechargeValidator();
                    validator.AlwaysValidate = true;
                    validator.EntityKey = "FEntity";
                    e.Validators.Add(validator);
                    break;
                case Common.FORM_RECHARGE:
                    validator = new RechargeValidator();
                    validator.AlwaysValidate = true;
                    validator.EntityKey = "FBillHead";//单据头
                    e.Validators.Add(validator);
                    break;
                case Common.FORM_WITHDRAW:
                    validator = new WithdrawCashValidator();
                    validator.AlwaysValidate = true;
                    validator.EntityKey = "FBillHead";//单据头
                    e.Validators.Add(validator);
                    break;
                case "JALMEREN_CreditAccountInit":
                    validator = new CreditInitValidator();
                    validator.AlwaysValidate = true;
                    validator.EntityKey = "FEntity";
                    e.Validators.Add(validator);
                    break;
            }
        }

        /// <summary>
        /// 当模型层服务对象构建完成后，ORM运行时框架将调用该方法。
        /// 通过重写该方法，可调整FieldKeys（动态要加载的字段集合），对于用dynamicobject方式获取数据时，要用到的字段，在此处加进去，才能提取到值
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            // This switch differs from the one in OnAddValidators: it lists
            // JALMEREN_CreditAmountAdjust but not JALMEREN_CreditAccountInit. Any unlisted form
            // falls to default and adds no keys.
            string formId = this.BusinessInfo.GetForm().Id;// 获取当前FormId
            switch (formId)
            {
                case Common.FORM_APPLYGOOD:
                    e.FieldKeys.Add("FApplicationOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FApproveDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FSumAmount");
                    e.FieldKeys.Add("FIsUnFreeze");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FPayState");
                    e.FieldKeys.Add("FPaymentAmount");
                    e.FieldKeys.Add("FUsePoint");
                    e.FieldKeys.Add("FIsPayment");
                    //以下是为了取销售订单用途类型
                    e.FieldKeys.Add("FIsAgentPurchase");
                    e.FieldKeys.Add("FOutStockFee");
                    e.FieldKeys.Add("FMaterialId");
                    e.FieldKeys.Add("FDispatchOrgIdDetail");
                    e.FieldKeys.Add("FDeliveryBaseQty");
                    e.FieldKeys.Add("FApplyBaseQty");
                    //付款方式
                    e.FieldKeys.Add("FSettleTypeId");
                    break;
                case Common.FORM_RECHARGE:
                    e.FieldKeys.Add("FRechargeOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FRechargeAmount");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FTransStatus");
                    e.FieldKeys.Add("FPayType");
                    e.FieldKeys.Add("FRechargeDeptId");
                    e.FieldKeys.Add("FChargeAccType");
                    break;
                case Common.FORM_WITHDRAW:
                    e.FieldKeys.Add("FWithdrawCashOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FApproveDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FWithdrawAmount");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FDrawCashAccType");
                    break;
                case "JALMEREN_Mobile_IntegralRechargeBill":
                    e.FieldKeys.Add("FOrgId");
                    e.FieldKeys.Add("FIntegral");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FBillTypeID");
                    break;
                case "JALMEREN_CreditAmountAdjust":
                    e.FieldKeys.Add("FOrgId");
                    e.FieldKeys.Add("FOldCreditAmt");
                    e.FieldKeys.Add("FNewCreditAmt");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FBillNo");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("FStatus");
                    break;
                default:
                    return;
            }
        }
        
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // A null or empty batch returns before the factory is called, so no flow-record object
            // is built for an operation with no documents.
            if (e.DataEntitys == null || e.DataEntitys.Length == 0)
            {
                return;
            }
            // Records are built only after the base EndOperationTransaction has run, and only from
            // the entities handed to this event.
            CreateFlowRecords(e);
        }

        /// <summary>
        /// 根据单据类型创建流水对象
        /// </summary>
        /// <param name="e"></param>
        private void CreateFlowRecords(EndOperationTransactionArgs e)
        {
            string bizFormId = this.BusinessInfo.GetForm().Id;//获取当前FormId
            long operationId = this.FormOperation.OperationId;
            // The factory chooses the implementation by form id. A null result raises KDException
            // instead of skipping quietly, so a form with this plug-in attached but no matching
            // implementation stops here.
            AbstractFlowRecords flowRecords = FlowRecordsFactory.CreateFlowRecords(bizFormId);
            if (flowRecords == null)
            {
                throw new KDException("ArgumentNull","创建流水记录对象失败！flowRecords is null");
            }
            // The operation id goes to the flow-record object along with the context, the entities
            // and the form id.
            flowRecords.Audit(Context, e.DataEntitys, bizFormId, operationId);
        }
    }



    #region 通用类
    public class Common
    {
        public const string FORM_APPLYGOOD = "DE_SCMS_ApplyGools";//采购订单Code
        public const string FORM_OUTSTOCK = "SAL_OUTSTOCK";//销售出库单
        public const string FORM_RECHARGE = "JALMEREN_Mobile_RechargeBill";//企业充值单
        public const string FORM_WITHDRAW = "JALMEREN_Mobile_WithdrawCash";//企业提现单
        public const string FORM_PAYBILL = "AP_PAYBILL";//付款单
        public const string FORM_RETURNSTOCK = "SAL_RETURNSTOCK";//销售退货单

        public const string AUDITED = "C";//已审核
        /// <summary>
        /// The templates are positional and filled with string.Format. insertBalanceSql fills four
        /// values and writes a literal 0 as the last column. updateBalanceSql sets the available
        /// amount from {1} and the frozen amount from {2} for organisation {0}. addBalanceDetailSql
        /// quotes {2}, {3}, {7} and {8} as text. addBalanceDetailSqlAtNow puts GETDATE() in the
        /// third column, so every later index shifts down by one.
        /// </summary>
        public const string insertBalanceSql = @"insert into T_MOB_Balance values ({0}, {1}, {2}, {3}, 0)";
        public const string updateBalanceSql = @"update T_MOB_Balance set FAvailableAmount = {1}, FFreezeAmount = {2} where FOrgId = {0}";
        public const string addBalanceDetailSql = @"insert into T_MOB_BalanceDetail values ({0}, {1}, '{2}', '{3}', {4}, {5}, {6}, '{7}', '{8}', {9}, 0)";
        public const string addBalanceDetailSqlAtNow = @"insert into T_MOB_BalanceDetail values ({0}, {1}, GETDATE(), '{2}', {3}, {4}, {5}, '{6}', '{7}', {8}, 0)";//挪用于预付款扣款
        public const string paySuccess = "01";
        /// <summary>
        /// 生成余额流水表数据id
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<long> GenIds(Context ctx, int count)
        {
            // Asks the DB service for count Int64 ids from the sequence named T_MOB_BalanceDetail,
            // so a caller requests one id for each detail row it will insert.
            IDBService dBService = ServiceFactory.GetService<IDBService>(ctx);
            return dBService.GetSequenceInt64(ctx, "T_MOB_BalanceDetail", count).ToList();
        }

        /// <summary>
        /// 以机构分组
        /// </summary>
        /// <param name="entitys"></param>
        /// <returns></returns>
        public static List<OrgBalance> GroupEntitys(DynamicObject[] entitys, string idKey)
        {
            var result = new List<OrgBalance>();
            foreach (DynamicObject entity in entitys)
            {
                // The organisation id comes from the property with the "_Id" suffix and the name
                // from the referenced object. The reference itself must be loaded and non-null, or
                // the cast and Name lookup throw.
                var orgId = Convert.ToInt64(entity[idKey + "_Id"]);
                var name = ((DynamicObject)entity[idKey])["Name"].ToString();
                // A linear Find keeps groups in first-seen order. For example, entities for
                // organisations 5, 7, 5 give two groups: 5 with two entities and 7 with one. Each
                // group's name comes from the first entity of that organisation.
                OrgBalance balance = result.Find(b => b.OrgId == orgId);
                if (balance == null)
                {
                    balance = new OrgBalance();
                    balance.OrgId = orgId;
                    balance.OrgName = name;
                    balance.Entitys = new List<DynamicObject>();
                    result.Add(balance);
                }
                balance.Entitys.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 获取机构余额
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="balances"></param>
        /// <returns></returns>
        public static DynamicObjectCollection GetBalanceAmount(Context ctx, List<OrgBalance> balances)
        {
            var orgIds = balances.Select(b => b.OrgId).ToList();
            // One query covers all groups through an IN list of their organisation ids. A group
            // whose organisation has no T_MOB_Balance row keeps whatever amounts it already had,
            // which is 0 for a group fresh from GroupEntitys. The raw rows are returned as well as
            // copied into the groups.
            string sql = string.Format(@"select FOrgId, FAvailableAmount, FFreezeAmount from T_MOB_Balance where FOrgId in ({0})", string.Join(",", orgIds));
            DynamicObjectCollection balanceAmount = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text);
            foreach (OrgBalance balance in balances)
            {
                DynamicObject balanceRow = balanceAmount.FirstOrDefault(b => Convert.ToInt64(b["FOrgId"]) == balance.OrgId);
                if (balanceRow != null)
                {
                    balance.AvailableAmount = Convert.ToDecimal(balanceRow["FAvailableAmount"]);
                    balance.FreezeAmount = Convert.ToDecimal(balanceRow["FFreezeAmount"]);
                }
            }
            return balanceAmount;
        }

        /// <summary>
        /// 筛选已启用在线支付的机构的单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="entitys"></param>
        /// <param name="idKey"></param>
        /// <param name="createDateKey"></param>
        /// <returns></returns>
        public static DynamicObject[] FilterEntitys(Context ctx, DynamicObject[] entitys, string idKey, string createDateKey)
        {
            // The organisation ids are made distinct before the query. A document is kept only if
            // its organisation has FPayOnline '1' and its create date is not earlier than
            // FFirstEnablePayOnlineDate. Because the comparison is >= 0, a document created
            // exactly at the enable date is kept, while one created a second earlier is dropped.
            var orgIds = entitys.Select(e => Convert.ToInt64(e[idKey + "_Id"])).Distinct().ToList();
            string sql = string.Format(@"select FOrgId, FFirstEnablePayOnlineDate from T_MOB_OrderParam where FPayOnline = '1' and FOrgId in ({0})", string.Join(",", orgIds));
            var dyOrderParams = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text).ToList();
            var result = entitys.Where(e => {
                var id = Convert.ToInt64(e[idKey + "_Id"]);
                return dyOrderParams.Exists(r => Convert.ToInt64(r["FOrgId"]) == id && DateTime.Compare(Convert.ToDateTime(e[createDateKey]), Convert.ToDateTime(r["FFirstEnablePayOnlineDate"])) >= 0);
            }).ToArray();
            return result;
        }

        /// <summary>
        /// 提取付款单中来自提现单的值
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="entitys"></param>
        /// <param name="trueEntitys"></param>
        /// <returns></returns>
        public static List<WithdrawCash> FilterPayBill(Context ctx, DynamicObject[] entitys, ref DynamicObject[] trueEntitys)
        {
            var withdrawCashs = new List<WithdrawCash>();
            // trueEntitys is replaced by the pay bills that have at least one source entry row
            // with links and SOURCETYPE equal to FORM_WITHDRAW. Only the first link's SBillId is
            // read from each such row. Pay bills sourced from one withdrawal share one
            // WithdrawCash whose PayBillId gathers all their ids, and a pay bill with two such
            // rows to the same withdrawal adds its id twice.
            trueEntitys = entitys.Where(entity => 
            {
                bool isTrue = false;
                var payBill = entity["PAYBILLSRCENTRY"] as DynamicObjectCollection;
                foreach (DynamicObject row in payBill)
                {
                    var payBillSrc = row["FPAYBILLSRCENTRY_Link"] as DynamicObjectCollection;
                    if (payBillSrc.Count > 0)
                    {
                        var srcBillKey = row["SOURCETYPE"].ToString();
                        if (srcBillKey == FORM_WITHDRAW)
                        {
                            var billSrcRow = payBillSrc[0];
                            var withdrawCashId = Convert.ToInt64(billSrcRow["SBillId"]);
                            var withdrawCash = withdrawCashs.Find(t => t.Id == withdrawCashId);
                            if (withdrawCash == null)
                            {
                                withdrawCash = new WithdrawCash();
                                withdrawCash.PayBillId = new List<int>();
                                withdrawCash.PayBillId.Add(Convert.ToInt32(entity["Id"]));
                                withdrawCash.Id = Convert.ToInt64(billSrcRow["SBillId"]);
                                withdrawCashs.Add(withdrawCash);
                            }
                            else
                            {
                                withdrawCash.PayBillId.Add(Convert.ToInt32(entity["Id"]));
                            }
                            isTrue = true;
                        }
                        
                    }
                }
                return isTrue;
            }).ToArray();

            if (withdrawCashs.Count > 0)
            {
                // Runs only when at least one pay bill matched; otherwise the empty list returns
                // without a query. One query then fills the bill type, number, currency, amount
                // and unfreeze flag of each withdrawal. IsUnFreeze is true only when the stored
                // value is 1.
                string tempSql = string.Format(@"select FId, FBillTypeId, FBillNo, FCurrencyId, FWithdrawAmount, FIsUnFreeze from T_MOB_WithdrawCash where FId in ({0})", string.Join(",", withdrawCashs.Select(c => c.Id).ToList()));
                DynamicObjectCollection dyWithdrawCashs = DBUtils.ExecuteDynamicObject(ctx, tempSql, null, null, CommandType.Text);
                foreach (DynamicObject dyWithdrawCash in dyWithdrawCashs)
                {
                    WithdrawCash withdrawCash = withdrawCashs.Find(t => t.Id == Convert.ToInt64(dyWithdrawCash["FId"]));
                    withdrawCash.BillTypeId = dyWithdrawCash["FBillTypeId"].ToString();
                    withdrawCash.BillNo = dyWithdrawCash["FBillNo"].ToString();
                    withdrawCash.CurrencyId = Convert.ToInt32(dyWithdrawCash["FCurrencyId"]);
                    withdrawCash.TotalAmount = Convert.ToDecimal(dyWithdrawCash["FWithdrawAmount"]);
                    withdrawCash.IsUnFreeze = Convert.ToInt32(dyWithdrawCash["FIsUnFreeze"]) == 1;
                }
            }
            return withdrawCashs;
           
        }
    }

    /// <summary>
    /// 单据分组类
    /// </summary>
    public class OrgBalance
    {
        /// <summary>
        /// Holds one organisation's documents as grouped by GroupEntitys. AvailableAmount and
        /// FreezeAmount are set later by GetBalanceAmount.
        /// </summary>
        public long OrgId { get; set; }
        public string OrgName { get; set; }
        public decimal AvailableAmount { get; set; }
        public decimal FreezeAmount { get; set; }
        public List<DynamicObject> Entitys { get; set; }
    }

    /// <summary>
    /// 申请单类
    /// </summary>
    public class ApplyGood
    {
        public int Id { get; set; }
        public string BillTypeId { get; set; }
        public string BillNo { get; set; }
        public int CurrencyId { get; set; }
        public decimal TotalAmount { get; set; }
        public Boolean IsUnFreeze { get; set; }
    }

    /// <summary>
    /// 出库单类
    /// </summary>
    public class OutStockEntry
    {
        public int OutStockId { get; set; }
        public int ApplyGoodId { get; set; }
    }


    /// <summary>
    /// 提现单类
    /// </summary>
    public class WithdrawCash
    {
        /// <summary>
        /// 付款单id
        /// </summary>
        public List<int> PayBillId { get; set; }
        /// <summary>
        /// Id is the withdrawal bill's FId taken from the link's SBillId. The fields after it are
        /// set only from the T_MOB_WithdrawCash query in FilterPayBill.
        /// </summary>
        public long Id { get; set; }
        public string BillTypeId { get; set; }
        public string BillNo { get; set; }
        public int CurrencyId { get; set; }
        public decimal TotalAmount { get; set; }
        public bool IsUnFreeze { get; set; }
    }

    #endregion
}
