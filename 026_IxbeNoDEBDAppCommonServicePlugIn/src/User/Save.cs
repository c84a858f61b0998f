/*
 * Rejects saving a member user who is linked to more than one organization. The save plugin
 * registers UserSaveValidator on the bill header. The validator reads each user's FMemberUser flag
 * and, when it is true, the number of rows in the Userorg collection.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;

namespace IxbeNo.DE.BD.App.Common.ServicePlugIn.User
{
    [Description("用户保存校验插件")]
    public class Save : AbstractOperationServicePlugIn
    {
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            UserSaveValidator userValidator = new UserSaveValidator();
            userValidator.AlwaysValidate = true;
            userValidator.EntityKey = "FBillHead";
            e.Validators.Add(userValidator);
        }
    }
    public class UserSaveValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // Every user in the batch is examined.
            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
            if (System.Convert.ToBoolean(dataEntity["FMemberUser"]) == true)//会员用户只能对一个组织授权
            {
                DynamicObjectCollection userOrg = dataEntity["Userorg"] as DynamicObjectCollection;
                // Zero or one organization row passes, and two or more add an error to that user.
                // Users whose FMemberUser flag is false are not checked at all.
                if (userOrg.Count > 1)
                {
                    // The error is keyed to the user's Id and DataEntityIndex, with row index 0.
                    ValidationErrorInfo error = new ValidationErrorInfo("", dataEntity["Id"].ToString(), dataEntity.DataEntityIndex, 0, "UserSave", "当前用户为会员用户，组织角色中只能维护一个组织！", "", ErrorLevel.Error);
                    validateContext.AddError(dataEntity.DataEntity, error);
                }
            }
            }

        }
    }
}
