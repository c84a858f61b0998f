/*
 * Builds a SHA-1 check value: the given strings are sorted ordinally, joined with no separator and
 * hashed through FormsAuthentication, which returns uppercase hex.
 */
using System;


using System.Linq;


using System.Security.Cryptography;

using System.Web.Security;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// SHA工具

    /// 用于对接任务成果，接口的安全校验

    /// </summary>

    public class KDSHAUtli

    {

        /// <summary>

        /// 排序拼接后SHA1加密字符串

        /// </summary>

        /// <param name="data">待加密的字符串</param>

        /// <returns>加密后的字符串</returns>

        public static string YzjShaEncrypt(params string[] data)

        {

            // The sort works in place and reorders an array passed in by the caller; ordinal order
            // puts uppercase first, so {"b","A","a"} joins to "Aab".
            Array.Sort(data, StringComparer.Ordinal);

            String resultString = System.String.Join("", data);

            string main = FormsAuthentication.HashPasswordForStoringInConfigFile(resultString, "SHA1");

            return main;

        }

    }

}
