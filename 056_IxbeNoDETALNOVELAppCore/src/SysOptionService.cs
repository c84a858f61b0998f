/*
 * Pushes selected general system options to a remote shop-settings endpoint, and reads one
 * option's value for one organization. PostToO2O loads the chosen options with GetSysOption, wraps
 * them in a JSON body and posts it. It treats only a reply whose status is "ok" as success.
 * GetSysOptionValue gets its row from GetOrgSysOption, then turns the stored string into a typed
 * value based on the option's value type.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.SysOption;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 常规参数设置
    /// </summary>
    public class SysOptionService : IxbeNo.DE.TALNOVEL.Contracts.ISysOptionService
    {
        /// <summary>
        /// 常规参数推送
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        public bool PostToO2O(Context ctx, int[] selectIds,string url, string accessToken)
        {
            // GetSysOption returns null, not an empty collection, when no row matches, so this
            // check is what makes the method return false for ids that match no audited option in
            // the user's locale.
            var list = GetSysOption(ctx, selectIds);
            if (list != null)
            {
                // The base url is joined straight to the path, so the caller's url must already
                // end where "api/..." can follow; the access token goes in the query string.
                url = string.Format("{0}api/base/shopsettings.action?access_token={1}", url, accessToken);
                //将参数对象转换成集合
                var lstObj = new List<object>();
                foreach (var item in list)
                {
                    // Every column goes through ToString, so all fields are sent as strings,
                    // including the 0/1 FDelete flag.
                    object FMasterOutStockEntity_FEntity_ItemId = new
                    {
                        FBILLNO = item["FID"].ToString(), // 常规参数内码
                        FMASTERORGID = item["FUSEORGID"].ToString(),// 组织ID
                        FNUMBER = item["FNUMBER"].ToString(), // 常规参数编码
                        FNAME = item["FNAME"].ToString(), // 常规参数名称
                        FTYPEID = item["FTYPEID"].ToString(), // 常规参数类型
                        VALUETYPE = item["VALUETYPE"].ToString(), // 值类型
                        STRVALUE = item["STRVALUE"].ToString(), // 参数默认值
                        FDelete = item["FDelete"].ToString() //参数启用状态
                    };
                    
                    lstObj.Add(FMasterOutStockEntity_FEntity_ItemId);
                }

                //转换成实体类，方便转成json格式
                var submitData = new Dictionary<String, List<object>>()
                {
                    { "Data", lstObj } //模型项 标签
                };
                try
                {
                    // Only a status of exactly "ok" counts as success. Any other status, including
                    // a missing one (read as ""), becomes an exception carrying the reply's
                    // description, so it reaches the same logging path as a transport error.
                    string result = IxbeNo.DE.Core.O2O.HttpHelper.PostGetString(url, KDObjectConverter.SerializeObject(submitData), "application/json", 300000);
                    JSONObject jsonReturn = JSONObject.Parse(result);
                    string status = jsonReturn.GetValue<string>("status", "");
                    if (status == "ok")
                        return true;
                    else
                        throw new Exception(jsonReturn.GetValue<string>("description", ""));
                }
                catch (Exception ex)
                {
                    // The error is logged and then rethrown. Callers therefore get true, false for
                    // no matching rows, or an exception.
                    Kingdee.BOS.Log.Logger.Error("SysOptionService.PostToO2O", "请求远程服务失败！", ex);
                    throw ex;
                }
            }
            return false;
        }
       
        /// <summary>
        /// 获取常规参数设置信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetSysOption(Context ctx, int[] selectIds)
        {
            // Only audited options (FDOCUMENTSTATUS 'C') with a name row in the user's locale are
            // read. FDelete is 0 when FFORBIDSTATUS is 'A' and 1 for any other status.
            string sql =
                string.Format( @"SELECT  A.FID ,
        FUSEORGID ,
        FNUMBER ,
        FNAME ,
        FTYPEID ,
        VALUETYPE ,
        STRVALUE ,
        CASE FFORBIDSTATUS
          WHEN 'A' THEN 0
          ELSE 1
        END AS FDelete
FROM    SYS_OPTION A
        INNER JOIN SYS_OPTION_L L ON A.FID = L.FID
                                     AND L.FLOCALEID = {0}
WHERE   FDOCUMENTSTATUS = 'C' AND A.FID IN ({1})", ctx.UserLocale.LCID, string.Join(",", selectIds));
            var cons = DBUtils.ExecuteDynamicObject(ctx, sql);
            // An empty result is turned into null, and PostToO2O relies on that.
            if (cons.Count > 0)
            {
                return cons;
            }
            return null;
        }

        /// <summary>
        /// 获取指定常规参数值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctx">上下文</param>
        /// <param name="optionNo">参数编码</param>
        /// <param name="orgId">组织内码</param>
        /// <returns></returns>
        public T GetSysOptionValue<T>(Context ctx, string optionNo, int orgId)
        {
            // GetOrgSysOption returns a new SysOption with untouched fields when no row matches,
            // so the switch then works on those untouched values.
            var option = GetOrgSysOption(ctx, optionNo, orgId);
            object value = null;
            switch (option.ValueType)
            {
                case SysOptionValueType.Boolean:
                    // Only the exact string "1" gives true; "true", "0" or any other text gives
                    // false.
                    value = (option.StringValue == "1") ? true : false;
                    break;
                case SysOptionValueType.Double:
                    value = Convert.ToDouble(option.StringValue);
                    break;
                case SysOptionValueType.Int:
                    value = Convert.ToInt32(option.StringValue);
                    break;
                case SysOptionValueType.DateTime:
                    value = Convert.ToDateTime(option.StringValue);
                    break;
                case SysOptionValueType.String:
                    value = Convert.ToString(option.StringValue);
                    break;
                // Enum options are kept as their raw string, so reading one needs T = string.
                case SysOptionValueType.Enum:
                    value = option.StringValue;
                    break;
                default:
                    break;
            }
            // The type must match exactly, with no conversion. An Int option stored as "5" gives 5
            // for T = int but 0 for T = long. A Double option "2.5" gives 2.5 for T = double.
            if (value == null || value.GetType() != typeof(T))
                return default(T);
            return (T)value;
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="optionNo"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public SysOption GetOrgSysOption(Context ctx, string optionNo, int orgId)
        {
            SysOption model = new SysOption();
            // Restricts to one organization's audited, non-forbidden option. The option number is
            // bound as a parameter, and null becomes an empty string.
            string sql = string.Format(
          @"SELECT  A.FID ,
        FUSEORGID ,
        FNUMBER ,
        FNAME ,
        FTYPEID ,
        VALUETYPE ,
        STRVALUE 
FROM    SYS_OPTION A
        INNER JOIN SYS_OPTION_L L ON A.FID = L.FID
                                     AND L.FLOCALEID = {0}
WHERE   FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND A.FUSEORGID={1} AND A.FNUMBER=@FNUMBER", ctx.UserLocale.LCID, orgId);
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql, new SqlParam("@FNUMBER", KDDbType.String, optionNo ?? string.Empty)))
            {
                // If several rows match, each overwrites the model, so the last row read wins.
                while (reader.Read())
                {
                    model.Id = Convert.ToInt32(reader["FID"]);
                    model.OptionNo = reader["FNUMBER"].ToString();
                    model.StringValue = reader["STRVALUE"].ToString();
                    model.TypeId = Convert.ToInt32(reader["FTYPEID"]);
                    model.ValueType = (SysOptionValueType)Convert.ToInt32(reader["VALUETYPE"]);
                }
            }
            return model;
        }
    }
}
