/*
 * Stores the given data objects as drafts through the platform's DraftService and raises an
 * exception when any result is a fatal error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App;
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class PushDraf
    {
        public void BillDraf(Context ctx, BusinessInfo info, DynamicObject[] dataObject, OperateOption Ooperation)
        {
            ISetStatusService setStatus = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();

            List<KeyValuePair<object, object>> lstWaitUpdateStatus = new List<KeyValuePair<object, object>>();

            List<object> lstUpdateCacheKey = new List<object>();

            SaveService saveService = new SaveService();

            IOperationResult result = null;

            try
            {
                result = new DraftService().Draft(ctx, info,dataObject,Ooperation, FormOperationEnum.Draft.ToString());
                
                // Primary keys are copied into pkids in result order, and each is also queued with
                // an empty value in lstWaitUpdateStatus.
                object[] pkids = new object[result.OperateResult.Count];
                int i = 0;
                foreach (OperateResult item in result.OperateResult)
                {
                    pkids[i] = item.PKValue;
                    lstWaitUpdateStatus.Add(new KeyValuePair<object, object>(item.PKValue, ""));
                    i++;
                }

                // Any fatal result becomes a KDBusinessException with the message "Draft failed.",
                // after the keys have already been collected.
                var fatalResults = result.GetFatalErrorResults();
                if (fatalResults != null && fatalResults.Count() > 0)
                {
                    throw new KDBusinessException("", "Draft failed.");
                }
                result.GetWarningResults();
                //只暂存，不修改状态
            }
            catch (Exception ex)
            {
                // throw; rethrows the same exception with its original stack trace, so callers see
                // the draft failure or the DraftService error unchanged.
                throw;
            }
        }
    }
}
