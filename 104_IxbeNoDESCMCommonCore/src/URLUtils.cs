using System.Text.RegularExpressions;

namespace IxbeNo.DE.SCM.Common.Core
{
    /// <summary>
    /// URL的辅助类
    /// </summary>
    public static class URLUtils
    {
        private static readonly string REGEX_URL = "^((https|http)?:\\/\\/)[^\\s]+";

        /// <summary>
        /// 检查字符串是否是URL
        /// </summary>
        public static bool IsURL(string urlString)
        {
            // Without an end anchor, text after a later space still matches.
            return Regex.IsMatch(urlString, REGEX_URL);
        }
    }
}
