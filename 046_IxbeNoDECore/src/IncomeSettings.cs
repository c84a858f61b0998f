/*
 * Loads the integration settings for the current organization once, in the constructor. The
 * platform secret, app ID and URL come from the JALMEREN_DevelopParameters set via
 * GetDevelopParameter. Note that FPlatformSecret is read from the parameter named FPlatformToken.
 * The pay service URL and secret are read from SYS_OPTION rows of the current organization.
 * FCompanyId is never filled here, so it stays null unless a caller sets it.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.Core
{
    public class IncomeSettings
    {
        public IncomeSettings(Context Context)
        {
            FPlatformSecret = GetDevelopParameter(Context, "FPlatformToken");
            FPlatformAppID = GetDevelopParameter(Context, "FPlatformAppID");
            FPlatformOpenUrl = GetDevelopParameter(Context, "FPlatformUrl");

            // Only audited ('C'), not forbidden ('A') options of the current organization,
            // numbered OptKDPayServer or OptKDPayToken, are returned. If neither exists, both pay
            // properties stay null.
            var result = DBUtils.ExecuteDynamicObject(Context, $"SELECT FNUMBER, STRVALUE FROM SYS_OPTION WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FUSEORGID = '{Context.CurrentOrganizationInfo.ID}' AND FNUMBER IN ('OptKDPayServer', 'OptKDPayToken')", null);
            foreach (var item in result)
            {
                if (item["FNUMBER"].ToString() == "OptKDPayServer")
                {
                    FPayServiceOpenUrl = item["STRVALUE"].ToString();
                }
                else
                {
                    // Any row that is not OptKDPayServer must be OptKDPayToken because of the IN
                    // filter, so it becomes the pay secret.
                    FPayServiceSecret = item["STRVALUE"].ToString();
                }
            }
          }        

        #region 属性

        /// <summary>
        /// 平台密钥
        /// </summary>
        public string FPlatformSecret { get; set; }
        /// <summary>
        /// 平台开放地址
        /// </summary>
        public string FPlatformOpenUrl { get; set; }
        /// <summary>
        /// 付款平台开放地址
        /// </summary>
        public string FPayServiceOpenUrl { get; set; }
        /// <summary>
        /// 付款平台密钥
        /// </summary>
        public string FPayServiceSecret { get; set; }
        /// <summary>
        /// 公司id
        /// </summary>
        public string FCompanyId { get; set; }
        /// <summary>
        /// 平台同步微信appid
        /// </summary>
        public string FPlatformAppID { get; set; }

        #endregion

        /// <summary>
        /// A missing parameter yields an empty string rather than null, so the three platform
        /// properties are never null after construction.
        /// </summary>
        public string GetDevelopParameter(Context ctx, string paramName)
        {
            var address = SystemParameterServiceHelper.GetParamter(ctx, 0L, 0L, "JALMEREN_DevelopParameters", paramName);
            if (address == null) return "";
            return address.ToString();
        }
    }
}
