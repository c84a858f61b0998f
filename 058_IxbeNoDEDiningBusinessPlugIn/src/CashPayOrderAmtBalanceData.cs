/*
 * Plain data holder grouping a receipt's integer id, its serial text and a decimal amount. It has
 * no behaviour or validation, so any values, including null serials or negative amounts, are
 * stored unchanged.
 */
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    class CashPayOrderAmtBalanceData
    {
        /// <summary>
        /// 收款Id
        /// </summary>
        public int FCashPayOrderId { get; set; }
        /// <summary>
        /// 收款流水
        /// </summary>
        public string FSerials { get; set; }
        /// <summary>
        /// 可退金额，
        /// </summary>
        public decimal FCashAmount { get; set; }
    }
}
