// Stand-in for the platform maker's standard modules: one discount line of a row: the discount list
// entry it comes from, its rate, the amount taken off and the amount left.
using System;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class DiscountDetailResult
    {
        public long DiscountEntryId { get; set; }
        public decimal DiscountRate { get; set; }
        public decimal Discount { get; set; }
        public decimal EndAmount { get; set; }
        public string DiscountType { get; set; }
        public string ComputeMode { get; set; }
        public string Description { get; set; }
        public string DiscountDirection { get; set; }
        public string DiscountItem { get; set; }
        public string DiscountAccording { get; set; }
    }
}
