// Stand-in for the platform maker's standard modules: which table, key, material and units a unit
// conversion query reads (the constructor's flag is not regarded).
namespace IxbeNo.Core.BD
{
    public class UnitConvertParam
    {
        public UnitConvertParam(bool isSqlMode)
        {
        }

        public string TableName { get; set; }
        public string TableNameAlias { get; set; }
        public string TablePrimaryKey { get; set; }
        public string MaterialFieldName { get; set; }
        public string SrcUnitFieldName { get; set; }
        public string DstUntiFieldName { get; set; }
        /// <summary>Whether the material field holds master ids (else a using organisation's material ids).</summary>
        public bool IsMasterId { get; set; }
    }
}
