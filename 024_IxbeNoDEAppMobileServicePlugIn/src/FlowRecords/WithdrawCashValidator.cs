/*
 * Blocks audit of balance withdrawal applications whose FWithdrawCashOrgId organization has not
 * enabled online payment. Distinct org ids go through a single GetPayOnlineOrgIds call. Each
 * failing bill gets error code 1, while the others are left without errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    public class WithdrawCashValidator : AbstractFlowAuditValidator
    {
        private const string OrgFieldIdKey = "FWithdrawCashOrgId_Id";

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
                    string billNo = string.Format("单据编号为“{0}”的账户余额提现申请单，门店未启用在线支付！", item.BillNo);
                    ValidationErrorInfo errorInfo = new ValidationErrorInfo("", item["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "1", billNo, "");
                    validateContext.AddError(item, errorInfo);
                }
            }
        }
    }
}
