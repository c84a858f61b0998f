/*
 * Reports the file version of IxbeNo.DE.Core.dll. It looks for the file first in the app domain's
 * base directory, then in the configured PrivateBinPath, then in ApplicationBase. It returns
 * "*.*.*.*" when none of them holds the file.
 */
using System;
using System.IO;
using System.Diagnostics;

using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 产品版本号管理器
    /// </summary>
    public class CYProductVersionManager
    {
        private static readonly string MAIN_VERSION_FILE_NAME = "IxbeNo.DE.Core.dll";

        public static string GetProcutVersion()
        {
            string version = GetProcutVersionFromFile();

            // Only an empty string triggers the placeholder; a file without version information
            // yields a null FileVersion, which is returned as is.
            if (version == string.Empty)
            {
                return "*.*.*.*";
            }

            return version;

        }



        private static string GetProcutVersionFromFile()
        {
            string mainVersionFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MAIN_VERSION_FILE_NAME);

            if (File.Exists(mainVersionFilePath))
            {
                return FileVersionInfo.GetVersionInfo(mainVersionFilePath).FileVersion;
            }
            else
            {
                if (AppDomain.CurrentDomain.SetupInformation != null)
                {

                    // PrivateBinPath is only probed when it is configured.
                    if (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath != null)
                    {
                        mainVersionFilePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath, MAIN_VERSION_FILE_NAME);

                        if (File.Exists(mainVersionFilePath))
                        {
                            return FileVersionInfo.GetVersionInfo(mainVersionFilePath).FileVersion;
                        }
                    }


                    // ApplicationBase is checked even when PrivateBinPath was set but did not hold
                    // the file.
                    mainVersionFilePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, MAIN_VERSION_FILE_NAME);

                    if (File.Exists(mainVersionFilePath))
                    {
                        return FileVersionInfo.GetVersionInfo(mainVersionFilePath).FileVersion;
                    }

                }
            }

            return string.Empty;
        }
    }
}
