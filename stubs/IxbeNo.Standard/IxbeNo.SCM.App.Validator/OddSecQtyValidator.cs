// Stand-in for the platform maker's standard modules: the supply chain's check of imported secondary
// quantities: each filled one must be a whole multiple of one of the steps 0.01, 0.1, 0.5, 1, 2, 5,
// 10 (so of 0.01); another is an error on its row.
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using IxbeNo.Core.SCM.STK;

namespace IxbeNo.SCM.App.Validator
{
    public class OddSecQtyValidator : AbstractValidator
    {
        public string SeqPtyName { get; set; }
        public string EntryName { get; set; }
        public List<SecQtyFieldInfo> SecQtyFields { get; set; } = new List<SecQtyFieldInfo>();

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                var rows = ValidatorRows.Of(bill.DataEntity, validateContext.BusinessInfo, EntityKey);
                for (int i = 0; i < rows.Count; i++)
                {
                    foreach (SecQtyFieldInfo f in SecQtyFields)
                    {
                        object qty = ValidatorRows.Value(rows[i], validateContext.BusinessInfo, f.SecQtyFieldKey);
                        if (ValidatorRows.IsEmpty(qty) || ValidatorRows.IsEmpty(ValidatorRows.Value(rows[i], validateContext.BusinessInfo, f.SecUnitFieldKey))) continue;
                        decimal hundredths = Convert.ToDecimal(qty) * 100;
                        if (hundredths == decimal.Truncate(hundredths)) continue;
                        validateContext.AddError(bill.DataEntity, new ValidationErrorInfo(f.SecQtyFieldKey, Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, i, "OddSecQty",
                            string.Format("{0}第{1}行：辅助数量{2}不是0.01、0.1、0.5、1、2、5或10的整数倍！", EntryName, ValidatorRows.Value(rows[i], null, SeqPtyName) ?? i + 1, qty), "辅助数量检查"));
                    }
                }
            }
        }
    }
}
