/*
 * Requests turnover forecasts from a big-data model API and turns them into per-store, per-day
 * estimate items. BigDataEstimateAmountModel builds the request body and the list of allowed
 * stores. That list is either the one given store or, when none is given, every permitted store
 * whose FUseBigData profile value is true. GetAndCaculateReturnData posts the body, checks errcode
 * and walks each allowed store's pred_data array, one amount per day. When the API returns no
 * rows, it calls itself with acq_time one day earlier until the search window ends before the
 * apply period does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.O2O;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 大数据模型API服务，如预估营业额等
    /// </summary>
    public class BigDataModelService : IBigDataModelService
    {
        /// <summary>
        /// 大数据预估营业额
        /// </summary>
        /// <param name="queryEntity"></param>
        /// <returns></returns>
        public List<EstimateSalesItem> BigDataEstimateAmountModel(Context ctx,QureyBigDataModelBodyEntity queryEntity)
        {
            string client_id = "<client-id>";
            string client_secret = "<client-secret>";
            string url = $"http://bigdata-api.example/model/query?client_id={client_id}&client_secret={client_secret}";
            
            // acq_time is sent as a short date string in the server culture.
            // GetAndCaculateReturnData later reads it back from the serialized body to move it on
            // retries.
            var formData = new
            {
                app_id = queryEntity.AppId,
                customer = queryEntity.CustomerId,
                store = queryEntity.StoreId,
                model_id = queryEntity.ModelId,
                acq_time = queryEntity.AcqTime.ToShortDateString(),
                data = queryEntity.Data
            };

            //取门店参数，如果门店参数为空则取所有支持大数据的门店
            List<long> orgs = new List<long>();
            // Only an exactly empty StoreId switches to the all-stores lookup. Any other value
            // must parse as a long and becomes the only allowed store.
            if (queryEntity.StoreId =="")
            {
                orgs =GetOpenBigDataOrgs(ctx);
                if (orgs.Count==0)
                {
                    // Returns null rather than an empty list when no store has the big-data
                    // profile switched on, so callers see both null and empty results.
                    return null;
                }
            }
            else
            {
                long storeId = Convert.ToInt64(queryEntity.StoreId);
                orgs.Add(storeId);
            }

            // The store list only filters the response; the request body still carries the
            // original store field.
            return GetAndCaculateReturnData(ctx, url, formData,queryEntity.ApplyDays, queryEntity.AcqTime, orgs);
        }

        /// <summary>
        /// Posts formData, parses the reply and builds items. On an empty data array it recurses
        /// with an earlier acq_time, passing the same applyDays, applyDate and store filter.
        /// Transport, parse and errcode failures return an empty list, while giving up on the retry
        /// returns null.
        /// </summary>
        private List<EstimateSalesItem> GetAndCaculateReturnData(Context ctx, string url, object formData, int applyDays, DateTime applyDate, List<long> openBigDataOrgs)
        {
            List<EstimateSalesItem> items = new List<EstimateSalesItem>();
            // dataStr keeps the request body so the retry branch can parse it back and change
            // acq_time.
            string dataStr = KDObjectConverter.SerializeObject(formData);
            string msg = string.Empty;
            try
            {
                // The timeout is 300000 ms, five minutes; the body sent is the same serialization
                // as dataStr.
                msg = HttpHelper.PostGetString(url, KDObjectConverter.SerializeObject(formData), "application/json", 300000);
            }
            catch (Exception ex)
            {
                Logger.Error("BigDataModelService.BigDataEstimateAmountModel.GetAndCaculateReturnData", string.Format("请求大数据预估营业额异常,请求失败！", new object[0]), ex);
                return items;
            }

            JSONObject kdObject = new JSONObject();
            try
            {
                kdObject = JSONObject.Parse(msg);
            }
            catch (Exception ex)
            {
                Logger.Error("BigDataModelService.BigDataEstimateAmountModel.GetAndCaculateReturnData", string.Format("请求大数据预估营业额异常,未取到数据！", new object[0]), ex);
                return items;
            }

            // A missing errcode defaults to an empty string and is handled as an error too; only
            // the string "0" passes.
            string errorCode = kdObject.GetValue<string>("errcode","");
            if (errorCode != "0")
            {
                string errorMsg = kdObject.GetValue<string>("description", "");
                Logger.Error("BigDataModelService.BigDataEstimateAmountModel.GetAndCaculateReturnData", string.Format("大数据预估营业额数据异常！{0}", errorMsg), new Exception());
                return items;
            }

            JSONArray dataArray = kdObject.GetValue<JSONArray>("data", null);

            //没有查询到数据,向前推一周查询
            if (dataArray == null || dataArray.Count == 0)
            {
                // Each retry moves acq_time back one day. With acq_time on day D and applyDays 3,
                // queryEndTime is D+6 and applyEndTime is today+2, so retrying stops once D+6
                // falls before today+2, that is once D is more than four days before today.
                var returnDataObject = JSONObject.Parse(dataStr);
                // The date is read from the request field "acq_time".
                DateTime acqTime = Convert.ToDateTime(returnDataObject.GetValue<object>("acq_time", null));
                DateTime queryTime = acqTime.AddDays(-1);
                DateTime queryEndTime = queryTime.AddDays(7);
                // applyEndTime is the server system date plus applyDays-1, cut to the date;
                // applyDays 1 gives today itself.
                DateTime applyEndTime = Convert.ToDateTime((TimeServiceHelper.GetSystemDateTime(ctx).AddDays(applyDays - 1)).ToShortDateString());
                if (queryEndTime < applyEndTime)
                {
                    Logger.Error("BigDataModelService.BigDataEstimateAmountModel.GetAndCaculateReturnData", string.Format("未取到符合条件的大数据预估营业额！"), new Exception());
                    return null;
                }
                returnDataObject.Put("acq_time", queryTime.ToShortDateString());
                return GetAndCaculateReturnData(ctx, url, returnDataObject, applyDays, applyDate, openBigDataOrgs);
            }

            // Drops the time of day so the per-day comparison below works on whole dates.
            applyDate = Convert.ToDateTime(applyDate.ToShortDateString());

            foreach (JSONObject so in dataArray)
            {
                long store = so.GetValue<long>("store", 0);
                // Rows for stores outside the allowed list are ignored; a row without a store
                // reads as 0.
                if (openBigDataOrgs.Contains(store))
                {
                    string data = so.GetValue<string>("data", null);
                    // Each row's data field is itself a JSON string holding date_time and the
                    // pred_data array.
                    var dataObj = JSONObject.Parse(data);
                    DateTime dateTime = dataObj.GetValue<DateTime>("date_time", DateTime.MinValue);
                    JSONArray preds = dataObj.GetValue<JSONArray>("pred_data", null);

                    // pred_data[i] is the amount for date_time plus i days, and days before
                    // applyDate are skipped. For example, date_time X, applyDate X+2 and five
                    // predictions yield three items, for X+2, X+3 and X+4.
                    for (int i = 0; i < preds.Count; i++)
                    {
                        DateTime day = dateTime.AddDays(i);
                        if (day<applyDate)
                        {
                            continue;
                        }

                        EstimateSalesItem item = new EstimateSalesItem();
                        item.Store = store;
                        item.Date = day;
                        item.Amount = Convert.ToDecimal(preds[i]);
                        items.Add(item);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// 获取启用了使用大数据机制的门店
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private List<long> GetOpenBigDataOrgs(Context ctx)
        {
            //获取餐厅营销子系统已下发或新增的组织
            BusinessObject businessObject = new BusinessObject();
            businessObject.Id = "DE_CD_UnitsApplyGoods";//业务对象标识，业务对象：门店资料
            // Starts from the organizations the user holds the given permission on for the
            // store-info business object; only these are checked for the big-data switch.
            List<long> orgIds = PermissionServiceHelper.GetPermissionOrg(ctx, businessObject, "6e44119a58cb4a8e86f6c385e14a17ad");

            ICommonService services = ServiceFactory.GetLocalService<ICommonService>();

            // Reads the FUseBigData value of the estimate system parameter for all those
            // organizations in one batch call, keyed by organization id.
            var resultDictionary = services.GetSystemProfileBatch(ctx, orgIds.ToArray(), "JALMEREN_SCMS_EstimateSystemParameter", "FUseBigData");

            // Keeps only organizations whose value converts to true and turns their keys back into
            // long ids; an empty result makes the caller return null.
            List<long> orgs = resultDictionary.Where(p => Convert.ToBoolean(p.Value)).Select(s => Convert.ToInt64(s.Key)).ToList();


            return orgs;
        }

    }
}
