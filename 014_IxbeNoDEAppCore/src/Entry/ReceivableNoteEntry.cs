using System;

namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    /// Header of a receivable note. FSumReceivableAmt and FSumReceivedAmt are totals over the
    /// detail rows in ReceivableNoteDetailEntry, which carry the same settlement, currency and POS
    /// bill fields.
    /// </summary>
    public class ReceivableNoteEntry
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        public string FBillNo { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string FBillTypeID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime FDate { get; set; }
        /// <summary>
        /// 结算组织
        /// </summary>
        public long FSettleOrgID { get; set; }
        /// <summary>
        /// 结算币别
        /// </summary>
        public long FCurrencyID { get; set; }
        /// <summary>
        /// 结算汇率
        /// </summary>
        public long FExchangeTypeID { get; set; }
        /// <summary>
        /// 结算客户
        /// </summary>
        public int FGuestID { get; set; }
        /// <summary>
        /// 应收合计
        /// </summary>
        public decimal FSumReceivableAmt { get; set; }
        /// <summary>
        /// 实收合计
        /// </summary>
        public decimal FSumReceivedAmt { get; set; }
        /// <summary>
        /// 协议单位
        /// </summary>
        public long FAgreementID { get; set; }
        /// <summary>
        /// 店员ID
        /// </summary>
        public int FUserID { get; set; }
        /// <summary>
        /// 是否核销0-未核销 1-已核销
        /// </summary>
        public string FIsWriteOff { get; set; }
        /// <summary>
        /// pos流水号
        /// </summary>
        public string FPOSFlowId { get; set; }
        /// <summary>
        /// 结账流水ID
        /// </summary>
        public string FPOSBillId { get; set; }
        /// <summary>
        /// 结账流水账单编号
        /// </summary>
        public string FPOSBillNo { get; set; }
        /// <summary>
        /// 结账流水单据金额
        /// </summary>
        public decimal FPOSBillAmt { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime FShopDay { get; set; }
        /// <summary>
        /// 已经转赠送的标示
        /// </summary>
        public string FMoreCount { get; set; }
    }
}
