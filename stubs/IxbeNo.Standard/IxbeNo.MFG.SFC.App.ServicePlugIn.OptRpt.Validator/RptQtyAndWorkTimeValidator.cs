// Stand-in for the platform maker's standard modules: the manufacturing module's check of an operation
// report's rows (OptRptEntry): a finished quantity (FinishQty) or work time (WorkTime, where the row has
// one) below zero, or a row reporting neither, is an error.
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt.Validator
{
    public class RptQtyAndWorkTimeValidator : AbstractValidator
    {
        public OperateOption option { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                var rows = OptRptRows.Of(bill.DataEntity);
                for (int i = 0; i < rows.Count; i++)
                {
                    decimal qty = OptRptRows.Decimal(rows[i], "FinishQty"), time = OptRptRows.Decimal(rows[i], "WorkTime");
                    if (qty > 0 && time >= 0 || qty == 0 && time > 0) continue;
                    validateContext.AddError(bill.DataEntity, new ValidationErrorInfo("FinishQty", Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, i, "RptQtyAndWorkTime",
                        string.Format("第{0}行：汇报数量和工时不能小于0，也不能同时为0！", i + 1), "汇报数量和工时检查"));
                }
            }
        }
    }

    /// <summary>An operation report's rows (OptRptEntry) and their quantities (0 when a row has none).</summary>
    internal static class OptRptRows
    {
        public static DynamicObjectCollection Of(DynamicObject bill)
        {
            return bill.DynamicObjectType.Properties.Contains("OptRptEntry") ? (DynamicObjectCollection)bill["OptRptEntry"] : new DynamicObjectCollection(null);
        }

        public static decimal Decimal(DynamicObject row, string property)
        {
            return row.DynamicObjectType.Properties.Contains(property) ? Convert.ToDecimal(row[property] ?? 0m) : 0m;
        }
    }
}
