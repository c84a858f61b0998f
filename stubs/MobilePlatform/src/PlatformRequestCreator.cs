// Stand-in for the network's way to the mobile platforms: the requests a program makes to a platform's
// origin (https://api.weixin.qq.com ...) go to the address its settings name for that origin (appSettings
// key: the origin, value: e.g. http://127.0.0.1:8097), where stubs/MobilePlatform answers. Mono reads no
// system.net/webRequestModules, so the origins are registered in code: by PlatformRequestModule in a web
// site (Web.config's httpModules), or by Register.
using System;
using System.Configuration;
using System.Net;
using System.Web;

namespace MobilePlatform
{
    public class PlatformRequestCreator : IWebRequestCreate
    {
        private readonly string origin;

        public PlatformRequestCreator(string origin)
        {
            this.origin = origin;
        }

        public WebRequest Create(Uri uri)
        {
            return WebRequest.CreateDefault(new Uri(origin.TrimEnd('/') + uri.PathAndQuery));
        }

        /// <summary>Sends the requests to each platform origin the settings name (keys starting http:// or https://) to its address.</summary>
        public static void RegisterFromSettings()
        {
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (key.StartsWith("https://") || key.StartsWith("http://"))
                {
                    WebRequest.RegisterPrefix(key, new PlatformRequestCreator(ConfigurationManager.AppSettings[key]));
                }
            }
        }
    }

    /// <summary>Registers the settings' platform origins when the web site starts.</summary>
    public class PlatformRequestModule : IHttpModule
    {
        private static readonly object registered = new object();
        private static bool done;

        public void Init(HttpApplication context)
        {
            lock (registered)
            {
                if (!done) PlatformRequestCreator.RegisterFromSettings();
                done = true;
            }
        }

        public void Dispose()
        {
        }
    }
}
