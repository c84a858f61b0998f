// Stand-in for the host platform: the delete service contract (served by Kingdee.BOS.App.Core.DeleteService).
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Contracts
{
    public interface IDeleteService
    {
        /// <summary>Deletes groups of a form's rows (the group field of the id; groups by key), a result each.</summary>
        OperateResultCollection DeleteFormGroup(Context ctx, BusinessInfo info, string groupFieldId, object[] groupIds);
        IOperationResult Delete(Context ctx, BusinessInfo info, object[] pkArray, OperateOption option = null, string operationNumber = "");
        IOperationResult Delete(Context ctx, object[] pkArray, Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType type);
    }
}
