/*
 * Exposes an action on a BaseController subclass that returns the server's clock reading as a JSON
 * string.
 */
using IxbeNo.DE.Exchange.Area.Base;
using IxbeNo.DE.Utils;
using System;

namespace IxbeNo.DE.Exchange.Area.OpenHelp
{
    /// <summary>
    /// 时间服务控制器
    /// </summary>
    public class TimeController : BaseController
    {
        /// <summary>
        /// 获取系统当前时间，主要用于保持前后端时间一致
        /// </summary>
        /// <returns></returns>
        public string ServerTime()
        {
            // DateTime.Now is the server's local time, not UTC.
            return JSONHelper.Serialize(DateTime.Now);
        }
    }
}
