/*
 * Returns the JS-SDK signature configuration a mobile page needs, choosing the backing service by
 * the app type in posData. posData is checked and deserialized as in the other handlers, failing
 * with InvalidParam or CommonError. The service result is returned as is, without a BaseFunc
 * wrapper.
 */
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.DE.SCM.App.Core;
using System;
using System.Web;


namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 获取JS-SDK权限签名配置
    /// </summary>
    class GetJssdkConfig : MobileApiServiceBase
    {
        /// <summary>
        /// 服务入口
        /// </summary>
        public override JSONObject Execute(string formId,string posData,Context BOSContext,HttpContext context)
        {
            //参数校验
            if (string.IsNullOrWhiteSpace(posData))
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam,
                    string.Format(("参数posData不允许为空")));
            }

            //解析posData数据
            var request = new RequestPosData();
            try
            {
                request = KDObjectConverter.DeserializeObject<RequestPosData>(posData);
            }
            catch (Exception ex)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError,
                    string.Format("{0}:{1}", ("反序列化posData出错"), ex.Message));
            }

            // MobileAppType is an int here, so no string parsing is needed. An int with no
            // matching enum member is still accepted by the cast and falls through to the else
            // branch.
            var appType = (MobileAppType)request.MobileAppType;

            // This empty object is replaced in each branch that returns, so it only gives
            // jsSignConfig its type.
            var jsSignConfig = new JSONObject();


            // WeChat and EnterpriseWeChat share WeChatService, which also needs OrgId and AppId,
            // while WeChatCompany signs from PageUrl alone. Any other type throws
            // ArgumentOutOfRangeException instead of returning an error reply, so the exception
            // leaves Execute.
            if (appType == MobileAppType.WeChat || appType == MobileAppType.EnterpriseWeChat)
            {
                var service = new WeChatService();
                jsSignConfig = service.GetSDKConfig(BOSContext, request.OrgId, request.AppId, request.PageUrl);
            }
            else if (appType == MobileAppType.WeChatCompany)
            {
                var service = new WeChatCompanyService();
                jsSignConfig = service.GetSDKConfig(BOSContext, request.PageUrl);
            }
            else
            {
                // 抛出类型异常
                throw new ArgumentOutOfRangeException("mobileAppType");
            }

            return jsSignConfig;
        }

        /// <summary>
        /// Signature request. PageUrl is used by every branch, but OrgId and AppId only by the
        /// WeChat and EnterpriseWeChat branch.
        /// </summary>
        class RequestPosData
        {
            /// <summary>
            /// 移动应用类型
            /// </summary>
            public int MobileAppType { get; set; }

            /// <summary>
            /// 账套ID
            /// </summary>
            public long OrgId { get; set; }

            /// <summary>
            /// 企业微信AppId/微信公众号AppId
            /// </summary>
            public string AppId { get; set; }

            /// <summary>
            /// 当前页面链接
            /// </summary>
            public string PageUrl { get; set; }
        }
    }
}
