/*
 * Returns, for each requested organization and department pair, the point exchange rule in force
 * today. ExecuteService deserializes the JSON list and hands it to GetPointExchangeRule. That
 * method builds comma lists of the org and department ids, runs one query and matches the rows
 * back to the requests in order, leaving one array slot per request. Any exception becomes a
 * CommonError response that carries the message and stack trace. PointExchangeRuleServiceForDev
 * exposes the same call as a Web API service using the session context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.JSON;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.WebApi.ServicesStub;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using IxbeNo.DE.SCM.App.Core.Common;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 请求获取某组织某部门积分抵扣规则
    /// </summary>
    public class PointExchangeRuleService
    {
        /// <summary>
        /// 方法实现
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            JSONObject response = new JSONObject();
            try
            {
                // The parameter is a JSON array of objects with FOrgId and FDeptId; a missing
                // field deserializes to zero.
                List<PointExchangeRuleArg> pointExchangeRuleArg = KDObjectConverter.DeserializeObject<List<PointExchangeRuleArg>>(parameter);
                response = this.GetPointExchangeRule(ctx, pointExchangeRuleArg);
            }
            catch (Exception e)
            {
                // Deserialization errors, a null list and database errors all end here instead of
                // propagating to the caller.
                response = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", e.Message, e.StackTrace));
            }
            return response;
        }

        /// <summary>
        /// 查询组织部门积分兑换规则
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lst"></param>
        /// <returns></returns>
        private JSONObject GetPointExchangeRule(Context ctx, List<PointExchangeRuleArg> lst)
        {
            // Only the date part is kept, so a rule counts as active for its whole begin and end
            // days.
            DateTime nowDate = DateTime.Now.Date;
            string orgWhereStr = this.GetOrgWhereValue(lst);
            string deptWhereStr = this.GetDeptWhereValue(lst);
            JSONObject response = new JSONObject();
            // Every item appends its FOrgId, zeros included, so this string is empty only for an
            // empty list; zero ids are dealt with per item below.
            if (orgWhereStr.Trim() == "")
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("FOrgId不允许为空或者零"));
                return response;
            }
            // The inner query takes the highest FID per org and department among the rules in force
            // today as the current rule. Org and department
            // are filtered independently, so pairs that were never requested may come back and are
            // ignored by the matching below.
            string sql = string.Format(@"
 SELECT PED.FID,PER.FENTITYORGID FORG,PER.FENTITYDEPTID FDEPT,PED.FUSEPOINT,PED.FEXCHANGEAMOUNT
 FROM T_SCMS_POIEXCRULED PED 
 LEFT JOIN T_SCMS_POIEXCRULE PR ON PR.FID=PED.FID
 INNER JOIN (SELECT MAX(RG.FID) FID,RG.FENTITYORGID,RG.FENTITYDEPTID 
				FROM T_SCMS_POIEXCRULEREG RG INNER JOIN T_SCMS_POIEXCRULE RH ON RH.FID=RG.FID 
				WHERE RG.FENTITYORGID in ({0}) AND RG.FENTITYDEPTID in ({1}) AND RH.FBEGINDATE<='{2}' AND RH.FENDDATE>='{2}' 
				GROUP BY RG.FENTITYORGID,RG.FENTITYDEPTID) PER ON PER.FID=PED.FID
 WHERE PR.FBEGINDATE<='{2}' AND PR.FENDDATE>='{2}'
 ORDER BY PED.FUSEPOINT DESC
", orgWhereStr, deptWhereStr, nowDate);
            DynamicObjectCollection dycObj = DBUtils.ExecuteDynamicObject(ctx, sql);
            // No rows at all gives Success with an empty array and DataNotFound, not a list of
            // nulls.
            if (dycObj.Count == 0)
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.DataNotFound, "");
                return response;
            }
            JSONArray jsonArray = new JSONArray();
            int emptyCount = 0;
            foreach (PointExchangeRuleArg item in lst)
            {
                // A zero org gets a null slot, so result positions still line up with request
                // positions.
                if (item.FOrgId == 0)
                {
                    jsonArray.Add(null);
                    emptyCount++;
                    continue;
                }
                bool emptyFlag = true;
                // Only the first row for the pair (the highest FUSEPOINT, which point exchange applies
                // first) is added, so each request gets at most one entry and later positions stay aligned.
                foreach (DynamicObject dycItem in dycObj)
                {
                    // Ids are compared as ints, so both FORG and FDEPT must equal the request;
                    // e.g. request (1,10) skips a row (1,20) returned through the independent IN
                    // filters.
                    if (Convert.ToInt32(dycItem["FORG"]).Equals(item.FOrgId) && Convert.ToInt32(dycItem["FDEPT"]).Equals(item.FDeptId))
                    {
                        int usePoint = Convert.ToInt32(dycItem["FUSEPOINT"]);
                        decimal exchangeAmt = Convert.ToDecimal(dycItem["FEXCHANGEAMOUNT"]);
                        jsonArray.Add(GetResponse(item, usePoint, exchangeAmt));
                        emptyFlag = false;
                        break;
                    }
                }
                if (emptyFlag)
                {
                    jsonArray.Add(null);
                    emptyCount++;
                }
            }
            // When every slot is null, an empty array with DataNotFound is returned; e.g. two
            // requests with no match give emptyCount 2, which equals Count 2.
            if (emptyCount == lst.Count)
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.DataNotFound, "");
            }
            else
            {
                // Otherwise the array keeps its null slots next to the found rules, e.g. [{...},
                // null] for a matched and an unmatched request.
                response = BaseFunc.GetCommonResponse(ResponseCode.Success, jsonArray, ResponseMessage.Success, "");
            }
            return response;
        }

        /// <summary>
        /// 积分抵扣规则结果返回
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="usePoint"></param>
        /// <param name="exchangeAmt"></param>
        private JSONObject GetResponse(PointExchangeRuleArg arg,int usePoint,decimal exchangeAmt)
        {
            // Echoes the requested ids, not the row's, along with the point threshold and the
            // amount it is worth.
            JSONObject response = new JSONObject();
            response.Put("FOrgId", arg.FOrgId);
            response.Put("FDeptId", arg.FDeptId);
            response.Put("FPoint", usePoint);
            response.Put("FExchangeAmt", exchangeAmt);         
            return response;
        }

        /// <summary>
        /// Joins FOrgId values with commas in request order, keeping duplicates and zeros; e.g.
        /// [(1,10),(2,20)] gives "1,2".
        /// </summary>
        private string GetOrgWhereValue(List<PointExchangeRuleArg> lst)
        {
            StringBuilder strWhere = new StringBuilder();
            foreach (PointExchangeRuleArg item in lst)
            {
                if (strWhere.Length > 0)
                {
                    strWhere.Append(",");
                }
                strWhere.Append(item.FOrgId);
            }
            return strWhere.ToString();
        }
        /// <summary>
        /// Same join for FDeptId; for the example above it gives "10,20".
        /// </summary>
        private string GetDeptWhereValue(List<PointExchangeRuleArg> lst)
        {
            StringBuilder strWhere = new StringBuilder();
            foreach (PointExchangeRuleArg item in lst)
            {
                if (strWhere.Length > 0)
                {
                    strWhere.Append(",");
                }
                strWhere.Append(item.FDeptId);
            }
            return strWhere.ToString();
        }
         
		 /// <summary>
        /// 动态对象类型转化为JsonObject
        /// </summary>
        /// <param name="dynamicObject"></param>
        /// <returns></returns>
        private JSONObject ConvertDynamicObject2Json(DynamicObject dynamicObject)
        {
            // Copies each property by name into a flat JSONObject; nested values are put as they
            // are, not converted.
            DynamicPropertyCollection properties = dynamicObject.DynamicObjectType.Properties;
            JSONObject jsonObject = new JSONObject();
            foreach (DynamicProperty prop in properties)
            {
                jsonObject.Put(prop.Name, dynamicObject[prop.Name]);
            }
            return jsonObject;
        }   
    }

    /// <summary>
    /// One requested pair; an FOrgId of zero yields a null result slot.
    /// </summary>
    public class PointExchangeRuleArg
    {
        public int FOrgId { get; set; }
        public int FDeptId { get; set; }
    }

    /// <summary>
    /// Web API entry point that builds a new PointExchangeRuleService for each call.
    /// </summary>
    public class PointExchangeRuleServiceForDev : AbstractWebApiBusinessService
    {
        public PointExchangeRuleServiceForDev(KDServiceContext context) : base(context)
        {
        }

        public JSONObject ExecuteService(string parameter)
        {
            PointExchangeRuleService pointExchangeRuleService = new PointExchangeRuleService();
            // The session's AppContext supplies the database context the query runs under.
            return pointExchangeRuleService.ExecuteService(parameter, this.KDContext.Session.AppContext);
        }
    }


}
