/*
 * Returns delivery-method flags for a batch of organizations. ExecuteService deserializes
 * DeliveryMethodArg items and turns any exception into a CommonError response with an empty array.
 * GetDeliveryMethod reads all requested organizations with a single IN query, then walks the
 * request list again so results follow request order, with null placeholders where nothing
 * matched. ConvertDynamicObject2Json copies each row's columns into JSON.
 * DeliveryMethodServiceForDev exposes the lookup as a Web API service.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.ServicesStub;
using IxbeNo.DE.SCM.App.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Web.Caching;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 配送方式
    /// </summary>
    public class DeliveryMethodService
    {

        /// <summary>
        /// The caller supplies the context. A null list or a database error is caught and reported
        /// with the exception message and stack trace.
        /// </summary>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            JSONObject retVal = new JSONObject();
            try
            {
                List<DeliveryMethodArg> lstArgs = KDObjectConverter.DeserializeObject<List<DeliveryMethodArg>>(parameter);

                retVal = GetDeliveryMethod(ctx, lstArgs);
            }
            catch (Exception ex)
            {
                retVal = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return retVal;
        }
        /// <summary>
        /// 配送方式获取
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lst"></param>
        /// <returns></returns>
        private JSONObject GetDeliveryMethod(Context ctx, List<DeliveryMethodArg> lst)
        {
            JSONObject retVal = new JSONObject();

            StringBuilder stbOrgId = new StringBuilder();//组织IDS
            foreach (var item in lst)
            {
                if (stbOrgId.Length > 0)
                {
                    stbOrgId.Append(",");
                }
                stbOrgId.Append(item.FOrgId);
            }

            // Reached only for an empty list, since any item, even org 0, appends digits.
            if (stbOrgId.Length <= 0)
            {
                retVal = BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, new JSONArray(), ResponseMessage.InvalidParam, string.Format("FOrgId不允许为空或者零", stbOrgId.ToString()));
                return retVal;
            }
            
            // One query covers all organizations; org 0 stays in the IN list but is skipped below.
            // An org sent twice returns its rows once, and both items then pick them up.
            string sql = string.Format("SELECT FOrgId,FIsDelivery,FIsGive FROM T_SCMS_DELIVERYMETHOD WITH (NOLOCK) WHERE FORGID IN ({0})", stbOrgId.ToString());

            DynamicObjectCollection dyn = DBUtils.ExecuteDynamicObject(ctx, sql);

            JSONArray lstJSON = new JSONArray();
            int iCount = 0;
            // Each item adds one JSON object per row of its org, or one null, so several rows for
            // one org make the array longer than the request.
            foreach (var item in lst)//项目循环
            {
                if (item.FOrgId == 0)//组织ID为“0”返回空值
                {
                    lstJSON.Add(null);
                    iCount++;
                    continue;
                }
                else
                {
                    bool IsNull = true;
                    foreach (DynamicObject dr in dyn)
                    {
                        // The column is read as FOrgId, the name used in the query's select list.
                        if (Convert.ToInt32(dr["FOrgId"]) == item.FOrgId )
                                
                        {
                            JSONObject dataJSON = ConvertDynamicObject2Json(dr);
                            lstJSON.Add(dataJSON);
                            IsNull = false;
                        }
                    }
                    if (IsNull)
                    {
                        lstJSON.Add(null);
                        iCount++;
                    }
                }
            }
            // When every item is empty, the response has the Success code, the DataNotFound
            // message and an empty array rather than the nulls.
            if (iCount == lst.Count)//所有记录都是空
            {
                retVal = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.DataNotFound, "");
            }
            else
            {
                retVal = BaseFunc.GetCommonResponse(ResponseCode.Success, lstJSON, ResponseMessage.Success, "");
            }

            return retVal;
        }

        private JSONObject ConvertDynamicObject2Json(DynamicObject dynamicObject)
        {
            DynamicPropertyCollection dyn = dynamicObject.DynamicObjectType.Properties;

            JSONObject retVal = new JSONObject();
            foreach (DynamicProperty dPro in dyn)
                retVal.Put(dPro.Name, dynamicObject[dPro.Name]);
            return retVal;
        }

    }

    /// <summary>
    /// An FOrgId of 0 returns a null placeholder without matching.
    /// </summary>
    public class DeliveryMethodArg
    {

        /// <summary>
        /// 组织
        /// </summary>
        public int FOrgId { get; set; }
        
    }
}

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// Web API wrapper that creates a new DeliveryMethodService per call, using the session's
    /// context.
    /// </summary>
    public class DeliveryMethodServiceForDev : AbstractWebApiBusinessService
    {
        public DeliveryMethodServiceForDev(KDServiceContext context) :
            base(context)
        {
        }

        public JSONObject ExecuteService(string parameter)
        {
            return new DeliveryMethodService().ExecuteService(parameter, this.KDContext.Session.AppContext);
        }
    }

}
