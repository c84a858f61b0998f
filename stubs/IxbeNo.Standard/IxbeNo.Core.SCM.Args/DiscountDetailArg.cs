// Stand-in for the platform maker's standard modules: one row of a discount lookup (Row: its index in
// the bill's entry), its material, unit, quantity and gross amount.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class DiscountDetailArg
    {
        public int Row { get; set; }
        public long MaterialId { get; set; }
        public long MaterialMasterId { get; set; }
        public long AuxPropId { get; set; }
        public DynamicObject AuxProp { get; set; }
        public decimal Qty { get; set; }
        public decimal AllAmount { get; set; }
        public long UnitId { get; set; }
        public long MaterialPriceUnitId { get; set; }
    }
}
