/*
 * Builds an extra filter string for a list from the data rules of each selected organization. It
 * returns an empty string, meaning no restriction, when the custom filter has no OrgList property,
 * the context is not multi-organization, the form cannot be issued, or the loaded data rule has no
 * filter string. Otherwise it looks up each selected organization's rule in the loaded data rule
 * and joins them with AND.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission.Objects;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Core.PlugIn
{
    /// <summary>
    /// 自定义插件扩展类
    /// </summary>
    public class IssueExt
    {
        public static string GetIssuePreFilter(Context ctx,string formId, DynamicObject custFilter)
        {
            string filterInfo = "";
         
            // This check runs before the metadata load, so a filter without OrgList never loads
            // the form metadata.
            if (!custFilter.DynamicObjectType.Properties.ContainsKey("OrgList"))
            {
                return "";
            }
            BusinessInfo businessInfo = (MetaDataServiceHelper.Load(ctx, formId, true) as FormMetadata).BusinessInfo;
            
            if (ctx.IsMultiOrg == false)
            {
                return "";
            }
            if (businessInfo.GetForm().IsCanIssue == 0)
            {
                return "";
            }
            DataRuleFilterParamenter paramenter = new DataRuleFilterParamenter(formId);
            paramenter.PermissionItemId = "6e44119a58cb4a8e86f6c385e14a17ad";
            paramenter.BusinessInfo = businessInfo;
            paramenter.IsLookUp = false;

            DataRuleFilterObject result = PermissionServiceHelper.LoadDataRuleFilter(ctx, paramenter);
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(result.FilterString))
            {
                return "";
            }
            string issueOrgs = Convert.ToString(custFilter["OrgList"]);
            List<string> orgsList = new List<string>();
            // An empty OrgList falls back to the current organization alone. Otherwise the value
            // is split on commas, and each part must parse as a long in the lookup below.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(issueOrgs))
            {
                orgsList = new List<string>() { ctx.CurrentOrganizationInfo.ID.ToString() };
            }
            else
            {
                orgsList = issueOrgs.Split(',').ToList();
            }
            foreach (string orgId in orgsList)
            {
                // An organization with no matching detail adds nothing to the filter.
                DataRuleFilterDetail detail = result.Detail.Where(p => p.OrgId == Convert.ToInt64(orgId)).FirstOrDefault();
                if (!ObjectUtils.IsNullOrEmpty(detail))
                {
                    string andFilter = "";
                    if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(detail.DataRuleFilter))
                    {
                        andFilter = detail.DataRuleFilter;
                    }
                    filterInfo = StringUtils.JoinFilterString(filterInfo, andFilter, "AND");
                }
            }
            return filterInfo;
        }
    }

}
