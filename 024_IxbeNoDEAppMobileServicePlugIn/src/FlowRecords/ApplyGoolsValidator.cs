/*
 * Checks that, for store requisition bills paid online, the payments recorded in the
 * FPaymentEntity rows cover what the bill requires. Bills with IsPayment false are not checked.
 * For agent purchases the summed FPaymentAmount must reach OutStockFee, and for all other bills it
 * must reach SumAmount. Each shortfall adds one error for that bill to the validation context.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn.FlowRecords {
    /// <summary>
    /// 转采购订单时的校验
    /// </summary>
    [HotUpdate()]
    public class ApplyGoolsValidator : AbstractFlowAuditValidator
    {
        private const string PaymentAmountProperty = "FPaymentAmount";

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // The base validator runs first, even when the input is empty.
            base.Validate(dataEntities, validateContext, ctx);
            if (dataEntities == null || dataEntities.Length <= 0)
            {
                return;
            }
            //线上支付
           ExtendedDataEntity[] names = dataEntities.Where(e => Convert.ToBoolean(e["IsPayment"])).ToArray();

            foreach (ExtendedDataEntity name in names)
            {
                //代采
                if (Convert.ToBoolean(name["IsAgentPurchase"]))
                {
                    var outStockFee = Convert.ToDecimal(name["OutStockFee"]);
                    var fPaymentEntity = name["FPaymentEntity"] as DynamicObjectCollection;
                    // Sums the payment rows; a total equal to OutStockFee passes.
                    var amount = fPaymentEntity.Sum(e => Convert.ToDecimal(e[PaymentAmountProperty]));
                    if (amount < outStockFee)
                    {
                        var msg = string.Format("单据编号为“{0}”的门店要货申请单，代采业务，支付金额小于订单配送费！", name.BillNo);
                        var info = new ValidationErrorInfo("", name["Id"].ToString(), name.DataEntityIndex, name.RowIndex, "0", msg, "",
                            ErrorLevel.Error);
                        validateContext.AddError(name, info);
                        continue;
                    }
                }
                else
                {
                    var sumAmount = Convert.ToDecimal(name["SumAmount"]);
                    var fPaymentEntity = name["FPaymentEntity"] as DynamicObjectCollection;
                    // Example: SumAmount 1000 with payment rows of 600 and 300 gives 900, which is
                    // less, so an error is added; a total of exactly 1000 passes.
                    var payAmount = fPaymentEntity.Sum(e => Convert.ToDecimal(e[PaymentAmountProperty]));
                    if (payAmount < sumAmount)
                    {
                        var msg = string.Format("单据编号为“{0}”的门店要货申请单，支付金额小于订单金额合计！", name.BillNo);
                        // The bill's Id is passed as the error's key, together with its entity and
                        // row index.
                        var info = new ValidationErrorInfo("", name["Id"].ToString(), name.DataEntityIndex, name.RowIndex, "0", msg, "",
                            ErrorLevel.Error);
                        validateContext.AddError(name, info);
                        continue;
                    }
                }
            }
        }
    }
}
