/*
 * Exposes selection and update of per-shop account type ordering as JSON services. Each entry
 * method deserializes the parameter into a list, checks through BaseFunc.GetOrgWhereValue that an
 * organization filter can be formed, and delegates to ShopAccTypeSortServiceHelper. Select
 * flattens the returned sequences into a JSON array, while Update reports only the helper's
 * boolean result. Exceptions thrown below an entry method become a CommonError response with the
 * message and stack trace.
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
    public class ShopAccTypeSortService
    {
        public JSONObject SelectService(string parameter, Context ctx)
        {
            JSONObject response = new JSONObject();

            try
            {
                List<ShopAccTypeSortEntity> lst =
                   Kingdee.BOS.JSON.KDObjectConverter.DeserializeObject<List<ShopAccTypeSortEntity>>(parameter);
                response = Select(ctx, lst);
            }
            catch (Exception ex)
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError,
                    string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return response;
        }

        public JSONObject UpdateService(string parameter, Context ctx)
        {
            JSONObject response = new JSONObject();

            try
            {
                List<ShopAccTypeExchangeSeq> lst =
                   Kingdee.BOS.JSON.KDObjectConverter.DeserializeObject<List<ShopAccTypeExchangeSeq>>(parameter);
                response = Update(ctx, lst);
            }
            catch (Exception ex)
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError,
                    string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return response;
        }

        private JSONObject Select(Context ctx, List<ShopAccTypeSortEntity> lst)
        {
            string strOrg = BaseFunc.GetOrgWhereValue<ShopAccTypeSortEntity>(lst);
            JSONObject response = new JSONObject();
            // A blank organization filter, described by the message as FOrgId empty or zero, stops
            // the call before the helper runs and returns InvalidParam with null data.
            if (strOrg.Trim() == "")
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("FOrgId不允许为空或者零"));
                return response;
            }
            List<ShopAccTypeExchangeSeq> retSheet = ShopAccTypeSortServiceHelper.Select(ctx, lst);
            JSONArray arrsheet = new JSONArray();     
            // A null helper result is treated the same as an empty one.
            if (retSheet != null)
            {
              foreach (ShopAccTypeExchangeSeq sheet in retSheet)
                {
                    JSONObject sheetObj = new JSONObject();
                    sheetObj.Add("FOrgId", sheet.FOrgId);
                    sheetObj.Add("FDeptId", sheet.FDeptId);

                    JSONArray arrExchangeSeqDetail = new JSONArray();

                    // FExchangeSeq is iterated without a null check, so a sheet without detail
                    // rows must carry an empty list; a null list throws, and SelectService turns
                    // that into CommonError.
                    List<ShopAccTypeExchangeSeqDetail> exchangeSeqDetailLst = sheet.FExchangeSeq;
                    foreach (ShopAccTypeExchangeSeqDetail d in exchangeSeqDetailLst)
                    {
                        JSONObject exchangeSeqObj = new JSONObject();
                        exchangeSeqObj.Add("FAccountType", d.FAccountType);
                        exchangeSeqObj.Add("FSeq", d.FSeq);
                        arrExchangeSeqDetail.Add(exchangeSeqObj);
                    }
                    // The output key is spelled FExchageSeq, unlike the FExchangeSeq property, and
                    // callers receive the key exactly as written here.
                    sheetObj.Add("FExchageSeq", arrExchangeSeqDetail);
                    arrsheet.Add(sheetObj);
                }                
            }
            // No rows still returns the Success code, with the DataNotFound message and an empty
            // array. Callers can only tell "nothing found" apart from success by the message, not
            // the code.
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
        private JSONObject Update(Context ctx, List<ShopAccTypeExchangeSeq> lst )
        {
            string strOrg = BaseFunc.GetOrgWhereValue<ShopAccTypeExchangeSeq>(lst);
            JSONObject response = new JSONObject();
            if (strOrg.Trim() == "")
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("FOrgId不允许为空或者零"));
                return response;
            }
            // The helper returns only a boolean, so a failed update yields CommonError with an
            // empty detail string and no reason.
            bool isOK = ShopAccTypeSortServiceHelper.Update(ctx, lst);
            if (isOK)
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.Success, "");

            }
            else
            {
                response = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, "");
            }

            return response;
        }
    }
}
