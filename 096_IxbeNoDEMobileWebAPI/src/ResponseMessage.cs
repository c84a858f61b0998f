/*
 * Message texts that pair by field name with ResponseCode; InvalidParam, for example, goes with
 * code 1. The Description attribute holds a short label, and the field value holds the fuller
 * text, which for some codes is longer.
 */
namespace IxbeNo.DE.Mobile.Web.API
{
    /// <summary>
    /// 响应信息
    /// </summary>
    public class ResponseMessage
    {
        [System.ComponentModel.Description("未知错误")]
        public static string Unknow = "未知错误";
        [System.ComponentModel.Description("成功")]
        public static string Success = "成功";
        [System.ComponentModel.Description("非法参数")]
        public static string InvalidParam = "非法参数，请按接口规范传递参数";
        [System.ComponentModel.Description("查询不到数据")]
        public static string DataNotFound = "查询不到数据";
        [System.ComponentModel.Description("部分成功")]
        public static string PartSuccess = "部分成功，详见返回信息";
        [System.ComponentModel.Description("常见错误")]
        public static string CommonError = "服务端处理异常";
    }
}
