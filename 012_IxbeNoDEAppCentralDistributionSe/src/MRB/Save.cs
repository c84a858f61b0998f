/*
 * Save operation for store return orders. It preloads stock org, NonStock, material and aux
 * property fields. Inside the transaction it sets each order's NonStock flag from the
 * FReturnNonStock parameter of that order's stock organisation. It also adds a validator that
 * checks aux property values against the material on each FEntity row.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.App.Validator;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.MRB
{
    /// <summary>
    /// 门店退货单保存操作服务插件
    /// </summary>
    [Description("门店退货单保存操作服务插件——Save")]
    public class Save : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 当属性预填充时
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FStockOrgId");
            e.FieldKeys.Add("FNonStock");
            e.FieldKeys.Add("FMaterialID");
            e.FieldKeys.Add("FAuxPropId");
        }
        /// <summary>
        /// 当操作事务处理中
        /// </summary>
        /// <param name="e"></param>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            long FStockOrgId;
            bool FReturnNonStock;
            foreach (DynamicObject dataEntity in e.DataEntitys)
            {
                // The parameter is read once per entity, so orders from different stock
                // organisations in one save can get different NonStock values. False is passed as
                // the default value.
                FStockOrgId = Convert.ToInt64(dataEntity["StockOrgId_Id"]);
                FReturnNonStock = CommonServiceHelper.GetSystemParamValue<bool>(this.Context, FStockOrgId, "JALMEREN_SCMS_OrderSystemParameter", "FReturnNonStock", false);
                // The value is written on every save, so any NonStock value already on the order
                // is replaced by the parameter.
                dataEntity["NonStock"] = FReturnNonStock;
            }
        }
        /// <summary>
        /// 添加校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            MaterialAuxPtyItemsValueValidator materialAuxPtyItemsValueValidator = new MaterialAuxPtyItemsValueValidator();
            materialAuxPtyItemsValueValidator.AlwaysValidate = true;
            // MaterialName and AuxPtyName are the entity property names MaterialID and AuxPropId.
            // They correspond to the FMaterialID and FAuxPropId keys preloaded above.
            materialAuxPtyItemsValueValidator.EntityKey = "FEntity";
            materialAuxPtyItemsValueValidator.MaterialName = "MaterialID";
            materialAuxPtyItemsValueValidator.AuxPtyName = "AuxPropId";
            e.Validators.Add(materialAuxPtyItemsValueValidator);
        }
    }
}
