/*
 * Registers the DataDownLoad MVC area under its own name, with a single route that sends
 * DataDownLoad URLs to this namespace's controllers.
 */
using System.Web.Mvc;

namespace IxbeNo.DE.Exchange.Area.DataDownLoad
{
    /// <summary>
    /// 区域注册：DataDownLoad/{controller}/{action}，只找本命名空间下的控制器
    /// </summary>
    public class DataDownLoadAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "DataDownLoad"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Only id is optional; controller and action have no defaults, so both must appear in
            // the URL.
            context.MapRoute("DataDownLoad_default", "DataDownLoad/{controller}/{action}/{id}", new { id = UrlParameter.Optional });
        }
    }
}
