/*
 * Holds the shared result codes and their message texts, which the services pass to BaseFunc's
 * response builders, for example InvalidParam when no organization is given and CommonError in a
 * catch block. Codes and messages sit in two classes whose fields have the same names, so each
 * code is paired with its text by name. Every field also carries a Description attribute.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.JSON;
using System.ComponentModel;

namespace IxbeNo.DE.SCM.App.Core.Common
{
    class CommonResponse
    {
        public  CommonResponse()
        {
            
        }
    }
    public class ResponseCode
    {
        public ResponseCode()
        {
        }

        [Description("未知错误")]
        public static int Unknow = -1;
        [Description("成功")]
        public static int Success = 0;
        [Description("非法参数")]
        public static int InvalidParam = 1;
        /// <summary>
        /// The services in this program send a DataNotFound message together with
        /// ResponseCode.Success, not with code 2, when a query returns nothing.
        /// </summary>
        [Description("查询不到数据")]
        public static int DataNotFound = 2;
        [Description("部分成功")]
        public static int PartSuccess = 100;
        [Description("常见错误")]
        public static int CommonError = 999;
        [Description("微信授权码code已过期")]
        public static int WXCodeInvalid = 40000;
    }

    /// <summary>
    /// Each text is looked up by the same field name as its code, for example
    /// ResponseCode.InvalidParam goes with ResponseMessage.InvalidParam.
    /// </summary>
    public class ResponseMessage
    {
        public ResponseMessage()
        {
        }
        [Description("未知错误")]
        public static string Unknow = "未知错误";
        [Description("成功")]
        public static string Success = "成功";
        [Description("非法参数")]
        public static string InvalidParam = "非法参数，请按接口规范传递参数";
        [Description("查询不到数据")]
        public static string DataNotFound = "查询不到数据";
        [Description("部分成功")]
        public static string PartSuccess = "部分成功，详见返回信息";
        [Description("常见错误")]
        public static string CommonError = "服务端处理异常";
        [Description("微信授权码code已过期")]
        public static string WXCodeInvalid = "微信授权码code已过期";
    }
}
