/*
 * Entry point for mobile HTTP requests: it accepts only the "MOBILE" action method, URL-decodes
 * the request body as GB2312, parses it as JSON and picks a handler from the "Action" key. A login
 * action, any other action and a body with no action each get a different handler type built from
 * the parsed JSON.
 */
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Web.API.Helper;
using System;
using System.Text;
using System.Web;
using Kingdee.BOS;

namespace IxbeNo.DE.Mobile.Web.API
{
    public class GalvivioMobileServiceHandler : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            // The action method is upper-cased first, so "mobile" and "Mobile" also pass; anything
            // else gets an UNDEFINE_API failure through BaseFunc, and no handler is returned.
            string apiMethodType = BaseFunc.GetActionMethod(context).ToUpper();
            if (apiMethodType != "MOBILE")
            {
                BaseFunc.HandlerFailRespone(context, ResponseEnum.UNDEFINE_API, "接口不存在。", true);
                return null;
            }
            string msg = BaseFunc.GetRequest(context);
            msg = HttpUtility.UrlDecode(msg, Encoding.GetEncoding("GB2312"));
            JSONObject posJsonObj = JSONObject.Parse(msg);

            // Action is trimmed and upper-cased, so " login " goes to the login handler.
            if (posJsonObj.ContainsKey("Action"))
            {
                string action = posJsonObj.GetString("Action").Trim().ToUpper();
                if (action == "LOGIN")
                {
                    return new GalvivioMobileLoginHandler(posJsonObj);
                }
                return new GalvivioMobileBusiHandler(posJsonObj);
            }
            return new GalvivioMobileCallBackHandler(posJsonObj);
        }

        /// <summary>
        /// Handlers are created fresh on each request and never pooled, so there is nothing to
        /// release.
        /// </summary>
        public void ReleaseHandler(IHttpHandler handler)
        {
        }
    }

}
