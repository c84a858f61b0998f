/*
 * Returns the stock-count plan JSON produced by the SCM core InventoryCheckService from posData
 * and the context. Nothing is added or checked here, and formId and the HttpContext are not used.
 */
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using System.Web;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 盘点计划
    /// </summary>
    class InventoryCheckService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务响应的方法。
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            // The SCM.App.Core prefix is needed: inside this namespace, an unqualified
            // InventoryCheckService binds to this handler class, not to the core service.
            var service = new SCM.App.Core.InventoryCheckService();
            var result = service.ExecuteService(posData, BOSContext);

            return result;
        }
    }
}
