// Stand-in for the platform maker's standard modules: the check of a stock bill's date: it must lie
// after its stock organisation's last stock closing (T_STK_CLOSEPROFILE, category STK); a bill without
// a date is dated by its creation.
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using IxbeNo.SCM.App.Validator;

namespace IxbeNo.BD.App.Core.Validator.SCM
{
    public class StockBillDateRangeValidator : AbstractValidator
    {
        /// <summary>The bill's organisation, date and creation date (property names).</summary>
        public string FOrganizationId { get; set; }
        public string FDate { get; set; }
        public string FCreateDate { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                object org = ValidatorRows.Value(bill.DataEntity, null, FOrganizationId), date = ValidatorRows.Value(bill.DataEntity, null, FDate) ?? ValidatorRows.Value(bill.DataEntity, null, FCreateDate);
                if (ValidatorRows.IsEmpty(org) || date == null) continue;
                DateTime closed;
                if (!IxbeNo.SCM.App.Core.CommonService.GetStkCloseDate(ctx, new List<long> { Convert.ToInt64(org) }).TryGetValue(Convert.ToInt64(org), out closed) || Convert.ToDateTime(date).Date > closed.Date) continue;
                validateContext.AddError(bill.DataEntity, new ValidationErrorInfo(FDate, Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, 0, "StockBillDateRange",
                    string.Format("单据日期{0:yyyy-MM-dd}不能早于或等于库存组织的关账日期{1:yyyy-MM-dd}！", Convert.ToDateTime(date), closed), "单据日期检查"));
            }
        }
    }
}
