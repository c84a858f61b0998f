// Stand-in for the host platform: a business relation of one type, as read from ORG_BizRelation
// (FBRTypeID, and its entry FEntity's rows of the organization asked for: the related organization
// FRelationOrgID and whether it is the default, FIsDefault).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.BusinessEntity.Organizations
{
    public class OrgBizRelation
    {
        public OrgBizRelation(DynamicObject obj)
        {
            BRTypeId = Convert.ToString(obj["FBRTypeID"]);
            OrgBizRelationEntrys = ((DynamicObjectCollection)obj["FEntity"]).Select(row => new OrgBizRelationEntry
            {
                RelationOrgId = Convert.ToInt64(row["FRelationOrgID"]),
                IsDefault = Convert.ToString(row["FIsDefault"]) == "1" || Convert.ToString(row["FIsDefault"]) == "True"
            }).ToList();
        }

        public string BRTypeId { get; private set; }
        public List<OrgBizRelationEntry> OrgBizRelationEntrys { get; private set; }
    }
}
