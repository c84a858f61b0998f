// Stand-in for the host platform: the save service: writes each bill's header row.
using System;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.App.Core
{
    public class SaveService : ISaveService
    {
        public DynamicObject[] Save(Context ctx, DynamicObject[] dataObjects, OperateOption option = null)
        {
            return BusinessDataServiceHelper.Save(ctx, dataObjects, option);
        }

        public IOperationResult Save(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, OperateOption option = null, string operationNumber = "")
        {
            var result = new OperationResult { IsShowMessage = true, SuccessDataEnity = dataObjects };
            foreach (DynamicObject o in dataObjects) result.OperateResult.AddRange(BusinessDataServiceHelper.Save(ctx, info, o, option, operationNumber).OperateResult);
            return result;
        }
    }
}
