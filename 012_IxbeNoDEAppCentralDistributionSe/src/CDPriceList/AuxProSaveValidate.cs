/*
 * When the store head-office price list is saved, registers a PriceListAuxPtyItemsValueValidator
 * over the FEntity rows. It tells the validator which properties hold the material and the
 * auxiliary property, and loads both fields so the validator can read them.
 */
using Kingdee.BOS;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Log;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill.PlugIn;
using IxbeNo.SCM.App.Pur.ServicePlugIn.Validators;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDPriceList
{
    /// <summary>
    /// 【门店总部价目表保存时基于物料、辅助属性帮助校验】
    /// </summary>
    public class AuxProSaveValidate : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The MaterialId and AuxPropId properties named to the validator below are filled from
            // these field keys. Without the keys, the packets would lack those values.
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FAuxPropId");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            PriceListAuxPtyItemsValueValidator elementValidator = new PriceListAuxPtyItemsValueValidator();
            elementValidator.AlwaysValidate = true;
            elementValidator.EntityKey = "FEntity";
            elementValidator.MaterialPropertyName = "MaterialId";
            elementValidator.AuxPtyPropertyName = "AuxPropId";
            // The validator also gets this operation's option object.
            elementValidator.CurrentOption = this.Option;
            e.Validators.Add(elementValidator);
        }
    }
}
