// Stand-in for the platform maker's standard modules: the supply chain's check that each row's
// auxiliary property value names only properties its material has enabled. The row's value object
// carries one field per property (F + the property's id, e.g. F100001, or its column FF100001); a filled field whose property
// the material does not enable (T_BD_MATERIALAUXPTY: FMATERIALID, FAUXPROPERTYID, FISENABLE = '1')
// is an error on that row.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.SCM.App.Validator
{
    public class MaterialAuxPtyItemsValueValidator : AbstractValidator
    {
        /// <summary>The row's material field (property name).</summary>
        public string MaterialName { get; set; }
        /// <summary>The row's auxiliary property value field (property name).</summary>
        public string AuxPtyName { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                var rows = bill.DataEntity.DynamicObjectType.Properties.Contains(EntityKey) ? bill.DataEntity[EntityKey] as DynamicObjectCollection : null;
                if (rows == null) continue;
                for (int i = 0; i < rows.Count; i++)
                {
                    var material = rows[i][MaterialName] as DynamicObject;
                    var aux = rows[i][AuxPtyName] as DynamicObject;
                    if (material == null || aux == null) continue;
                    HashSet<string> enabled = null;
                    foreach (var p in aux.DynamicObjectType.Properties)
                    {
                        long propId;
                        object v = p.GetValue(aux);
                        if (!p.Name.StartsWith("F") || !long.TryParse(p.Name.TrimStart('F'), out propId) || v == null || string.IsNullOrWhiteSpace(Convert.ToString(v)) || Convert.ToString(v) == "0") continue;
                        enabled = enabled ?? EnabledProperties(ctx, Convert.ToInt64(material["Id"]));
                        if (enabled.Contains(propId.ToString())) continue;
                        validateContext.AddError(bill.DataEntity, new ValidationErrorInfo(AuxPtyName, Convert.ToString(bill.DataEntity["Id"]), bill.DataEntityIndex, i, "MaterialAuxPtyItemsValue",
                            string.Format("第{0}行：物料{1}未启用辅助属性{2}！", i + 1, material["Number"], propId), "辅助属性检查"));
                    }
                }
            }
        }

        private static HashSet<string> EnabledProperties(Context ctx, long materialId)
        {
            const string sql = "SELECT FAUXPROPERTYID FROM T_BD_MATERIALAUXPTY WHERE FMATERIALID = @MaterialId AND FISENABLE = '1'";
            return new HashSet<string>(DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text, new SqlParam("@MaterialId", KDDbType.Int64, materialId))
                .Select(r => Convert.ToString(r["FAUXPROPERTYID"])));
        }
    }
}
