/*
 * Keeps store ordering accounts unique on save. The Save plugin loads the create org and opening
 * department, then attaches a header-level validator. For each bill, the validator looks for other
 * account rows with the same create org and opening department. If any exist, it raises a fatal
 * error that blocks the save of that bill.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.StoreOrderAccount
{
    /// <summary>
    /// 门店订货账户服务器端插件——保存
    /// </summary>
    [Description("门店订货账户服务器端插件——保存")]
    public class Save : AbstractOperationServicePlugIn
    {

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Both keys are loaded so that the validator can read the create org and opening
            // department ids from each bill.
            e.FieldKeys.Add("FCreateOrgId");
            e.FieldKeys.Add("FOpeningDepartment");

            base.OnPreparePropertys(e);
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            StoreOrderAccount_Save validator = new StoreOrderAccount_Save();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

    }


    public class StoreOrderAccount_Save : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (var dataEntity in dataEntities)
            {
                // FID!=@Id keeps the bill from matching its own stored row when an existing
                // account is saved again.
                string sql = @" select FID from T_SCMS_StoreOrderAccount  where FCreateOrgId=@CreateOrgId and FOpeningDepartment=@OpeningDepartment and FID!=@Id";
                DynamicObjectCollection dynamics = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text,
                    new SqlParam("@CreateOrgId", KDDbType.Int64, Convert.ToInt64(dataEntity["CreateOrgId_Id"])),
                    new SqlParam("@OpeningDepartment", KDDbType.Int64, Convert.ToInt64(dataEntity["FOpeningDepartment_Id"])),
                    new SqlParam("@Id", KDDbType.Int64, Convert.ToInt64(dataEntity.DataEntity["Id"])));
                if (dynamics != null && dynamics.Count > 0)
                {
                    // The query always matches on both org and department. IsDepInit only chooses
                    // which uniqueness wording the error shows.
                    var isDepInit = IxbeNo.DE.CentralDistribution.ServiceHelper.DepInitServiceHelper.IsDepInit(Context);
                    // The message starts with the bill number when Number is not null, e.g.
                    // 编码为“X”的, followed by the uniqueness text.
                    validateContext.AddError(dataEntity.DataEntity, new ValidationErrorInfo("", dataEntity.DataEntity["Id"].ToString(),
                        dataEntity.DataEntityIndex, 0, dataEntity.DataEntity["Id"].ToString(),
                        $"{(dataEntity["Number"] == null ? "" : ($"编码为“{dataEntity["Number"]}”的"))}{(isDepInit ? "开户组织+开户部门（门店）唯一！"
                        : "开户组织唯一！")}", "保存", ErrorLevel.FatalError));
                }
            }


        }


    }

}
