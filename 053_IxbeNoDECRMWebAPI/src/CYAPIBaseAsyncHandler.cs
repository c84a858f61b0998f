/*
 * Serves a JSON web API as an asynchronous HTTP handler. The requested file name picks the action,
 * and the request body is parsed into a ContactInfo. Login, logout, session lookup and the
 * data-center list are handled here. Logged-in sessions live in a static dictionary keyed by user
 * token, guarded by one lock and shared by every request. For data actions with a live session,
 * the reply is left to the operation chosen by OperatorFactory, which writes it on a thread-pool
 * thread; in every other case the reply is written here and the returned operation only completes
 * the request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Util;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App;
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Performance.Common;
using Kingdee.BOS.Authentication;
using Newtonsoft;
using Newtonsoft.Json;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.ServiceHelper.CRM;
using IxbeNo.DE.CRM.Web.API.Operator;
using System.Collections.Concurrent;


namespace IxbeNo.DE.CRM.Web.API
{
    public class CYAPIBaseAsyncHandler : IHttpAsyncHandler, System.Web.SessionState.IRequiresSessionState
    {
    
        /// <summary>
        /// 7,200,000 ms is two hours; it is added to the login time to give each session a fixed
        /// expiry.
        /// </summary>
        private const double ExpireMilliSeconds = 7200000;        
        /// <summary>
        /// Guards every access to sessionList, which all requests share across threads.
        /// </summary>
        private static object lockobj = new object();
        /// <summary>
        /// Maps a user token to its login Context and expiry time. Entries are added only by Login
        /// and removed only on logout or when an expired token is looked up.
        /// </summary>
        private static  Dictionary<string, Tuple<Context,DateTime>> sessionList = new Dictionary<string, Tuple<Context,DateTime>>();
        
               
        /// <summary>
        /// Stores or replaces the token's entry and resets its expiry to now plus two hours, so a
        /// repeated token simply overwrites the old context.
        /// </summary>
        private static void AddOrUpdateSession(string userToken,Context context)
        {
                 //锁定对象
                lock (lockobj)
                {
                   
                   sessionList[userToken]= new Tuple<Context, DateTime>(context, DateTime.Now.AddMilliseconds(ExpireMilliSeconds));
                }

     
       
        }
             
        /// <summary>
        /// An unknown token is ignored, so logout reports success even when no session exists.
        /// </summary>
        private static void RemoveSession(string userToken)
        {     
            //锁定对象
            lock (lockobj)
            {
                //检查session是否存在
                if (sessionList.ContainsKey(userToken))
                {                     
                    sessionList.Remove(userToken);                 
                }
            }
           
        }

        /// <summary>
        /// Returns the stored Context for a live token. For an expired or unknown token it returns
        /// null and sets errMsg to a failure JSON whose ReturnValue carries ErrorCode 101.
        /// </summary>
        private static Context GetSessionContext(string userToken,out string errMsg)
        {  
            
            errMsg = string.Empty;
            
            //锁定对象
            lock (lockobj)
            {  
                //检查session是否存在及是否过期
                if (sessionList.ContainsKey(userToken))
                {
                    // Expiry is checked only on lookup and is never extended, so a session ends
                    // two hours after login however often it is used.
                    if (DateTime.Now > sessionList[userToken].Item2)
                    {
                        errMsg = BuildJsonResult(false, CreateJSONObject("101", "Token已过期，请重新登录。"));
                        // lockobj is already held here; C# lock is re-entrant on the same thread,
                        // so this call does not block.
                        RemoveSession(userToken);
                        return null;
                    }
                                  
                    return sessionList[userToken].Item1;                   
                }
            }
            errMsg = BuildJsonResult(false, CreateJSONObject("101", "回话丢失,请重新登录。"));
            return null;          

        }

        #region IHttpAsyncHandler Members

        /// <summary>
        /// Dispatches one request and returns the IAsyncResult that ASP.NET waits on. Every path,
        /// including the exception path, starts the operation before returning it, so the callback
        /// is always invoked from the thread pool.
        /// </summary>
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
           
            // Set only when a data action found a live session. It stops result from being written
            // here, because the chosen operation writes the reply itself.
            bool isNeedGetSessionContext = false;       
           
            //默认值
            Context cx = null;
            ContactInfo ci=null;
            string result = string.Empty;
            
            try
            {
                // For example, a request for GetData.ashx gives GETDATA. The business method is
                // chosen later from ContactInfo.ActionName.
                var actionName = GetActionName(context);

                // The data-center list needs neither a body nor a session, so body parsing is
                // skipped.
                if (actionName != "GETALLDATACENTERS")//获取所有数据中心直接返回
                {

                    //数据解析
                    ci = GetContactInfo(context);

                    if (ci!=null)
                    {
                        var sessionKey= ci.UserToken;                       

                        switch (actionName)
                        {
                            case "LOGIN": //登录
                                // Login checks the credentials and the app signature. On success
                                // it stores a session and returns the token with its expiry.
                                result = Login(ci, context.Request.UserHostAddress);
                                break;
                            case "LOGOUT":   //退出                               
                                RemoveSession(sessionKey);
                                result = BuildJsonResult(true, "注销成功！");
                                break;
                            case "GETDATA":
                            case "POSTDATA":
                            // All three data actions are treated alike here: only the session is
                            // resolved, and the factory picks the business operation.
                            case "V1":

                                // On an expired or unknown token, result holds the 101 failure and
                                // cx stays null. The factory then returns the plain operation, and
                                // the failure is written below.
                                cx = GetSessionContext(sessionKey,out result);

                                if (cx != null)
                                    isNeedGetSessionContext = true;

                                break;

                            // An empty action name, from a file name with no dot or one starting
                            // with a dot, also lands here.
                            default:   //未知请求
                                result = BuildJsonResult(false, "未知请求！");
                                break;
                        }
                    }
                    else
                        result = BuildJsonResult(false, "请求数据为空或不是有效的JSON格式！");
                }
                else
                    result = GetAllDataCenters();

                // If cx or ci is null, the factory returns a plain operation that only completes
                // the request. Otherwise it returns a subclass that calls the matching service.
                var asyncOper= OperatorFactory.GetOperation(cb, context, extraData, cx, ci, actionName);

                if (asyncOper == null)
                {
                    context.Response.Write(BuildJsonResult(false, "请求方法解析错误！"));
                    var errOper = new BaseAsyncOperation(cb, context, extraData);
                    errOper.StartAsyncWork();
                    return errOper;
                }                              
                else
                {
                    // For login, logout, failures and the data-center list, the reply is written
                    // now on the request thread, before the operation is queued.
                    if (!isNeedGetSessionContext)
                        context.Response.Write(result);

                    
                }

                // Queues the work on the thread pool, where a subclass writes its reply and ends
                // the response.
                asyncOper.StartAsyncWork();

                return asyncOper;

            }
            catch (Exception ex)
            {
                // Any exception during dispatch is logged and answered with its message as a
                // failure JSON, and a plain operation completes the request.
                result = ex.Message;
                Logger.Error("CY_CYAPIBaseAsyncHander", "BeginProcessRequest", ex);        
                context.Response.Write(BuildJsonResult(false, result));
                var exOper = new BaseAsyncOperation(cb, context, extraData);
                exOper.StartAsyncWork();
                return exOper;
            }

        }

        /// <summary>
        /// Nothing is left to do here, because each operation writes its output before invoking the
        /// callback.
        /// </summary>
        public void EndProcessRequest(IAsyncResult result)
        {
            
        }

        #endregion

        #region IHttpHandler Members

       /// <summary>
       /// The handler keeps no instance state, since sessions are static, so one instance can serve
       /// many requests.
       /// </summary>
       public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Only the asynchronous entry point, BeginProcessRequest, is used for an
            // IHttpAsyncHandler.
            throw new InvalidOperationException("This method should never call in async mode.");
        }

        #endregion

        #region utils

        /// <summary>
        /// 获取请求动作名
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private static string GetActionName(HttpContext context)
        {

            var actionName = string.Empty;

            // Uses the physical path of the requested file, so the query string does not affect
            // the action.
            var fileName = System.IO.Path.GetFileName(context.Request.PhysicalPath);

            if (!String.IsNullOrEmpty(fileName))
                actionName = fileName.IndexOf('.') > 0 ? fileName.Substring(0, fileName.IndexOf('.')).ToUpper() : actionName;

            return actionName;
        }


        /// <summary>
        /// 构建返回json
        /// </summary>
        /// <param name="result"></param>
        /// <param name="res"></param>
        /// <param name="logExpireTime"></param>
        /// <returns></returns>
        public static string BuildJsonResult(bool result, object res, long logExpireTime = 0)
        {
            // Produces {"Result":…,"ReturnValue":…} and adds Expires_in only for a positive value,
            // which a successful Login passes.
            var response = new JSONObject();
            response.Put("Result", result);
            response.Put("ReturnValue", res);
            if (logExpireTime > 0)
                response.Put("Expires_in", logExpireTime);
            return KDObjectConverter.SerializeObject(response);
        }

        private static ContactInfo GetContactInfo(HttpContext context)
        {

            string reqString = string.Empty;
            try
            {
                reqString = GetRequest(context);
                // An empty or whitespace body gives null, which BeginProcessRequest reports as
                // empty or invalid JSON.
                return !string.IsNullOrWhiteSpace(reqString) ? KDObjectConverter.DeserializeObject<ContactInfo>(reqString) : null;
            }
            catch (Exception ex)
            {
                // Malformed JSON is logged together with the raw body and becomes null instead of
                // an exception.
                Logger.Error("CY_CYAPIBaseAsyncHandler_GetContactInfo", "reqStr:" + reqString, ex);
            }

            return null;
        }

        public static string GetRequest(HttpContext context)
        {
            using (System.IO.Stream s = context.Request.InputStream)
            {
                // Reads the body with one Read call sized by the stream length, then decodes it as
                // UTF-8.
                int count = Convert.ToInt32(s.Length);
                byte[] buffer = new byte[count];
                s.Read(buffer, 0, count);
                s.Close();
                return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }

        /// <summary>
        /// Builds the ReturnValue for session failures, for example
        /// {"ErrorCode":"101","ErrorMessage":…}.
        /// </summary>
        private static JSONObject CreateJSONObject(string errorCode, string errorMessage)
        {
            var res = new JSONObject();
            res.Put("ErrorCode", errorCode);
            res.Put("ErrorMessage", errorMessage);

            return res;
        }

        /// <summary>
        /// Checks every overlapping character without stopping at the first mismatch, and folds a
        /// length difference into diff. For example, "AB" vs "AC" gives 'B'^'C' = 1, and "AB" vs
        /// "ABC" gives 2^3 = 1; both return false. A null on either side also returns false.
        /// </summary>
        private static bool FixedTimeEquals(string a, string b)
        {
            if (a == null || b == null)
                return false;
            int diff = a.Length ^ b.Length;
            for (int i = 0; i < a.Length && i < b.Length; i++)
                diff |= a[i] ^ b[i];
            return diff == 0;
        }

        /// <summary>
        /// Inserts one parameterised row into openapiauthlog, with nulls replaced by empty strings.
        /// Any failure returns false, and Login ignores the result, so a logging error does not
        /// fail a login.
        /// </summary>
        private static bool LogAuthoInfo(Context ctx, string appId, string address, string contactInfo, DateTime dt, string userToken, char success = '1')
        {
            try
            {
                var sql = "insert into openapiauthlog(fappid, faddress, fcontact, fdate, fusertoken, fsuccess) values(@FAppId, @FAddress, @FContact, @FDate, @FUserToken, @FSuccess)";
                var paramList = new List<SqlParam>
                {
                    new SqlParam("@FAppId", KDDbType.String, appId ?? string.Empty),
                    new SqlParam("@FAddress", KDDbType.String, address ?? string.Empty),
                    new SqlParam("@FContact", KDDbType.String, contactInfo ?? string.Empty),
                    new SqlParam("@FDate", KDDbType.DateTime, dt),
                    new SqlParam("@FUserToken", KDDbType.String, userToken ?? string.Empty),
                    new SqlParam("@FSuccess", KDDbType.String, success.ToString())
                };
                return DBUtils.Execute(ctx, sql, paramList) > 0 ? true : false;
            }
            catch
            {
                return false;
            }
        }      

        private static string GetAllDataCenters()
        {
            try
            {
                // Returns the data centers from GetDataCentersFromMC, called with an empty string
                // and null. An error becomes a failure JSON carrying the exception message.
                return BuildJsonResult(true, DataCenterService.GetDataCentersFromMC("", Context.DataBaseCategory.Normal, null));
            }
            catch (Exception ex)
            {
                return BuildJsonResult(false, ex.Message);
            }

        }

        /// <summary>
        /// First logs into the ERP with the posted credentials. It then requires that the AppId has
        /// a secret in openapiauthinfo and that AppSign matches an MD5 signature built from the
        /// credentials and that secret. Only after both checks pass is the attempt logged and the
        /// session stored.
        /// </summary>
        private static string Login(ContactInfo contact, string address)
        {

            string result = string.Empty;
            string password = String.Empty;
            PerformanceContext pc = PerformanceContext.Create();
            pc.UserTransactionId = Guid.NewGuid().ToString();
            // The fields start empty and are filled from the posted data. PasswordIsEncrypted is
            // true because the password is passed through CipherText before login.
            var loginInfo = new LoginInfo()
            {
                Username = "",
                Password = "",

                AcctID = "",
                AuthenticateType = AuthenticationType.PwdAuthentication,
                Lcid = 2052,
                PasswordIsEncrypted = true,
                LoginType = LoginType.NormalERPLogin
            };

            // The callback reads UserName, Password and AccountID from PostData. The plain
            // password is kept apart so it can go into the signature.
            contact.PostData.HandleToken(
                data =>
                {
                    loginInfo.Username = data.GetValue<string>("UserName");
                    password = data.GetValue<string>("Password");
                    loginInfo.AcctID = data.GetValue<string>("AccountID");

                });
            loginInfo.Password = ConfidentialDataSecurityUtil.CipherText(password);

            var res = LoginServiceHelper.Login(pc, "", loginInfo);//只有一个数据中心
            if (res.IsSuccessByAPI && res.Context != null)
            {

                var sql = @"select fappsecret from  openapiauthinfo where fappid=@FAppId";

                // The secret is read through the newly logged-in context, so it comes from that
                // account's database.
                var appSecret = DBUtils.ExecuteScalar<string>(res.Context, sql, string.Empty, new SqlParam("@FAppId", KDDbType.String, contact.AppId ?? string.Empty));

                //取不到时
                if (string.IsNullOrEmpty(appSecret))
                {
                    result = BuildJsonResult(false, "appId错误！");
                    return result;
                }

                //组织本地签名

                var rawStr = string.Format("AccountID={0}&UserName={1}&Password={2}&AppSecret={3}",
                    loginInfo.AcctID, loginInfo.Username, password, appSecret);

                var localSign = CRMCommonHelper.GetMD5Hash(rawStr);

                // Only the local hash is upper-cased, and AppSign is compared as sent, so a client
                // signature in lower case fails.
                if (string.IsNullOrEmpty(localSign) || string.IsNullOrEmpty(contact.AppSign) || !FixedTimeEquals(localSign.ToUpper(), contact.AppSign))
                {
                    result = BuildJsonResult(false, "参数签名错误！");
                    return result;
                }

                var logContact = new JSONObject();
                logContact.Put("AppId", contact.AppId);
                logContact.Put("AccountID", loginInfo.AcctID);
                logContact.Put("UserName", loginInfo.Username);
                // The log records AppId, AccountID and UserName, but not the password.
                LogAuthoInfo(res.Context, contact.AppId, address, KDObjectConverter.SerializeObject(logContact), DateTime.Now, res.Context.UserToken);

                // The session key is the token issued by the ERP login, which the client sends
                // back as UserToken on later calls.
                AddOrUpdateSession(res.Context.UserToken, res.Context);
              
                // The stored expiry, converted by LocalDateTimeToUnixTime, is returned as
                // Expires_in alongside the token.
                long expTime = CRMCommonHelper.LocalDateTimeToUnixTime(sessionList[res.Context.UserToken].Item2);
                result = BuildJsonResult(true, res.Context.UserToken, expTime);

                Logger.Info("CY_lotusHandler_loginSuccess", "username-" + loginInfo.Username);
                
                
            }
            else
            {
                // A failed ERP login logs the whole response and returns the service's message.
                Logger.Info("CY_DE_CRM_WEB_API_loginError: username- " + loginInfo.Username, KDObjectConverter.SerializeObject(res));
                result = BuildJsonResult(false, res.Message);
            }

            return result;
        }
        #endregion

    }
}
