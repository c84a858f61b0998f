/*
 * Holds three string properties, dzzd, dzfs and dztj, with no logic.
 */
namespace IxbeNo.DE.Common.BusinessEntity.TALNOVEL
{
    public class PayWaterDztj
    {
        public string dzzd { get; set; }
        public string dzfs { get; set; }
        public string dztj { get; set; }
    }
}
