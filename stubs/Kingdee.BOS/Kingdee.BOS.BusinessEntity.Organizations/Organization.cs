// Stand-in for the host platform: an organization as read from ORG_Organizations (FOrgID, FNumber,
// FName, FOrgFunctions: its business functions, comma-separated; FAcctOrgType where the row has it).
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.BusinessEntity.Organizations
{
    public class Organization
    {
        public Organization(DynamicObject obj)
        {
            Id = Convert.ToInt64(obj["FOrgID"]);
            // A row of the table has columns FNumber, FName; the form's loaded object the properties Number, Name.
            Number = Convert.ToString(obj[obj.DynamicObjectType.Properties.Contains("FNumber") ? "FNumber" : "Number"]);
            Name = Convert.ToString(obj[obj.DynamicObjectType.Properties.Contains("FName") ? "FName" : "Name"]);
            OrgFunctions = Convert.ToString(obj["FOrgFunctions"]);
            if (obj.DynamicObjectType.Properties.Contains("FAcctOrgType")) AcctOrgType = Convert.ToString(obj["FAcctOrgType"]);
        }

        public long Id { get; private set; }
        public string Number { get; private set; }
        public string Name { get; private set; }
        public string OrgFunctions { get; private set; }
        public string AcctOrgType { get; private set; }
    }
}
