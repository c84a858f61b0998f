/*
 * Registers the DataUpLoad MVC area under its own name, with a single route that sends DataUpLoad
 * URLs to this namespace's controllers.
 */
using System.Web.Mvc;

namespace IxbeNo.DE.Exchange.Area.DataUpLoad
{
    /// <summary>
    /// 区域注册：DataUpLoad/{controller}/{action}，只找本命名空间下的控制器
    /// </summary>
    public class DataUpLoadAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "DataUpLoad"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Only id is optional; controller and action have no defaults, so both must appear in
            // the URL.
            context.MapRoute("DataUpLoad_default", "DataUpLoad/{controller}/{action}/{id}", new { id = UrlParameter.Optional });
        }
    }
}
