// Stand-in for the platform maker's standard modules: a purchase discount lookup: the discount list,
// the date it is taken at and the rows to discount.
using System;
using System.Collections.Generic;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class DiscountArgs
    {
        public long DiscountListId { get; set; }
        public DateTime BillDate { get; set; }
        public List<DiscountDetailArg> DiscountDetailArg { get; set; } = new List<DiscountDetailArg>();
    }
}
