/*
 * Forwards posData and the context to the SCM core InventoryService and returns its JSON
 * unchanged; formId and the HttpContext are unused.
 */
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using System.Web;
using Kingdee.BOS;
namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 手机码表-库存
    /// </summary>
    class InventoryService : MobileApiServiceBase
    {
        /// <summary>
        /// 服务响应的方法。
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            // Qualified because this handler class has the same name.
            var service = new SCM.App.Core.InventoryService();
            var result = service.ExecuteService(posData, BOSContext);
          
            return result;
        }
    }
}
