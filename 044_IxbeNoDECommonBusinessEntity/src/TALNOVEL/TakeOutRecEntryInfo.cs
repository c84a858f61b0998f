using System.ComponentModel;

namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    /// <summary>
    /// Takeaway form of ThirdReconciliateEntryInfo with the same fields under takeaway names.
    /// </summary>
    [Description("第三方对账记录单明细实体")]
    public class TakeOutRecEntryInfo
    {
        /// <summary>
        /// 对账单号
        /// </summary>
        public string FSETTLELISTNO { get; set; }
        /// <summary>
        /// 平台订单号
        /// </summary>
        public string FTAKEBILLNO { get; set; }
        /// <summary>
        /// 订单POS单号，平台订单在POS系统生成的单号
        /// </summary>
        public string FPOSBILLNO { get; set; }
        /// <summary>
        /// 外卖下单时间
        /// </summary>
        public string FTAKEDATETIME { get; set; }
        /// <summary>
        /// 订单在POS系统生成的时间
        /// </summary>
        public string FPOSDATETIME { get; set; }
        /// <summary>
        /// 外卖订单金额
        /// </summary>
        public decimal FTAKEOUTAMT { get; set; }
        /// <summary>
        /// POS订单金额
        /// </summary>
        public decimal FPosAmt { get; set; }
        /// <summary>
        /// 系统自动补差金额
        /// </summary>
        public decimal FAUTOAMT { get; set; }
        /// <summary>
        /// 人为确认补差金额
        /// </summary>
        public decimal FSUREAMT { get; set; }
        /// <summary>
        /// 差异状态：C = 已处理
        /// </summary>
        public string FENTITYDIFFERSTATUS { get; set; }
        /// <summary>
        /// 差异原因备注
        /// </summary>
        public string FDIFFEREXPLAIN { get; set; }
    }
}
