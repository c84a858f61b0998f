/*
 * Hooks into the unaudit operation and reverses balance flow records. It loads the fields that
 * later steps need, and adds a validator only for DE_SCMS_DRB. At the start of the operation
 * transaction it keeps the documents whose DocumentStatus is "C". It passes those to the UnAudit
 * method of the flow-record object the factory builds for the form. Form ids are the same Common
 * constants the audit plug-in uses.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.BalanceDetail
{
    /// <summary>
    /// 反审核流水处理类
    /// </summary>
    [Description("通用反审核插件-生成余额流水记录")]
    public class UnAuditMobilePay : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Compared case-insensitively with DocumentStatus in CreateFlowRecords; it is the same
        /// letter as Common.AUDITED.
        /// </summary>
        private const string OperationAudit="C";
        /// <summary>
        /// 当模型层服务对象构建完成后，ORM运行时框架将调用该方法。
        /// 通过重写该方法，可调整FieldKeys（动态要加载的字段集合），对于用dynamicobject方式获取数据时，要用到的字段，在此处加进去，才能提取到值
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Every listed form except DE_SCMS_DRB loads DocumentStatus, which the status filter
            // in CreateFlowRecords reads from each entity. FORM_WITHDRAW adds FIsUnFreeze twice.
            var formId = this.BusinessInfo.GetForm().Id;// 获取当前FormId
            switch (formId)
            {
                case Common.FORM_APPLYGOOD:
                    e.FieldKeys.Add("FApplicationOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FSumAmount");
                    e.FieldKeys.Add("FIsUnFreeze");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FPayState");
                    e.FieldKeys.Add("DocumentStatus");
                    e.FieldKeys.Add("FPaymentAmount");
                    e.FieldKeys.Add("FUsePoint");
                    e.FieldKeys.Add("FIsPayment");
                    e.FieldKeys.Add("FSettleTypeId");
                    break;
                case Common.FORM_WITHDRAW:
                    e.FieldKeys.Add("FWithdrawCashOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FWithdrawAmount");
                    e.FieldKeys.Add("FIsUnFreeze");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FDrawCashAccType");
                    e.FieldKeys.Add("FIsUnFreeze");
                    e.FieldKeys.Add("DocumentStatus");
                    break;
                case Common.FORM_RECHARGE:
                    e.FieldKeys.Add("FRechargeOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FCurrencyId");
                    e.FieldKeys.Add("FRechargeAmount");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FTransStatus");
                    e.FieldKeys.Add("FRechargeDeptId");
                    e.FieldKeys.Add("FChargeAccType");
                    e.FieldKeys.Add("FPayType");
                    e.FieldKeys.Add("DocumentStatus");
                    e.FieldKeys.Add("FRechargeType");
                    break;
                case "JALMEREN_Mobile_IntegralRechargeBill":
                    e.FieldKeys.Add("FOrgId");
                    e.FieldKeys.Add("FIntegral");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("BillNo");
                    e.FieldKeys.Add("FBillTypeID");
                    e.FieldKeys.Add("DocumentStatus");
                    break;
                case "DE_SCMS_DRB":
                    e.FieldKeys.Add("FStockOrgId");
                    e.FieldKeys.Add("FCreateDate");
                    e.FieldKeys.Add("FSettleCurrId");
                    e.FieldKeys.Add("FBILLALLAMOUNT");
                    e.FieldKeys.Add("FBillTypeID");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 添加校验器
        /// </summary>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);

            string formId = this.BusinessInfo.GetForm().Id;// 获取当前FormId
            AbstractFlowAuditValidator validator = null;
            // DE_SCMS_DRB is the only form that gets a validator on unaudit; it checks the head
            // entity.
            switch (formId)
            {
                case "DE_SCMS_DRB":
                    validator = new DRBValidator();
                    validator.AlwaysValidate = true;
                    validator.EntityKey = "FBillHead";//单据头
                    e.Validators.Add(validator);
                    break;
            }
        }

        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            // A null or empty batch returns before any filtering or factory call.
            if (e.DataEntitys == null || e.DataEntitys.Length == 0)
            {
                return;
            }
            // Unlike the audit plug-in, this work runs in BeginOperationTransaction, so
            // DocumentStatus is read as it stands when that event fires.
            CreateFlowRecords(e);
        }

        /// <summary>
        /// 根据单据类型创建流水对象
        /// </summary>
        /// <param name="e"></param>
        private void CreateFlowRecords(BeginOperationTransactionArgs e){
            // If no document in the batch is audited, no flow record object is created. Otherwise
            // UnAudit receives only this filtered array.
            var flowRecords = e.DataEntitys.Where(p => p["DocumentStatus"].ToString().Equals(OperationAudit, StringComparison.OrdinalIgnoreCase)).ToArray();
            if (flowRecords == null||flowRecords.Length==0)
            {
                return;
            }
            var formId = this.BusinessInfo.GetForm().Id;//获取当前FormId
            long operationId = this.FormOperation.OperationId;
            AbstractFlowRecords flowRecord= FlowRecordsFactory.CreateFlowRecords(formId);
            // A null factory result raises the same KDException as in the audit plug-in, but only
            // after at least one document has passed the status filter.
            if (flowRecord == null)
            {
                throw new KDException("ArgumentNull", "创建流水记录对象失败！flowRecords is null");
            }
            // Example: in a batch of three whose statuses are "C", "c" and another value, the
            // first two reach UnAudit and the third is left out.
            flowRecord.UnAudit(Context, flowRecords, formId, operationId);
        }
    }
}
