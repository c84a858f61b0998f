using System;
using System.Text.RegularExpressions;

namespace IxbeNo.DE.Business
{
    /// <summary>
    /// Every Is* check except IsNotNull passes its input straight to Regex.IsMatch, which throws
    /// ArgumentNullException on null. Call IsNotNull first when the input may be null.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 小型整数格式正则表达式
        /// </summary>
        private const string SMALLINTEGER = @"^\d{1,2}$";

        /// <summary>
        /// 整数格式正则表达式
        /// </summary>
        private const string INTEGER = @"^\d+$";

        /// <summary>
        /// 浮点数格式正则表达式
        /// </summary>
        private const string DOUBLE = @"^\d{0,10}(\.\d{0,2})?$";

        /// <summary>
        /// 用户名格式正则表达式
        /// </summary>
        private const string USERNAME = @"^\d{1,5}$";

        /// <summary>
        /// 用户密码格式正则表达式
        /// </summary>
        private const string PASSWORD = @"^\d{1,5}$";

        /// <summary>
        /// 房间格式正则表达式
        /// </summary>
        private const string ROOMNO = @"^[0-9a-zA-Z]{1,4}$";

        /// <summary>
        /// 安全字符格式正则表达式
        /// </summary>
        private const string SAFESTRING = @"^[\u4E00-\u9FA5A-Za-z0-9 /]+$";

        /// <summary>
        /// 优先级
        /// </summary>
        private const string PRIORITYSTRING = @"^\d{1,2}$";

        /// <summary>
        /// 时间格式正则表达式
        /// </summary>
        private const string TIMESTRING = @"^(([1-5]\d)|(\d)|(60))(\.\d{1,3})?$";

        /// <summary>
        /// 检查字符串是否非空
        /// </summary>
        /// <param name="chkStr">要检查的字符串</param>
        /// <returns>检查字符串是否非空</returns>
        public static bool IsNotNull(string chkStr)
        {
            // True for any non-empty string, including whitespace such as " ".
            return !string.IsNullOrEmpty(chkStr);
        }

        /// <summary>
        /// 检查字符串是否是小型整数格式
        /// </summary>
        /// <param name="inStr">要检查的字符串</param>
        /// <returns>字符串是否是小型整数格式</returns>
        public static bool IsSmallInteger(string inStr)
        {
            return Regex.IsMatch(inStr, SMALLINTEGER);
        }

        /// <summary>
        /// 检查字符串是否是整数格式
        /// </summary>
        /// <param name="inStr">要检查的字符串</param>
        /// <returns>字符串是否是整数格式</returns>
        public static bool IsInteger(string inStr)
        {
            return Regex.IsMatch(inStr, INTEGER);
        }

        /// <summary>
        /// 检查字符串是否是浮点数格式
        /// </summary>
        /// <param name="inStr">要检查的字符串</param>
        /// <returns>字符串是否是浮点数格式</returns>
        public static bool IsDouble(string inStr)
        {
            // Allows up to 10 integer digits and up to 2 decimals. Because every part is optional,
            // "", "." and "12." also match, while "-1" and "1.234" do not.
            return Regex.IsMatch(inStr, DOUBLE);
        }

        /// <summary>
        /// 检查字符串是否是用户名格式
        /// </summary>
        /// <param name="inStr">要检查的字符串</param>
        /// <returns>字符串是否是用户名格式</returns>
        public static bool IsUserName(string inStr)
        {
            return Regex.IsMatch(inStr, USERNAME);
        }

        /// <summary>
        /// 检查字符串是否是用户密码格式
        /// </summary>
        /// <param name="inStr">要检查的字符串</param>
        /// <returns>字符串是否是用户密码格式</returns>
        public static bool IsPassword(string inStr)
        {
            return Regex.IsMatch(inStr, PASSWORD);
        }

        /// <summary>
        /// 检查字符串是否是房间格式
        /// </summary>
        /// <param name="inStr">要检查的字符串</param>
        /// <returns>字符串是否是房间格式</returns>
        public static bool IsRoomNO(string inStr)
        {
            return Regex.IsMatch(inStr, ROOMNO);
        }

        /// <summary>
        /// 检查字符串是否是安全字符格式
        /// </summary>
        /// <param name="inStr">要检查的字符串</param>
        /// <returns>字符串是否是安全字符格式</returns>
        public static bool IsSafeString(string inStr)
        {
            return Regex.IsMatch(inStr, SAFESTRING);
        }

        /// <summary>
        /// 获取src中第一个key=value中key对应的value
        /// </summary>
        /// <param name="src">字符串</param>
        /// <param name="key">键</param>
        /// <returns>值</returns>
        public static string GetSearchString(string src, string key)
        {
            // The key is inserted into the pattern unescaped, so any regex metacharacters in it
            // act as pattern syntax. The match includes the "key=" prefix and stops at the first
            // character outside the class, e.g. "a=1;b=2" with key "b" gives "b=2".
            Regex regex = new Regex(String.Format(@"(?<![0-9a-zA-Z_]){0}=[0-9a-zA-Z~!@#$%^&*()-+.\\]*", key));
            if (!regex.IsMatch(src))
                return String.Empty;

            return regex.Match(src).Value;
        }

        /// <summary>
        /// 获取完整字符 获取src中第一个key=value中key对应的value
        /// </summary>
        /// <param name="src">字符串</param>
        /// <param name="key">键</param>
        /// <returns>值</returns>
        public static string GetSearchStringValue(string src, string key)
        {
            string searchStr = GetSearchString(src, key);
            if (String.IsNullOrEmpty(searchStr))
                return String.Empty;

            // Strips the "key=" prefix from the matched text. For "a=1;b=2" with key "b", this
            // returns "2". No match, or a null or empty match, returns an empty string.
            return Regex.Replace(searchStr,
                String.Format(@"{0}=(?<val>[0-9a-zA-Z~!@#$%^&*()-+.\\]*)", key),
                @"${val}");
        }

        /// <summary>
        /// 获取url中的服务器地址
        /// </summary>
        /// <param name="url">地址信息</param>
        /// <returns>服务器地址(包含端口)</returns>
        public static string GetServerHost(string url)
        {
            Regex regex = new Regex(@"(http|https)://(?<Server>([^/]+?(:\d+)?))/", RegexOptions.Compiled);
            Match match = regex.Match(url);
            return match.Success ? match.Result("${Server}") : String.Empty;
        }

        /// <summary>
        /// 优先级
        /// </summary>
        /// <param name="inStr"></param>
        /// <returns></returns>
        public static bool IsValidPriority(string inStr)
        {
            // Uses the SMALLINTEGER pattern, so one or two digits, "0" to "99", pass.
            return Regex.IsMatch(inStr, SMALLINTEGER);
        }

        /// <summary>
        /// 是否是合法时间
        /// </summary>
        /// <param name="inStr"></param>
        /// <returns></returns>
        public static bool IsValidTimeString(string inStr)
        {
            // Accepts whole values 0 to 60 with up to three decimals: "60.5" matches, "61" and
            // "5." do not.
            return Regex.IsMatch(inStr, TIMESTRING);
        }

        /// <summary>
        /// 判断字符串是否日期
        /// </summary>
        /// <param name="str">待验证的字符串</param>
        /// <returns>判断结果</returns>
        public static bool IsDate(string str)
        {
            try
            {
                // Parses with the current culture, so the same text can pass on one machine and
                // fail on another. Null and malformed input are caught and return false.
                DateTime.Parse(str);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
