// Stand-in for the platform maker's standard modules: the manufacturing module's check of reworked
// quantities: a report row's rework quantity (ReworkQty) more than its finished quantity (FinishQty) is
// an error.
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;

namespace IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt.Validator
{
    public class ReworkQtyValidator : AbstractValidator
    {
        public OperateOption Option { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                var rows = OptRptRows.Of(bill.DataEntity);
                for (int i = 0; i < rows.Count; i++)
                {
                    decimal rework = OptRptRows.Decimal(rows[i], "ReworkQty"), finished = OptRptRows.Decimal(rows[i], "FinishQty");
                    if (rework <= finished) continue;
                    validateContext.AddError(bill.DataEntity, new ValidationErrorInfo("ReworkQty", Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, i, "ReworkQty",
                        string.Format("第{0}行：返工数量{1:0.##}不能大于完工数量{2:0.##}！", i + 1, rework, finished), "返工数量检查"));
                }
            }
        }
    }
}
