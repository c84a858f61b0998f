/*
 * Blocks audit of store return bills whose StockOrgId organization has not enabled online payment.
 * Org ids are collected without duplicates and resolved through a single GetPayOnlineOrgIds call.
 * Each bill whose org is missing from the result gets error code 1, and the loop does not stop at
 * the first failure, so every failing bill is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    public class DRBValidator : AbstractFlowAuditValidator
    {
        private const string OrgFieldIdKey = "StockOrgId_Id";

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            base.Validate(dataEntities, validateContext, ctx);
            if (dataEntities == null || dataEntities.Length <= 0)
            {
                return;
            }
            // Distinct keeps one lookup entry per org even when many bills share it.
            List<int> orgIds = dataEntities.Select(o => Convert.ToInt32(o[OrgFieldIdKey])).Distinct().ToList();
            List<int> payOnlineOrgs = GetPayOnlineOrgIds(ctx, orgIds);
            foreach (var item in dataEntities)
            {
                // 判断组织是否启用在线支付
                if (!payOnlineOrgs.Contains(Convert.ToInt32(item[OrgFieldIdKey])))
                {
                    string billNo = string.Format("单据编号为“{0}”的门店退货单，门店未启用在线支付！", item.BillNo);
                    ValidationErrorInfo errorInfo = new ValidationErrorInfo("", item["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "1", billNo, "");
                    validateContext.AddError(item, errorInfo);
                }
            }
        }
    }
}
