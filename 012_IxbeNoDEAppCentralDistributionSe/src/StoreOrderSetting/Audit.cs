/*
 * Wires a check into the audit of the store order account setting. OnAddValidators attaches a
 * StoreOrderSetting_AbstractValidator to the bill header, and EndOperationTransaction walks the
 * audited bills after the transaction has finished. OnPreparePropertys only defers to the base
 * class and adds no field keys, so the validator works with the fields the operation loads anyway.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.StoreOrderSetting
{
    /// <summary>
    /// 门店订货账户设置服务器端插件——审核
    /// </summary>
    [Description("门店订货账户设置服务器端插件——审核")]
    public class Audit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 操作之前，预置要参与操作的字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
        }

        /// <summary>
        /// 添加校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);

            // AlwaysValidate is set to true and EntityKey to FBillHead, which keys the validator
            // to the header entity so it receives one extended entity per bill.
            StoreOrderSetting_AbstractValidator tzdvalidator = new StoreOrderSetting_AbstractValidator
            {
                AlwaysValidate = true,
                EntityKey = "FBillHead",
            };
            e.Validators.Add(tzdvalidator);
        }

        /// <summary>
        /// 操作事务完成之后
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            //主循环处理多张单据
            DynamicObject[] ordDataCollection = e.DataEntitys;
            foreach (DynamicObject dataItem in ordDataCollection)
            {
            }
        }
    }
}
