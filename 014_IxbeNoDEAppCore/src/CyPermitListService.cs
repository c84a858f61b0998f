/*
 * Checks a device or shop id against a remote licence whitelist. isPermitted forwards to
 * getCyWhiteList, which first asks a gateway for the check service URL and then gathers the serial
 * number and CDKEY that suit the request type. It signs the sorted parameters with an uppercase
 * MD5 over an uppercase URL encoding and posts them; only a response code of 1 means permitted.
 * Failures are reported through the ref message or the log, and all other paths return false.
 * CustomerException carries a numeric code and text in its own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using IxbeNo.DE.Contracts;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System.Web;
using System.Security.Cryptography;
using IxbeNo.DE.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.KDHttpUtility;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 客户自定义异常抛出
    /// </summary>
    public class CustomerException : Exception
    {
        /// <summary>
        /// The code and text live only in these fields; the base Exception message is left at its
        /// default.
        /// </summary>
        public int errorCode;
        public string errorMsg;

        public CustomerException(int errorCode,string errorMsg="")
        {
            this.errorCode = errorCode;
            this.errorMsg = errorMsg;
        }
    }

    /// <summary>
    /// 餐饮许可认证白名单
    /// </summary>
    public class CyPermitListService : ICyPermitListService
    {
        public bool isPermitted(Context ctx, string reqType, string id,ref string message)
        {
            // The id becomes the shopid parameter; reqType is passed last because it is the
            // optional parameter of getCyWhiteList.
            return getCyWhiteList(ctx, id, ref message ,reqType);
        }

        /// <summary>
        /// 请求云餐饮白名单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fMachineID"></param>
        /// <param name="reqType"></param>
        /// <returns></returns>
        private bool getCyWhiteList(Context ctx, string fMachineID,ref string message, string reqType = "cloud_YDT")
        {
            var flag = false;
            try
            {
                // 第一步获取云店通专通的地址
                string cyRequestUrl = GetServiceOpenUrl();
                // When no service URL is obtained, the method returns false without setting
                // message.
                if (!string.IsNullOrEmpty(cyRequestUrl))
                {
                    // A base ending in '/' gets the path appended directly, otherwise a '/' is
                    // inserted, so either form yields a single separator.
                    if (cyRequestUrl.EndsWith("/"))
                    {
                        cyRequestUrl = string.Format("{0}pubController/checkAuth.action", cyRequestUrl);
                    }
                    else
                    {
                        cyRequestUrl = string.Format("{0}/pubController/checkAuth.action", cyRequestUrl);
                    }
                    Dictionary<string, string> list = new Dictionary<string, string>();
                    list.Add("reqType", reqType);
                    //生成随机字符串
                    Guid giud = Guid.NewGuid();
                    string noce_str = giud.ToString();
                    list.Add("nonce_str", noce_str);
                    list.Add("clientID", "YOUR_CLIENT_ID");
                    list.Add("clientSecret", "YOUR_CLIENT_SECRET");
                    string clientSN = "";
                    string clientCDKEY = "";
                    // The three device types read SN and CDKEY from their own tables, and the
                    // mobile ordering type gets both from GetYddhOrderInformation. Any other
                    // reqType fails with a message before anything is posted.
                    switch (reqType)
                    {
                        case "cloud_DZC":
                            clientSN = GetSn(ctx);
                            clientCDKEY = GetCdkey(ctx);
                            list.Add("reqName", "电子秤设备");
                            break;
                        case "cloud_GWP":
                            clientSN = GetSn(ctx);
                            clientCDKEY = GetCdkey(ctx);
                            list.Add("reqName", "工位屏设备");
                            break;
                        case "cloud_YDT":
                            clientSN = GetSn(ctx);
                            clientCDKEY = GetCdkey(ctx);
                            list.Add("reqName", "云店通设备");
                            break;
                        case "cloudMobileOrder":
                            var YddhOrder = new GetYddhOrderInformation();
                            var snCdKey = YddhOrder.GetSnCdkey(ctx);
                            clientSN = snCdKey.sn;
                            clientCDKEY = snCdKey.cdkey;
                            list.Add("reqName", "移动订货");
                            break;
                        default:
                            message = "reqType传入错误！";
                            return false;
                    }
                    // A missing serial or key stops here with a message, so the request is never
                    // posted without both.
                    if (string.IsNullOrWhiteSpace(clientSN) || string.IsNullOrWhiteSpace(clientCDKEY))
                    {
                        message = "许可白名单，序列号、cdkey为空！";
                        return false;
                    }
                    list.Add("clientSN", clientSN);
                    list.Add("clientCDKEY", clientCDKEY);
                    list.Add("shopid", fMachineID);
                    //按key进行升序
                    var dic = list.OrderBy(o => o.Key).ToDictionary(p => p.Key, p => p.Value);
                    string paramValues = "";
                    foreach (var dicPair in dic.Values)
                    {
                        // 按key排序后依次拼接参数值
                        paramValues+=dicPair;
                    }
                    // The signed text is client id, SN, nonce, the sorted values (which already
                    // include these), client secret and CDKEY, in that order.
                    string paramValueAll = string.Format("{0}{1}{2}{3}{4}{5}", "YOUR_CLIENT_ID",clientSN,noce_str,paramValues,"YOUR_CLIENT_SECRET",clientCDKEY);
                    // UrlEncode yields only ASCII characters, so the ASCII encoding inside MD5
                    // loses nothing.
                    string encode = MD5(UrlEncode(paramValueAll));
                    list.Add("sign", encode);
                    var res = Post.PostGetJson<ApiPublicSerUrl>(cyRequestUrl, list);
                    // Any code other than 1 copies the server's message into the ref parameter and
                    // logs it with the code.
                    if (res.code == 1)
                    {
                        flag = true;
                    }
                    else
                    {
                        message = res.message;
                        Logger.Error("访问餐饮白名单返回信息：", string.Format("{0}/{1}", res.code, message));
                    }
                    return flag;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; message is left unchanged and false is returned.
                Logger.Error("访问餐饮白名单接口：", ex.Message);
            }
            return flag;
        }

        /// <summary>
        /// 获取服务链接
        /// </summary>
        /// <returns></returns>
        private string GetServiceOpenUrl()
        {
            string returnUrl = string.Empty;
            try
            {
                string Url = "http://service-gateway.example/OpenApi/public/getServiceUrl.action";
                Dictionary<string, string> list = new Dictionary<string, string>();
                // The nonce here is the local time to the second, not a GUID.
                list.Add("nonce_str", DateTime.Now.ToString("yyyyMMddHHmmss"));
                list.Add("shopTag", "checkAuth");
                list.Add("serviceType", "checkAuth");
                var res = Post.PostGetJson<ApiPublicSerUrl>(Url, list);
                if (res.code == 1)
                {
                    // Only code 1 yields a URL; otherwise, or on an exception, the empty string
                    // signals failure to the caller.
                    returnUrl = res.serviceUrl;
                }
                else
                {
                    Logger.Error("访问餐饮白名单-云店通接口-url", res.message);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("访问餐饮白名单-云店通接口-urlerror", ex.Message);
            }
            return returnUrl;
        }
        /// <summary>
        /// 使用MD5库函数进行加密
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string MD5(string s)
        {
            char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', };
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.ASCII.GetBytes(s);
            byte[] sss = md5.ComputeHash(bytes);
            int length = sss.Length;
            char[] c = new char[length * 2];
            int k = 0;
            for (int i = 0; i < length; i++)
            {
                byte byte0 = sss[i];
                // Each hash byte becomes two uppercase hex digits, high nibble first: 0x3A gives
                // "3A", so the 16-byte hash becomes 32 characters.
                c[k++] = hexDigits[byte0 >> 4 & 0xf];
                c[k++] = hexDigits[byte0 & 0xf];
            }
            return new string(c);
        }
        /// <summary>
        /// 逐字符URL编码，编码结果转为大写
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string UrlEncode(string str)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                // A character HttpUtility leaves alone encodes to itself (length 1) and is kept;
                // one that becomes %xx is uppercased, so '/' gives "%2F". A space encodes to "+",
                // also length 1, so the space itself is kept.
                if (HttpUtility.UrlEncode(c.ToString()).Length > 1)
                {
                    sb.Append(HttpUtility.UrlEncode(c.ToString()).ToUpper());
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private string GetSn(Context ctx)
        {
            StringBuilder strSql = new StringBuilder();
            // Takes the first returned row, and the query has no ORDER BY, so with several rows
            // the database decides which comes first; no rows gives an empty string.
            strSql.Append("select * from  t_talnovel_Storesn where fid IS NOT null;");
            var dyn = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString());
            if (dyn.Count() > 0)
            {
                return Convert.ToString(dyn[0]["SN"]).Trim();
            }
            return "";
        }
        /// <summary>
        /// 获取cdkey
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private string GetCdkey(Context ctx)
        {
            StringBuilder strSql = new StringBuilder();
            // Same pattern as GetSn, reading the CDKEY column.
            strSql.Append("select * from  t_talnovel_cdkey where fid IS NOT null;");
            var dyn = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString());
            if (dyn.Count() > 0)
            {
                return Convert.ToString(dyn[0]["CDKEY"]).Trim();
            }
            return "";
        }
    }
}
