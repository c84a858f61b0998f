using System;
using System.Runtime.Serialization;

namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    /// Only FReceiptID and FReceivedAmt are written by GetObjectData. A serializer that uses
    /// ISerializable drops every other field, though JSON that reads the properties directly still
    /// sees them all.
    /// </summary>
    public class ReceivableNoteDetailEntry : ISerializable
    {
        /// <summary>
        /// 来源单据
        /// </summary>
        public long FSourceBillId { get; set; }
        /// <summary>
        /// Bill number of the source document that goes with FSourceBillId.
        /// </summary>
        public string FSourceBillNo { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public string FSourceBillTypeID { get; set; }
        /// <summary>
        /// 时间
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
        ///  本位实收金额
        /// </summary>
        public decimal FReceivableAmt { get; set; }
        /// <summary>
        /// 实收币金额
        /// </summary>
        public decimal FReceivedAmt { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public int FReceiptID { get; set; }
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

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long FGuestCardID { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string FGuestCardNo { get; set; }

        /// <summary>
        /// Without a matching deserialization constructor, a formatter that uses ISerializable
        /// cannot rebuild this type, and only these two values go out.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FReceiptID", this.FReceiptID);
            info.AddValue("FReceivedAmt", this.FReceivedAmt);
        }
    }
}
