/*
 * Hooks the SAL_OUTSTOCK bill's save operation. It requests the quantity and price fields, adds a
 * header-level pay status validator, and rewrites entry RealQty inside the transaction. At the end
 * it resets the converted flag on apply-goods summary rows the saved bills were pushed from.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.Business.PlugIn;
using IxbeNo.SCM.ServiceHelper;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDOutStock
{
    /// <summary>
    /// 配送出库单保存操作服务插件
    /// </summary>
    [Description("配送出库单保存操作服务插件——Save")]
    public class Save : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 重写属性字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Fields not requested here may be missing from the entities the plugin receives.
            e.FieldKeys.Add("FRealQty");
            e.FieldKeys.Add("FPrice");
        }

        /// <summary>
        /// 重写验证器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            var validator = new Validators.OrderPayStatusValidator();
            // With EntityKey FBillHead, the validator checks each bill header rather than each
            // entry row.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

        /// <summary>
        /// 处理交易
        /// </summary>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
            string AdjustVAL = "";
            // Only e.DataEntitys[0] is processed. Each of its entries has RealQty set to 0 and
            // then back to its original value as text.
            DynamicObjectCollection SAL_OUTSTOCKENTRYs = e.DataEntitys[0]["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
            foreach (var SAL_OUTSTOCKENTRY in SAL_OUTSTOCKENTRYs)
            {
                AdjustVAL = SAL_OUTSTOCKENTRY["RealQty"].ToString();
                SAL_OUTSTOCKENTRY["RealQty"] = 0;
                SAL_OUTSTOCKENTRY["RealQty"] = AdjustVAL;
            }
        }

        /// <summary>
        /// 保存后还原标准行为数据
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            List<string> sPKIDs = e.DataEntitys.Select(p => p["Id"].ToString()).ToList();
            // Saving bill 5001, whose entry links to summary row 300 (FConvertType '1') through
            // rule ApplyGoodsSum--SALOUTSTOCK, sets that row to '0'.
            string sqlUpdateApplySum = string.Format(@"/*dialect*/UPDATE TS
            SET TS.FConvertType = '0'
            FROM T_SCMH_APPLYGOOLSSUM TS
            INNER JOIN T_SAL_OUTSTOCKENTRY_LK TSOELK ON TSOELK.FSBILLID = TS.FID AND FRULEID = 'ApplyGoodsSum--SALOUTSTOCK'
            INNER JOIN T_SAL_OUTSTOCKENTRY TSOE ON TSOE.FENTRYID = TSOELK.FENTRYID AND TSOE.FID in ({0})
            WHERE TS.FConvertType = '1' ;", string.Join(",", sPKIDs));
            DBUtils.Execute(this.Context, sqlUpdateApplySum);
        }
    }
}
