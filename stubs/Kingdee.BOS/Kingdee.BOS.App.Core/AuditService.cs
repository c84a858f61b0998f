// Stand-in for the host platform: the audit service: takes bills' audit back (status D).
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.App.Core
{
    public class AuditService
    {
        public IOperationResult UnAudit(Context ctx, BusinessInfo info, object[] pkValues, OperateOption option)
        {
            return BusinessDataServiceHelper.UnAudit(ctx, info, pkValues, option);
        }
    }
}
