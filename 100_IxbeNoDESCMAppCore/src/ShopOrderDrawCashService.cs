/*
 * Answers, for each organization and department, whether cash may be drawn for shop orders.
 * IsAllowDrawCashService deserializes a list of requests. IsAllowDrawCash rejects a blank
 * organization filter with InvalidParam, asks ShopOrderDrawCashServiceHelper for the decisions,
 * and copies each decision's flag, fail code and reason into a JSON array.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Common.BusinessEntity.CD;
using IxbeNo.DE.SCM.App.Core.Common;
using IxbeNo.DE.CentralDistribution.ServiceHelper;

namespace IxbeNo.DE.SCM.App.Core
{
    public class ShopOrderDrawCashService
    {
        public JSONObject IsAllowDrawCashService(string parameter, Context ctx)
        {
            JSONObject response = new JSONObject();

            // Malformed JSON, or any exception from the helper or the mapping, becomes CommonError
            // with the message and stack trace.
            try
            {
                List<ShopOrderDrawCashEntity> lst =
                   Kingdee.BOS.JSON.KDObjectConverter.DeserializeObject<List<ShopOrderDrawCashEntity>>(parameter);
                response = IsAllowDrawCash(ctx, lst);
            }
            catch (Exception ex)
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError,
                    string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return response;
        }


        private JSONObject IsAllowDrawCash(Context ctx, List<ShopOrderDrawCashEntity> lst)
        {
            string strOrg = BaseFunc.GetOrgWhereValue<ShopOrderDrawCashEntity>(lst);
            JSONObject response = new JSONObject();
            if (strOrg.Trim() == "")
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("FOrgId不允许为空或者零"));
                return response;
            }
            List<ShopOrderDrawCashAllow> retSheet = ShopOrderDrawCashServiceHelper.IsAllowDrawCash(ctx, lst);
            JSONArray arrsheet = new JSONArray();
            // A null helper result is handled like an empty list.
            if (retSheet != null)
            {
                foreach (ShopOrderDrawCashAllow sheet in retSheet)
                {
                    JSONObject sheetObj = new JSONObject();
                    sheetObj.Add("FOrgId", sheet.FOrgId);
                    sheetObj.Add("FDeptId", sheet.FDeptId);
                    sheetObj.Add("FIsAllow", sheet.FIsAllow);
                    sheetObj.Add("FFailCode", sheet.FFailCode);
                    sheetObj.Add("FFailReason", sheet.FFailReason);                   
                    arrsheet.Add(sheetObj);               
                }
            }
            // An empty result still carries the Success code, and only the DataNotFound message
            // tells it apart from a found result. Whether drawing is allowed comes from each
            // entry's FIsAllow, not from the response code.
            if (arrsheet.Count <= 0)
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.DataNotFound, "");

            }
            else
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.Success, arrsheet, ResponseMessage.Success, "");
            }

            return response;
        }
    }
}
