/*
 * Guards an operation on gift food schemes. It requests the number, FCbYunDT flag and date fields,
 * then attaches a FoodSchemeValidator to the header entity so that those fields are loaded when
 * validation runs.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GiftFoodScheme
{
    /// <summary>
    /// 整单送食品服务插件
    /// </summary>
    [Description("整单送食品服务插件"), HotUpdate]
    public class Checkout: AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 预置当前操作需要反填的关键字段集合
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            //方案编码
            e.FieldKeys.Add("FNumber");
            /// <summary>
            ///是否云端手制
            /// </summary>
            e.FieldKeys.Add("FCbYunDT");
            /// <summary>
            ///开始日期
            /// </summary>
            e.FieldKeys.Add("FStartDate");
            /// <summary>
            ///结束日期
            /// </summary>
            e.FieldKeys.Add("FEndDate");
        }
        /// <summary>
        /// 操作选项对象
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            // The base class registers its validators before the scheme validator is added.
            base.OnAddValidators(e);
            FoodSchemeValidator validator = new FoodSchemeValidator();
            // With FBillHead as the entity key, each scheme header is validated as one entity.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);            
        }
    }
}
