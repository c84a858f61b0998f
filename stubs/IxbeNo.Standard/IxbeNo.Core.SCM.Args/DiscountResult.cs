// Stand-in for the platform maker's standard modules: the discount of one row (Row: its
// DiscountDetailArg.Row), in total and line by line.
using System;
using System.Collections.Generic;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class DiscountResult
    {
        public int Row { get; set; }
        public decimal TotalDiscount { get; set; }
        public List<DiscountDetailResult> DiscountDetail { get; set; } = new List<DiscountDetailResult>();
    }
}
