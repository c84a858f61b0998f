/*
 * Hooks PUR_MR_AbstractValidator into the submit operation of the purchase material return bill.
 * The validator is attached to the FBillHead entity with AlwaysValidate set. The field keys
 * FStockOrgId, FISGENFORIOS, FRMREALQTY, FAmount and FGiveAway are requested for the loaded
 * entities.
 */
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.SCM.Contracts;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.Contracts;
namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.SubmitValidators
{
    [Description("采购退料单")]
    public class PUR_MRBSubmit : AbstractOperationServicePlugIn
    {
        #region 插件扫描到该插件之后，会自动调用
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            PUR_MR_AbstractValidator PUR_MR_AbstractValidator = new PUR_MR_AbstractValidator();
            PUR_MR_AbstractValidator.AlwaysValidate = true;
            PUR_MR_AbstractValidator.EntityKey = "FBillHead";
            e.Validators.Add(PUR_MR_AbstractValidator);
        }

        /// <summary>
        /// 获取需要查询的字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Each key listed here is loaded onto the submitted bills in addition to what the
            // operation loads by default.
            e.FieldKeys.Add("FStockOrgId");
            e.FieldKeys.Add("FISGENFORIOS");
            e.FieldKeys.Add("FRMREALQTY");
            e.FieldKeys.Add("FAmount");
            e.FieldKeys.Add("FGiveAway");
        }

        #endregion
    }
}
