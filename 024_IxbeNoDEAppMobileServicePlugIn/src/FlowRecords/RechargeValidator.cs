/*
 * Runs two independent audit checks on recharge bills. The FRechargeOrgId organization must have
 * online payment enabled, and FTransStatus must equal PaySuccess. One lookup covers all distinct
 * org ids. A bill that fails both checks gets two errors, with codes 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    [HotUpdate]
    public class RechargeValidator : AbstractFlowAuditValidator
    {
        private const string OrgFieldIdKey = "FRechargeOrgId_Id";

        /// <summary>
        /// The status value compared against FTransStatus in the second check.
        /// </summary>
        private const string PaySuccess = "01";

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            base.Validate(dataEntities, validateContext, ctx);
            if (dataEntities == null || dataEntities.Length <= 0)
            {
                return;
            }
            List<int> orgIds = dataEntities.Select(o => Convert.ToInt32(o[OrgFieldIdKey])).Distinct().ToList();
            List<int> payOnlineOrgIds = GetPayOnlineOrgIds(ctx, orgIds);
            foreach (var item in dataEntities)
            {
                // 判断组织是否启用在线支付
                if (!payOnlineOrgIds.Contains(Convert.ToInt32(item[OrgFieldIdKey])))
                {
                    string billNo = string.Format("单据编号为“{0}”的充值单，门店未启用在线支付！", item.BillNo);
                    ValidationErrorInfo errorInfo = new ValidationErrorInfo("", item["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "1", billNo, "");
                    validateContext.AddError(item, errorInfo);
                }
                // 判断支付状态是否为支付成功
                if (!item["FTransStatus"].ToString().Equals(PaySuccess, System.StringComparison.OrdinalIgnoreCase) && item["FBillTypeID_Id"].ToString() != "5c99873aeee667")
                {
                    string billNo = string.Format("单据编号为“{0}”的充值单，只有支付状态为支付成功的单据才能审核！", item.BillNo);
                    ValidationErrorInfo errorInfo = new ValidationErrorInfo("", item["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "2", billNo, "");
                    validateContext.AddError(item, errorInfo);
                }
            }
        }
    }
}
