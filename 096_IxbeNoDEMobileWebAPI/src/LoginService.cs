/*
 * Logs a mobile user into the platform from an HTTP request and writes the JSON result to the
 * response. Login builds form-login credentials from the arguments, ciphers the password and calls
 * the platform login. On success it may override the light-app id, then runs
 * ProcessWXPublicClient, which acts only when the user agent carries the micromessenger token and
 * neither the miniprogram nor the wxwork token. A nonzero code from that step ends the request as
 * a failure; otherwise the context is stored in the session and the shared context cache before
 * the success response.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Performance.Common;
using IxbeNo.DE.Mobile.Web.API;
using System;
using System.Text;
using System.Web;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.App;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.SCM.App.Core;
using System.IO;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Mobile.Web.API
{
    class LoginService
    {

        #region 登录接口
        /// <summary>
        /// 登录接口
        /// </summary>
        /// <param name="context"></param>
        /// <param name="loginArg"></param>
        public static void Login(HttpContext context, LoginArg loginArg)
        {
            Kingdee.BOS.Context bosContext;

            // Each call gets a new GUID as its user transaction id, so no two login attempts share
            // one.
            PerformanceContext performanceContext = PerformanceContext.Create();

            performanceContext.UserTransactionId = System.Guid.NewGuid().ToString();
            LoginInfo loginInfo = new LoginInfo
            {                        
                AuthenticateType = AuthenticationType.Normal,
                Lcid = 2052,
                PasswordIsEncrypted = true,
                LoginType = LoginType.Form,
            };
            loginInfo.Username = loginArg.UserName;
            loginInfo.Password = loginArg.Password;
            loginInfo.AcctID = loginArg.AcctId;
            // The plain password from the arguments is replaced by its cipher text here, which
            // matches PasswordIsEncrypted = true set above.
            loginInfo.Password = Kingdee.BOS.Util.ConfidentialDataSecurityUtil.CipherText(loginInfo.Password);
            var result = Kingdee.BOS.ServiceHelper.LoginServiceHelper.Login(performanceContext, "", loginInfo);

            // Both checks are needed, because a success flag with a null context would leave
            // nothing to store.
            if (result.IsSuccessByAPI && result.Context!=null)
            {
                bosContext = result.Context;
                // If either license flag is set, the light-app id is forced to the first entry of
                // Standard, before the client check and before the context is stored.
                if(Common.Core.MobileOrderVerification.IsSetPlusLicense||Common.Core.MobileOrderVerification.IsTrialVersion)
                {
                    bosContext.LightApp.appid = Core.Mobile.OrderLicenseConst.Standard[0];
                }               
                var processResult = ProcessWXPublicClient(context,bosContext, loginArg);
                // ProcessWXPublicClient returns ResponseCode values, whose Success is 0, so any
                // other code, such as CommonError 999, fails the login and nothing is stored.
                if (processResult.GetInt("code")!=0)
                {
                    BaseFunc.HandlerFailRespone(context,processResult.GetInt("code"), processResult.GetString("msg"), true);
                    return;
                }
                // The context is stored only after the client check passes: in this session under
                // mobilecontext, and in the shared cache keyed by user token.
                context.Session.Add("mobilecontext", bosContext);               
                Kingdee.BOS.Web.Core.CommonSession.AddOrUpdateContext(bosContext.UserToken, bosContext);
                BaseFunc.HandlerSuccessRespone(context, ResponseEnum.SUCCESS, null);
                return;
            }
            BaseFunc.HandlerFailRespone(context,ResponseEnum.LOGIN_FAIL,result.Message,true);
        }

        /// <summary>
        /// 公众号处理
        /// </summary>
        /// <param name="context"></param>
        /// <param name="loginArg"></param>
        /// <returns></returns>
        private static JSONObject ProcessWXPublicClient(HttpContext context, Kingdee.BOS.Context bosContext, LoginArg loginArg)
        {
            // A null user agent becomes empty so IndexOf cannot throw, and lowercasing makes
            // matching case-insensitive; a string with MicroMessenger and miniProgram skips the
            // block and returns Success.
            string userAgent = (context.Request.UserAgent ?? string.Empty).ToLowerInvariant();
            if (userAgent.IndexOf("micromessenger") != -1 && userAgent.IndexOf("miniprogram") == -1 && userAgent.IndexOf("wxwork") == -1)
            {
                // The three parameters are checked in this order, and only the first missing one
                // is reported.
                if (String.IsNullOrEmpty(loginArg.WXAppId))
                {
                    return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, "缺少appid参数，请检查微信授权链接", "");
                }
                if (String.IsNullOrEmpty(loginArg.WXModuleCode))
                {
                    return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, "缺少version参数，请检查微信授权链接", "");
                }
                if (String.IsNullOrEmpty(loginArg.WXCode))
                {
                    return BaseFunc.GetCommonResponse(ResponseCode.CommonError, null, "缺少code参数，请检查微信授权链接", "");
                }

                var orderLicenseService = Contracts.ServiceFactory.GetService<IxbeNo.DE.Contracts.Mobile.IMobileOrderLicenseService>(bosContext);
                // The version is set from the module code before binding, on the same context that
                // Login later stores.
                orderLicenseService.SetVersionByModuleCode(bosContext, loginArg.WXModuleCode);

                WeChatService service = new WeChatService();
                var rm = service.BindToCloudUser(bosContext, context, loginArg.WXAppId, loginArg.WXCode);
                return rm;
            }
            return BaseFunc.GetCommonResponse(ResponseCode.Success, null, "", "");
        }
        #endregion
    }
}
