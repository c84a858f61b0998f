// Stand-in for the host platform: one related organization of a business relation.
namespace Kingdee.BOS.BusinessEntity.Organizations
{
    public class OrgBizRelationEntry
    {
        public long RelationOrgId { get; set; }
        public bool IsDefault { get; set; }
    }
}
