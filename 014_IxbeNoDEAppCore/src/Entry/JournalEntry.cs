/*
 * Holds one journal record as auto-properties with no validation, so every numeric field starts at
 * zero, each DateTime at DateTime.MinValue and each char at '\0' until a caller sets it. The class
 * adds two behaviours: GetObjectData, which hands a fixed subset of the properties to a .NET
 * serializer under its own key names, and the static Compare, which orders entries by whether
 * IsCardBalanceConsume is set.
 */
using System;
using System.Runtime.Serialization;

namespace IxbeNo.DE.App.Core.Entry
{
  public class JournalEntry : ISerializable
  {
    public long FID { get; set; }
    public string FBillTypeID { get; set; }
    public string FBillNo { get; set; }
    public long FOrgID { get; set; }
    public DateTime FDate { get; set; }
    public int FWorkSpaceID { get; set; }
    public int FGuestID { get; set; }
    public int FUserID { get; set; }
    public string FOpType { get; set; }
    public long FGuestCardID { get; set; }
    public string FCardNumber { get; set; }
    public string FSerialNo { get; set; }
    public long FSettleCurrID { get; set; }
    public long FExchangeTypeID { get; set; }
    public string FDirectionID { get; set; }
    public Decimal FLastCurrentBalance { get; set; }
    public Decimal FLastPrincipalBalance { get; set; }
    public Decimal FLastPresentBalance { get; set; }
    public Decimal FRealFillingAmount { get; set; }
    public Decimal FPresentRate { get; set; }
    public Decimal FPresentAmount { get; set; }
    public Decimal FStoreAmount { get; set; }
    public Decimal FConsumeAmount { get; set; }
    public Decimal FCouponAmount { get; set; }
    public Decimal FRelConsumeAmount { get; set; }
    public Decimal FPresentConsumeAmount { get; set; }
    public Decimal FReFundAmount { get; set; }
    public Decimal FProcedureFeeAmount { get; set; }
    public Decimal FActualRefundAmount { get; set; }
    public Decimal FDeductionDecimal { get; set; }
    public Decimal FCurrentBalance { get; set; }
    public Decimal FPrincipalBalance { get; set; }
    public Decimal FPresentBalance { get; set; }
    public Decimal FLastTotalScore { get; set; }
    public Decimal FLastAccumulativeTotalScore { get; set; }
    public Decimal FLastUsableTotalScore { get; set; }
    public Decimal FPointRate { get; set; }
    public Decimal FPointDecimal { get; set; }
    public Decimal FAccumulativeTotalScore { get; set; }
    public Decimal FUsableTotalScore { get; set; }
    public Decimal FTotalScore { get; set; }
    public int FReceiptUserID { get; set; }
    public DateTime FReceiptTime { get; set; }
    public int FReceiptID { get; set; }
    public Decimal FReceiptAmount { get; set; }
    public Decimal FFindRedeemAmount { get; set; }
    public Decimal FReceiptBillAmount { get; set; }
    public string FPOSFlowId { get; set; }
    public string FPOSBillId { get; set; }
    public string FPOSBillNo { get; set; }
    public Decimal FPOSBillAmt { get; set; }
    public DateTime FShopDay { get; set; }
    public string FMoreCount { get; set; }
    public Decimal FInvoicedAmount { get; set; }
    public string FConsumeType { get; set; }
    public string FConsumePercent { get; set; }
    /// <summary>
    /// Stored as a single char, so an unset entry holds '\0' rather than a null or empty value.
    /// </summary>
    public char FPOSCardless { get; set; }
    public Decimal FRelatedAmount { get; set; }

    /// <summary>
    /// 可序列化
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Only these fifteen values are written, so any property not listed here, such as FID or
      // FBillNo, is left out of the serialized form. The keys do not always match the property
      // names: the casing varies, and FPointDecimal is stored as "fconsumescore", so a reader must
      // look up these exact strings.
      info.AddValue("FOrgId", this.FOrgID);
      info.AddValue("FPOSFlowId", this.FPOSFlowId);
      info.AddValue("FGuestCardId", this.FGuestCardID);
      info.AddValue("FCardNumber", this.FCardNumber);
      info.AddValue("FDirectionId", this.FDirectionID);
      info.AddValue("FLastCurrentBalance", this.FLastCurrentBalance);
      info.AddValue("FLastPrincipalBalance", this.FLastPrincipalBalance);
      info.AddValue("FLastPresentBalance", this.FLastPresentBalance);
      info.AddValue("FLastAccumulativeTotalScore", this.FLastAccumulativeTotalScore);
      info.AddValue("FLastUsableTotalScore", this.FLastUsableTotalScore);
      info.AddValue("FCurrentBalance", this.FCurrentBalance);
      info.AddValue("fprincipalbalance", this.FPrincipalBalance);
      info.AddValue("fpresentbalance", this.FPresentBalance);
      info.AddValue("fconsumescore", this.FPointDecimal);
      info.AddValue("fusabletotalscore", this.FUsableTotalScore);
    }

    /// <summary>责任人工号</summary>
	public long FWaiter {
		get;
		set;
	}

    /// <summary>来源类型（电商或线下）</summary>
    public char FOpSourceType { get; set; }

	/// <summary>是否赊销储值</summary>
	public char FIsCreditStore {
		get;
		set;
	}

	/// <summary>赊销储值对应客户 </summary>
	public long FCreditGuest {
		get;
		set;
	}

	/// <summary>结算单位</summary>
    public int FSettleOrgId { get; set; }

    /// <summary>付款单位Id</summary>
    public int FPayOrgId { get; set; }

    /// <summary>摘要</summary>
    public string FAbstract { get; set; }
    /// <summary>付款人令牌：用于识别付款人身份、区分付款人，付款人生成</summary>
    public string FUserToken { get; set; }

    #region 积分抵扣券

    /// <summary>
    /// Typed int here, while JournalDetailEntry declares FCouponId as long and FOpSourceType as int
    /// against the char FOpSourceType on this class, so values copied between the two classes need
    /// casts, and the long-to-int one can lose high bits.
    /// </summary>
    public int FCouponId { get; set; }

    public int FCouponQty { get; set; }

    #endregion 积分抵扣券

    /// <summary>
    /// 卡余额消费
    /// </summary>
    public bool IsCardBalanceConsume { get; set; }

    /// <summary>
    /// Matches the Comparison&lt;JournalEntry&gt; delegate shape, so it can be passed to
    /// List&lt;T&gt;.Sort. The result puts null entries first, then entries with
    /// IsCardBalanceConsume false, then those with it true; for example, sorting [card, non-card,
    /// null] yields [null, non-card, card].
    /// </summary>
    public static int Compare(JournalEntry left, JournalEntry right)
    {
      // Two nulls compare equal, and a null on either side sorts before any non-null entry, so the
      // flag is never read through a null reference.
      if (left == null && right == null) return 0;
      if (left == null) return -1;
      if (right == null) return 1;

      // Entries with equal flags compare equal; otherwise a non-card-balance left entry reports
      // "less" and a card-balance left entry reports "greater".
      if (left.IsCardBalanceConsume == right.IsCardBalanceConsume) return 0;
      if (!left.IsCardBalanceConsume)
      {
        return -1;
      }

      return 1;
    }

    public int FRechargeTicketNum { get; set; }
    public string FWechatPublicName { get;set;}
    public string FWechatPublicAPPID { get;set;}

    public string FThirdFlowId { get; set; }
  }
}
