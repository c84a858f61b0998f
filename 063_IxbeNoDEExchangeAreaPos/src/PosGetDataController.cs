/*
 * Exposes the shop max-id lookup as an MVC action that returns its result object serialized as
 * JSON.
 */
using IxbeNo.DE.Exchange.Area.Pos.BLL;
using IxbeNo.DE.Exchange.DBAdapter;
using System.Web;
using System.Web.Mvc;

namespace IxbeNo.DE.Exchange.Area.Pos
{
    public class PosGetDataController : Controller
    {     
        /// <summary>
        /// 获取Pos数据库的最大编码
        /// </summary>
        /// <param name="shopId">门店Id</param>
        /// <returns></returns>
        public JsonResult GetPosMaxId(string cloudDBId, int shopId)
        {
            JsonResult jsonResult = new JsonResult();
            // Without AllowGet, MVC refuses to return JSON to GET requests.
            jsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            jsonResult.Data = POS_Bill_Oper.GetPosMaxId(cloudDBId, shopId);
            return jsonResult;
        }
    }
}
