/*
 * Switches the organization recorded in BOSContext to the one whose id arrives in posData, then
 * returns that organization info as the success reply. The fields of
 * BOSContext.CurrentOrganizationInfo are changed in place, not on a copy.
 */
using System;
using IxbeNo.DE.SCM.App.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS;
using System.Web;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using System.Linq;
using Kingdee.BOS.BusinessEntity.Organizations;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 用户切换账套服务
    /// </summary>
    class SwitchOrgService : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var argument = KDObjectConverter.DeserializeObject<SwitchOrgArg>(posData);
            string user = "";
            // An OrgId of 0 skips the switch entirely and leaves user unchanged.
            if (argument.OrgId != 0)
            {
                Organization orgInfo = OrganizationServiceHelper.ReadOrgInfoByOrgId(BOSContext, argument.OrgId);
                //设置会计核算体系组织
                ((OrganizationInfo)BOSContext.CurrentOrganizationInfo).AcctOrgType = orgInfo.AcctOrgType;
                // OrgFunctions is a comma-separated id list: "101,102" becomes [101, 102]. Any
                // piece that is not a valid long makes long.Parse throw.
                BOSContext.CurrentOrganizationInfo.FunctionIds = orgInfo.OrgFunctions.Split(',').ToList().Select(item => long.Parse(item)).ToList();
                BOSContext.CurrentOrganizationInfo.ID = orgInfo.Id;
                BOSContext.CurrentOrganizationInfo.Name = (string)orgInfo.Name;
                user = KDObjectConverter.SerializeObject(BOSContext.CurrentOrganizationInfo);
            }
            // The reply goes through HandlerSuccessRespone with the HttpContext, and Execute
            // returns null.
            BaseFunc.HandlerSuccessRespone(context, ResponseEnum.SUCCESS, JSONObject.Parse(user));
            return null;
        }
    }
}
