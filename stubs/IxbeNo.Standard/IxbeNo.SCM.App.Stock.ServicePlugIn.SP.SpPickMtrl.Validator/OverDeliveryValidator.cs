// Stand-in for the platform maker's standard modules: the supply chain's check of a pick against its
// source: a row of the bill whose actual quantity (ActualQty) is more than the quantity applied for
// (AppQty, when one was) is an error.
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.SCM.App.Stock.ServicePlugIn.SP.SpPickMtrl.Validator
{
    public class OverDeliveryValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                foreach (var entry in bill.DataEntity.DynamicObjectType.Properties.OfType<DynamicCollectionProperty>())
                {
                    var rows = (DynamicObjectCollection)bill.DataEntity[entry.Name];
                    for (int i = 0; i < rows.Count; i++)
                    {
                        if (!rows[i].DynamicObjectType.Properties.Contains("AppQty") || !rows[i].DynamicObjectType.Properties.Contains("ActualQty")) continue;
                        decimal app = Convert.ToDecimal(rows[i]["AppQty"] ?? 0m), actual = Convert.ToDecimal(rows[i]["ActualQty"] ?? 0m);
                        if (app <= 0 || actual <= app) continue;
                        validateContext.AddError(bill.DataEntity, new ValidationErrorInfo("ActualQty", Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, i, "OverDelivery",
                            string.Format("第{0}行：实发数量{1:0.##}超过申请数量{2:0.##}！", i + 1, actual, app), "超发检查"));
                    }
                }
            }
        }
    }
}
