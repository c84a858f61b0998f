/*
 * Serves both login and business calls in one handler that reads the posted body itself instead of
 * receiving parsed JSON. The body is read as UTF-8, URL-decoded as GB2312 and parsed. LOGIN goes
 * to LoginService, and LICAUTHSERVICE runs the license grant and records it in the session. Every
 * other Action needs that recorded grant and an edition check, and then runs a helper created by
 * reflection from the Action name. Debug timing is switched by this class's own private bDebug.
 */
using Kingdee.BOS.JSON;
using System;
using System.Diagnostics;
using System.Web;
using System.Text;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.DE.SCM.App.Core;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Mobile;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using IxbeNo.DE.Mobile.Web.API.MobileApiFactory;
using IxbeNo.DE.Mobile.Web.API.MobileApiInterface;

namespace IxbeNo.DE.Mobile.Web.API
{
    /// <summary>
    /// 移动接口主Handler
    /// </summary>
    public class GalvivioMobileNewHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState, System.Web.SessionState.IReadOnlySessionState
    {
        /// <summary>
        /// This flag is separate from BaseFunc.bDebug, so setting that one does not turn on timing
        /// here.
        /// </summary>
        static bool bDebug = false;

        #region IHttpHandler 成员

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string action = string.Empty;   // 接口名称
            string posData = string.Empty;  // Post 参数
            string formId = string.Empty;   // 表单标识
            string kdKey = string.Empty;    // KEY,登录成功后有值
            try
            {
                Stopwatch sw = new Stopwatch();
                int key = 0;
                if (bDebug)
                {
                    Random random = new Random();
                    key = random.Next();
                    sw.Start();
                }
                string actionMethod = BaseFunc.GetActionMethod(context).ToUpper();
                if (actionMethod != "MOBILE")
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.UNDEFINE_API, "接口不存在。");
                    return;
                }

                #region 获取post传过来的json字符串并格式化为JSONObject
                string posStr = BaseFunc.GetRequest(context);
                //解决乱码问题
                posStr = HttpUtility.UrlDecode(posStr, Encoding.GetEncoding("GB2312"));
                JSONObject jsonMsg = JSONObject.Parse(posStr);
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
                #endregion
                if (action == "LOGIN")   // 登录处理(无校验)
                {
                    if (bDebug)
                    {
                        BaseFunc.DebugLog(string.Format("开始登录之前的耗时，key:{0}，action:{1}，time：{2}", key, action, sw.ElapsedMilliseconds));
                        sw.Restart();
                    }
                    posData = jsonMsg.GetString("PosData");

                    //这里可以执行完整的登录过程
                    LoginService.Login(context, KDObjectConverter.DeserializeObject<LoginArg>(posData));

                    if (bDebug)
                    {
                        BaseFunc.DebugLog(string.Format("登录完成的耗时，key:{0}，action:{1}，time：{2}", key, action, sw.ElapsedMilliseconds));
                        sw.Stop();
                    }
                    return;
                }
                // Uses HttpContext.Current rather than the context argument, and both refer to the
                // request being processed. LOGIN, handled above, is the only action allowed
                // without a context in session.
                Context ctx2 = HttpContext.Current.Session["mobilecontext"] as Context;
                if (ctx2 == null)
                {
                    BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_CONTEXT, "上下文为空！");
                    return;
                }

                // Authorization is an explicit call here, and its result is returned as it is.
                // Only code 0 sets mobileLicAuth, unlike the business handler, which runs the
                // grant itself and also accepts code 5.
                if (action == "LICAUTHSERVICE")   // 授权
                {
                    LicenseService Service = new LicenseService();

                    JSONObject result = Service.CheckAndGrantAuth(ctx2);
                    //授权成功，记录标志位
                    if (result.GetInt("code") == 0)
                    {
                        HttpContext.Current.Session.Add("mobileLicAuth", true);
                    }
                    BaseFunc.ResponeHandler(context, result);
                    return;
                }
                else
                {
                    // 直接判断登录标志位
                    object oAuth = context.Session["mobileLicAuth"];
                    // Without an earlier successful LICAUTHSERVICE call in this session, every
                    // other action is refused with ERROR_CRM_AUTH.
                    if (oAuth==null || (bool)oAuth == false)
                    {
                        BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_CRM_AUTH, "该用户未获取到许可");
                        return;
                    }

                    IMobileOrderLicenseService service = ServiceFactory.GetService<IMobileOrderLicenseService>(ctx2);

                    if (!service.IsApiCanUse(ctx2, action))
                    {
                        BaseFunc.HandlerFailRespone(context, 1, "当前购买的版本无法访问该接口");
                        return;
                    }

                    if (bDebug)
                    {
                        BaseFunc.DebugLog(string.Format("开始业务逻辑之前的耗时，key:{0}，action:{1}，time：{2}", key, action, sw.ElapsedMilliseconds));
                        sw.Restart();
                    }
                    JSONObject result = new JSONObject();
                    string className = string.Format("IxbeNo.DE.Mobile.Web.API.Helper.{0}", action);
                        string assemblyName = "IxbeNo.DE.Mobile.Web.API";
                        IApiServiceExecute obj = null;
                    // Creation and execution share one try, so an exception inside Execute is also
                    // reported as an Action error. The log then records an exception built from
                    // the message, not the original one.
                    try
                    {
                        obj= MobileApiFactory.ApiServiceFactory.CreateInstance<IApiServiceExecute>(
                            className, assemblyName);
                        result = obj.Execute(formId, posData, ctx2, context);
                    }
                    catch (Exception ex)
                    {
                        BaseFunc.HandlerFailRespone(context, ResponseEnum.ERROR_ACTION, string.Format("Action参数错误，无法处理该请求。详细错误：{0}", ex.Message));
                        return;
                    }

                    if (bDebug)
                    {
                        BaseFunc.DebugLog(string.Format("业务逻辑完成的耗时，key:{0}，action:{1}，time：{2}", key, action, sw.ElapsedMilliseconds));
                        sw.Stop();
                    }
                    // A null result writes nothing, leaving the reply to whatever Execute wrote
                    // itself.
                    if (result != null)
                    {
                        BaseFunc.ResponeHandler(context, result);
                    }
                }
            }
            catch (Exception exp)
            {
                // Anything not handled above ends as OTHER_ERROR and is logged, including
                // exceptions from LoginService or the license service.
                BaseFunc.HandlerFailRespone(context, ResponseEnum.OTHER_ERROR, exp.Message);
            }
        }

        #endregion
    }
}
