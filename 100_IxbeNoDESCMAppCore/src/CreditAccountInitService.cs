/*
 * Looks up credit-account initialisation rows for a batch of organization and department pairs and
 * returns them as a JSON response. ExecuteService deserializes the request into
 * CreditAccountInitArg items and turns any exception into a CommonError response.
 * GetCreditAccountInit runs one UNION ALL query that covers every pair, then walks the request
 * list again, so results come back in request order. ConvertDynamicObject2Json copies each row
 * into JSON column by column.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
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
using System.Text;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 信用账号初始化
    /// </summary>
    public class CreditAccountInitService
    {

        /// <summary>
        /// Entry point that takes the raw JSON array text; the caller supplies the context.
        /// Deserialization errors, a null list and database errors all end in the catch, which puts
        /// the exception message and stack trace into the response.
        /// </summary>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            JSONObject retVal = new JSONObject();
            try
            {
                List<CreditAccountInitArg> lstArgs = KDObjectConverter.DeserializeObject<List<CreditAccountInitArg>>(parameter);

                retVal = GetCreditAccountInit(ctx, lstArgs);
            }
            catch (Exception ex)
            {
                retVal = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return retVal;
        }
        /// <summary>
        /// 信用账号初始化获取
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lst"></param>
        /// <returns></returns>
        private JSONObject GetCreditAccountInit(Context ctx, List<CreditAccountInitArg> lst)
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

            // Only an empty list reaches this branch. Every int, including 0, appends at least one
            // digit, so a single item is enough to pass.
            if (stbOrgId.Length <= 0)
            {
                retVal = BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, new JSONArray(), ResponseMessage.InvalidParam, string.Format("FOrgId不允许为空或者零", stbOrgId.ToString()));
                return retVal;
            }

            StringBuilder stbSql = new StringBuilder();
            foreach (var item in lst)
            {
                if (stbSql.Length > 0)
                {
                    stbSql.AppendLine(" UNION ALL ");
                }
                // Builds one SELECT per request item and joins them with UNION ALL, so the
                // database is hit only once. CONVERT style 23 returns FDATE as yyyy-mm-dd text. A
                // pair sent twice also returns its rows twice. Example: {1,10} sent twice with one
                // stored row gives two rows here, and each of the two items then adds both, four
                // objects in all.
                stbSql.AppendLine(string.Format(
                    "/*dialect*/SELECT FID,FORGID,FDEPTID,FCREDITAMOUNT,CONVERT(VARCHAR(100),FDATE,23) FDATE,FSTATUS FROM T_SCMS_CREDITACCOUNTINIT WITH (NOLOCK) WHERE FORGID={0} AND FDEPTID={1}"
                    , item.FOrgId, item.FDeptId));
            }
            DynamicObjectCollection dyn = DBUtils.ExecuteDynamicObject(ctx, stbSql.ToString());

            JSONArray lstJSON = new JSONArray();
            int iCount = 0;
            // Output follows request order. Each item adds one object per matching row, or a
            // single null placeholder, so the array can be longer than the request but never drops
            // an item.
            foreach (var item in lst)//项目循环
            {
                // An item with org 0 is counted toward iCount, even though its SELECT still ran in
                // the batch.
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
                        if (Convert.ToInt32(dr["FORGID"]) == item.FOrgId
                                && Convert.ToInt32(dr["FDEPTID"]) == item.FDeptId)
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
            // The Success code is kept even when nothing matched. Only the message changes to
            // DataNotFound, and the data becomes an empty array instead of the nulls.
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

        /// <summary>
        /// Keys are the query's column aliases, so FDATE holds the converted date text rather than
        /// a date value.
        /// </summary>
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
    /// One requested lookup, matched to rows on both FOrgId and FDeptId. An FOrgId of 0 turns the
    /// item into a null placeholder.
    /// </summary>
    public class CreditAccountInitArg
    {

        /// <summary>
        /// 组织
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int FDeptId { get; set; }
       

    }


}
