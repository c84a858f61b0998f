/*
 * Looks up workflow information for formId and posData through WorkflowService.FindWorkflow. The
 * resulting JSON is passed to MobileCommonService.WrapSuccess with 0 and an empty string.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.Mobile.Web.API;
using IxbeNo.DE.Mobile.Web.API.Helper;
using System.Web;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    class FindWorkflow : MobileApiServiceBase
    {
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            IxbeNo.DE.Common.WorkflowService workflowService = new IxbeNo.DE.Common.WorkflowService();
            JSONObject jsonObj = workflowService.FindWorkflow(BOSContext, formId, posData);
            return MobileCommonService.WrapSuccess(jsonObj, 0, "");
        }
    }
}
