// Stand-in for the platform maker's standard modules: the manufacturing module's enumerations. How a
// forward BOM expansion counts a child's quantity (from its immediate parent level's quantity; the
// engineering parameter ForwardRG 1: by batch, else unnamed).
namespace IxbeNo.Core.MFG.EnumConst.Enums
{
    public enum Enu_BomExpandCalType
    {
        ImmediateParentLevelAndBatch = 1,
        ImmediateParentLevelAndUnnamed = 2
    }
}
