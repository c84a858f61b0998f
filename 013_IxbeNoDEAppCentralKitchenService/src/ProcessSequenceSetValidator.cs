/*
 * Rejects a record when a detail material in FMaterialEntity is not a child of the header BOM. For
 * each record, every detail row whose FMaterialType is not 1 is looked up in T_ENG_BOMCHILD under
 * the header BOM id. A missing match adds an error naming the detail material and the record.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public class ProcessSequenceSetValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // Each data entity is read in turn. Its header BOM and name apply to every detail
            // row of that entity checked below.
            foreach (var dataEntity in dataEntities)
            {
                var materialEntity = dataEntity["FMaterialEntity"] as DynamicObjectCollection;
                var bomId = Convert.ToInt64(dataEntity["FBOMId_Id"]);
                var parentMNumber = dataEntity["Name"].ToString();
                foreach (DynamicObject eleDynamicObject in materialEntity)
                {
                    // Rows with FMaterialType 1 are not checked.
                    if (Convert.ToInt32(eleDynamicObject["FMaterialType"])!=1)
                    {
                        var currMaterial = eleDynamicObject["FMaterialId"] as DynamicObject;
                        var materialId = Convert.ToInt64(currMaterial["Id"]);
                        var materialNumber = currMaterial["Name"].ToString();
                        // Counts the child rows of the header BOM that use this material. One
                        // query runs per checked row.
                        var sql = string.Format(" select count(*) from T_ENG_BOMCHILD where FID={0} and FMaterialId={1} ",bomId,materialId);
                        var isOkCount = DBUtils.ExecuteScalar<int>(ctx,sql,0);
                        if (isOkCount==0)
                        {
                            // Each missing material adds its own error and the loop goes on, so
                            // one record can collect several errors. The message uses the Name
                            // values of the material and the record.
                            var error = new ValidationErrorInfo("", dataEntity["Id"].ToString(), dataEntity.DataEntityIndex, 0, "ProcessSequenceSet", string.Format("物料明细中的【{0}】在父项物料【{1}】的物料清单中不存在，不允许保存！",materialNumber,parentMNumber), "物料是否存在物料清单中", Kingdee.BOS.Core.Validation.ErrorLevel.Error);
                            validateContext.AddError(dataEntity, error);
                        }
                       
                    }
                }
            }

        }
    }
}
