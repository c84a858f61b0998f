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

        /// <summary>Each group's row goes from the group form's table, unless groups lie under it (FPARENTID)
        /// or the form's rows hold it (the group field's column): then it stays, refused.</summary>
        public OperateResultCollection DeleteFormGroup(Context ctx, BusinessInfo info, string groupFieldId, object[] groupIds)
        {
            var field = (Kingdee.BOS.Core.Metadata.FieldElement.BaseDataField)info.GetField(groupFieldId);
            var o = field.LookUpObject;
            var result = new OperateResultCollection();
            foreach (object id in groupIds)
            {
                var p = new Kingdee.BOS.SqlParam("@id", Kingdee.BOS.KDDbType.String, id.ToString());
                long used = System.Convert.ToInt64(Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<object>(ctx, string.Format("SELECT (SELECT COUNT(*) FROM {0} WHERE FPARENTID = @id) + (SELECT COUNT(*) FROM {1} WHERE {2} = @id)",
                    o.TableName, field.Entity.TableName, field.FieldName), 0, p));
                if (used == 0) Kingdee.BOS.App.Data.DBUtils.Execute(ctx, string.Format("DELETE FROM {0} WHERE {1} = @id", o.TableName, o.PkFieldName), p);
                result.Add(new OperateResult { PKValue = id, SuccessStatus = used == 0, Message = used == 0 ? "分组删除成功！" : "分组下有子分组或数据，不能删除！" });
            }
            return result;
        }
    }
}
