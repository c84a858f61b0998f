// Stand-in for the host platform: the organization service: organizations linked by a business
// relation, as OrganizationServiceHelper reads them.
using System;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.App.Core
{
    public class OrganizationService
    {
        /// <summary>The organizations related to orgId by the relation type (the related side when
        /// isPositive; the last flag is not told apart).</summary>
        public object[] GetOrgByBizRelationship(Context ctx, long orgId, long bizRelationTypeId, bool isPositive, bool otherFlag)
        {
            return OrganizationServiceHelper.GetOrgByBizRelationship(ctx, orgId.ToString(), bizRelationTypeId.ToString(), isPositive);
        }

        /// <summary>The same by ids given as text.</summary>
        public object[] GetOrgByBizRelationship(Context ctx, string orgId, string bizRelationTypeId, bool isPositive)
        {
            return OrganizationServiceHelper.GetOrgByBizRelationship(ctx, orgId, bizRelationTypeId, isPositive);
        }
    }
}
