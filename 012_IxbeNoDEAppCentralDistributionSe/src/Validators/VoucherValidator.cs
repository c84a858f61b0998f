/*
 * Checks, for each data entity, whether the common service reports a voucher built for FormId and
 * the entity's Id. When it does, the check adds an Error saying the bill already has a voucher and
 * cannot be un-audited.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.SCM.Contracts;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    [Description("单据是否生成凭证校验器")]
    public class VoucherValidator : AbstractValidator
    {
        #region Properties

        /// <summary>
        /// 单据标识
        /// </summary>
        public string FormId { get; set; }

        #endregion

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // A blank FormId skips every entity, so the validator reports nothing.
            if (string.IsNullOrWhiteSpace(FormId)) return;
            var billNoField = validateContext.BusinessInfo.GetBillNoField();
            DynamicObject dataObject = null;
            ValidationErrorInfo validError = null;
            for (int i = 0; i < dataEntities.Length; i++)
            {
                dataObject = dataEntities[i].DataEntity;
                long detailId = Convert.ToInt64(dataObject["Id"]);
               
                // One service call is made per entity, using the head Id.
                if (ServiceHelper.GetService<ICommonService>().IsBuildVoucher(ctx, FormId, detailId))
                {
                    // The bill number fills both the first and the title arguments of the error.
                    validError = new ValidationErrorInfo(
                        ((dataObject[billNoField.PropertyName]).ToString()),
                        detailId.ToString(),
                        dataEntities[i].DataEntityIndex,
                        dataEntities[i].RowIndex,
                        "BuildVoucher001",
                        ResManager.LoadKDString("单据已生成凭证,不允许反审核!", "016009000000923", SubSystemType.SCM),
                    ((dataObject[billNoField.PropertyName]).ToString()), ErrorLevel.Error);
                    validateContext.AddError(dataObject, validError);
                }
            }
        }
    }
}
