/*
 * Blocks disabling of materials that a food cost card still uses. The Forbid operation plugin
 * registers one validator on the bill header. For each material in the batch, the validator counts
 * the rows in t_TALNOVEL_MaterialList whose FMATERIALID equals the material's Id. When that count
 * is above zero, it adds an error to that material.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.BD.App.Common.ServicePlugIn.Material
{
    [Description("物料禁用插件")]
    public class Forbid : AbstractOperationServicePlugIn
    {
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            materialForbidValidator validator = new materialForbidValidator();
            validator.AlwaysValidate = true;
            // With EntityKey "FBillHead", the validator receives one entry per material header,
            // and Validate reads Id and Number from that entry.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
            base.OnAddValidators(e);
        }
    }
    /// <summary>
    /// Rejects a material that has any row in t_TALNOVEL_MaterialList, the food cost card material list.
    /// Each material is checked on its own, so one referenced material does not block the others in
    /// the batch.
    /// </summary>
    public class materialForbidValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            //根据物料查询是否被食品成本卡引用，有则不能禁用
            DynamicObject dataEntity = null;
            ValidationErrorInfo error = null;
            for (int i = 0; i < dataEntities.Length; i++)
            {
                dataEntity = dataEntities[i].DataEntity;
                // Id is converted to an integer before it is formatted into the SQL, so only a
                // number reaches the query text.
                int materialId = Convert.ToInt32(dataEntity["Id"]);
                string sql = string.Format(@"SELECT COUNT(1) FROM t_TALNOVEL_MaterialList  WHERE FMATERIALID = {0}", materialId);
                int matchCount = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);
                if (matchCount > 0)
                {
                    // The error is keyed to the material's Id and its data and row indexes, but
                    // the message names the material by its Number.
                    error = new ValidationErrorInfo("物料引用校验", materialId.ToString(), dataEntities[i].DataEntityIndex, dataEntities[i].RowIndex,
                        materialId.ToString(), string.Format("编码为{0}的物料已被食品成本卡引用", dataEntity["Number"].ToString()),
                         "物料引用校验", ErrorLevel.Error);
                    validateContext.AddError(dataEntity, error);
                }
            }
        }
    }
}
