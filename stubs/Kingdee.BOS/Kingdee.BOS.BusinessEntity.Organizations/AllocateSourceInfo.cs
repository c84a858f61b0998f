// Stand-in for the host platform: a base data object whose copy allocated to an organisation is asked for.
namespace Kingdee.BOS.BusinessEntity.Organizations
{
    public class AllocateSourceInfo
    {
        public string FormId { get; set; }
        public string SourceId { get; set; }
        public string DestOrgId { get; set; }
    }
}
