/*
 * Registers the OpenHelp MVC area and maps one route, OpenHelp/{controller}/{action}/{id}, in
 * which only id may be left off.
 */
using System.Web.Mvc;

namespace IxbeNo.DE.Exchange.Area.OpenHelp
{
    /// <summary>
    /// 区域注册：OpenHelp/{controller}/{action}，只找本命名空间下的控制器
    /// </summary>
    public class OpenHelpAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "OpenHelp"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Controller and action have no defaults here, so a URL must name both to match this
            // route.
            context.MapRoute("OpenHelp_default", "OpenHelp/{controller}/{action}/{id}", new { id = UrlParameter.Optional });
        }
    }
}
