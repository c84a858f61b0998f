/*
 * Validator base class whose Validate does nothing. It supplies a helper that narrows a list of
 * organization ids to those whose T_MOB_OrderParam row has FPayOnline set to '1'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using System.Data;
using Kingdee.BOS.Util;
using IxbeNo.SCM.App;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords
{
    public abstract class AbstractFlowAuditValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
        }

        /// <summary>
        /// 筛选开启了自助订货的组织ID
        /// </summary>
        protected virtual List<int> GetPayOnlineOrgIds(Context ctx, List<int> orgIds)
        {
            if (orgIds == null || orgIds.Count == 0)
            {
                throw new KDException("ArgumentNull", "输入参数不合法！");
            }
            // Null or empty input throws instead of building an empty IN () clause. Duplicate ids
            // are harmless because of DISTINCT, and an org with no matching row is simply left
            // out.
            string sqlExist = string.Format("select DISTINCT FOrgId from T_MOB_OrderParam where FPayOnline = '1' and FOrgId in ({0})", string.Join<int>(",", orgIds));
            List<DynamicObject> listOrgIds = DBUtils.ExecuteDynamicObject(ctx, sqlExist).ToList();
            return listOrgIds.Select(e => Convert.ToInt32(e["FOrgId"])).ToList();
        }
    }
}
