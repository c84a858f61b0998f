/*
 * Computes point exchange results for a list of organization and department requests.
 * ExecuteService deserializes the JSON list. GetPointExchangeCalc checks the organization list and
 * passes the whole list to PointExchangeServiceHelper.PointExchange. Each result is mapped to a
 * JSON object with total, exchanged and unexchanged points and amounts. Any exception becomes a
 * CommonError response with message and stack trace.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.SCM.App.Core.Common;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.SCM.App.Core
{
    public class PointExchangeService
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
                List<PointExchangeArg> pointExchangeRuleArg = KDObjectConverter.DeserializeObject<List<PointExchangeArg>>(parameter);
                response = this.GetPointExchangeCalc(ctx, pointExchangeRuleArg);
            }
            catch (Exception e)
            {
                // Covers a malformed parameter as well as failures inside the helper call.
                response = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", e.Message, e.StackTrace));
            }
            return response;
        }

        /// <summary>
        /// 计算组织部门积分兑换
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lst"></param>
        /// <returns></returns>
        private JSONObject GetPointExchangeCalc(Context ctx, List<PointExchangeArg> lst)
        {
            string orgWhereStr = BaseFunc.GetOrgWhereValue(lst);
            JSONObject response = new JSONObject();
            // An empty org string stops the request with InvalidParam before the helper is called.
            if (orgWhereStr.Trim() == "")
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("FOrgId不允许为空或者零"));
                return response;
            }
            List<PointExchangeResult> pointResult = PointExchangeServiceHelper.PointExchange(ctx, lst);
            JSONArray jsonArray = new JSONArray();
            // A null result from the helper is treated like an empty list and ends as
            // DataNotFound.
            if (pointResult!=null)
            {
                // Results are written in the order and number the helper returns them, with no
                // null placeholders, so positions need not match the request list.
                foreach (PointExchangeResult item in pointResult)
                {
                    JSONObject jsonItem = new JSONObject();
                    jsonItem.Add("FOrgId", item.FOrgId);
                    jsonItem.Add("FDeptId", item.FDeptId);
                    jsonItem.Add("FTotalPoint", item.FTotalPoint);
                    jsonItem.Add("FExchangePoint", item.FExchangePoint);
                    jsonItem.Add("FUnExchangePoint", item.FUnExchangePoint);
                    jsonItem.Add("FExchangeAmount", item.FExchangeAmount);
                    jsonItem.Add("FUnExchangeAmount", item.FUnExchangeAmount);
                    jsonArray.Add(jsonItem);
                }
            }                                
            // An empty result gives Success with an empty array but the DataNotFound message, the
            // same shape the rule service uses.
            if (jsonArray.Count <= 0)
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.DataNotFound, "");
            }
            else
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.Success, jsonArray, ResponseMessage.Success, "");
            }
            return response;
        }        
    }
}
