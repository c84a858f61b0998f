/*
 * Wires the save operation of a store ordering account setting. OnPreparePropertys loads the
 * account type, apply org and apply department. OnAddValidators attaches StoreOrderSetting_Save to
 * the header entity with AlwaysValidate set.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using IxbeNo.DE.Core;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Validation;
using System.ComponentModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using System.Dynamic;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.BusinessEntity;
using IxbeNo.BD.ServiceHelper;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.StoreOrderSetting
{
    /// <summary>
    /// 门店订货账户设置服务器端插件——保存
    /// </summary>
    [Description("门店订货账户设置服务器端插件——保存")]
    public class Save : AbstractOperationServicePlugIn
    {

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // The keys are added before the base implementation runs, so it already sees them in
            // e.FieldKeys.
            e.FieldKeys.Add("FAccountType");
            e.FieldKeys.Add("FApplyOrgId");
            e.FieldKeys.Add("FApplyDepId");

            base.OnPreparePropertys(e);
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            StoreOrderSetting_Save validator = new StoreOrderSetting_Save();
            validator.AlwaysValidate = true;
            // FBillHead puts the validator at header level, so it works per bill rather than per
            // entry row.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

    }


}
