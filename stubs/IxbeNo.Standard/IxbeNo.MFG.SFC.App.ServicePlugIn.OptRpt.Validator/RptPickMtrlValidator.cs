// Stand-in for the platform maker's standard modules: the manufacturing module's check of an operation
// report's pick rows (the rows of its EntityKey entry, where the report holds them): a row without a
// material (MaterialId) is an error.
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt.Validator
{
    public class RptPickMtrlValidator : AbstractValidator
    {
        public OperateOption Option { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                var entry = validateContext.BusinessInfo == null ? null : validateContext.BusinessInfo.GetEntryEntity(EntityKey);
                string property = entry == null ? null : entry.DynamicProperty == null ? entry.Key : entry.DynamicProperty.Name;
                if (property == null || !bill.DataEntity.DynamicObjectType.Properties.Contains(property)) continue;
                var rows = (DynamicObjectCollection)bill.DataEntity[property];
                for (int i = 0; i < rows.Count; i++)
                {
                    object material = rows[i].DynamicObjectType.Properties.Contains("MaterialId") ? rows[i]["MaterialId"] : null;
                    if (material != null && Convert.ToString(material is DynamicObject ? ((DynamicObject)material)["Id"] : material) != "0") continue;
                    validateContext.AddError(bill.DataEntity, new ValidationErrorInfo("MaterialId", Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, i, "RptPickMtrl",
                        string.Format("领料明细第{0}行：物料不能为空！", i + 1), "领料检查"));
                }
            }
        }
    }
}
