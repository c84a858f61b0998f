// Stand-in for the host platform: the host settings the stand-in reads: the running program's
// config file (connection string "KingdeeBOS", appSettings "MetadataPath" for form descriptions).
using System;
using System.Configuration;
using System.IO;

namespace Kingdee.BOS.Host
{
    public static class HostSettings
    {
        // Read once, as the connection string (HostDatabase).
        private static string metadataPath;

        public static string MetadataPath
        {
            get
            {
                string p = metadataPath = metadataPath ?? ConfigurationManager.AppSettings["MetadataPath"];
                if (string.IsNullOrEmpty(p)) return null;
                return Path.IsPathRooted(p) ? p : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p);
            }
        }
    }
}
