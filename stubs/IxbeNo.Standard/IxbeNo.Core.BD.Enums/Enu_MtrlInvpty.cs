// Stand-in for the platform maker's standard modules: the material inventory properties, by their
// FINVPTYID in t_BD_MaterialInvPty (the product's own SQL reads BOM as 10003).
namespace IxbeNo.Core.BD.Enums
{
    public enum Enu_MtrlInvpty
    {
        FBOMID = 10003
    }
}
