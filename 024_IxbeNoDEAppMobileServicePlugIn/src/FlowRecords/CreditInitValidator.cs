/*
 * Validates credit account initialization rows at audit. Each row whose FStatus is "0" must belong
 * to an organization in FOrg_Id that GetPayOnlineOrgIds reports as having online payment enabled.
 * Each failing row adds one error that shows its seq, and rows already audited are not checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords {
    /// <summary>
    /// 信用账户初始化校验
    /// </summary>
    public class CreditInitValidator : AbstractFlowAuditValidator
    {
        const string OrgFieldIdKey = "FOrg_Id";

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            base.Validate(dataEntities, validateContext, ctx);
            if (dataEntities == null || dataEntities.Length <= 0)
            {
                return;
            }
            //未审核的条目才参与校验
            var names = dataEntities.Where(e => e["FStatus"].ToString().Equals("0")).ToArray();
            if (names.Length == 0)
            {
                return;
            }
            //获取单据里面的销售组织
            List<int> orgIds = names.Select(o => Convert.ToInt32(o[OrgFieldIdKey])).Distinct().ToList();

            //获取已经启用了在线支付的业务组织
            List<int> onlinePayOrgIds = GetPayOnlineOrgIds(ctx, orgIds);

            foreach (var name in names)
            {
                if (!onlinePayOrgIds.Contains(Convert.ToInt32(name[OrgFieldIdKey])))
                {
                    var msg = string.Format("信用账户初始化，第{1}行分录，门店未启用在线支付。", name.BillNo, name["seq"].ToString());
                    var info = new ValidationErrorInfo("", "", name.DataEntityIndex, name.RowIndex, "1", msg, "",
                        ErrorLevel.Error);
                    validateContext.AddError(name, info);
                    continue;
                }
            }
        }

    }
}
