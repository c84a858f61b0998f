/*
 * Registers the Pos MVC area with one route for Pos URLs.
 */
using System.Web.Mvc;

namespace IxbeNo.DE.Exchange.Area.Pos
{
    /// <summary>
    /// 区域注册：Pos/{controller}/{action}，只找本命名空间下的控制器
    /// </summary>
    public class PosAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "Pos"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Only id is optional; controller and action have no defaults, so both must appear in
            // the URL.
            context.MapRoute("Pos_default", "Pos/{controller}/{action}/{id}", new { id = UrlParameter.Optional });
        }
    }
}
