/*
 * Unaudit operation plug-in for bills that may have generated vouchers. OnAddValidators registers
 * VoucherUnAuditValidator on the bill head. The validator fetches voucher records for the selected
 * bills and adds a fatal error for each record whose CanUnAudit is false. Inside the transaction,
 * BeginOperationTransaction fetches the same records for every bill in the operation. It then
 * passes the bill Ids whose records allow unaudit to CommonFunction.DeleteBizBillBizVoucher, so
 * their vouchers are deleted together with the unaudit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.Core.FIN;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.App.ServicePlugIn;

namespace IxbeNo.DE.App.ServicePlugIn
{
    /// <summary>
    /// 反审核插件，处理凭证相关。
    /// </summary>
    [Description("反审核插件，处理凭证相关。")]
    public class UnAuditVoucherControl : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 反审核时调用凭证接口删除凭证
        /// </summary>
        /// <param name="e"></param>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            //若审核中生成凭证，反审核则强制删除凭证
            string formid = this.BusinessInfo.GetForm().Id;
            List<long> lstBillId = new List<long>();//待反审核单据ID
            List<long> lstBillIdToDel = new List<long>();//可联删的单据ID
            // Every bill in the operation is collected here; filtering happens later, based on the
            // voucher records rather than on the bills themselves.
            foreach (DynamicObject bill in e.DataEntitys)
            {
                lstBillId.Add(Convert.ToInt64(bill["Id"]));//反审核单据本身
            }
            // One record comes back per bill that has voucher information, keyed by BillPKID;
            // bills without a record are not deleted or blocked here.
            List<BizBillVoucherInfor> lstBizBillInfor
                = CommonFunction.GetBizBillVoucherInfor(this.Context, formid, lstBillId).ToList();
            foreach (var item in lstBizBillInfor)
            {
                // Only records flagged CanUnAudit are queued for deletion; the validator reports
                // the others as errors.
                if (item.CanUnAudit)
                {
                    lstBillIdToDel.Add(item.BillPKID);//待联删单据
                }
            }
            // The delete call is skipped when no record qualifies, for example when none of the
            // bills produced a voucher.
            if (lstBillIdToDel.Count > 0)
            {
                //执行联删
                CommonFunction.DeleteBizBillBizVoucher(this.Context, formid, lstBillIdToDel);
            }
        }

        /// <summary>
        /// 添加校验
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            VoucherUnAuditValidator validator = new VoucherUnAuditValidator();
            // Binding to the header entity makes the check run once per bill rather than once per
            // entry row.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

        /// <summary>
        /// 单据凭证反审核校验
        /// </summary>
        internal class VoucherUnAuditValidator : AbstractValidator
        {
            /// <summary>
            /// 反审核凭证校验
            /// </summary>
            /// <param name="dataEntities">单据对象</param>
            /// <param name="validateContext">校验上下文</param>
            /// <param name="ctx">上下文</param>
            public override void Validate(
                ExtendedDataEntity[] dataEntities,
                ValidateContext validateContext,
                Context ctx)
            {
                string formid = validateContext.BusinessInfo.GetForm().Id;
                string billNoKey = validateContext.BusinessInfo.GetBillNoField().Key;
                // The primary keys are taken from the extended entities so they can be matched
                // back to bills by BillPKID later.
                List<long> lstBillId = ComAppFunction.GetBillPKID(dataEntities);
                List<BizBillVoucherInfor> lstBizBillInfor
                    = CommonFunction.GetBizBillVoucherInfor(this.Context, formid, lstBillId).ToList();
                foreach (var bizBillInfor in lstBizBillInfor)
                {
                    if (!bizBillInfor.CanUnAudit)
                    {
                        // With three selected bills of which two have CanUnAudit false, two errors
                        // are added, one on each of those bills.
                        AddValidateError(dataEntities, validateContext, bizBillInfor, billNoKey);
                    }
                }
            }

            /// <summary>
            /// 添加一次错误提示
            /// </summary>
            /// <param name="dataEntities">单据对象</param>
            /// <param name="validateContext">校验上下文</param>
            /// <param name="bizBillInfor">生单约束表对象</param>
            /// <param name="billNoKey">单据编码字段</param>
            private void AddValidateError(
                ExtendedDataEntity[] dataEntities,
                ValidateContext validateContext,
                BizBillVoucherInfor bizBillInfor,
                string billNoKey)
            {
                // The record holds only the bill key, so the matching entity is looked up to get
                // its bill number, entity index and row index for the message.
                ExtendedDataEntity dataEntity
                    = ComAppFunction.GetDataEntityByPKID(dataEntities, bizBillInfor.BillPKID);
                string msg = string.Format(ResManager.LoadKDString(
                    "单据“{0}”已生成凭证，不允许反审核！",
                    "003183000009587",
                    Kingdee.BOS.Resource.SubSystemType.FIN,
                    new object[0]),
                  dataEntity.BillNo.ToString());
                // The error is placed on the bill number field and marked FatalError, which blocks
                // the operation for that bill.
                ValidationErrorInfo errorInfo = new ValidationErrorInfo(
                    billNoKey,
                    dataEntity.DataEntity["Id"].ToString(),
                    dataEntity.DataEntityIndex,
                    dataEntity.RowIndex,
                    "???",
                    msg,
                    " ",
                    ErrorLevel.FatalError);
                validateContext.AddError(dataEntity.DataEntity, errorInfo);
            }
        }
    }
}
