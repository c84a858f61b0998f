/*
 * Writes the result of MaterialService.GetMaterials straight into the HTTP response as serialized
 * JSON with an application/json content type, instead of returning it like the
 * MobileApiServiceBase endpoints.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.SCM.App.Core;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API
{
    internal class MaterialHelper
    {
        public static void GetMaterials(string posData, Context BOSContext, HttpContext context)
        {
            var normalService = new MaterialService();
            var jo = normalService.GetMaterials(posData, BOSContext);
            var jons = KDObjectConverter.SerializeObject(jo);
            context.Response.ContentType = "application/json";
            context.Response.Write(jons);
        }
    }
}
