/*
 * Publishes the selected marketing scheme calendars to the O2O platform. SyncToO2O checks the
 * selection and takes the distinct ids. GetCalendars then reads each calendar's header and entries
 * in one query and groups them into one object per calendar, with Day turning each entry row into
 * a dictionary. The list is posted as JSON {data: [...]} to the schemeCalendar action, and only an
 * "error" value of "ok" counts as success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.CRM.Contracts;

namespace IxbeNo.DE.CRM.App.Core
{
    /// <summary>
    /// 营销方案日历：把勾选的日历及其每日方案发布到O2O平台
    /// </summary>
    public class SchemeCalendarService : ISchemeCalendarService
    {
        /// <summary>
        /// The same list builds the SELECT columns and the keys of each day, so a name added here
        /// must exist on T_CRM_SchemeCalendarEntry and is also sent to the platform.
        /// </summary>
        private static readonly string[] SchemeColumns = { "FFOODPRICESCHEME", "FSTORESCHEME", "FCONSUMESCHEME", "FDISCOUNTSCHEME", "FMARKETINGSCHEME",
            "FCONVERTINTEGRALSCHEME", "FNORMALDISCPREFSCHEME", "FBUYTAKESENDSCHEME", "FGIFTFOODSCHEME", "FGIFTCOUPONSCHEME" };

        /// <summary>
        /// O2O同步营销方案日历：成功时平台返回 error=ok，否则 message 为平台的 description 或请求的错误
        /// </summary>
        public bool SyncToO2O(Context ctx, ListSelectedRowCollection selectRowCollection, string url, string accessToken, out string message)
        {
            message = "";
            if (selectRowCollection == null || selectRowCollection.Count <= 0)
            {
                message = "未勾选发布数据！";
                return false;
            }
            // PrimaryKeyValue must parse as Int64, and this happens outside the try. Distinct
            // leaves one id when several selected rows belong to the same calendar.
            List<long> selectIds = selectRowCollection.Select(r => Int64.Parse(r.PrimaryKeyValue)).Distinct().ToList();
            List<object> calendars = GetCalendars(ctx, selectIds);
            // The inner join drops calendars that have no entries, so this case also covers a
            // selection in which none of the calendars has dates.
            if (calendars.Count == 0)
            {
                message = "勾选的营销方案日历没有日期明细！";
                return false;
            }
            // The url is concatenated directly, so it must end with '/'.
            url = $"{url}api/base/sync/schemeCalendar.action?access_token={accessToken}";
            string strRequestBody = KDObjectConverter.SerializeObject(new { data = calendars });
            try
            {
                string responseBody = HttpHelper.PostGetString(url, strRequestBody, "application/json", 300000);
                Logger.Info(this.GetType().FullName, $"营销方案日历发布O2O！response:{responseBody}");
                JSONObject jsonResult = JSONObject.Parse(responseBody);
                // A missing or any other error value falls through with the platform's description
                // as the message.
                if (Convert.ToString(jsonResult.Get("error")) == "ok")
                {
                    return true;
                }
                message = Convert.ToString(jsonResult.Get("description"));
            }
            catch (Exception ex)
            {
                message = ex.Message;
                Logger.Error(GetType().FullName, "请求远程服务失败！", ex);
            }
            return false;
        }

        /// <summary>
        /// 日历（编码、名称、使用组织、是否禁用）及其按日期排列的每日方案
        /// </summary>
        private List<object> GetCalendars(Context ctx, List<long> selectIds)
        {
            // One parameter is made per id, so ids 5 and 9 give IN (@FID0,@FID1).
            var paramList = new List<SqlParam> { new SqlParam("@localID", KDDbType.Int32, ctx.UserLocale.LCID) };
            for (int i = 0; i < selectIds.Count; i++)
            {
                paramList.Add(new SqlParam("@FID" + i, KDDbType.Int64, selectIds[i]));
            }
            // The name comes through a left join, so a missing translation gives DBNull, which
            // Convert.ToString turns into "".
            string sql = @"SELECT SC.FID, SC.FNUMBER, SCL.FNAME, SC.FUSEORGID, ORG.FNUMBER AS FORGNUMBER, SC.FFORBIDSTATUS,
 SCE.FDATE, SCE.FISENABLE, SCE." + string.Join(", SCE.", SchemeColumns) + @"
 FROM T_CRM_SchemeCalendar SC
 INNER JOIN T_CRM_SchemeCalendarEntry SCE ON SCE.FID = SC.FID
 LEFT JOIN T_CRM_SchemeCalendar_L SCL ON SCL.FID = SC.FID AND SCL.FLOCALEID = @localID
 LEFT JOIN T_ORG_ORGANIZATIONS ORG ON ORG.FORGID = SC.FUSEORGID
 WHERE SC.FID IN (" + string.Join(",", selectIds.Select((id, i) => "@FID" + i)) + @")
 ORDER BY SC.FID, SCE.FDATE";
            DataTable rows = DBUtils.ExecuteDataSet(ctx, sql, paramList).Tables[0];
            // Because of the ORDER BY and the way GroupBy keeps the order of first appearance,
            // calendars come out in FID order and their days in date order.
            return rows.Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt64(r["FID"])).Select(g =>
            {
                DataRow head = g.First();
                return (object)new
                {
                    CalendarID = g.Key,
                    CalendarNo = Convert.ToString(head["FNUMBER"]),
                    CalendarName = Convert.ToString(head["FNAME"]),
                    ShopID = Convert.ToInt64(head["FUSEORGID"]),
                    ShopNo = Convert.ToString(head["FORGNUMBER"]),
                    FDelete = Convert.ToString(head["FFORBIDSTATUS"]) == "A" ? 0 : 1,
                    Days = g.Select(Day).ToList()
                };
            }).ToList();
        }

        /// <summary>
        /// 一天的方案：日期、是否启用、各类方案内码（无方案为0）
        /// </summary>
        private static Dictionary<string, object> Day(DataRow row)
        {
            var day = new Dictionary<string, object>
            {
                { "FDATE", Convert.ToDateTime(row["FDATE"]).ToString("yyyy-MM-dd") },
                { "FISENABLE", Convert.ToString(row["FISENABLE"]) == "1" ? 1 : 0 }
            };
            foreach (string column in SchemeColumns)
            {
                // A null scheme column is sent as 0.
                day[column] = row.IsNull(column) ? 0L : Convert.ToInt64(row[column]);
            }
            return day;
        }
    }
}
