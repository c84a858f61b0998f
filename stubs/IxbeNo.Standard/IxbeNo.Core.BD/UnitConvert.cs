// Stand-in for the platform maker's standard modules: a material's conversion between two of its
// units, as the base data module hands it back: one source unit is Numerator / Denominator
// destination units.
namespace IxbeNo.Core.BD
{
    public class UnitConvert
    {
        public decimal ConvertNumerator { get; set; } = 1;
        public decimal ConvertDenominator { get; set; } = 1;

        /// <summary>A quantity in the source unit, in the destination unit.</summary>
        public decimal ConvertQty(decimal qty, string roundType = "")
        {
            return qty * ConvertNumerator / ConvertDenominator;
        }
    }
}
