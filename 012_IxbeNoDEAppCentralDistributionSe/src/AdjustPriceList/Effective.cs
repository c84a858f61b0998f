/*
 * Makes a price adjustment effective through its own operation rather than through approval.
 * Before the operation's transaction work, each selected document goes to
 * EffectivePublic.SetEffective, which rewrites the linked distribution price list, and a false
 * result cancels the operation. Its field list is the approval plug-in's without the sales
 * organization, price object and effective status keys.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AdjustPriceList
{
    /// <summary>
    /// 调价方案生效服务端插件类
    /// </summary>
    [Description("配送调价方案生效时反写配送价目表")]
    public class Effective : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 生效之前加载所需字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FPriceListIdHead");//价目表
            e.FieldKeys.Add("FAdjustNo");
            e.FieldKeys.Add("FMaterialId");
            e.FieldKeys.Add("FMaterialTypeIdA");
            e.FieldKeys.Add("FToQty");
            e.FieldKeys.Add("FAfterPrice");
            e.FieldKeys.Add("FAfterDownPrice");
            e.FieldKeys.Add("FBeforeEffDate");
            e.FieldKeys.Add("FAfterEffDate");
            e.FieldKeys.Add("FBeforeUnEffDate");
            e.FieldKeys.Add("FAfterUnEffDate");
            e.FieldKeys.Add("FAuxPropId");
            e.FieldKeys.Add("FUnEffective");
            e.FieldKeys.Add("FMatUnitId");
            e.FieldKeys.Add("FAfterTaxPrice");
            e.FieldKeys.Add("FTaxRate");
            e.FieldKeys.Add("FLot");
            base.OnPreparePropertys(e);
        }

        /// <summary>
        /// 对调价表进行生效并回写调价价目表
        /// </summary>
        /// <param name="e">开始事务参数</param>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            // A null or empty batch returns without touching any price list.
            if (e.DataEntitys == null || e.DataEntitys.Count() <= 0)
            {
                return;
            }
            bool result = false;
            // The loop keeps going after a failed document, so later documents are still written
            // to their price lists before the cancellation takes hold.
            foreach (DynamicObject dataEntity in e.DataEntitys)
            {
                EffectivePublic oEffecitve = new EffectivePublic();
                result = oEffecitve.SetEffective(dataEntity, this.Context);
                // Setting both flags stops the whole operation, including the documents that did
                // succeed.
                if (!result)
                {
                    e.CancelFormService = true;
                    e.CancelOperation = true;
                }
            }
        }
    }
}
