// Stand-in for the platform maker's standard modules: the kind of a production order row's product
// (FProductType): the main product, and the co-products and by-products its BOM makes beside it.
namespace IxbeNo.Core.MFG.EnumConst.Enums
{
    public enum Enu_ProductType
    {
        MainProduct = 1,
        CoProduct = 2,
        ByProduct = 3
    }
}
