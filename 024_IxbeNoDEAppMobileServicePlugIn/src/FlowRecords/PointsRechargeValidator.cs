/*
 * Blocks audit of points recharge entities whose FOrgId organization has not enabled online
 * payment. A single GetPayOnlineOrgIds lookup covers all distinct org ids, and error code 1 is
 * added for each entity that fails.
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
    public class PointsRechargeValidator : AbstractFlowAuditValidator
    {
        private const string OrgFieldIdKey = "FOrgId_Id";

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            base.Validate(dataEntities, validateContext, ctx);
            if (dataEntities == null || dataEntities.Length <= 0)
            {
                return;
            }
            // Org ids are read from each entity's own FOrgId_Id value, so entities of one bill can
            // resolve to different orgs.
            List<int> orgIds = dataEntities.Select(o => Convert.ToInt32(o[OrgFieldIdKey])).Distinct().ToList();
            List<int> payOnlineOrgIds = GetPayOnlineOrgIds(ctx, orgIds);
            foreach (var item in dataEntities)
            {
                // 判断组织是否启用在线支付
                if (!payOnlineOrgIds.Contains(Convert.ToInt32(item[OrgFieldIdKey])))
                {
                    // The message gives both the bill number and the entity's seq value, so each
                    // failing row is reported on its own.
                    string billNo = string.Format("单据编号为“{0}”的积分充值单，第{1}行分录，门店未启用在线支付。", item.BillNo, item["seq"].ToString());
                    ValidationErrorInfo errorInfo = new ValidationErrorInfo("", item["Id"].ToString(), item.DataEntityIndex, item.RowIndex, "1", billNo, "");
                    validateContext.AddError(item, errorInfo);
                }
            }
        }
    }
}
