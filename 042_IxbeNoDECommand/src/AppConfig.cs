/*
 * Builds one process-wide configuration object on first use. The constructor reads each value from
 * app settings through ConfigHelper and derives the site root from the current HTTP request, and
 * getInstance hands out that one cached instance. Values are read once and never reloaded, so the
 * first call must happen while an HTTP request is in progress.
 */
using System.Collections.Generic;
using IxbeNo.DE.Untils;
using System.Web;
namespace IxbeNo.DE.Command
{
    public sealed class AppConfig
    {
        private AppConfig()
        {
            int iValue = 1;
            // TryParse does not throw on a missing or non-numeric setting, so construction goes on
            // either way.
            int.TryParse(ConfigHelper.GetAppSetting("displayCount"), out iValue);

            this.displayCount = iValue;

            this.shopLogoFolder = ConfigHelper.GetAppSetting("shopFolder");
            this.serverPath = HttpContext.Current.Request.Url.AbsoluteUri.Remove(HttpContext.Current.Request.Url.AbsoluteUri.Length - HttpContext.Current.Request.Url.PathAndQuery.Length + 1);
            this.yzjAppId = ConfigHelper.GetAppSetting("yzjappid");
            this.yzjAutoLoginAppsecret = ConfigHelper.GetAppSetting("autoLoginAppsecret");

            this.kingdeeCloud_client_id = ConfigHelper.GetAppSetting("kingdeeCloud_client_id");
            this.kingdeeCloud_client_secret = ConfigHelper.GetAppSetting("kingdeeCloud_client_secret");
            this.kingdeeCloud_Api_url = ConfigHelper.GetAppSetting("kingdeeCloud_Api_url");
            this.bossreport_GuestUrl = ConfigHelper.GetAppSetting("bossreport_GuestUrl");
            this.cashOrderFolder = ConfigHelper.GetAppSetting("cashOrderFolder");
        }
        /// <summary>
        /// 小票机配置通知时显示的订单数量
        /// </summary>
        public int displayCount { get; private set; }
        /// <summary>
        /// 门店 Logo 网站资源地址
        /// </summary>
        public string shopLogoFolder { get; private set; }

        public string cashOrderFolder { get; private set; }
        /// <summary>
        /// 网站域名路径
        /// </summary>
        public string serverPath { get; private set; }
        /// <summary>
        /// 云之家Appid
        /// </summary>
        public string yzjAppId { get; private set; }
        /// <summary>
        /// 云之家免登陆Appsecret
        /// </summary>
        public string yzjAutoLoginAppsecret { get; private set; }
        /// <summary>
        /// 云家小助手接口应用ID
        /// </summary>
        public string kingdeeCloud_client_id { get; private set; }
        /// <summary>
        /// 云家小助手接口应用Secret
        /// </summary>
        public string kingdeeCloud_client_secret { get; private set; }
        /// <summary>
        /// 云家小助手接口相关地址
        /// </summary>
        public string kingdeeCloud_Api_url { get; private set; }
        /// <summary>
        /// 云之家门店老板报表游客登陆地址
        /// </summary>
        public string bossreport_GuestUrl { get; private set; } 
        /// <summary>
        /// Lock object guarding the one-time creation of _appConfig.
        /// </summary>
        private static readonly object _object = new object();
        private static AppConfig _appConfig;

        /// <summary>
        /// 方法描述:获取配置实例
        /// </summary>
        /// <returns>配置Instance</returns>
        public static AppConfig getInstance()
        {
            // Skips the lock once the instance exists, so later calls cost only a null check.
            if (_appConfig == null)
            {
                lock (_object)
                {
                    // Checked again inside the lock because another thread may have built the
                    // instance while this one waited; without it two instances could be created.
                    if (_appConfig == null)
                    {
                        _appConfig = new AppConfig();
                    }
                }
            }

            return _appConfig;
        }


    }
}
