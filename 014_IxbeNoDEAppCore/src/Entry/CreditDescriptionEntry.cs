/*
 * Holds one credit description row: the entry, header, org, POS bill and agreement ids, plus the
 * credit content, amount and description text.
 */
namespace IxbeNo.DE.App.Core.Entry
{
    public class CreditDescriptionEntry
    {
        public int FEntryID { get; set; }
        public int FID { get; set; }
        public long FOrgID { get; set; }
        public string FPosBillID { get; set; }
        public long FAgreementID { get; set; }
        public string FCreditContent { get; set; }
        public decimal FCreditAmount { get; set; }
        public string FCreditDescription { get; set; }
    }
}
