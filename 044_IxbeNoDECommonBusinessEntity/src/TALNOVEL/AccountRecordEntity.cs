/*
 * Holds one reconciliation record line as plain properties; the settle date is a string and the
 * amount a decimal, with no parsing or checks.
 */
namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    [System.ComponentModel.Description("对账记录明细实体")]
    public class AccountRecordEntity
    {
        public int forgid { get; set; }
        public string FBILLTYPE { get; set; }
        public string FNUMBER { get; set; }
        public string FSETTLEDATE { get; set; }
        public int FSETTLETYPE { get; set; }
        public decimal FSETTLEAMOUNT { get; set; }
        public string FSETTLELISTNO { get; set; }
        public string FPOSID { get; set; }
        public string FGUID { get; set; }
    }
}
