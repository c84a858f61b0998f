// Stand-in for the host platform: the business flow's table numbers: an entity's table is its table
// name in the form's metadata.
using System;
using Kingdee.BOS.BusinessEntity.BusinessFlow;

namespace Kingdee.BOS.ServiceHelper
{
    public static class BusinessFlowServiceHelper
    {
        /// <summary>The entity's table, or null when the form has no such entity.</summary>
        public static TableDefine LoadTableDefine(Context ctx, string formId, string entityKey)
        {
            var meta = MetaDataServiceHelper.Load(ctx, formId);
            var entity = meta == null ? null : meta.BusinessInfo.GetEntity(entityKey);
            if (entity == null) return null;
            return new TableDefine { FormId = formId, EntityKey = entityKey, TableNumber = entity.TableName };
        }
    }
}
