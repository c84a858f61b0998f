/*
 * Carries one journal detail row as plain auto-properties with no logic, so unset decimals read as
 * zero and FDate reads as DateTime.MinValue.
 */
using System;

namespace IxbeNo.DE.App.Core.Entry
{
  public class JournalDetailEntry
  {
    public long FSrcID { get; set; }
    public long FID { get; set; }
    public string FBillNo { get; set; }
    public DateTime FDate { get; set; }
    public int FUserID { get; set; }
    public string FDirectionID { get; set; }
    public decimal FRelConsumeAmount { get; set; }
    public decimal FPresentConsumeAmount { get; set; }
    public decimal FPointDecimal { get; set; }
    public decimal FDeDuctionDecimal { get; set; }
    public int FIsCanceled { get; set; }
    public long FCardJournalId { get; set; }
    public string FCardJournalNo { get; set; }
    /// <summary>
    /// Declared long, unlike the int FCouponId on JournalEntry, so assigning this value there needs
    /// an explicit cast.
    /// </summary>
    public long FCouponId { get; set; }
    public int FCouponQty { get; set; }
    public int FOpSourceType { get; set; }
  }
}
