/*
 * Base for the mobile API services; its default Execute returns null, and subclasses override it.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    public abstract class MobileApiServiceBase : MobileApiInterface.IApiServiceExecute
    {
        public virtual JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            return null;
        }
    }
}
