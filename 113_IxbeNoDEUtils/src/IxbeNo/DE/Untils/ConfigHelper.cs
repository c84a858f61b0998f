/*
 * Reads and writes appSettings and connectionStrings entries through System.Configuration. The
 * getters read the configuration the running application has loaded and return an empty string on
 * any failure, including a missing key. The setters open the executable's config file, add or
 * overwrite the entry and save only the modified parts. They then refresh the section so that
 * later getters in this process see the new value. Setter errors are printed to the console and
 * are not thrown.
 */
using System;


using System.Linq;


using System.Configuration;

using System.Web;

using System.Web.Configuration;




namespace IxbeNo.DE.Untils

{
    /// <summary>
    /// Keeps no state of its own; every call rereads or reopens the configuration.
    /// </summary>
    public class ConfigHelper

    {

        #region AppSettings



        /// <summary>

        /// 从web.config中AppSettings取值

        /// 使用方法：ConfigHelper.GetAppSetting("key")    

        /// </summary>

        /// <param name="key"></param>

        /// <returns>key相对应的值，如果key不存在则返回空字符串</returns>

        public static string GetAppSetting(string key)

        {

            try

            {

                // A missing key makes the indexer return null, and the ToString call on null
                // throws; the catch turns that into string.Empty, so an absent key and an empty
                // value read the same.
                return ConfigurationManager.AppSettings[key].ToString();

            }

            catch (Exception)

            {

                return string.Empty;

            }

        }



        /// <summary>

        /// 设置web.config文件中<AppSettings>下节点的key和对应的值

        /// </summary>

        /// <param name="key"></param>

        /// <param name="value"></param>

        public static void SetAppSetting(string key, string value)

        {

            try

            {

                // OpenExeConfiguration(None) opens the application-level config file of the
                // current executable, and changes are saved to that file.
                System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // The check is needed because Settings.Add with an existing key appends the new
                // value to the old one, separated by a comma, and does not replace it.
                if (configuration.AppSettings.Settings.AllKeys.Contains(key))

                {

                    configuration.AppSettings.Settings[key].Value = value;

                }

                else

                {

                    configuration.AppSettings.Settings.Add(key, value);

                }



                // Modified mode writes back only the entries that changed.
                configuration.Save(ConfigurationSaveMode.Modified);



                //刷新指定的配置节

                ConfigurationManager.RefreshSection("appSettings");



            }



            catch (Exception ex)

            {

                // A failure such as an unwritable file is only printed, so the caller cannot tell
                // that nothing was saved.
                Console.WriteLine(ex);

            }



        }



        #endregion



        #region ConnectionStrings



        /// <summary>

        /// 从web.config中ConnectionStrings取链接

        /// 使用方法：ConfigHelper.GetConnectionString("key")    

        /// </summary>

        /// <param name="key"></param>

        /// <returns>key相对应的值，如果key不存在则返回空字符串</returns>

        public static string GetConnectionString(string key)

        {

            try

            {

                // ConnectionStringSettings.ToString returns the connection string itself; a
                // missing name gives null, the call on null throws, and the catch returns
                // string.Empty.
                return ConfigurationManager.ConnectionStrings[key].ToString();

            }

            catch (Exception)

            {

                return string.Empty;

            }

        }



        /// <summary>

        /// 设置web.config文件中<ConnectionStrings>下节点的key和对应的值

        /// </summary>

        /// <param name="key"></param>

        /// <param name="value"></param>

        public static void SetConnectionString(string key, string value)

        {

            try

            {

                System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);



                // An existing entry is updated in place, and only a name not yet present is added
                // as a new ConnectionStringSettings.
                if (configuration.ConnectionStrings.ConnectionStrings[key] != null) { configuration.ConnectionStrings.ConnectionStrings[key].ConnectionString = value; }

                else { configuration.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings(key, value)); }



                configuration.Save(ConfigurationSaveMode.Modified);



                //刷新指定的配置节

                ConfigurationManager.RefreshSection("connectionStrings");

            }

            catch (Exception ex)

            {

                // As with SetAppSetting, a failure is only printed and is not reported to the
                // caller.
                Console.WriteLine(ex);

            }



        }



        #endregion

    }

}
