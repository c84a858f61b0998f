// Stand-in for the platform maker's standard modules: one row of a price lookup in named price lists
// (Row: what its result carries back), its material, unit, price unit, quantity and tax rate.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.SCM.Contracts
{
    [Serializable]
    public class PriceDetailArg
    {
        public int Row { get; set; }
        public long MaterialId { get; set; }
        public long MaterialMasterId { get; set; }
        public long AuxPropId { get; set; }
        public DynamicObject AuxProp { get; set; }
        public decimal Qty { get; set; }
        public decimal TaxRate { get; set; }
        public long UnitId { get; set; }
        public long MaterialPriceUnitId { get; set; }
    }
}
