// Stand-in for the platform maker's standard modules: a material's conversion between two of its
// units, as the base data module hands it back.
namespace IxbeNo.Core.BD
{
    public class UnitConvert
    {
    }
}
