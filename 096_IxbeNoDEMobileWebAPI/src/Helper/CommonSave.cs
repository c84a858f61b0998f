/*
 * Saves bills through SaveService, which takes the context first, then formId and posData. Its
 * JSON is returned directly instead of being handed to BaseFunc.HandlerCommonResponse.
 */
using IxbeNo.DE.SCM.App.Core;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;


namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 保存来自云之家
    /// </summary>
    class CommonSave : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            var service = new SaveService();
            return service.ExecuteService(BOSContext,formId,  posData);
        }
    }
}
