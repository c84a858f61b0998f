/*
 * Serves mobile business calls for a session that has already logged in. It checks the request
 * path and the posted Action and PosData parameters, and takes the BOS Context stored under the
 * session key mobilecontext. It then confirms the license, creates the helper class named by
 * Action by reflection, and runs it. Every failure is written as a {code, data, msg} reply through
 * BaseFunc and ends the request. The posted JSON arrives through the constructor instead of being
 * read from the body here.
 */
using Kingdee.BOS.JSON;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using IxbeNo.DE.SCM.App.Core;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Mobile;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.DE.Mobile.Web.API.MobileApiFactory;
using IxbeNo.DE.Mobile.Web.API.MobileApiInterface;
using Kingdee.BOS.Util;
using Kingdee.BOS;namespace IxbeNo.DE.Mobile.Web.API
{
    /// <summary>
    /// 移动接口主Handler
    /// </summary>
    public class GalvivioMobileBusiHandler : HttpAsyncHandler
    {
        /// <summary>
        /// The posted request JSON supplied by whoever builds the handler. Request reads Action,
        /// PosData and FormId from it.
        /// </summary>
        private JSONObject _param { get; set; }
        public GalvivioMobileBusiHandler(JSONObject param)
        {
            this._param = param;
        }

        public override void BeginProcess(HttpContext context)
        {
            // The whole request is handled synchronously inside BeginProcess, and EndProcess is
            // called after it.
            Request(context);
            EndProcess();
        }

        public void Request(HttpContext context)
        {
            string action = string.Empty;   // 接口名称
            string posData = string.Empty;  // Post 参数
            string formId = string.Empty;   // 表单标识
            string kdKey = string.Empty;    // KEY,登录成功后有值
            int key = 0;
            try
            {
                var bdebug = BaseFunc.bDebug;
                Stopwatch sw = new Stopwatch();
                if (bdebug)
                {
                    Random random = new Random();
                    // The random key ties together the before and after timing log lines of one
                    // request.
                    key = random.Next();
                    sw.Start();
                }
                string actionMethod = BaseFunc.GetActionMethod(context).ToUpper();
                if (actionMethod != "MOBILE")
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.UNDEFINE_API, "接口不存在。");
                    return;
                }
                JSONObject jsonMsg = this._param;
                if (ObjectUtils.IsNullOrEmpty(jsonMsg))
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_PARAM, "参数错误，请检查。");
                    return;
                }

                // 判断post的参数是否存在
                if (!jsonMsg.ContainsKey("Action") || !jsonMsg.ContainsKey("PosData"))
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_PARAM, "参数错误，请检查。");
                    return;
                }

                action = jsonMsg.GetString("Action").Trim().ToUpper();
                posData = jsonMsg.GetString("PosData");
                formId = jsonMsg.GetString("FormId");
                Context ctx = context.Session["mobilecontext"] as Context;
                if (ctx == null)
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_CONTEXT, "上下文为空！", false);
                    return;
                }
                // Outside trial mode, the license is checked once per session, and a true
                // mobileLicAuth skips the check. Code 0 from CheckAndGrantAuth grants access and
                // clears mobileLicIsTrial, and code 5 grants access and sets it. Any other code is
                // sent back to the client as the license service's own JSON.
                if (!MobileOrderVerification.IsTrialVersion)
                {
                    object oAuth = context.Session["mobileLicAuth"];
                    if (oAuth == null || !(bool)oAuth)
                    {
                        LicenseService Service = new LicenseService();
                        JSONObject tempResult = Service.CheckAndGrantAuth(ctx);
                        int rcode = tempResult.GetInt("code");
                        if (rcode == 0)
                        {
                            context.Session.Add("mobileLicAuth", true);
                            context.Session.Remove("mobileLicIsTrial");
                        }
                        else if (rcode == 5)
                        {
                            context.Session.Add("mobileLicAuth", true);
                            context.Session.Add("mobileLicIsTrial", true);
                        }
                        else
                        {
                            BaseFunc.ResponeHandler(context, tempResult);
                            return;
                        }
                    }
                }
                IMobileOrderLicenseService srv = ServiceFactory.GetService<IMobileOrderLicenseService>(ctx);

                // Even with a license, each Action is checked against what the purchased edition
                // allows. This refusal is not logged.
                if (!srv.IsApiCanUse(ctx, action))
                {
                    BaseFunc.HandlerFailRespone(context, 1, "当前购买的版本无法访问该接口", false);
                    return;
                }

                if (bdebug)
                {
                    BaseFunc.DebugLog(string.Format("开始业务逻辑之前的耗时，key:{0}，action:{1}，time：{2}", key, action, sw.ElapsedMilliseconds));
                    sw.Restart();
                }
                JSONObject result = new JSONObject();
                // Action selects the class, so Action "order" resolves to
                // IxbeNo.DE.Mobile.Web.API.Helper.ORDER. That class must be in this assembly
                // and implement IApiServiceExecute.
                string className = string.Format("IxbeNo.DE.Mobile.Web.API.Helper.{0}", action);


                string assemblyName = "IxbeNo.DE.Mobile.Web.API";
                // Creation and execution are caught separately. A class that cannot be created is
                // reported as a bad Action and logged with its message only, while an exception
                // thrown inside Execute is logged with the original exception.
                IApiServiceExecute obj = null;
                try
                {
                    obj = MobileApiFactory.ApiServiceFactory.CreateInstance<IApiServiceExecute>(className, assemblyName);
                }
                catch (Exception ex)
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_ACTION, string.Format("Action参数错误，无法处理该请求。详细错误：{0}", ex.Message), true);
                    return;
                }
                try
                {
                    result = obj.Execute(formId, posData, ctx, context);
                }
                catch (Exception ex)
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_ACTION, string.Format("服务端处理异常。详细错误：{0}", ex.Message), ex);
                    return;
                }
                if (bdebug)
                {
                    BaseFunc.DebugLog(string.Format("业务逻辑完成的耗时，key:{0}，action:{1}，time：{2}", key, action, sw.ElapsedMilliseconds));
                    sw.Stop();
                }
                // A null result writes nothing here, so the reply is whatever Execute wrote to the
                // context itself, if anything.
                if (result != null)
                {
                    BaseFunc.ResponeHandler(context, result);
                }
            }
            catch (Exception exp)
            {
                // Any exception not caught above is reported as OTHER_ERROR and logged, because
                // the three-argument call defaults needLog to true.
                BaseFunc.HandlerFailRespone(context, ResponseEnum.OTHER_ERROR, exp.Message);
            }
        }
    }
}
