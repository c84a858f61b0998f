/*
 * Role of a material in a replacement detail: every name equals 1 (original material) or 2
 * (replacement), so comparisons see only the number.
 */
namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 替代关系中物料的角色（替代明细 FMATERIALTYPE）：1 原物料（被替代的物料），2 替代物料。
    /// 各处代码用不同的名字称呼同一角色。
    /// </summary>
    public enum FCCMaterialType
    {
        Material = 1,
        BL = 1,
        RawMaterial = 1,
        SubMaterial = 1,
        FoodMainMaterial = 1,
        ReplaceMaterial = 2,
        TDL = 2,
        Replace = 2,
        SourceMaterial = 2,
        B_Programme = 2,
        FoodSubMaterial = 2
    }
}
