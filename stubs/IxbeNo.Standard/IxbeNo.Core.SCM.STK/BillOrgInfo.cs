// Stand-in for the platform maker's standard modules: a bill (and entry line) tied to the organisation
// it belongs to, with that organisation's number and name.
namespace IxbeNo.Core.SCM.STK
{
    public class BillOrgInfo
    {
        public string BillType { get; set; } = "";
        public long BillId { get; set; }
        public long BillEntryId { get; set; }
        public long OrgId { get; set; }
        public string OrgNumber { get; set; } = "";
        public string OrgCurCultureName { get; set; } = "";
    }
}
