/*
 * Defines one Execute call that maps a form id, posted data and both contexts to a JSONObject.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.MobileApiInterface
{
    public interface IApiServiceExecute
    {
        JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context);
    }
}
