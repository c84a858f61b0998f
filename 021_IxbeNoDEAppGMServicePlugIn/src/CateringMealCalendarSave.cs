/*
 * Adds a duplicate check to an operation on a calendar document. It asks for the year-month field
 * to be loaded and registers CateringMealCalendarSaveValidators on the header entity. As a result,
 * each document processed is compared against existing active calendars for the same organization
 * and month.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.SqlBuilder;
using System.ComponentModel;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.Core.SCM;
using IxbeNo.DE.App.GM.ServicePlugIn.Validators;

namespace IxbeNo.DE.App.GM.ServicePlugIn
{
    [Description("报餐日历保存/反禁用时校验插件")]
    public class CateringMealCalendarSave: AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The validator reads this value and formats it as yyyy-MM, so the field has to be
            // loaded for it.
            e.FieldKeys.Add("FYearMonth");
        }      

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            var validator = new CateringMealCalendarSaveValidators();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }
    }
}
