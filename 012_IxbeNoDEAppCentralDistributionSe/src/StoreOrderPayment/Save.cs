/*
 * Stops a store ordering payment setting from being saved or unforbidden while another in-force
 * setting shares one of its apply orgs. Save and UnForbid each load FApplyOrgID and attach their
 * own header-level validator, and the two validators run the same query. For every row of
 * FApplyScopeEntity, they look for a different setting with FForbidStatus 'A' whose scope holds
 * the same apply org. Each clash becomes a fatal error naming the org and the other setting's
 * number.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.StoreOrderPayment
{
    /// <summary>
    /// 门店移动订货支付方式服务器端插件——保存
    /// </summary>
    [Description("门店移动订货支付方式服务器端插件——保存")]
    public class Save : AbstractOperationServicePlugIn
    {

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // FApplyOrgID is loaded so each scope row carries its apply org, whose id, Number and
            // Name the validator reads.
            e.FieldKeys.Add("FApplyOrgID");

            base.OnPreparePropertys(e);
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            StoreOrderPayment_Save validator = new StoreOrderPayment_Save();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

    }


    public class StoreOrderPayment_Save : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var dataEntity in dataEntities)
            {
                // The scope rows are copied into a list, and the query below runs once per row.
                List<DynamicObject> ApplyScopeEntitys = (dataEntity["FApplyScopeEntity"] as DynamicObjectCollection).ToList();
                if (ApplyScopeEntitys != null && ApplyScopeEntitys.Count > 0)
                {
                    foreach (var ApplyScope in ApplyScopeEntitys)
                    {
                        // top 1 means only one other setting is named per row, even if several
                        // share the org. b.FID != @Id keeps the bill from clashing with its own
                        // stored scope rows.
                        string sql = @" select top 1 b.FNumber from T_SCMS_OrderPaymentScope a inner join T_SCMS_OrderPayment b on a.FID=b.FID  
                        where a.FApplyOrgID=@ApplyOrgID and b.FID != @Id and b.FForbidStatus='A' ";
                        DynamicObjectCollection dynamics = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                            new SqlParam("@ApplyOrgID", KDDbType.Int64, Convert.ToInt64(ApplyScope["FApplyOrgID_Id"])),
                            new SqlParam("@Id", KDDbType.Int64, Convert.ToInt64(dataEntity.DataEntity["Id"])));
                        if (dynamics != null && dynamics.Count > 0)
                        {
                            // Example: if another setting S01 already covers org 100 (name A), the
                            // row's error reads 100A已存在生效的S01设置…, and a second clashing row adds a
                            // second error.
                            string number = dynamics[0]["FNumber"].ToString();
                            validateContext.AddError(dataEntity.DataEntity, new ValidationErrorInfo("", dataEntity.DataEntity["Id"].ToString(),
                                dataEntity.DataEntityIndex, 0, dataEntity.DataEntity["Id"].ToString(),
                                $"{((DynamicObject)ApplyScope["FApplyOrgID"])["Number"]}{((DynamicObject)ApplyScope["FApplyOrgID"])["Name"]}已存在生效的{number}设置！请删除后再保存！", "保存", ErrorLevel.FatalError));
                        }

                    }

                }
            }

        }

    }

    /// <summary>
    /// 门店移动订货支付方式服务器端插件——反禁用
    /// </summary>
    [Description("门店移动订货支付方式服务器端插件——反禁用")]
    public class UnForbid : AbstractOperationServicePlugIn
    {

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FApplyOrgID");

            base.OnPreparePropertys(e);
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            // Same check as on save, so a forbidden setting cannot come back into force while
            // another in-force setting already covers one of its orgs.
            StoreOrderPayment_UnForbid validator = new StoreOrderPayment_UnForbid();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

    }

    public class StoreOrderPayment_UnForbid : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var dataEntity in dataEntities)
            {
                List<DynamicObject> ApplyScopeEntitys = (dataEntity["FApplyScopeEntity"] as DynamicObjectCollection).ToList();
                if (ApplyScopeEntitys != null && ApplyScopeEntitys.Count > 0)
                {
                    foreach (var ApplyScope in ApplyScopeEntitys)
                    {
                        // Identical to the save validator's query, so a change to the rule has to
                        // be made in both places.
                        string sql = @" select top 1 b.FNumber from T_SCMS_OrderPaymentScope a inner join T_SCMS_OrderPayment b on a.FID=b.FID  
                        where a.FApplyOrgID=@ApplyOrgID and b.FID != @Id and b.FForbidStatus='A' ";
                        DynamicObjectCollection dynamics = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                            new SqlParam("@ApplyOrgID", KDDbType.Int64, Convert.ToInt64(ApplyScope["FApplyOrgID_Id"])),
                            new SqlParam("@Id", KDDbType.Int64, Convert.ToInt64(dataEntity.DataEntity["Id"])));
                        if (dynamics != null && dynamics.Count > 0)
                        {
                            string number = dynamics[0]["FNumber"].ToString();
                            // Reported under the 反禁用 operation at FatalError level, which blocks
                            // the unforbid for this bill.
                            validateContext.AddError(dataEntity.DataEntity, new ValidationErrorInfo("", dataEntity.DataEntity["Id"].ToString(),
                                dataEntity.DataEntityIndex, 0, dataEntity.DataEntity["Id"].ToString(),
                                $"{((DynamicObject)ApplyScope["FApplyOrgID"])["Number"]}{((DynamicObject)ApplyScope["FApplyOrgID"])["Name"]}已存在生效的{number}设置！请删除后再反禁用！", "反禁用", ErrorLevel.FatalError));
                        }

                    }

                }
            }

        }

    }

}
