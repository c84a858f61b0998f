// Stand-in for the platform maker's standard modules: the kind of a production order's bill type (its
// bill type parameter ProductType): one whose orders get the co-product rows of their BOMs, or one
// whose orders get none (2, as MachiningPlan2PRDMO's ExcludedMoBillType).
namespace IxbeNo.Core.MFG.EnumConst.Enums
{
    public enum Enu_MoBillType
    {
        Normal = 1,
        NoCoProduct = 2
    }
}
