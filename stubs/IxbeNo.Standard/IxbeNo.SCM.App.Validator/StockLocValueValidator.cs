// Stand-in for the platform maker's standard modules: the supply chain's check of stock locations: a
// row whose stock manages locations (T_BD_STOCK.FISOPENLOCATION = '1') must name its location.
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;

namespace IxbeNo.SCM.App.Validator
{
    public class StockLocValueValidator : AbstractValidator
    {
        /// <summary>The row's material, stock (property names) and location (field key).</summary>
        public string MaterialName { get; set; }
        public string StockName { get; set; }
        public string StockLocKey { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                var rows = ValidatorRows.Of(bill.DataEntity, validateContext.BusinessInfo, EntityKey);
                for (int i = 0; i < rows.Count; i++)
                {
                    object stock = ValidatorRows.Value(rows[i], null, StockName);
                    if (ValidatorRows.IsEmpty(stock) || !ValidatorRows.IsEmpty(ValidatorRows.Value(rows[i], validateContext.BusinessInfo, StockLocKey))) continue;
                    string open = DBUtils.ExecuteScalar(ctx, "SELECT FISOPENLOCATION FROM T_BD_STOCK WHERE FSTOCKID = @s", "0", new SqlParam("@s", KDDbType.Int64, Convert.ToInt64(stock)));
                    if (open != "1") continue;
                    validateContext.AddError(bill.DataEntity, new ValidationErrorInfo(StockLocKey, Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, i, "StockLocValue",
                        string.Format("第{0}行：仓库启用了仓位管理，仓位不能为空！", i + 1), "仓位检查"));
                }
            }
        }
    }
}
