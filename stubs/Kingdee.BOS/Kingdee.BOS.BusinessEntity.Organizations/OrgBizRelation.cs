// Stand-in for the host platform: an organization's business relation of one type, as read from
// ORG_BizRelation (FOrgID, FBRTypeID, and per row the related organization FRelationOrgID and
// whether it is the default, FIsDefault): one row, one entry.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.BusinessEntity.Organizations
{
    public class OrgBizRelation
    {
        public OrgBizRelation(DynamicObject obj)
        {
            OrgId = Convert.ToInt64(obj["FOrgID"]);
            BRTypeId = Convert.ToString(obj["FBRTypeID"]);
            OrgBizRelationEntrys = new List<OrgBizRelationEntry>
            {
                new OrgBizRelationEntry { RelationOrgId = Convert.ToInt64(obj["FRelationOrgID"]), IsDefault = Convert.ToString(obj["FIsDefault"]) == "1" || Convert.ToString(obj["FIsDefault"]) == "True" }
            };
        }

        public long OrgId { get; private set; }
        public string BRTypeId { get; private set; }
        public List<OrgBizRelationEntry> OrgBizRelationEntrys { get; private set; }
    }
}
