// Stand-in for the platform maker's standard modules: which conversion the base data module is asked
// for: a material (its master id) and the unit converted from and to.
namespace IxbeNo.Core.BD.ServiceArgs
{
    public class GetUnitConvertRateArgs
    {
        public long MaterialId { get; set; }
        /// <summary>The material by its master id (callers give one or the other).</summary>
        public long MasterId { get; set; }
        public long SourceUnitId { get; set; }
        public long DestUnitId { get; set; }
    }
}
