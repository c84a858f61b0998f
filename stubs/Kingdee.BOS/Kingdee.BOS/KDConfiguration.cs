// Stand-in for the host platform: the host's configuration: values from the host settings
// (appSettings).
using System;
using System.Configuration;

namespace Kingdee.BOS
{
    public class KDConfiguration
    {
        private static readonly KDConfiguration current = new KDConfiguration();

        public static KDConfiguration Current { get { return current; } }

        /// <summary>The address of the cloud platform's open API (appSettings "MCloudOpenAPI").</summary>
        public string MCloudOpenAPI { get { return ConfigurationManager.AppSettings["MCloudOpenAPI"] ?? string.Empty; } }

        /// <summary>A host setting (appSettings) by its key; null when the settings hold none.</summary>
        public string GetAppSettingItemValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
