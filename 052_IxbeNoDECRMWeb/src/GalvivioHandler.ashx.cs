/*
 * Serves HTTP requests whose file name, with the .galvivio extension removed and upper-cased,
 * picks the action. LOGIN signs a user in and caches the returned Context in a static token
 * dictionary, and LOGOUT signs that Context out and removes it. GETDATA, POSTDATA, POS and V1 find
 * that Context by the UserToken in the JSON body, then route by the body's ActionName to a service
 * helper. GETALLDATACENTERS needs neither body nor token, and FORM is tried only when the body is
 * blank or not JSON, taking its token from the query string instead. The dictionary is shared by
 * every request and guarded by one lock object, so a client must log in before any call that needs
 * a session.
 */
using Kingdee.BOS;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Performance.Common;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.POS.Web;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace IxbeNo.DE.CRM.Web
{
    /// <summary>
    /// Logins are kept in the static loginContext dictionary, not in the ASP.NET session.
    /// </summary>
    public class GalvivioHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// The single monitor around every read and write of loginContext; Dictionary does not
        /// support concurrent writers, and requests can run in parallel.
        /// </summary>
        static object lockobj = new object();

        /// <summary>
        /// Maps a user token to its logged-in Context for the life of the application domain;
        /// entries are added through AddOrUpdateContext after a successful Login and removed by
        /// ClearUserSession.
        /// </summary>
        private static Dictionary<string, Context> loginContext = new Dictionary<string, Context>();

        /// <summary>
        /// Derives the action from the physical file name, e.g. a request for Login.galvivio gives
        /// "Login" and then "LOGIN"; the Replace is case-sensitive, so Login.GALVIVIO yields
        /// "LOGIN.GALVIVIO", which matches no case in ProcessRequest.
        /// </summary>
        private static string GetActionMethod(HttpContext context)
        {
            string result = string.Empty;
            string actionName = Path.GetFileName(context.Request.PhysicalPath);
            // Path.GetFileName returns null only for a null path, in which case the empty string
            // is returned.
            if (actionName != null)
            {
                result = actionName.Replace(".galvivio", "").ToUpper();
            }
            return result;
        }

        /// <summary>
        /// Reads the body with a single Read into a buffer sized by the stream Length and decodes
        /// it as UTF-8; an empty body gives an empty string.
        /// </summary>
        public string GetRequest(HttpContext ctx)
        {
            using (Stream stream = ctx.Request.InputStream)
            {
                // Convert.ToInt32 throws OverflowException for a length above int.MaxValue;
                // GetContactInfo catches that and returns null.
                int fromRequestData = Convert.ToInt32(stream.Length);
                byte[] byteArray = new byte[fromRequestData];
                stream.Read(byteArray, 0, fromRequestData);
                stream.Close();

                return Encoding.UTF8.GetString(byteArray);
            }
        }

        /// <summary>
        /// Returns the body as a ContactInfo, or null when it is blank or deserialization throws;
        /// the raw text is logged on failure, and ProcessRequest reads null as "no usable JSON".
        /// </summary>
        public ContactInfo GetContactInfo(HttpContext ctx)
        {
            string reqStr = string.Empty;
            try
            {
                reqStr = this.GetRequest(ctx);
                if (!string.IsNullOrWhiteSpace(reqStr))
                {
                    return KDObjectConverter.DeserializeObject<ContactInfo>(reqStr);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CY_GalvivioHandler_GetContactInfo", "reqStr:" + reqStr, ex);
            }

            return null;
        }

        #region token字典及登录登出

        /// <summary>
        /// Indexer assignment overwrites an existing entry for the same token instead of throwing
        /// as Add would.
        /// </summary>
        public static void AddOrUpdateContext(string userToken, Context ctx)
        {
            lock (lockobj)
            {
                loginContext[userToken] = ctx;
            }
        }

        /// <summary>
        /// Signs the token's Context out and drops it from the dictionary, returning a BuildResult
        /// string. The whole sequence holds lockobj, so GetContext on another thread cannot return
        /// the Context partway through logout; the nested locks in GetContext are fine because C#
        /// monitors are reentrant for the owning thread.
        /// </summary>
        public static string ClearUserSession(string userToken)
        {
            string result;
            lock (lockobj)
            {
                Context gctx = GetContext(userToken);
                if (gctx == null)
                {
                    // A null, empty or unknown token returns Result false without calling Logout.
                    result = BuildResult(false, "会话不存在！");
                }
                else
                {
                    //登出
                    Context sessionCtx = GetContext(userToken);
                    // Logout runs before removal; if it throws, the entry stays and the exception
                    // reaches ProcessRequest's catch.
                    LoginServiceHelper.Logout(sessionCtx);

                    if (loginContext.ContainsKey(userToken))
                    {
                        loginContext.Remove(userToken);
                    }
                    result = BuildResult(true, "登出成功！");
                }
            }

            return result;
        }

        /// <summary>
        /// Null for a null or empty token or one not in the dictionary; callers turn null into the
        /// MissSession error.
        /// </summary>
        public static Context GetContext(string userToken)
        {
            lock (lockobj)
            {
                if (!string.IsNullOrEmpty(userToken) && loginContext.ContainsKey(userToken))
                {
                    return loginContext[userToken];
                }

                return null;
            }
        }

        #endregion

        /// <summary>
        /// Writes exactly one string per request. Most replies are JSON, but an unknown URL action
        /// and any exception escaping the branches produce plain text.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string result = string.Empty;

            try
            {
                string actionName = GetActionMethod(context);
                // Checked before the body is read, so listing data centers needs neither a JSON
                // body nor a login.
                if (actionName != "GETALLDATACENTERS")//数据中心ADO.NET模式没有Context
                {
                    //获取参数
                    ContactInfo contactInfo = this.GetContactInfo(context);
                    // Null means the body was blank or not JSON; only then is FORM handled, so a
                    // FORM request with a JSON body falls to the default case below.
                    if (contactInfo != null)
                    {
                        // LOGIN ignores this token; the other cases use it to find the cached
                        // Context.
                        string userToken = contactInfo.UserToken;
                        switch (actionName)
                        {
                            case "LOGIN"://用户登陆
                                result = Login(contactInfo);
                                break;
                            case "LOGOUT":
                                result = ClearUserSession(userToken);
                                break;
                            case "GETDATA":
                            case "POSTDATA":
                            case "POS":
                            case "V1":
                                // An exact, case-sensitive ActionName of "GetLicInfo" bypasses
                                // HandleRequest for any of these four URL actions, but it still
                                // needs a valid token.
                                if (contactInfo.ActionName == "GetLicInfo")
                                {
                                    result = GetLICInfoData(userToken, contactInfo);
                                }
                                else
                                {
                                    result = HandleRequest(contactInfo, userToken, actionName);
                                }
                                break;
                            default:
                                // Plain text rather than a Result/ReturnValue object.
                                result = "error action name";
                                break;
                        }
                    }
                    else
                    {
                        //返回错误信息
                        if (actionName == "FORM")
                        {
                            //表单提交
                            result = HandleForm(context.Request);
                        }
                        else
                        {
                            // Result false with a localized message from the resource table.
                            result = BuildResult(false,ResManager.LoadKDString("请求数据为空或不是有效的JSON格式", "016027000000405", SubSystemType.BASE, new object[0]));
                        }
                    }
                }
                else
                {
                    result = GetAllGalvivioDataCenters();
                }

                
            }
            catch (Exception ex)
            {
                Logger.Error("CY_GalvivioHandler", "ProcessRequest", ex);
                // The raw exception message is written without the Result/ReturnValue wrapper.
                result = ex.Message;
            }
            
            context.Response.Write(result);
            // Response.End stops further processing of the request after the write; in ASP.NET it
            // does this by raising ThreadAbortException.
            context.Response.End();
        }

        /// <summary>
        /// 处理其他请求(GetData等)
        /// </summary>        
        private static string HandleRequest(ContactInfo contactInfo, string userToken,string actionName)
        {
            // Looks up the token's Context first, and every URL action returns Result false with
            // MissSession when none is found. GETDATA is split by ActionName between FoodsService
            // and ContactServiceHelper, while POSTDATA, V1 and POS each go to one handler. If the
            // URL action matches none of these, the empty string is returned.
            string result = string.Empty;

            Context requestCtx = GetContext(userToken);
            if (requestCtx == null)
            {
                result = BuildResult(false, MissSession);
            }
            else
            {                
                if (actionName == "GETDATA")
                {
                    // ToUpper makes the match case-insensitive; a null ActionName throws here and
                    // reaches ProcessRequest's catch as plain text.
                    string action = contactInfo.ActionName.ToUpper();
                    switch (action)
                    {                       
                        case "FOODSINFO":     //获取座台的信息
                        case "ORGINFO":       //读取营业组织对应的组织信息
                        case "DEPTID":
                        case "FOODKIND":      //获取美食街类别
                        case "FOODFEEL":      //获取氛围信息
                        case "FOODGROUP":     //获取座台组
                        case "ROOMTYPE":      //获取房间类型信息
                        case "ROOMSTATE":     //获取房态信息
                        case "ROOMSINFO":     //根据房台类型获取房台信息
                        case "TRUNENDTABLE":  //清台接口，直接修改对应的台位成就空台（在餐厅异常处理的时候需要使用）
                        case "TRUNENDDATA":  //清台数据以及账单关闭,
                            {
                                // A new FoodsService per request handles the listed table, room
                                // and clear-table actions; any other GETDATA action goes to
                                // ContactServiceHelper.GetData below.
                                FoodsService foodHelper = new FoodsService();
                                ResponseInfo foodrep = foodHelper.GetData(requestCtx, contactInfo);
                                result = KDObjectConverter.SerializeObject(foodrep);
                            }
                            break;
                        default:
                            ResponseInfo rep = ContactServiceHelper.GetData(requestCtx, contactInfo);
                            result = KDObjectConverter.SerializeObject(rep);
                            break;
                    }
                }               
                else if (actionName == "POSTDATA")
                {
                    // The helper's response object is serialized unchanged.
                    result = KDObjectConverter.SerializeObject(ContactServiceHelper.PostData(requestCtx, contactInfo));
                }
                else if (actionName == "V1")
                {
                    result = ProcessV1Request(requestCtx, contactInfo);
                }
                else if (actionName == "POS")
                {
                    result = ProcessPosRequest(requestCtx, contactInfo);
                }
            }         

            return result;
        }

        /// <summary>
        /// 表单form
        /// </summary>
        /// <param name="requet"></param>
        /// <returns></returns>
        private static string HandleForm(HttpRequest requet)
        {
            // Handles multipart form posts, taking the operation from the form field "action" and
            // the token from the "token" query string because there is no JSON body. A missing
            // action or unknown operation returns code 303 with its message from MessageHelper. A
            // missing session returns the MissSession wrapper from BuildResult rather than a
            // ResponseInfoV2.
            ResponseInfoV2 rep = new ResponseInfoV2(){Result=false,ReturnValue = string.Empty };

            if (requet.Form == null
                || string.IsNullOrEmpty(requet.Form["action"]))
            {
                rep.Code = 303;
                rep.Message = MessageHelper.GetCodeMessage(303);
            }
            else
            {
                // The token is checked only after the action, so an empty action reports 303 even
                // without a session.
                string userToken = requet.QueryString["token"];
                Context requestCtx = GetContext(userToken);
                if (requestCtx == null)
                {
                    return BuildResult(false, MissSession);
                }

                //表单类型处理
                string optype = requet.Form["action"].ToUpper();
                // ToUpper lets "printtemplate", "PrintTemplate" and similar all match.
                switch (optype)
                {
                    case "PRINTTEMPLATE":  //自定义打印模板处理
                        {
                            HttpFileCollection  FileList = requet.Files;
                            // Keyed by uploaded file name to catch duplicates: two files both
                            // named a.txt stop the loop at the second with isOK false,
                            // SavePrintTemplate is skipped, and the reply is Result false with the
                            // duplicate message.
                            Dictionary<string, byte[]> labelFileList = new Dictionary<string, byte[]>();
                            bool isOK = true;
                            // With no files, the empty dictionary is still passed to
                            // SavePrintTemplate together with the form fields.
                            if (FileList.Count > 0)
                            {                                
                                for (int i = 0; i < FileList.Count; i++)
                                {
                                    // Each file is read into a buffer sized by its stream Length
                                    // before its name is checked.
                                    byte[] labelData = new byte[FileList[i].InputStream.Length];
                                    FileList[i].InputStream.Read(labelData, 0, labelData.Length);
                                    if (labelFileList.ContainsKey(FileList[i].FileName))
                                    {
                                        rep.Message = "批量上传文件名不允许重复！";
                                        isOK = false;
                                        break;
                                    }
                                    else
                                    {
                                        labelFileList.Add(FileList[i].FileName, labelData);
                                    }
                                }                                
                            }
                            //保证文件名不重复
                            if (isOK)
                            {                                
                                // rep is replaced by the service's result, so its Result, Code and
                                // Message come from there.
                                rep = PrintTemplateServiceHelper.SavePrintTemplate(requestCtx, labelFileList, requet.Form);
                            }
                        }
                        break;
                default:
                    rep.Code = 303;
                    rep.Message = MessageHelper.GetCodeMessage(303);
                    break;

                }

            }

            // Serialized here for both the 303 path and the save result.
            return KDObjectConverter.SerializeObject(rep);
        }

        /// <summary>
        /// V1
        /// </summary>
        /// <param name="context"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private static string ProcessV1Request(Context context, ContactInfo contactInfo)
        {
            // Routes by the text before the first '/' in ActionName, compared in lower case, to
            // one CRM or POS helper, and passes the whole contactInfo on; e.g. "Membership/Query"
            // reaches MembershipServiceHelper. Any exception, including one from a null
            // ActionName, becomes Result false with the exception message.
            ResponseInfo rep = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            try
            {
                // Requires at least one '/', so "membership" alone is rejected; "/x" passes but
                // yields an empty controller name, which falls to the default.
                if (contactInfo.ActionName.IndexOf('/') < 0)
                {
                    rep.ReturnValue = "ActionName格式错误，该地址下格式应为：'calss/method'.";
                    return KDObjectConverter.SerializeObject(rep);
                }

                string controllerName = contactInfo.ActionName.Split('/').ElementAt(0);
                switch (controllerName.ToLower())
                {
                    case "membership":
                        rep = IxbeNo.DE.ServiceHelper.CRM.MembershipServiceHelper.Process(context, contactInfo);
                        break;
                    case "transdata":
                        rep = IxbeNo.DE.ServiceHelper.CRM.TransDataServiceHelper.Process(context, contactInfo);
                        break;
                    case "marketing":
                    // Both names reach the same helper.
                    case "marketingmanagement":
                        rep = IxbeNo.DE.ServiceHelper.CRM.MarketingManagementServiceHelper.Process(context, contactInfo);
                        break;
                    case "guest":
                        rep = IxbeNo.DE.ServiceHelper.CRM.GuestServiceHelper.Process(context, contactInfo);
                        break;
                    case "coupon":
                        rep = IxbeNo.DE.ServiceHelper.CRM.CoupouServiceHelper.Process(context, contactInfo);
                        break;
                    case "common":
                        rep = IxbeNo.DE.ServiceHelper.CRM.CRMCommonServiceHelper.Process(context, contactInfo);
                        break;
                    case "foodsalesbill":
                        rep = FoodSalesBillServiceHelper.Process(context, contactInfo);
                        break;
                    case "esimatefoodsaleplan":
                        rep = EsimateFoodSalePlanServiceHelper.Process(context, contactInfo);
                        break;
                    case "revenuefinancial":
                        rep = RevenueFinancialServiceHelper.Process(context, contactInfo);
                        break;
                    case "shoppaylistreconciliate":
                        rep = ShopPayListReconciliateHelper.Process(context, contactInfo);
                        break;
                    case "sendmessage":
                        rep = SendMessageServiceHelper.Process(context, contactInfo);
                        break;
                    case "posdata":
                        // Under V1, "posdata" goes to PosV1ServiceHelper, while ProcessPosRequest
                        // sends the same name to PosService.
                        rep = PosV1ServiceHelper.Process(context, contactInfo);
                        break;
                    case "registerworkstation":
                        rep = RegisterWorkstationServiceHelper.Process(context, contactInfo);
                        break;
                    case "devicelicense":
                        rep = DeviceLicenseServiceHelper.Process(context, contactInfo);
                        break;
                    case "reserve":
                        rep = ReservationOrderServiceHelper.Process(context, contactInfo);
                        break;
                    case "printtemplate":
                        //自定义打印模板处理
                        rep = PrintTemplateServiceHelper.Process(context, contactInfo);
                        break;
                    default:
                        // An unknown controller keeps Result false with a fixed message.
                        rep.Result = false;
                        rep.ReturnValue = "无对应方法";
                        break;
                }

            }
            catch (Exception ex)
            {
                rep.Result = false;
                rep.ReturnValue = ex.Message;
            }

            // Each branch, including the caught exception, is serialized here in the same
            // ResponseInfo shape.
            return KDObjectConverter.SerializeObject(rep);
        }



        /// <summary>
        /// V1版POS
        /// </summary>
        /// <param name="context"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private static string ProcessPosRequest(Context context, ContactInfo contactInfo)
        {
            // Uses the same "controller/method" check and error shape as ProcessV1Request, but
            // recognises only "basedata", handled by FoodsService, and "posdata", handled by
            // PosService, each newly created per call.
            ResponseInfo rep = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            try
            {
                if (contactInfo.ActionName.IndexOf('/') < 0)
                {
                    rep.ReturnValue = "ActionName格式错误，该地址下格式应为：'calss/method'.";
                    return KDObjectConverter.SerializeObject(rep);
                }

                string controllerName = contactInfo.ActionName.Split('/').ElementAt(0);
                switch (controllerName.ToLower())
                {
                    case "basedata":
                        {
                            FoodsService foodHelper = new FoodsService();
                            rep = foodHelper.Process(context, contactInfo);
                        }
                        break;
                    case "posdata":
                        {
                            PosService posHelper = new PosService();
                            rep = posHelper.Process(context, contactInfo);
                        }
                        break;
                    default:
                        rep.Result = false;
                        rep.ReturnValue = "无对应方法";
                        break;
                }

            }
            catch (Exception ex)
            {
                rep.Result = false;
                rep.ReturnValue = ex.Message;
            }

            return KDObjectConverter.SerializeObject(rep);
        }

        /// <summary>
        /// 获取所有数据中心
        /// </summary>
        /// <returns></returns>
        private static string GetAllGalvivioDataCenters()
        {
            // Runs without any logged-in Context; the data center list from GetDataCentersFromMC
            // becomes ReturnValue, and any failure becomes Result false with the exception
            // message.
            try
            {
                return BuildResult(true, DataCenterService.GetDataCentersFromMC("", Context.DataBaseCategory.Normal, null));
            }
            catch (Exception ex)
            {
                return BuildResult(false, ex.Message);
            }            
        }

        #region 登陆登出

        /// <summary>
        /// 处理登录接口
        /// </summary>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private static string Login(ContactInfo contactInfo)
        {
            // Builds an API-type password LoginInfo from PostData, encrypts the password and logs
            // in under a new performance context. On success the returned Context is cached under
            // its own UserToken. That token is the ReturnValue, and later requests must send it as
            // UserToken.
            string result = string.Empty;

            PerformanceContext pcontext = PerformanceContext.Create();
            // Each login gets a fresh GUID as its transaction id.
            pcontext.UserTransactionId = Guid.NewGuid().ToString();

            LoginInfo loginInfo = new LoginInfo
            {
                Username = string.Empty,
                Password = string.Empty,
                AcctID = string.Empty,
      
                AuthenticateType = AuthenticationType.PwdAuthentication,
                Lcid = 2052,
                PasswordIsEncrypted = true,
                LoginType = LoginType.API
            };

            // The callback replaces the empty defaults above with the UserName, Password and
            // AccountID fields from the posted data.
            contactInfo.PostData.HandleToken(data =>
            {
                loginInfo.Username = data.GetValue<string>("UserName");
                loginInfo.Password = data.GetValue<string>("Password");
                loginInfo.AcctID = data.GetValue<string>("AccountID");
            });

            // PasswordIsEncrypted is true, so the password from the body is converted to cipher
            // text before LoginServiceHelper.Login.
            loginInfo.Password = ConfidentialDataSecurityUtil.CipherText(loginInfo.Password);
            LoginResult loginUserResult = LoginServiceHelper.Login(pcontext, "", loginInfo);


            // Success needs both IsSuccessByAPI and a non-null Context; otherwise the whole
            // LoginResult is logged and its Message returned as Result false.
            if (loginUserResult.IsSuccessByAPI && loginUserResult.Context != null)
            {
                // Keyed by the token from the returned Context, not by anything in the request.
                AddOrUpdateContext(loginUserResult.Context.UserToken, loginUserResult.Context);
                result = BuildResult(true, loginUserResult.Context.UserToken);
                Logger.Info("JSONObject", "username-" + loginInfo.Username);
            }
            else
            {
                Logger.Info("CY_DE_CRM_WEB_loginError: username- " + loginInfo.Username, KDObjectConverter.SerializeObject(loginUserResult));
                result = BuildResult(false, loginUserResult.Message);
            }

            
            return result;
        }

        /// <summary>
        /// 获取电子许可证内容并返回
        /// </summary>
        private static string GetLICInfoData(string userToken, ContactInfo contactInfo)
        {
            // Needs a session; the string from CardJournalService.GetLICInfoString becomes
            // ReturnValue, and a failure returns Result false with the exception message and stack
            // trace appended.
            string result = string.Empty;
            try
            {
                Context requestCtx = GetContext(userToken);
                if (requestCtx == null)
                {
                    result = BuildResult(false, MissSession);
                    return result;
                }

                result = CardJournalService.GetLICInfoString(requestCtx, contactInfo);
                result = BuildResult(true, result);
            }
            catch (Exception exc)
            {
                result = "获取餐饮许可内容失败，错误：" + exc.Message + exc.StackTrace;
                result = BuildResult(false, result);
            }
            return result;
        }

        #endregion

        private static string BuildResult(bool result, object returnValue)
        {
            // Shared reply shape {Result, ReturnValue}; returnValue can be a plain string or a
            // JSONObject such as MissSession, nested as the ReturnValue.
            JSONObject json = new JSONObject();
            json.Put("Result", result);
            json.Put("ReturnValue", returnValue);

            return KDObjectConverter.SerializeObject(json);
        }

        private static JSONObject MissSession
        {
            get
            {
                // A new object on each read, so no caller shares an instance; it holds a fixed
                // ErrorCode string and a localized "session lost" message.
                JSONObject json = new JSONObject();
                json.Put("ErrorCode", "101");
                json.Put("ErrorMessage", ResManager.LoadKDString("会话丢失", "016027000000406", SubSystemType.BASE, new object[] { }));

                return json;
            }
        }

        public bool IsReusable
        {
            get
            {
                // true lets ASP.NET reuse one instance across requests; the class has no instance
                // fields, and its only shared state is the locked static dictionary.
                return true;
            }
        }
    }
}
