/*
 * Pushes audited consumer food categories to a remote O2O service over HTTP and records on each
 * category row whether that push succeeded. PostToO2O loads one row per category-and-food pair,
 * folds those rows into one entry per category with its list of food codes, and posts them.
 * PostToDown posts only category headers to a separate start/stop endpoint. Both post JSON and
 * read a "status" field from the reply; on "ok" they call UpdateSyncO2OStatus with their own
 * marker value. On any other reply they throw, log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.TALNOVEL.Contracts;
using System.Data;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    public class CustomerFoodTypeService : ICustomerFoodTypeService
    {
        #region IO2O接口
        /// <summary>
        /// 下发餐饮接口(新)
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="url"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        public bool PostToO2O(Context ctx, int[] selectIds, string url, string accessToken)
        {
            // Each returned row is one category paired with one of its foods, so a category with
            // three foods yields three rows.
            var dtos = GetCustomerFoodTypesAndFoods(ctx, selectIds);
            // When no selected category passes the audit filter, no request is sent and the result
            // is false.
            if(dtos.Count > 0)
            {
                // The endpoint path is appended directly after the base url, so the base url must
                // already end with a slash.
                url = string.Format("{0}api/base/sync/comsumerCategoryAndBindGoods.action?access_token={1}", url, accessToken);
                // The grouping collapses the per-food rows back into categories: two rows for
                // category Id 7 with foods "F1" and "F2" become one entry for Id 7 with
                // goodsCodeList ["F1","F2"].
                var comsumerCategoryData = dtos
                    .GroupBy(x => new { x.Id, x.Number, x.ShopID, x.Name, x.FOrderNumber, x.FDelete })
                    .Select(g => new { g.Key.Id, g.Key.Number, g.Key.ShopID, g.Key.Name, g.Key.FOrderNumber, g.Key.FDelete,
                        goodsCodeList = g.Select(q => q.FoodNumber) }).ToList();
                var postData = new { comsumerCategory = comsumerCategoryData };
                try
                {
                    var resultStr = HttpHelper.PostGetString(url, KDObjectConverter.SerializeObject(postData), "application/json", 300000);
                    var jobject = JSONObject.Parse(resultStr);
                    string status = jobject.GetValue<string>("status", "");
                    // Only the exact text "ok" counts as success; any other status turns the
                    // reply's description into an exception, which the catch below logs and
                    // rethrows, so the caller sees an exception rather than false.
                    if (status == "ok")
                    {
                        // Marker 1 is written after a category-and-food sync.
                        this.UpdateSyncO2OStatus(ctx, dtos, 1);
                        return true;
                    }
                    else
                        throw new Exception(jobject.GetValue<string>("description", ""));
                }
                catch (Exception ex)
                {
                    Logger.Error("CustomerFoodTypeService.PostToO2O", "请求远程服务失败！", ex);
                    throw ex;
                }
            }
            return false;
        }
        /// <summary>
        /// 下发启停接口
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="url"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        public bool PostToDown(Context ctx, int[] selectIds, string url, string accessToken)
        {
            // The header-only query has no food join, so a category is included here even if it
            // has no food entries.
            var dtos = GetCustomerFoodTypes(ctx, selectIds);
            if (dtos.Count > 0)
            {
                url = string.Format("{0}api/base/comsumerCategory/StandUpAndDown.action?access_token={1}", url, accessToken);
                var postData = new
                {
                    type = "2",
                    comsumerCategoryList = dtos
                };
                try
                {
                    var resultStr = HttpHelper.PostGetString(url, KDObjectConverter.SerializeObject(postData), "application/json", 300000);
                    var jobject = JSONObject.Parse(resultStr);
                    string status = jobject.GetValue<string>("status", "");
                    if (status == "ok")
                    {
                        // Marker 2 is written after a start/stop post, overwriting a previous 1.
                        this.UpdateSyncO2OStatus(ctx, dtos, 2);
                        return true;
                    }
                    else
                        throw new Exception(jobject.GetValue<string>("description", ""));
                }
                catch (Exception ex)
                {
                    Logger.Error("CustomerFoodTypeService.PostToDown", "请求远程服务失败！", ex);
                    throw ex;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 获取WEB端商场分类信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private List<CustomerFoodTypeEntity> GetCustomerFoodTypesAndFoods(Context ctx, int[] selectIds)
        {
            var dtos = new List<CustomerFoodTypeEntity>();
            // The inner joins drop any category that has no name row for the user's locale, no
            // entries, or entries whose food id has no POS_FOODDEF row. FDelete maps FFORBIDSTATUS
            // 'A' to 0 and every other value to 1.
            var sql = string.Format(
@"SELECT a.FID, A.FNUMBER, A.FUSEORGID, L.FNAME, B.FFOODID, DEF.FNUMBER AS FOODNUMBER, A.FORDERBY,
CASE WHEN A.FFORBIDSTATUS = 'A' THEN 0 ELSE 1 END AS FDelete
FROM T_TALNOVEL_CustomerFoodType a
INNER JOIN T_TALNOVEL_CustomerFoodType_L L ON A.FID = L.FID AND L.FLocaleID = {0}
INNER JOIN T_TALNOVEL_CustomerFoodTypeEntry b ON a.FID = b.fid
INNER JOIN POS_FOODDEF DEF ON DEF.FOODID = B.FFOODID
WHERE A.FDOCUMENTSTATUS = 'C' AND A.FID IN ({1})",
                ctx.UserLocale.LCID,
                string.Join(",", selectIds));
            using (var reader = DBServiceHelper.ExecuteReader(ctx, sql))
            {
                while (reader.Read())
                {
                    var dto = new CustomerFoodTypeEntity();
                    dto.Id = Convert.ToInt32(reader["FID"]);
                    dto.Number = reader["FNUMBER"].ToString();
                    dto.ShopID = Convert.ToInt32(reader["FUSEORGID"]);
                    dto.Name = reader["FNAME"].ToString();
                    dto.FoodID = Convert.ToInt32(reader["FFOODID"]);
                    dto.FoodNumber = reader["FOODNUMBER"].ToString();
                    dto.FOrderNumber = Convert.ToInt32(reader["FORDERBY"]);
                    dto.FDelete = Convert.ToInt32(reader["FDelete"]);
                    dtos.Add(dto);
                }
            }
            return dtos;
        }
        /// <summary>
        /// 获取WEB端商场分类信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private List<CustomerFoodTypeEntity> GetCustomerFoodTypes(Context ctx, int[] selectIds)
        {
            var dtos = new List<CustomerFoodTypeEntity>();
            // Only audited headers (FDOCUMENTSTATUS 'C') are read. The category number goes into
            // GoodsCategoryNum rather than Number, which is the field the start/stop payload
            // carries.
            var sql = string.Format(
@"SELECT a.FID, A.FNUMBER, A.FUSEORGID FROM T_TALNOVEL_CustomerFoodType a
WHERE   FDOCUMENTSTATUS = 'C' AND A.FID IN ({1})",
                ctx.UserLocale.LCID,
                string.Join(",", selectIds));
            using (var reader = DBServiceHelper.ExecuteReader(ctx, sql))
            {
                while (reader.Read())
                {
                    var dto = new CustomerFoodTypeEntity();
                    dto.Id = Convert.ToInt32(reader["FID"]);
                    dto.GoodsCategoryNum = reader["FNUMBER"].ToString();
                    dto.ShopID = Convert.ToInt32(reader["FUSEORGID"]);
                    dtos.Add(dto);
                }
            }
            return dtos;
        }

        /// <summary>
        /// 更新数据同步状态到DB服务端
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="syncFoods"></param>
        /// <param name="status">状态</param>
        private void UpdateSyncO2OStatus(Context ctx, List<CustomerFoodTypeEntity> syncFoods, int status)
        {
            // The ids come from the same list that was posted. Rows repeated per food in PostToO2O
            // repeat an id in the IN list, which still updates each category once.
            var sql = string.Format("UPDATE T_TALNOVEL_CustomerFoodType SET FHASSENDO2O = {0} WHERE fid IN ({1})",
                status,
                string.Join(",", syncFoods.Select(x => x.Id)));
            DBServiceHelper.Execute(ctx, sql);
        }
    }
}
