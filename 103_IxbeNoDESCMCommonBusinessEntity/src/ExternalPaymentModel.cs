/*
 * Defines request and result shapes for online payment, order query, refund and refund query, plus
 * a save error tied to a row. The four request classes extend BaseReqParameter, so each call
 * carries the five shared values alongside its own fields, and the four result classes extend
 * BasePayResult. MerOrderId is present on all eight classes and is the one field they share. The
 * classes only hold data: none of them checks, computes or fills any value.
 */
namespace IxbeNo.DE.SCM.Common.BusinessEntity
{
    /// <summary> 支付结果类 </summary>
    public class PayResult : BasePayResult
    {
        public string MerOrderId { get; set; }

        public string PayUrl { get; set; }

        /// <summary>
        /// TransStatus is a string, so status values are compared as text, not through an enum.
        /// </summary>
        public string TransStatus { get; set; }

        public string WeixinJsapi { get; set; }
    }

    /// <summary> 支付条件类 </summary>
    public class PayParameter : BaseReqParameter
    {
        //单据标识
        public string FormId { get; set; }

        //单据内码
        public long SrcBillId { get; set; }

        //支付金额
        public decimal PayAmount { get; set; }

        //操作系统
        public string OperateSystem { get; set; }

        //App类型(1：Android，2：Ios，3：其他)
        public int MobileAppType { get; set; }

        //商户订单号
        public string MerOrderId { get; set; }

        //订单名称
        public string OrderName { get; set; }

        //异步回调地址
        public string NotifyUrl { get; set; }

        //附加字段
        public string Attach { get; set; }
    }

    /// <summary> 订单支付结果类 </summary>
    public class QueryOrderResult : BasePayResult
    {
        public string MerOrderId { get; set; }

        public string TransStatus { get; set; }

        public string TransDate { get; set; }

        public string Attach { get; set; }

        public string PayChannel { get; set; }

        public string ChannelName { get; set; }

        /// <summary>
        /// A decimal amount, the same type as PayAmount on the request side.
        /// </summary>
        public decimal TransAmt { get; set; }

        public string TradeOrderId { get; set; }
    }

    /// <summary> 查询支付条件类 </summary>
    public class QueryOrderParameter : BaseReqParameter
    {
        /// <summary>
        /// Passes the five shared values to the base constructor and then sets MerOrderId, so a
        /// query built this way has every field filled.
        /// </summary>
        public QueryOrderParameter(long orgId, long deptId, int settleTypeId, int payType, int receiptAccountId, string merOrderId) :
            base(orgId, deptId, settleTypeId, payType, receiptAccountId)
        {
            this.MerOrderId = merOrderId;
        }

        /// <summary>
        /// Leaves the ids at zero and MerOrderId null until the properties are set.
        /// </summary>
        public QueryOrderParameter()
        { }

        /// <summary> 商户订单号 </summary>
        public string MerOrderId { get; set; }
    }

    /// <summary> 退款查询结果类 </summary>
    public class QueryRefundResult : BasePayResult
    {
        public string MerOrderId { get; set; }

        public string RefundOrerId { get; set; }

        public string TransStatus { get; set; }

        /// <summary>
        /// RefundAmt and TransAmt are both decimal, which keeps money values exact instead of using
        /// binary floating point.
        /// </summary>
        public decimal RefundAmt { get; set; }

        public decimal TransAmt { get; set; }

        public string TradeOrderId { get; set; }

        public string ChannelName { get; set; }
    }

    /// <summary> 退款查询条件类 </summary>
    public class QueryRefundParameter : BaseReqParameter
    {
        /// <summary>
        /// Forwards the shared values in the same way as the order query and adds RefundOrderId;
        /// both ids are stored as given.
        /// </summary>
        public QueryRefundParameter(long orgId, long deptId, int settleTypeId, int payType, int receiptAccountId, string merOrderId,
            string refundOrderId) : base(orgId, deptId, settleTypeId, payType, receiptAccountId)
        {
            this.MerOrderId = merOrderId;
            this.RefundOrderId = refundOrderId;
        }

        public QueryRefundParameter()
        { }

        /// <summary> 商户订单号 </summary>
        public string MerOrderId { get; set; }

        /// <summary> 商户退款单号 </summary>
        public string RefundOrderId { get; set; }
    }

    /// <summary> 退款条件类 </summary>
    public class RefundParameter : BaseReqParameter
    {
        /// <summary>
        /// RefundAmt is stored as passed, and no range is enforced here, so zero or any other
        /// amount is kept.
        /// </summary>
        public RefundParameter(long orgId, long deptId, int settleTypeId, int payType, int receiptAccountId, string merOrderId,
            string refundOrderId, decimal refundAmt, string refundReason) : base(orgId, deptId, settleTypeId, payType, receiptAccountId)
        {
            this.MerOrderId = merOrderId;
            this.RefundOrderId = refundOrderId;
            this.RefundAmt = refundAmt;
            this.RefundReason = refundReason;
        }

        public RefundParameter()
        { }

        /// <summary> 商户订单号 </summary>
        public string MerOrderId { get; set; }

        /// <summary> 商户退款单号 </summary>
        public string RefundOrderId { get; set; }

        /// <summary> 退款金额 </summary>
        public decimal RefundAmt { get; set; }

        /// <summary> 退款原因 </summary>
        public string RefundReason { get; set; }
    }

    /// <summary> 退款结果类 </summary>
    public class RefundResult : BasePayResult
    {
        public string MerOrderId { get; set; }

        public string RefundOrerId { get; set; }

        public string TransStatus { get; set; }

        public decimal RefundAmt { get; set; }

        public decimal TransAmt { get; set; }
    }

    /// <summary> 保存错误类 </summary>
    public class SaveErrorResult
    {
        public string Message { get; set; }
        
        public int RowIndex { get; set; }

        /// <summary>
        /// rowIndex defaults to -1 when it is omitted, so new SaveErrorResult("msg") gives RowIndex
        /// -1, while an error for a specific row passes that row's index.
        /// </summary>
        public SaveErrorResult(string msg, int rowIndex = -1)
        {
            this.Message = msg;
            this.RowIndex = rowIndex;
        }
    }
}
