/*
 * Holds one receipt line as settable properties with no behaviour; IsCardPay defaults to false and
 * the decimal amounts to zero until assigned.
 */
namespace IxbeNo.DE.App.Core.Entry
{
  public class ReceiptEntry
  {
    public int FPayType { get; set; }
    public int FReceiptID { get;set;}
    public decimal FAmt { get; set; }
    public decimal FPrincipalAmt { get; set; }
    public decimal FPresentAmt { get; set; }
    public string FConsumeType { get; set; }
    public string FConsumePercent { get; set; }
    public decimal FScore { get; set; }
    public bool IsCardPay { get; set; }
  }
}
