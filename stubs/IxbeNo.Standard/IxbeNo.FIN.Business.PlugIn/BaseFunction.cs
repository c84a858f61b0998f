// Stand-in for the platform maker's standard modules: the finance plug-ins' shared filters: the
// accounting organisations of an accounting system (its main organisations, T_ORG_ACCTSYSENTRY) and
// the accounting policies of an accounting range (T_HS_ACCTGRANGE), limited to the policies whose
// cost accounting initialisation has ended. The stand-in grants every permission, so the
// organisations are not narrowed by one; a permission item is held in the signed-in organisation.
using System.Collections.Generic;
using System.Linq;
using IxbeNo.FIN.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.FIN.Business.PlugIn
{
    public static class BaseFunction
    {
        /// <summary>Whether the user holds the form's permission item in the organisation.</summary>
        public static bool IsAuthorizePermission(Context ctx, string subSystemId, string formId, string permissionItemId, long orgId)
        {
            return Kingdee.BOS.ServiceHelper.PermissionServiceHelper.GetPermissionOrg(ctx, new Kingdee.BOS.Core.Permission.BusinessObject { Id = formId, SubSystemId = subSystemId }, permissionItemId).Contains(orgId);
        }

        public static string GetAcctOrgFilter(Context ctx, IDynamicFormView view, long acctSystemId, bool checkPermission, List<string> permissionItemIds)
        {
            return string.Format("FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND EXISTS (SELECT 1 FROM T_ORG_ACCTSYSENTRY E WHERE E.FMAINORGID = FORGID AND E.FACCTSYSTEMID = {0})", acctSystemId);
        }

        /// <summary>Whether the organisations (ids separated by ',') have an accounting policy whose
        /// initialisation ended; when not, the view is told so (showMessage).</summary>
        public static bool CheckHaveAcctPolicy(Context ctx, long acctSystemId, string acctOrgIds, IDynamicFormView view, bool showMessage)
        {
            bool have = acctSystemId != 0 && !string.IsNullOrEmpty(acctOrgIds) && CommonServiceHelper.GetEndInitedPolicy(ctx, acctSystemId, acctOrgIds, "HS").Count > 0;
            if (!have && showMessage && acctSystemId != 0 && !string.IsNullOrEmpty(acctOrgIds))
            {
                view.ShowMessage("没有可用的会计政策！请结束初始化获取会计政策！", MessageBoxType.Notice);
            }
            return have;
        }

        public static string GetAcctPolicyFilterByAcctRange(Context ctx, long acctSystemId, string acctOrgIds, bool endInitialOnly)
        {
            string policies = string.Empty;
            if (endInitialOnly)
            {
                var ids = CommonServiceHelper.GetEndInitedPolicy(ctx, acctSystemId, acctOrgIds, "HS").Select(o => o["FAcctPolicyID"]).ToList();
                if (ids.Count > 0) policies = string.Format(" AND FACCTPOLICYID IN ({0})", string.Join(",", ids));
            }
            return string.Format("FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND EXISTS (SELECT 1 FROM T_HS_ACCTGRANGE R WHERE R.FACCTPOLICYID = FACCTPOLICYID"
                + " AND R.FDOCUMENTSTATUS = 'C' AND R.FFORBIDSTATUS = 'A' AND R.FACCTGSYSTEMID = {0} AND R.FACCTGORGID IN ({1})){2}", acctSystemId, acctOrgIds, policies);
        }
    }
}
