/*
 * Returns the organisations offered for delivery for a given org. GetDeliveryOrg checks whether
 * any business relation of type brTypeId exists and, if so, asks the organisation service for the
 * related orgs. In some cases it also adds the requesting org. GetOrgInfo then loads the id,
 * number and name of the orgs that pass the status filter.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.App.Data;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core.Mobile;

namespace IxbeNo.DE.SCM.App.Core
{
    public class BizRelationshipService
    {
        private static long brTypeId = 1999;

        public JSONObject GetDeliveryOrg(string parameter, Context ctx)
        {
            var arg = parameter.DeserializeObject<BizRelationshipArg>();
            bool isSetBizRelationship = this.IsSetBizRelationship(ctx);
            // If no relation is configured and IsDefault is false, this stays null, and GetOrgInfo
            // then applies no id filter.
            List<object> bizOrgIds = null;
            if (isSetBizRelationship)
            {
                bizOrgIds = OrganizationServiceHelper.GetOrgByBizRelationship(ctx, arg.OrgId, brTypeId, true, arg.IsDefault).ToList();
                // The requesting org is added when all related orgs are wanted, or when a default
                // lookup found none.
                if (!arg.IsDefault || bizOrgIds.Count == 0)
                {
                    bizOrgIds.Add(arg.OrgId);
                }
            }
            else if (arg.IsDefault)
            {
                // Without any configured relation, a default lookup returns only the requesting
                // org.
                bizOrgIds = new List<object>();
                bizOrgIds.Add(arg.OrgId);
            }
            JSONArray info = this.GetOrgInfo(ctx, bizOrgIds);
            return MobileCommonService.WrapSuccess(info);
        }

        private JSONArray GetOrgInfo(Context ctx, List<object> orgIds)
        {
            JSONArray info = new JSONArray();
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("select o.FOrgId, o.FNumber, ol.FName");
            sb.AppendLine("from T_ORG_Organizations o");
            // Names are read for a fixed locale id, not the user's locale.
            sb.AppendLine("left join T_ORG_Organizations_L ol on o.FORGID = ol.FORGID and ol.FLOCALEID = 2052");
            sb.AppendLine("where o.FDOCUMENTSTATUS = 'C' and o.FFORBIDSTATUS = 'A'");

            // A null or empty id list adds no id filter, so every org passing the status filter is
            // returned.
            if (orgIds != null && orgIds.Count > 0)
            {
                var orgStr = string.Join(",", orgIds);
                sb.AppendLine($" and o.FOrgId in ({orgStr})");
            }
            var data = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            foreach (var dy in data)
            {
                JSONObject org = new JSONObject();
                org.Put("FOrgId", dy["FOrgId"]);
                org.Put("FNumber", dy["FNumber"]);
                org.Put("FName", dy["FName"]);
                info.Add(org);
            }
            return info;
        }

        private bool IsSetBizRelationship(Context ctx)
        {
            string sqlstr = $"select FBIZRELATIONID from T_ORG_BIZRELATION where FBRTYPEID = {brTypeId}";
            var data = DBUtils.ExecuteDynamicObject(ctx, sqlstr);
            // Any row of the relation type counts as configured.
            return data.Count > 0;
        }
    }

    internal class BizRelationshipArg
    {
        public long OrgId { get; set; }

        public bool IsDefault { get; set; }
    }


}
