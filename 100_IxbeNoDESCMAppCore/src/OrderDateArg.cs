/*
 * Returns the dates on which ordering is scheduled for one organization within a requested range.
 * ExecuteService stores the context on the instance, turns the JSON parameter into an OrderDateArg
 * and hands it to getOrderDate, which reads that stored context, so getOrderDate depends on ctx
 * being set first. The dates come back as a JSON array of strings inside the mobile success
 * envelope.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;
using IxbeNo.DE.App.Core.Mobile;

namespace IxbeNo.DE.SCM.App.Core
{
    public class OrderDateService
    {
        public Context ctx { get; set; }

        /// <summary>
        /// 返回获取订货周期日期
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            this.ctx = ctx;
            OrderDateArg arg = KDObjectConverter.DeserializeObject<OrderDateArg>(parameter);
            JSONArray orderMenuList = getOrderDate(arg);
            return MobileCommonService.WrapSuccess(orderMenuList);
        }

        /// <summary>
        /// 获取订货周期
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public JSONArray getOrderDate(OrderDateArg arg)
        {
            // Style 21 formats as year-month-day plus time, and varchar(10) keeps only the first
            // ten characters, the year-month-day part. Both bounds are inclusive and are passed as
            // strings for the database to compare.
            string sql = string.Format(@"/*dialect*/ select Convert(varchar(10), FDate, 21) FDate from T_CD_OrderScheduling where FDATE >= @StartDate and FDATE <= @EndDate and FOrgId = {0}",
                arg.FOrgId);
            SqlParam[] sqlParams = new SqlParam[]
            {
                new SqlParam("@StartDate", KDDbType.String, arg.StartDate),
                new SqlParam("@EndDate", KDDbType.String, arg.EndDate)
            };
            DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.ctx, sql, null, null, CommandType.Text, sqlParams);
            JSONArray priceListInfo = new JSONArray();
            // No matching rows give an empty array, still wrapped as a success.
            for (int i = 0; i < result.Count; i++)
            {
                priceListInfo.Add(result[i]["FDate"]);
            }
            return priceListInfo;
        }
    }

    public class OrderDateArg
    {
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public int FOrgId { get; set; }
    }
}
