// Stand-in for the host platform: the delete service: deletes bills' header rows.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.App.Core
{
    public class DeleteService : Kingdee.BOS.Contracts.IDeleteService
    {
        public IOperationResult Delete(Context ctx, BusinessInfo info, object[] pkValues, OperateOption option, string operationNumber)
        {
            return BusinessDataServiceHelper.Delete(ctx, info, pkValues, option, operationNumber);
        }

        /// <summary>Deletes the bills of the form whose data has the type (a header type is named after its form).</summary>
        public IOperationResult Delete(Context ctx, object[] pkValues, Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType type)
        {
            return BusinessDataServiceHelper.Delete(ctx, MetaDataServiceHelper.Load(ctx, type.Name).BusinessInfo, pkValues);
        }
    }
}
