/*
 * Blocks a store goods-request bill operation when the current server time of day falls outside a
 * submit window set per applying organisation. OnPreparePropertys loads the applying org field,
 * and OnAddValidators registers ApplyTimeValidator on the header. For each bill, the validator
 * reads FValidBeginTime and FValidEndTime from the order system parameters of that bill's org.
 * Only the time-of-day parts are compared, so the window repeats every day.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 控制要货申请单申请时间
    /// </summary>
    [Description("门店要货申请单申请时间控制操作服务插件")]
    public class ApplyTimeValid : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 配置校验
        /// </summary>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            var applyTimeValidator = new ApplyTimeValidator();
            applyTimeValidator.AlwaysValidate = true;
            // Binding to the header entity makes Validate receive one data entity per bill.
            applyTimeValidator.EntityKey = "FBillHead";
            e.Validators.Add(applyTimeValidator);
        }
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The validator reads ApplicationOrgId_Id for every bill, so this field has to be
            // loaded.
            e.FieldKeys.Add("FApplicationOrgId");
        }
    }
    public class ApplyTimeValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            DateTime dtimeNow = TimeServiceHelper.GetSystemDateTime(base.Context);
            // The round trip through the long time string keeps the time of day and sets the date
            // to today, matching how the configured limits are normalised below.
            dtimeNow = Convert.ToDateTime(dtimeNow.ToLongTimeString());
            foreach (var dataEntity in dataEntities)
            {
                long orgID = (long)dataEntity.DataEntity["ApplicationOrgId_Id"];
                string validBeginTime = CommonServiceHelper.GetSystemParamValue<string>(base.Context, orgID, "JALMEREN_SCMS_OrderSystemParameter", "FValidBeginTime", "");
                string validEndTime = CommonServiceHelper.GetSystemParamValue<string>(base.Context, orgID, "JALMEREN_SCMS_OrderSystemParameter", "FValidEndTime", "");

                // The check runs only when at least one limit is configured; with both empty, the
                // bill passes. A missing limit is replaced by a default whose time part is
                // 00:00:01 or 23:59:59.
                if (!(ObjectUtils.IsNullOrEmpty(validBeginTime) && ObjectUtils.IsNullOrEmpty(validEndTime)))
                {
                    if (ObjectUtils.IsNullOrEmpty(validBeginTime))
                    { validBeginTime = "2000-10-01 00:00:01"; }
                    if (ObjectUtils.IsNullOrEmpty(validEndTime))
                    { validEndTime = "2020-10-01 23:59:59"; }
                    ///订货时间配置
                    DateTime dBeginTime = Convert.ToDateTime(validBeginTime);
                    DateTime dEndTime = Convert.ToDateTime(validEndTime);

                    string dBeginTimeShow = dBeginTime.ToLongTimeString();
                    string dEndTimeShow = dEndTime.ToLongTimeString();

                    ///只取时间， 年月日去除掉
                    dBeginTime = Convert.ToDateTime(dBeginTimeShow);
                    dEndTime = Convert.ToDateTime(dEndTimeShow);

                    // Example: with a window of 08:00:00–17:30:00, a time of 18:00 is after the
                    // end, so an error is added. At exactly 08:00:00 neither comparison is
                    // positive, so the bill passes.
                    if (DateTime.Compare(dBeginTime, dtimeNow) > 0 || DateTime.Compare(dtimeNow, dEndTime) > 0)
                    {
                        validateContext.AddError(dataEntity.DataEntity, new ValidationErrorInfo("", dataEntity.DataEntity["Id"].ToString(), dataEntity.DataEntityIndex, 0, "001", string.Format("超过门店提交订单时间范围{0}-{1}，不可提交！", dBeginTimeShow, dEndTimeShow), "保存时检验", ErrorLevel.Error));
                    }
                }
            }
        }
    }
}
