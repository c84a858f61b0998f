/*
 * Numeric result codes, each labeled by a Description attribute. Success 0 and CommonError 999
 * equal SUCCESS and OTHER_ERROR in ResponseEnum, so Login can test either kind against zero.
 */
namespace IxbeNo.DE.Mobile.Web.API
{
    /// <summary>
    /// 响应码
    /// </summary>
    public class ResponseCode
    {
        [System.ComponentModel.Description("未知错误")]
        public static int Unknow = -1;
        [System.ComponentModel.Description("成功")]
        public static int Success = 0;
        [System.ComponentModel.Description("非法参数")]
        public static int InvalidParam = 1;
        [System.ComponentModel.Description("查询不到数据")]
        public static int DataNotFound = 2;
        [System.ComponentModel.Description("部分成功")]
        public static int PartSuccess = 100;
        [System.ComponentModel.Description("常见错误")]
        public static int CommonError = 999;
    }
}
