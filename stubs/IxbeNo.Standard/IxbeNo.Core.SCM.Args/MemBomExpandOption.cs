// Stand-in for the platform maker's standard modules: the options of a forward BOM expansion: how
// quantities are counted, the deepest level, the date the BOMs must be valid on, whether quantities are
// converted into the materials' base units, and the id the expansion's result is kept under.
using System;
using Enu_BomExpandCalType = IxbeNo.Core.MFG.EnumConst.Enums.Enu_BomExpandCalType;

namespace IxbeNo.Core.SCM.Args
{
    public class MemBomExpandOption
    {
        public Enu_BomExpandCalType BomExpandCalType { get; set; }
        public int ExpandLevelTo { get; set; }
        public DateTime? ValidDate { get; set; }
        public bool IsConvertUnitQty { get; set; }
        public string BomExpandId { get; set; }
    }
}
