/*
 * Handles the mobile login call. It checks that the request file name maps to MOBILE and requires
 * Action and PosData in the posted JSON given to the constructor. When Action is LOGIN, it
 * deserializes PosData as LoginArg and hands it to LoginService.Login together with the
 * HttpContext. The class implements IRequiresSessionState, so ASP.NET makes Session available
 * during the request. Any other Action passes the checks, but this handler writes no reply for it.
 */
using Kingdee.BOS.JSON;
using System;
using System.Diagnostics;
using System.Threading;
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
    public class GalvivioMobileLoginHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        private JSONObject _param { get; set; }
        #region IHttpHandler 成员

        /// <summary>
        /// Returning true tells ASP.NET it may reuse this instance for later requests.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public GalvivioMobileLoginHandler(JSONObject param)
        {
            this._param = param;
        }
        /// <summary>
        /// Login runs synchronously inside ProcessRequest, with no separate end step as in the
        /// asynchronous handlers.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            Request(context);
        }

        public void Request(HttpContext context)
        {
            string action = string.Empty;   // 接口名称
            string posData = string.Empty;  // Post 参数
            string formId = string.Empty;   // 表单标识
            string kdKey = string.Empty;    // KEY,登录成功后有值
            try
            {
                var bdebug = BaseFunc.bDebug;
                Stopwatch sw = new Stopwatch();
                int key = 0;
                if (bdebug)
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

                JSONObject jsonMsg =  this._param;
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
                // Action is upper-cased after trimming, so " login " and "Login" both reach this
                // branch. No session context or license is checked before login.
                if (action == "LOGIN")   // 登录处理(无校验)
                {
                    if (bdebug)
                    {
                        // This log line also records the managed thread id, which the other
                        // handlers' timing lines do not.
                        BaseFunc.DebugLog(string.Format("开始登录之前的耗时，key:{0}，action:{1}，time：{2}，ThreadID:{3}", key, action, sw.ElapsedMilliseconds, Thread.CurrentThread.ManagedThreadId));
                        sw.Restart();
                    }
                    posData = jsonMsg.GetString("PosData");

                    //这里可以执行完整的登录过程
                    LoginService.Login(context, KDObjectConverter.DeserializeObject<LoginArg>(posData));

                    if (bdebug)
                    {
                        BaseFunc.DebugLog(string.Format("登录完成的耗时，key:{0}，action:{1}，time：{2}，ThreadID:{3}", key, action, sw.ElapsedMilliseconds, Thread.CurrentThread.ManagedThreadId));
                        sw.Stop();
                    }
                    return;
                }
            }
            catch (Exception exp)
            {
                // Exceptions reaching here, including those from deserializing PosData or from
                // Login, are reported as OTHER_ERROR and logged.
                BaseFunc.HandlerFailRespone(context, ResponseEnum.OTHER_ERROR, exp.Message);
            }
        }

        #endregion
    }
}
