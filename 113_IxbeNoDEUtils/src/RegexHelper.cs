/*
 * Format checks for phone numbers, e-mail addresses, accounts and passwords. Each check first
 * returns false for null or empty input and otherwise requires a regex match of the whole string.
 */
using System.Text.RegularExpressions;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// 正则匹配助手类

    /// </summary>

    public class RegexHelper

    {

        #region 定义正则表达式



        /// <summary>

        /// 定义11为手机号的正则表达式

        /// </summary>

        static string strPhoneRegex = @"^1[3-9][0-9]\d{8}$";



        /// <summary>

        /// 定义邮箱的正则表达式

        /// </summary>

        static string strEmailRegex = @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";



        /// <summary>

        /// 定义账号格式 6位及以上英文+数字组合的正则表达式

        /// </summary>

        static string strAccountRegex = @"^[A-Za-z0-9]{6,}$";



        /// <summary>

        /// 定义密码格式 6位及以上英文+数字组合的正则表达式

        /// </summary>

        static string strPasswordRegex = @"^[A-Za-z0-9]{6,}$";

        #endregion



        #region 判断是否符合正则表达式的方法

        /// <summary>

        /// 判断是否为规范的email地址格式

        /// </summary>

        /// <param name="email"></param>

        /// <returns></returns>

        public static bool MatchEmail(string email)

        {

            if (string.IsNullOrEmpty(email))

                return false;

            return Regex.IsMatch(email, strEmailRegex);

        }



        /// <summary>

        /// 判断是否为规范的手机号格式

        /// </summary>

        /// <param name="phone"></param>

        /// <returns></returns>

        public static bool MatchPhone(string phone)

        {

            if (string.IsNullOrEmpty(phone))

                return false;

            // Exactly 11 characters pass: 1, then a digit from 3 to 9, then nine more digits; in
            // .NET, \d also matches other Unicode decimal digits.
            return Regex.IsMatch(phone, strPhoneRegex);

        }



        /// <summary>

        /// 判断是否为至少6位的英文+数字的账号

        /// </summary>

        /// <param name="account"></param>

        /// <returns></returns>

        public static bool MatchAccount(string account)

        {

            if (string.IsNullOrEmpty(account))

                return false;

            // Any mix of at least six ASCII letters and digits passes, including all letters or
            // all digits, so abcdef and 123456 both match.
            return Regex.IsMatch(account, strAccountRegex);

        }



        /// <summary>

        /// 判断密码是否为至少6位有字母和数字组成

        /// </summary>

        /// <param name="password"></param>

        /// <returns></returns>

        public static bool MatchPassword(string password)

        {

            if (string.IsNullOrEmpty(password))

                return false;

            // This uses the same pattern as MatchAccount, so 123456 is accepted, and any symbol,
            // as in abc12!, causes a rejection.
            return Regex.IsMatch(password, strPasswordRegex);

        }

        #endregion

    }

}
