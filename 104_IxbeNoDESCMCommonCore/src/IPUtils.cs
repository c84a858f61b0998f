/*
 * Returns the client address, taking the first entry of the X-Forwarded-For header when present
 * and otherwise the direct connection address.
 */
using System.Web;

namespace IxbeNo.DE.SCM.Common.Core
{
    /// <summary>
    /// IP处理类
    /// </summary>
    public static class IPUtils
    {
        /// <summary>
        /// 获取客户IP
        /// </summary>
        public static string GetClientIP(HttpContext httpContext)
        {
            HttpRequest request = httpContext.Request;
            string ip = string.Empty;

            if (!string.IsNullOrEmpty(httpContext.Request.ServerVariables["HTTP_X_FORWARDED_FOR"]))
            {
                ip = httpContext.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].Split(',')[0].Trim();
            }
            else
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }

            return ip;
        }
    }
}
