/*
 * Blocks audit of a stock count scheme when its stock org already has a count input with FSOURCE=1
 * in the same calendar month. OnAddValidators registers CountSchemeValidator on the bill header.
 * The reference date is the user's current time when the backup type is Inventory, and the
 * scheme's backup date otherwise. ExistsCountSchemeInCurrentMonth turns that date into a month
 * range and looks for any matching T_STK_STKCOUNTINPUT row. A match adds one error to the scheme.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountScheme
{
    [Description("盘点方案审核-客户乙专用")]
    public class AuditForSELDEFEN : AbstractOperationServicePlugIn
    {
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            CountSchemeValidator validator = new CountSchemeValidator();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }
    }

    internal class CountSchemeValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            if (dataEntities == null || dataEntities.Length == 0)
            {
                return;
            }

            foreach (var dataEntity in dataEntities)
            {
                int orgId = Convert.ToInt32(dataEntity["StockOrgId_Id"]);
                // This initial value is always replaced by one of the two branches below.
                DateTime datetNow = DateTime.Now;

                if ((dataEntity["BackUpType"]).ToString() == "Inventory")
                {
                    // Uses the validator's Context rather than the ctx parameter to read the
                    // user's time.
                    datetNow = TimeServiceHelper.GetUserDateTime(base.Context);
                }
                else
                {
                    datetNow = Convert.ToDateTime(dataEntity["BackUpDATE"]);
                }

                if (ExistsCountSchemeInCurrentMonth(orgId, datetNow))
                {
                    string message = ResManager.LoadKDString("此库存组织本月已存在物料盘点作业，不允许审核此盘点方案！", "003183000009587", Kingdee.BOS.Resource.SubSystemType.SCM);
                    // The error carries the bill number, id, entity index and row index, and the
                    // loaded message text.
                    ValidationErrorInfo error = new ValidationErrorInfo(
                        dataEntity["BillNo"].ToString(),
                        dataEntity["Id"].ToString(),
                        dataEntity.DataEntityIndex,
                        dataEntity.RowIndex,
                        dataEntity["Id"].ToString(),
                        message,
                        "",
                        Kingdee.BOS.Core.Validation.ErrorLevel.Error);
                    validateContext.AddError(dataEntity.DataEntity, error);
                }
            }
        }

        private bool ExistsCountSchemeInCurrentMonth(int orgId, DateTime backupDate)
        {
            // This moves back to day 1 and keeps the time of day. For example, the 17th at 15:00
            // becomes the 1st at 15:00, .Date drops the time, and the range ends at the 1st of the
            // next month.
            var startDate = backupDate.AddDays(1 - backupDate.Day);
            var firstDate = startDate.Date;
            var nextMonthDate = firstDate.AddMonths(1);
            // The start is inclusive and the end exclusive, so the whole month is covered once,
            // with no overlap into the next.
            var sqlCount = $@"SELECT FID FROM T_STK_STKCOUNTINPUT WHERE FSOURCE=1 AND  FSTOCKORGID=@STOCKORGID AND FBACKUPDATE>=@STARTDATE AND FBACKUPDATE<@ENDDATA";
            var sqlParams = new Kingdee.BOS.SqlParam[] {
                  new Kingdee.BOS.SqlParam("@STOCKORGID", Kingdee.BOS.KDDbType.Int32, orgId),
                  new Kingdee.BOS.SqlParam("@STARTDATE", Kingdee.BOS.KDDbType.DateTime, firstDate),
                  new Kingdee.BOS.SqlParam("@ENDDATA", Kingdee.BOS.KDDbType.DateTime,nextMonthDate)
             };
            // Returns the FID of the first row found, or the fallback 0 when none is found. Any
            // positive id therefore means a count input already exists.
            var ret = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar(base.Context, sqlCount, (long)0, sqlParams);

            return ret > 0;
        }
    }
}
