/*
 * Echoes selected properties of the current BOS Context back to the client, wrapped in a
 * code/data/msg object with ResponseEnum.SUCCESS. posData, formId and the HttpContext are ignored,
 * and there is no failure branch.
 */
using Kingdee.BOS.JSON;
using Kingdee.BOS;
using System.Web;


namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 查询当前上下文信息
    /// </summary>
    class QueryContext : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId, string posData, Context BOSContext, HttpContext context)
        {
            // Some keys differ from the property they carry: DBid holds DBId, STimeZone holds the
            // system time zone and UTimeZone holds the current user's time zone. Clients must read
            // these exact spellings.
            JSONObject data = new JSONObject();
            data.Add("ClientType", BOSContext.ClientType);
            data.Add("CurrentOrganizationInfo", BOSContext.CurrentOrganizationInfo);
            data.Add("CustomName", BOSContext.CustomName);
            data.Add("DBid", BOSContext.DBId);
            data.Add("DataCenterName", BOSContext.DataCenterName);
            data.Add("DatabaseType", BOSContext.DatabaseType);
            data.Add("DisplayVersion", BOSContext.DisplayVersion);
            data.Add("GDCID", BOSContext.GDCID);
            data.Add("IsCH_ZH_AutoTrans", BOSContext.IsCH_ZH_AutoTrans);
            data.Add("LogLocale", BOSContext.LogLocale);
            data.Add("STimeZone", BOSContext.SystemTimeZone);
            data.Add("SessionId", BOSContext.SessionId);
            data.Add("UTimeZone", BOSContext.CurrentUserTimeZone);
            data.Add("UseLanguages", BOSContext.UseLanguages);
            data.Add("UserId", BOSContext.UserId);
            data.Add("UserLocale", BOSContext.UserLocale);
            data.Add("UserName", BOSContext.UserName);
            data.Add("UserToken", BOSContext.UserToken);
            data.Add("WeiboAuthInfo", BOSContext.WeiboAuthInfo);

            // The envelope is built by hand with lowercase code, data and msg keys rather than
            // through BaseFunc.GetCommonResponse.
            JSONObject returnjson = new JSONObject();
            returnjson.Add("code", ResponseEnum.SUCCESS);
            returnjson.Add("data", data);
            returnjson.Add("msg", "");
            return returnjson;
        }
    }
}
