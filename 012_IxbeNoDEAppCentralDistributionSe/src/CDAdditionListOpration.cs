/*
 * The platform asks this plug-in which fields to load and then which validators to run. As a
 * result, creating org, effective and expiry dates, store, store default and document status are
 * all on the data entities before CDAdditionListValidator receives them.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 配送加成表操作插件
    /// </summary>
     [Description("配送加成表审核、取消失效校验唯一性")]
     public class CDAdditionListOpration : AbstractOperationServicePlugIn
     {

         /// <summary>
         /// OnPreparePropertys事件主要是为了添加预处理字段，也可以使用该事件来更改字段属性
         /// </summary>
         /// <param name="e"></param>
         public override void OnPreparePropertys(PreparePropertysEventArgs e)
         {
             // Only keys listed here are added for the operation, so taking one out stops that
             // field being preloaded for the validator.
             e.FieldKeys.Add("FCreateOrgId");
             e.FieldKeys.Add("FEFFECTIVEDATE");
             e.FieldKeys.Add("FEXPIRYDATE");
             e.FieldKeys.Add("FSTOREID");
             e.FieldKeys.Add("FSTOREDEFAULT");
             e.FieldKeys.Add("FDocumentStatus");
         }

         /// <summary>
         /// OnAddValidators事件主要是为了添加校验器
         /// 配送加成表——校验
         /// </summary>
         /// <param name="e"></param>
         public override void OnAddValidators(AddValidatorsEventArgs e)
         {
             // The validator runs over the entities with the six fields added above.
             e.Validators.Add(new CDAdditionListValidator());
         }

     }


}
