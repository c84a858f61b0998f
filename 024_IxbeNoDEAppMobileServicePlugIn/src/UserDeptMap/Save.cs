/*
 * Adds a check to the user-department mapping save: each mapping entry whose department has no
 * bound warehouse (FBase_Id) produces an error.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.UserDeptMap
{
    [Description("用户与部门映射表保存插件")]
    public class Save: AbstractOperationServicePlugIn
    {
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            // Registering the validator makes every save run UserDeptMapValidator against
            // FEntityUserDeptMap entries.
            e.Validators.Add(new UserDeptMapValidator());
        }
    }

    class UserDeptMapValidator : AbstractValidator
    {
        public override string EntityKey
        {
            get
            {
                return "FEntityUserDeptMap";
            }
        }

        /// <summary>
        /// In the message, {0} is the 1-based row, {1} the department name and {2} the bill number.
        /// With one entity or fewer, the bill-number prefix is dropped, and the unused argument is
        /// ignored by string.Format.
        /// </summary>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            string errMsg = "{2}  第{0}分录，部门仓库为空，请给{1}绑定仓库！";
            if (dataEntities.Length <= 1)
            {
                errMsg = "第{0}分录，部门仓库为空，请给{1}绑定仓库！";
            }
            for (int i = 0; i < dataEntities.Length; i++)
            {
                ExtendedDataEntity entity = base.DataEntities[i];
                DynamicObject curData = entity.DataEntity;
                string billNo = entity.BillNo;
                // Entries with no department are skipped.
                var dept = (DynamicObject)curData["DeptId"];
                if (dept != null)
                {
                    string deptName = dept["Name"].ToString();
                    var baseStore = Convert.ToInt64(dept["FBase_Id"]);
                    // A missing FBase_Id converts to 0 and is reported too; for example, i = 2
                    // reports row 3.
                    if (baseStore == 0L)
                    {
                        validateContext.AddError(curData, new ValidationErrorInfo("FUserId", Convert.ToString(curData["Id"]), entity.DataEntityIndex, i, "E1",
                                       string.Format(errMsg, i + 1, deptName, billNo), "部门未绑定仓库", ErrorLevel.Error));
                    }
                }
            }
        }
    }
}
