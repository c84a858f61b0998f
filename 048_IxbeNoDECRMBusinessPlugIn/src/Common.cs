/*
 * These are static helpers for the CRM plug-ins. GetClientIP takes the caller's IP address from
 * the current ASP.NET request. GetMac resolves that address to a MAC through the Windows ARP API,
 * and GetStationIdByMac looks up the station registered for that MAC. GetPresentAmount passes its
 * arguments to the shared service helper. The MAC lookup works only for hosts that the server can
 * reach by ARP, and it needs an active HTTP request.
 */
using System.ComponentModel;
using System.Web;
using IxbeNo.DE.Common;
using System.Runtime.InteropServices;
using System.Text;
using System;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("COMMON")]
    public class Common : DECommon
    {
        /// <summary>
        /// 业务缓存-MAC地址
        /// </summary>
        private static string mac;

        /// <summary>
        /// 业务缓存-MAC信息
        /// </summary>
        private static long macinfo;

        [DllImport("Ws2_32.dll")]
        public static extern int inet_addr(string ip);

        [DllImport("Iphlpapi.dll")]
        public static extern uint SendARP([In] Int32 dest, [In] Int32 soc, ref Int64 mac, [In][Out] ref Int32 len);

        public static string GetClientIP()
        {

            // REMOTE_ADDR is read from HttpContext.Current, so this must run inside an HTTP
            // request.
            string ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

            return ip;

        }

        public static DynamicObjectCollection GetPresentAmount(Kingdee.BOS.Context ctx
            , string sCardKind, decimal dAmt, DateTime dDate, long lUseOrgID)
        {
            // The card kind, amount, date and use organization are passed through unchanged.
            return IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetPresentAmount(ctx, sCardKind, dAmt, dDate, lUseOrgID);

        } 
         
        /// <summary>
        /// 查询本机所对应的站点信息
        /// </summary>
        /// <param name="ctx"></param>
        public static long GetStationIdByMac(Kingdee.BOS.Context ctx)
        {
            long rslt = 0;
            string clientIP = GetClientIP();
            //查询客户端MAC地址
            string clientMac = GetMac(clientIP);
            //获取站点id
            rslt = CommonServiceHelper.GetStationIdByMac(ctx, clientMac);
            // The station lookup runs even when GetMac returns "Error!".
            return rslt;
        }

        /// <summary>
        /// 根据客户端ip获取mac地址
        /// </summary>
        /// <param name="deIP"></param>
        /// <returns></returns>
        public static string GetMac(string deIP)
        {
            // inet_addr returns the IPv4 address as a 32-bit value in network byte order, which is
            // the form SendARP expects.
            Int32 ldest = inet_addr(deIP); //目的地的ip 

            // Locals are used so that calls running at once keep their own result.
            long macinfo = new Int64();
            // len starts at 6, the byte length of a MAC address, and SendARP writes the address
            // bytes into macinfo.
            Int32 len = 6;
            // The result code is not checked. On failure macinfo stays 0, which the zero test
            // below turns into "Error!".
            SendARP(ldest, 0, ref macinfo, ref len);

            // The bytes land in memory order, so the first MAC byte ends up lowest. MAC
            // 00-1A-2B-3C-4D-5E becomes "5e4d3c2b1a00".
            string mac = macinfo.ToString("x12");
            StringBuilder sb = new StringBuilder();
            string bytePair;
            int i = 0;
            if (mac != "000000000000" && mac.Length == 12)
            {
                while (i < 12)
                {
                    // The loop reads hex pairs from the right, with i = 0 taking offset 10 and i =
                    // 10 taking offset 0. This rebuilds the wire order: "5e4d3c2b1a00" gives
                    // "00-1A-2B-3C-4D-5E".
                    bytePair = mac.Substring(10 - i, 2);
                    sb.Append(bytePair.ToUpper());
                    if (i != 10)
                    {
                        sb.Append("-");
                    }
                    i = i + 2;
                }
                mac = sb.ToString();
            }
            else
            {
                mac = "Error!";
            }
            // The separators are stripped, so the result is 12 upper-case hex digits, such as
            // "001A2B3C4D5E", or "Error!".
            mac = mac.Replace(":", "");
            mac = mac.Replace("-", "");
            return mac;
        }
    }
}
