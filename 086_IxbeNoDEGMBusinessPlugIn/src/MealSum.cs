/*
 * Holds one row of sums and does no work of its own: three decimals, an Int32 count, two long IDs
 * and a string.
 */
using System;

namespace IxbeNo.DE.GM.Business.PlugIn
{
    public class MealSum
    {
        public string FMealTimes { get; set; }

        public long FDeptID { get; set; }

        public decimal FAmount { get; set; }

        public Int32 FDiners { get; set; }

        public decimal FCostAmount { get; set; }

        public decimal FWeightQty { get; set; }

        public long FUnitID { get; set; }
    }
}
