/*
 * Returns the settlement types usable as store order payment methods for one organization. The
 * JSON parameter is deserialized into StoreOrderPaymentArg, and its org id drives a query over
 * payment documents with document status 'C' and forbid status 'A'. Documents whose scope rows
 * list that org are used first. If none match, the most recently approved document with no scope
 * rows is used instead. Each resulting row is copied column by column into a JSONObject and
 * wrapped in the common response, and any exception becomes a common-error response carrying the
 * message and stack trace.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.ServicesStub;
using IxbeNo.BD.Contracts;
using IxbeNo.DE.SCM.App.Core.Common;
using IxbeNo.DE.SCM.Contracts;
using IxbeNo.SCM.Contracts;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace IxbeNo.DE.SCM.App.Core
{
    public class StoreOrderPaymentService : IStoreOrderPaymentService
    {
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            JSONObject result = new JSONObject();
            try
            {
                StoreOrderPaymentArg arg = KDObjectConverter.DeserializeObject<StoreOrderPaymentArg>(parameter);
                result = this.GetStoreOrderPayment(ctx, arg);
            }
            catch (Exception ex)
            {
                result = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return result;
        }

        private JSONObject GetStoreOrderPayment(Context ctx, StoreOrderPaymentArg payment)
        {
            JSONObject result = new JSONObject();
            JSONArray jsonList = new JSONArray();
            // Calls the public overload, which returns null rather than an empty collection when
            // neither query finds rows, hence the null check below.
            DynamicObjectCollection models = GetStoreOrderPayment(ctx, payment.orgId);
            if (models != null && models.Count > 0)
            {
                JSONObject jsonObject;
                foreach (var model in models)
                {
                    jsonObject = ConvertDynamicObject2Json(model);
                    jsonList.Add(jsonObject);
                }

                result = BaseFunc.GetCommonResponse(ResponseCode.Success, jsonList, ResponseMessage.Success, "");
            }
            else
            {
                // An empty result still uses the success code, with an empty array and a specific
                // message instead of the standard success message.
                result = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), "未找到启用的支付方式！", "");
            }
            return result;
        }

        private JSONObject ConvertDynamicObject2Json(DynamicObject dynamicObject)
        {
            DynamicPropertyCollection collection = dynamicObject.DynamicObjectType.Properties;
            JSONObject json = new JSONObject();
            foreach (DynamicProperty item in collection)
            {
                // Every column of the row becomes a key under its column name, so the output keys
                // are exactly FID, FMASTERID, FNumber and FName from the query.
                json.Put(item.Name, dynamicObject[item.Name]);
            }
            return json;
        }

        public DynamicObjectCollection GetStoreOrderPayment(Context ctx, int orgId)
        {
            DynamicObjectCollection result = null;
            // The name comes from a left join on the caller's locale, so FName can be null when a
            // settlement type has no row for that locale while the row itself is still returned.
            string sql = string.Format(@"select d.FID,d.FMASTERID,d.FNumber,e.FName from T_SCMS_OrderPaymentEntry a 
                inner join T_SCMS_OrderPayment b on a.FID=b.FID 
                inner join T_SCMS_OrderPaymentScope c on a.FID=c.FID 
                inner join T_BD_SETTLETYPE d on a.FPaymentID=d.FID
                left join T_BD_SETTLETYPE_L e on a.FPaymentID=e.FID and e.FLocaleID = {1} 
                where b.FDocumentStatus = 'C' and b.FForbidStatus = 'A' and c.FApplyOrgID = {0}", orgId, ctx.UserLocale.LCID);
            DynamicObjectCollection models = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (models != null && models.Count > 0)
            {
                result = models;
            }
            else
            {
                // Fallback: the derived table keeps only documents without any scope rows (b.FID
                // is null) and picks the single one with the latest FAPPROVEDATE, then lists its
                // entries.
                sql = @"select d.FID,d.FMASTERID,d.FNumber,e.FName from T_SCMS_OrderPaymentEntry a 
                inner join (select top 1 a.FID from T_SCMS_OrderPayment a left join T_SCMS_OrderPaymentScope b on a.FID=b.FID 
                where a.FDOCUMENTSTATUS='C' and a.FFORBIDSTATUS='A' and b.FID is null order by a.FAPPROVEDATE desc) b on a.FID=b.FID 
                inner join T_BD_SETTLETYPE d on a.FPaymentID=d.FID
                left join T_BD_SETTLETYPE_L e on a.FPaymentID=e.FID and e.FLocaleID = " + ctx.UserLocale.LCID;
                models = DBUtils.ExecuteDynamicObject(ctx, sql);
                if (models != null && models.Count > 0)
                {
                    result = models;
                }
            }
            return result;
        }
    }

    public class StoreOrderPaymentArg
    {
        public int orgId { get; set; }
    }
}
