// Stand-in for the platform maker's standard modules: the supply chain's check that a row's source bill
// (its SrcBillType form and SrcBillNo number) is not cancelled: the source form's header row of that
// number (its description's table, FBILLNO) with FCANCELSTATUS 'B' makes the row an error. A source form
// the host has no description of is not checked.
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Host;
using IxbeNo.SCM.App.Validator;

namespace IxbeNo.SCM.App.Stock.ServicePlugIn.SP.Validators
{
    public class SourceBillStatusValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                var rows = ValidatorRows.Of(bill.DataEntity, validateContext.BusinessInfo, EntityKey);
                for (int i = 0; i < rows.Count; i++)
                {
                    var source = FormMetadataStore.Find(Convert.ToString(ValidatorRows.Value(rows[i], null, "SrcBillType")));
                    object number = ValidatorRows.Value(rows[i], null, "SrcBillNo");
                    if (source == null || ValidatorRows.IsEmpty(number)) continue;
                    string sql = string.Format("SELECT COUNT(1) FROM {0} WHERE FBILLNO = @no AND FCANCELSTATUS = 'B'", source.BusinessInfo.Entrys[0].TableName);
                    if (DBUtils.ExecuteScalar(ctx, sql, 0, new SqlParam("@no", KDDbType.String, Convert.ToString(number))) == 0) continue;
                    validateContext.AddError(bill.DataEntity, new ValidationErrorInfo("SrcBillNo", Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, i, "SourceBillStatus",
                        string.Format("第{0}行：源单{1}已作废！", i + 1, number), "源单状态检查"));
                }
            }
        }
    }
}
