// Stand-in for the platform maker's standard modules: which conversion the base data module is asked
// for: a material (its master id) and the unit converted from and to.
namespace IxbeNo.Core.BD.ServiceArgs
{
    public class GetUnitConvertRateArgs
    {
        /// <summary>The caller's key of this request; the answers are keyed by it.</summary>
        public long PrimaryKey { get; set; }
        public long MaterialId { get; set; }
        /// <summary>The material by its master id (callers give one or the other).</summary>
        public long MasterId { get; set; }
        public long SourceUnitId { get; set; }
        public long DestUnitId { get; set; }
    }
}
