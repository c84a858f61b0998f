/*
 * Registers the RequestExchange MVC area under its own name, with a single route that sends
 * RequestExchange URLs to this namespace's controllers.
 */
using System.Web.Mvc;

namespace IxbeNo.DE.Exchange.Area.RequestExchange
{
    /// <summary>
    /// 区域注册：RequestExchange/{controller}/{action}，只找本命名空间下的控制器
    /// </summary>
    public class RequestExchangeAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "RequestExchange"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Only id is optional; controller and action have no defaults, so both must appear in
            // the URL.
            context.MapRoute("RequestExchange_default", "RequestExchange/{controller}/{action}/{id}", new { id = UrlParameter.Optional });
        }
    }
}
