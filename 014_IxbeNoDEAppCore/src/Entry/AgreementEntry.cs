using System;


namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    /// 挂账单参数类
    /// </summary>
    public class AgreementEntry
    {
        /// <summary>
        /// 挂账单单号
        /// </summary>
        public string FBillNo { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string FBillTypeID { get; set; }
        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime FDate { get; set; }
        /// <summary>
        /// 挂账最后期限
        /// </summary>
        public DateTime FLimitDate { get; set; }
        /// <summary>
        /// 收银员ID
        /// </summary>
        public int FReceiptID { get; set; }
        /// <summary>
        /// 营业点
        /// </summary>
        public long FStoreOrgID { get; set; }
        /// <summary>
        /// 挂账币别
        /// </summary>
        public long FCurrencyID { get; set; }
        /// <summary>
        /// 挂账汇率类型
        /// </summary>
        public long FExchangeTypeID { get; set; }
        /// <summary>
        /// 挂账客户ID
        /// </summary>
        public int FGuestID { get; set; }
        /// <summary>
        /// 挂账金额
        /// </summary>
        public Decimal FCreditAmount { get; set; }
        /// <summary>
        /// 挂账协议ID
        /// </summary>
        public long FAgreementID { get; set; }
        /// <summary>
        /// 创建人ID
        /// </summary>
        public int FUserID { get; set; }
        /// <summary>
        /// 核销标志
        /// </summary>
        public string FIsWriteOff { get; set; }
        /// <summary>
        /// POS流水号
        /// </summary>
        public string FPOSFlowId { get; set; }
        /// <summary>
        /// POS账单Id
        /// </summary>
        public string FPOSBillId { get; set; }
        /// <summary>
        /// POS消费账单号
        /// </summary>
        public string FPOSBillNo { get; set; }

        /// <summary>
        /// POS bill amount, stored in FPOSBILLAMT.
        /// </summary>
        public Decimal FPOSBillAmt { get; set; }
        /// <summary>
        /// 班次日期
        /// </summary>
        public DateTime FShopDay { get; set; }

        /// <summary>
        /// Passed as a string into FMORECOUNT.
        /// </summary>
        public string FMoreCount { get; set; }

        /// <summary>
        /// Not written by GetCreditBillSqlObject.
        /// </summary>
        public string FCreditType { get; set; }
    }
}
