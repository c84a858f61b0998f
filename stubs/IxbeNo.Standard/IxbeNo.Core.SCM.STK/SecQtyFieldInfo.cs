// Stand-in for the platform maker's standard modules: a secondary quantity field of a row with its
// unit and material fields (keys).
namespace IxbeNo.Core.SCM.STK
{
    public class SecQtyFieldInfo
    {
        public string MaterialFieldKey { get; set; }
        public string SecQtyFieldKey { get; set; }
        public string SecUnitFieldKey { get; set; }
    }
}
