/*
 * Serves a mobile client over HTTP: each POST to the single endpoint named mobile carries a
 * URL-encoded JSON body whose Action selects the operation and whose PosData carries that
 * operation's own JSON. ProcessRequest validates the request, handles LOGIN on its own, and for
 * every other action loads the login context from the session, runs the activation-code and
 * per-action license checks, then dispatches through one switch. Login builds that context, runs
 * the extra account binding step for WeChat browsers, and stores the result in the session under
 * "mobilecontext", so LOGIN must succeed before any other action works. Replies are either the
 * envelope {code, data, msg} from HandlerSuccessRespone and HandlerFailRespone, or a service
 * result serialized as-is.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.FileServer.Core.Object;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.FormService;
using Kingdee.BOS.Web.Core;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.Mobile;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Mobile;
using IxbeNo.DE.Mobile.Common.BusinessEntity;
using IxbeNo.DE.Mobile.Common.Core;
using IxbeNo.DE.Mobile.Web.API.Helper;
using IxbeNo.DE.SCM.App.Core;
using IxbeNo.SCM.ServiceHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;

namespace IxbeNo.DE.Mobile.Web.API
{
	/// <summary>
	/// Implements IRequiresSessionState so ASP.NET gives read and write access to session state,
	/// which Login fills and ProcessRequest reads on every later call.
	/// </summary>
	public class GalvivioMobileHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
	{
		/// <summary>
		/// Status codes written into the "code" field of the envelope; 0 marks success and the rest
		/// name the failure stage.
		/// </summary>
		private static int SUCCESS = 0;

		/// <summary>
		/// Sent when the login service rejects the credentials, with its message as msg.
		/// </summary>
		private static int LOGIN_FAIL = 5;

		/// <summary>
		/// Sent when the requested file name is anything other than mobile.
		/// </summary>
		private static int UNDEFINE_API = 10;

		/// <summary>
		/// Sent when the body parses to nothing or lacks Action or PosData.
		/// </summary>
		private static int ERROR_PARAM = 11;

		/// <summary>
		/// Sent by the switch default when Action matches no case.
		/// </summary>
		private static int ERROR_ACTION = 12;

		/// <summary>
		/// Sent when the session holds no context, meaning LOGIN has not succeeded in this session.
		/// </summary>
		private static int ERROR_CONTEXT = 13;

		private static int ERROR_CRM_AUTH = 14;

		/// <summary>
		/// Sent for any exception caught in ProcessRequest and for a failed WeChat binding during
		/// login.
		/// </summary>
		private static int OTHER_ERROR = 999;

		/// <summary>
		/// 上下文
		/// </summary>
		public Context BOSContext { get; set; }

		/// <summary>
		/// 请求对象地址中获取action参数
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		private static string GetActionMethod(HttpContext context)
		{
			// Stays empty when the file name is null, and an empty action is then rejected as an
			// undefined API.
			string action = string.Empty;
			// The action is taken from the physical file name of the request, so
			// "/api/Mobile.cymapi" gives "Mobile.cymapi".
			string fileName = Path.GetFileName(context.Request.PhysicalPath);
			if (fileName != null)
			{
				// Strips the extension and upper-cases it, so "Mobile.cymapi" becomes "MOBILE"; a
				// name in any letter case matches.
				action = fileName.Replace(".cymapi", "").ToUpper();
			}
			return action;
		}

		/// <summary>
		/// 回调入口方法
		/// </summary>
		/// <param name="context"></param>
		public void ProcessRequest(HttpContext context)
		{
			// 每个action对应的具体操作
			string action = string.Empty;

			// 每个action对应的具体操作
			string PosData = string.Empty;

			// Taken from the body's FormId key and passed as the form identifier to the generic
			// form operations and attachment services.
			string lightAppId = string.Empty;

			// 错误信息
			string resultMsg = string.Empty;
            // Any exception from parsing, session access or a service call lands in the catch
            // below and is returned as OTHER_ERROR with the exception message.
            try
            {
                // 获取请求的action，并转为大写
                string actionMethod = GetActionMethod(context).ToUpper();
                // Only one endpoint name is served; the real operation is chosen later from the
                // body's Action value.
                if (actionMethod != "MOBILE")
                {
                    HandlerFailRespone(context, UNDEFINE_API, "接口不存在。");
                    return;
                }
                // The raw body is read as UTF-8 text and then percent-decoded with GB2312, so the
                // client must send the JSON URL-encoded with non-ASCII characters escaped in that
                // code page.
                string POST = GetRequest(context);
                POST = HttpUtility.UrlDecode(POST,Encoding.GetEncoding("GB2312"));
                // json解析 取得action对应的具体操作及具体操作对应的json
                JSONObject jsonParam = JSONObject.Parse(POST);
                // Catches a body that parses to a null or empty object before any key is read.
                if (ObjectUtils.IsNullOrEmpty(jsonParam))
                {
                    HandlerFailRespone(context, ERROR_PARAM, "参数错误，请检查。");
                    return;
                }
                // 每个action对应的具体操作
                if (!jsonParam.ContainsKey("Action") || !jsonParam.ContainsKey("PosData"))
                {
                    // Both keys must be present, even for actions such as GETWXSDKCONFIG that read
                    // other top-level keys as well.
                    HandlerFailRespone(context, ERROR_PARAM, "参数错误，请检查。");
                    return;
                }
                // Upper-casing makes Action case-insensitive, so "commonSave" matches the
                // COMMONSAVE case.
                action = jsonParam.GetString("Action").ToUpper();
                // 每个action对应的具体操作
                PosData = jsonParam.GetString("PosData");
                lightAppId = jsonParam.GetString("FormId");

                // 触发登录动作的没有BOSContext对象，需特殊处理
                if (action == "LOGIN")
                {
                    // LOGIN runs before the session and license checks because no context exists
                    // yet; its PosData holds the user name, password, account id and the WeChat
                    // fields.
                    PosData = jsonParam.GetString("PosData");
                    LoginArg loginArg = KDObjectConverter.DeserializeObject<LoginArg>(PosData);
                    Login(context, loginArg);
                    return;
                }

                // 获取上下文
                BOSContext = (HttpContext.Current.Session["mobilecontext"] as Context);
                if (BOSContext == null)
                {
                    HandlerFailRespone(context, ERROR_CONTEXT, "上下文为空！");
                    return;
                }

                //判断移动订货系列激活码授权
                if (!MobileOrderVerification.IsTrialVersion)
                {
                    var mobileLicAuth = HttpContext.Current.Session["mobileLicAuth"];
                    if (mobileLicAuth == null || !(bool)mobileLicAuth)
                    {
                        var licService = new LicenseService();
                        var result = licService.CheckAndGrantAuth(BOSContext);
                        var code = result.GetInt("code");
                        // Code 0 grants full access and clears any earlier trial marker; code 5
                        // grants access but marks the session as trial.
                        if (code == 0)
                        {
                            HttpContext.Current.Session.Add("mobileLicAuth", true);
                            HttpContext.Current.Session.Remove("mobileLicIsTrial");
                        }
                        else if (code == 5)
                        {
                            HttpContext.Current.Session.Add("mobileLicAuth", true);
                            HttpContext.Current.Session.Add("mobileLicIsTrial", true);
                        }
                        else
                        {
                            // Any other code writes the license service's own JSON result as the
                            // response and stops the request.
                            BaseFunc.ResponeHandler(context, result);
                            return;
                        }
                    }
                }
                //判断PaaS云应用授权
                IMobileOrderLicenseService service = ServiceFactory.GetService<IMobileOrderLicenseService>(this.BOSContext);
                if (!service.IsApiCanUse(BOSContext, action))
                {
                    // Uses the literal code 1 rather than one of the named constants.
                    HandlerFailRespone(context, 1, "当前购买的版本无法访问该接口");
                    return;
                }



                // Filled only by the generic form operations, whose results share the shape
                // HandlerCommonResponse inspects.
                object resultObj = null;

                // Cases either wrap their result in the envelope, or write a service result
                // serialized as-is, or let a helper write the response itself.
                switch (action)
                {
                    case "QUERYCONTEXT":
                        // Builds the reply from chosen fields of the session context, including
                        // SessionId and UserToken, and wraps it in the success envelope.
                        var cdresult =new JSONObject();
                        cdresult.Add("ClientType",BOSContext.ClientType);
                        cdresult.Add("CurrentOrganizationInfo", BOSContext.CurrentOrganizationInfo);
                        cdresult.Add("CustomName", BOSContext.CustomName);
                        cdresult.Add("DBid", BOSContext.DBId);
                        cdresult.Add("DataCenterName", BOSContext.DataCenterName);
                        cdresult.Add("DatabaseType", BOSContext.DatabaseType);
                        cdresult.Add("DisplayVersion", BOSContext.DisplayVersion);
                        cdresult.Add("GDCID", BOSContext.GDCID);
                        cdresult.Add("IsCH_ZH_AutoTrans", BOSContext.IsCH_ZH_AutoTrans);
                        cdresult.Add("LogLocale", BOSContext.LogLocale);
                        cdresult.Add("STimeZone", BOSContext.SystemTimeZone);
                        cdresult.Add("SessionId", BOSContext.SessionId);
                        cdresult.Add("UTimeZone", BOSContext.CurrentUserTimeZone);
                        cdresult.Add("UseLanguages", BOSContext.UseLanguages);
                        cdresult.Add("UserId", BOSContext.UserId);
                        cdresult.Add("UserLocale", BOSContext.UserLocale);
                        cdresult.Add("UserName", BOSContext.UserName);
                        cdresult.Add("UserToken", BOSContext.UserToken);
                        cdresult.Add("WeiboAuthInfo", BOSContext.WeiboAuthInfo);

                        HandlerSuccessRespone(context, SUCCESS, cdresult);
                        break;
                    case "MODULEAUTHSERVICE":
                        {
                            // Asks the license service whether the module named in PosData can be
                            // used and returns its result unwrapped.
                            var licService = new LicenseService();
                            var result = licService.IsModuleCanUse(PosData, this.BOSContext);
                            var commonResult = KDObjectConverter.SerializeObject(result);
                            context.Response.ContentType = "application/json";
                            context.Response.Write(commonResult);
                            break;
                        }
                    case "COMMONQUERY":
                         // Runs a bill query described by PosData and returns its rows as a JSON
                         // array; this case uses return instead of break, with the same effect
                         // because nothing follows the switch.
                         var queryResult = WebApiServiceCall.ExecuteBillQuery(BOSContext, PosData);
                        var queryResultJson = KDObjectConverter.SerializeObject(queryResult.ToArray());
                        context.Response.ContentType = "application/json";
                        context.Response.Write(queryResultJson);
                        return;
                    case "COMMONDRAFT":
                        // The generic form operations pass FormId and PosData to the matching
                        // WebApiServiceCall method and share HandlerCommonResponse, which also
                        // logs reported failures.
                        resultObj = WebApiServiceCall.Draft(this.BOSContext, lightAppId, PosData);
                        HandlerCommonResponse(context, resultObj, PosData);
                        break;
                    case "COMMONSAVE":
                        // Save goes through SaveService instead of WebApiServiceCall, so its
                        // result is written without the failure logging of HandlerCommonResponse.
                        var saveService = new SaveService();
                        var saveResult = saveService.ExecuteService(this.BOSContext, lightAppId, PosData);
                        var saveResultJson = KDObjectConverter.SerializeObject(saveResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(saveResultJson);
                        break;
                    case "COMMONSUBMIT":
                        resultObj = WebApiServiceCall.Submit(this.BOSContext, lightAppId, PosData);
                        HandlerCommonResponse(context, resultObj, PosData);
                        break;
                    case "COMMONAUDIT":
                        resultObj = WebApiServiceCall.Audit(this.BOSContext, lightAppId, PosData);
                        HandlerCommonResponse(context, resultObj, PosData);
                        break;
                    case "COMMONUNAUDIT":
                        resultObj = WebApiServiceCall.UnAudit(this.BOSContext, lightAppId, PosData);
                        HandlerCommonResponse(context, resultObj, PosData);
                        break;
                    case "COMMONDELETE":
                        resultObj = WebApiServiceCall.Delete(this.BOSContext, lightAppId, PosData);
                        HandlerCommonResponse(context, resultObj, PosData);
                        break;
                    case "COMMONPUSH":
                        resultObj = WebApiServiceCall.Push(this.BOSContext, lightAppId, PosData);
                        HandlerCommonResponse(context, resultObj, PosData);
                        break;
                    case "CONVERTSERVICE":
                        // Most supply-chain services follow one pattern: build the service, call
                        // it with PosData and the context, serialize the result and write it as
                        // JSON.
                        var convertService = new IxbeNo.DE.SCM.App.Core.ConvertService();
                        var convertResult = convertService.ExecuteService(PosData, this.BOSContext);
                        var convertResultJson = KDObjectConverter.SerializeObject(convertResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(convertResultJson);
                        break;
                    case "INVENTORYSERVICE":
                        var inventoryService = new IxbeNo.DE.SCM.App.Core.InventoryService();
                        var inventoryResult = inventoryService.ExecuteService(PosData, this.BOSContext);
                        var inventoryResultJson = KDObjectConverter.SerializeObject(inventoryResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(inventoryResultJson);
                        break;
                    case "PERMISSIONSERVICE":
                        var permissionService = new IxbeNo.DE.SCM.App.Core.PermissionService();
                        var permissionResult = permissionService.ExecuteService(PosData, this.BOSContext);
                        var permissionResultJson = KDObjectConverter.SerializeObject(permissionResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(permissionResultJson);
                        break;
                    case "DELIVERYPRICESERVICE":
                        // Delivery and purchase prices come from two methods of the same
                        // PriceService type, each on a new instance.
                        var priceService = new IxbeNo.DE.SCM.App.Core.PriceService();
                        var deliveryPriceResult = priceService.GetDeliveryPrice(PosData, this.BOSContext);
                        var deliveryPriceResultJson = KDObjectConverter.SerializeObject(deliveryPriceResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(deliveryPriceResultJson);
                        break;
                    case "PURCHASEPRICESERVICE":
                        var purchasePriceService = new IxbeNo.DE.SCM.App.Core.PriceService();
                        var purchasePriceResult = purchasePriceService.GetPurchasePrice(PosData, this.BOSContext);
                        var purchasePriceResultJson = KDObjectConverter.SerializeObject(purchasePriceResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(purchasePriceResultJson);
                        break;
                    case "ORDERDATESERVICE":
                        var orderDateService = new IxbeNo.DE.SCM.App.Core.OrderDateService();
                        var orderDateResult = orderDateService.ExecuteService(PosData, this.BOSContext);
                        var orderDateResultjson = KDObjectConverter.SerializeObject(orderDateResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(orderDateResultjson);
                        break;
                    case "TASKSERVICE":
                        var taskService = new IxbeNo.DE.SCM.App.Core.TaskService();
                        var taskResult = taskService.ExecuteService(PosData, this.BOSContext);
                        var taskResultjosn = KDObjectConverter.SerializeObject(taskResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(taskResultjosn);
                        break;
                    case "BRIEFTASKSERVICE":
                        var briefTaskService = new IxbeNo.DE.SCM.App.Core.BriefTaskService();
                        var briefTaskResult = briefTaskService.ExecuteService(PosData, this.BOSContext);
                        var briefTaskResultjson = KDObjectConverter.SerializeObject(briefTaskResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(briefTaskResultjson);
                        break;
                    case "BALANCEACCOUNTSERVICE":
                        var balanceAccountService = new IxbeNo.DE.SCM.App.Core.BalanceAccountService();
                        var balanceAccountResult = balanceAccountService.ExecuteService(PosData, this.BOSContext);
                        var balanceAccountResultjson = KDObjectConverter.SerializeObject(balanceAccountResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(balanceAccountResultjson);
                        break;
                    case "BALANCEDETAILSERVICE":
                        var balanceDetailService = new IxbeNo.DE.SCM.App.Core.BalanceDetailService();
                        var balanceDetailResult = balanceDetailService.ExecuteService(PosData, this.BOSContext);
                        var balanceDetailResultjson = KDObjectConverter.SerializeObject(balanceDetailResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(balanceDetailResultjson);
                        break;
                    case "ORDERPARAMSERVICE":
                        var orderParamService = new IxbeNo.DE.SCM.App.Core.OrderParamService();
                        var orderParamResult = orderParamService.ExecuteService(PosData, this.BOSContext);
                        var orderParamResultjson = KDObjectConverter.SerializeObject(orderParamResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(orderParamResultjson);
                        break;
                    case "RECHARGESERVICE":
                        var rechargeService = new IxbeNo.DE.SCM.App.Core.OnlinePayService();
                        // The payment and recharge calls also receive the HTTP context, unlike the
                        // other services in this switch.
                        var rechargeResult = rechargeService.Recharge(PosData, this.BOSContext, context);
                        var rechargeResultjson = KDObjectConverter.SerializeObject(rechargeResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(rechargeResultjson);
                        break;
                    case "RECHARGERESULTSERVICE":
                        var rechargeQueryService = new IxbeNo.DE.SCM.App.Core.OnlinePayService();
                        var rechargeQueryResult = rechargeQueryService.QueryRechargeOrder(PosData, this.BOSContext, context);
                        var rechargeQueryResultjson = KDObjectConverter.SerializeObject(rechargeQueryResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(rechargeQueryResultjson);
                        break;
                    case "ONLINEPAYSERVICE":
                        var onlinePayService = new IxbeNo.DE.SCM.App.Core.OnlinePayService();
                        var onlinePayResult = onlinePayService.OnlinePay(PosData, this.BOSContext, context);
                        var onlineResultjson = KDObjectConverter.SerializeObject(onlinePayResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(onlineResultjson);
                        break;
                    case "ONLINEPAYRESULTSERVICE":
                        var onlinePayQueryService = new IxbeNo.DE.SCM.App.Core.OnlinePayService();
                        var onlineResult = onlinePayQueryService.QueryOrder(PosData, this.BOSContext, context);
                        var onlineQueryResultjson = KDObjectConverter.SerializeObject(onlineResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(onlineQueryResultjson);
                        break;
                    case "INVENTORYCHECKSERVICE":
                        var inventoryCheckService = new IxbeNo.DE.SCM.App.Core.InventoryCheckService();
                        var inventoryCheckResult = inventoryCheckService.ExecuteService(PosData, this.BOSContext);
                        var inventoryCheckResultJson = KDObjectConverter.SerializeObject(inventoryCheckResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(inventoryCheckResultJson);
                        break;
                    case "DELIVERYORGSERVICE":
                        // Looks up delivery organisations from the business relationship data for
                        // the request in PosData.
                        var bizRelationshipService = new BizRelationshipService();
                        var bizRelationshipResult = bizRelationshipService.GetDeliveryOrg(PosData, this.BOSContext);
                        var bizRelationshipResultJson = KDObjectConverter.SerializeObject(bizRelationshipResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(bizRelationshipResultJson);
                        break;
                    case "SWITCHORGSERVICE":
                        // Switches the current organisation by changing the organisation info of
                        // the context read from the session in place, then returns that info in
                        // the envelope.
                        var arg = KDObjectConverter.DeserializeObject<SwitchOrgArg>(PosData);
                        var jsonstr = "";
                        // An OrgId of 0 leaves the organisation unchanged and skips the lookup.
                        if (arg.OrgId != 0)
                        {
                            var orgInfo = OrganizationServiceHelper.ReadOrgInfoByOrgId(BOSContext, arg.OrgId);
                            BOSContext.CurrentOrganizationInfo.AcctOrgType = orgInfo.AcctOrgType;
                            // Function ids arrive as a comma-separated string, so "101,102"
                            // becomes [101, 102]; a piece that is not a number throws and the
                            // request ends as OTHER_ERROR.
                            BOSContext.CurrentOrganizationInfo.FunctionIds = orgInfo.OrgFunctions.Split(',').ToList().Select(item => long.Parse(item)).ToList();
                            BOSContext.CurrentOrganizationInfo.ID = orgInfo.Id;
                            BOSContext.CurrentOrganizationInfo.Name = orgInfo.Name;
                            jsonstr = KDObjectConverter.SerializeObject(BOSContext.CurrentOrganizationInfo);
                        }
                        HandlerSuccessRespone(context, SUCCESS, JSONObject.Parse(jsonstr));
                        break;
                    case "GETWXSDKCONFIG":
                        var wechatService = new WeChatService();
                        // This case reads OrgId, AppId and PageUrl from the top level of the body
                        // rather than from PosData.
                        var wechatResult = wechatService.GetSDKConfig(BOSContext, jsonParam.GetLong("OrgId"), jsonParam.GetString("AppId"), jsonParam.GetString("PageUrl"));
                        var wechatResultJson = KDObjectConverter.SerializeObject(wechatResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(wechatResultJson);
                        break;
                    case "DELIVERYMETHODSERVICE":
                        // These helpers receive the HTTP context and write their own response, so
                        // nothing is written here.
                        DeliveryMethodHelper.Select(PosData, this.BOSContext, context);
                        break;
                    case "DELIVERYCALCRULE":
                        DeliveryCalcRuleHelper.Select(PosData, this.BOSContext, context);
                        break;
                    case "ISDRAWCASH":
                        ShopOrderDrawCashHelper.IsAllowDrawCash(PosData, this.BOSContext, context);
                        break;
                    case "SELCREDITACCOUNTINIT":
                        CreditAccountInitHelper.Select(PosData, this.BOSContext, context);
                        break;
                    case "CANSALEQTYSERVICE":
                        var canSaleQtyService = new IxbeNo.DE.SCM.App.Core.CanSaleQtyService();
                        var canSaleQtyResult = canSaleQtyService.ExecuteService(PosData, this.BOSContext);
                        var canSaleQtyResultJson = KDObjectConverter.SerializeObject(canSaleQtyResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(canSaleQtyResultJson);
                        break;
                    case "GETMATERIAL":
                        MaterialHelper.GetMaterials(PosData, this.BOSContext, context);
                        break;
                    case "ATTACHMENTDELETE":
                        // The attachment services take FormId to find the form and the HTTP
                        // context, which upload may read from.
                        var attachmentDelete = new AttachmentDelete();
                        var deleteResult = attachmentDelete.Execute(lightAppId, PosData, this.BOSContext, context);
                        var deleteResultJson = KDObjectConverter.SerializeObject(deleteResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(deleteResultJson);
                        break;
                    case "ATTACHMENTQUERY":
                        var attachmentQuery = new AttachmentQuery();
                        var queryResut = attachmentQuery.Execute(lightAppId, PosData, this.BOSContext, context);
                        var queryResutJson = KDObjectConverter.SerializeObject(queryResut);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(queryResutJson);
                        break;
                    case "ATTACHMENTUPLOAD":
                        var attachmentUpload = new AttachmentUpload();
                        var uploadResut = attachmentUpload.Execute(lightAppId, PosData, this.BOSContext, context);
                        var uploadResutJson = KDObjectConverter.SerializeObject(uploadResut);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(uploadResutJson);
                        break;
                    case "CANCELORDER":
                        // Runs the custom operation CancelOrder on a fixed form key through the
                        // generic call, so its result goes through the same failure logging.
                        resultObj = WebApiServiceCall.Execute(BOSContext, "DE_SCMS_ApplyGools", "CancelOrder", PosData);
                        HandlerCommonResponse(context, resultObj, PosData);
                        break;
                    case "ISOFFICIALLICENSE":
                        var licenseService = new LicenseService();
                        // Reports whether an official license is in place; the service also
                        // receives the HTTP context.
                        var licenseResult = licenseService.IsOfficialLicense(this.BOSContext, context);
                        var briefTaskResultjson2 = KDObjectConverter.SerializeObject(licenseResult);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(briefTaskResultjson2);
                        break;
                    case "ISCANSALEQTYENOUGHSERVICE":
                        var serviceapp = new IxbeNo.DE.SCM.App.Core.CanSaleQtyService();
                        // Uses the same service type as CANSALEQTYSERVICE but its CheckIsEnough
                        // method, which checks the quantities in PosData.
                        var resultapp = serviceapp.CheckIsEnough(PosData, this.BOSContext);
                        var resultappjson = KDObjectConverter.SerializeObject(resultapp);
                        context.Response.ContentType = "application/json";
                        context.Response.Write(resultappjson);
                        break;
                    case "MARKETSALEQTYCONTROL":
                        // Each of these three services is serialized in one expression and written
                        // without the envelope.
                        var marketcontrolservice = new MarketSaleQtyControlService();
                        var marketcontrolResult = KDObjectConverter.SerializeObject(marketcontrolservice.ExecuteService(PosData, this.BOSContext));
                        context.Response.ContentType = "application/json";
                        context.Response.Write(marketcontrolResult);
                        break;
                    case "NOTICESERVICE":
                        var noticeservice = new IxbeNo.DE.SCM.App.Core.NoticeService();
                        var noticeqResult = KDObjectConverter.SerializeObject(noticeservice.ExecuteService(PosData, this.BOSContext));
                        context.Response.ContentType = "application/json";
                        context.Response.Write(noticeqResult);
                        break;
                    case "ADVERTISEIMGSERVICE":
                        var advertiseimgservice = new IxbeNo.DE.SCM.App.Core.AdvertiseImgService();
                        var advertiseimgResult = KDObjectConverter.SerializeObject(advertiseimgservice.ExecuteService(PosData, this.BOSContext));
                        context.Response.ContentType = "application/json";
                        context.Response.Write(advertiseimgResult);
                        break;
                    default:
                        // An action that passed the license check but has no case here still gets
                        // ERROR_ACTION.
                        HandlerFailRespone(context, ERROR_ACTION, "Action参数错误，无法处理该请求。");
                        break;
                }
            }
            catch (Exception e)
            {
                // Only the message reaches the client; HandlerFailRespone also logs it in the
                // background.
                HandlerFailRespone(context, OTHER_ERROR, e.Message);
            }
        }

        /// <summary>
        /// Logs in with user name and password and, on success, puts the resulting context in the
        /// session and the shared session store so later requests can find it.
        /// </summary>
        private void Login(HttpContext context, LoginArg loginArg)
        {
            // Declared but not read in this method; the message on the error path comes from
            // ProcessWXPublicClient's tip.
            string msg = string.Empty;

            // 创建PerformanceContext
            var performanceContext = Kingdee.BOS.Performance.Common.PerformanceContext.Create();
            // 设置性能id
            performanceContext.UserTransactionId = Guid.NewGuid().ToString();

            // Sets up a custom user-password login with a fixed locale id, taking user name,
            // password and account id from the request.
            LoginInfo loginInfo = new LoginInfo();
            loginInfo.AuthenticateType = AuthenticationType.UserPassword;
            loginInfo.Lcid = 2052;
            //方式这里密码是加密的，所以需要设置一个参数
            loginInfo.PasswordIsEncrypted = true;
            loginInfo.LoginType = LoginType.Custom;
            loginInfo.Username = loginArg.UserName;
            loginInfo.Password = loginArg.Password;
            loginInfo.AcctID = loginArg.AcctId;
            // The client password is replaced by the output of CipherText, which is why the
            // encrypted flag is set above.
            loginInfo.Password = ConfidentialDataSecurityUtil.CipherText(loginInfo.Password);
            var loginResult = LoginServiceHelper.Login(performanceContext, "", loginInfo);
            // Login counts as successful only when the service reports success and also returns a
            // context.
            if (loginResult.IsSuccessByAPI && loginResult.Context != null)
            {
                var bosContext = loginResult.Context;
                // For plus-licensed and trial builds the app id on the context is set to the first
                // entry of the standard license list before the context is stored.
                if (MobileOrderVerification.IsSetPlusLicense ||  MobileOrderVerification.IsTrialVersion)
                {
                    bosContext.LightApp.appid = OrderLicenseConst.Standard[0];
                }
                string tip = string.Empty;
                // The WeChat binding runs before the context is stored, so when it fails the
                // session gets no context and later calls return ERROR_CONTEXT.
                var flag = ProcessWXPublicClient(context, bosContext, loginArg, ref tip);
                if (!flag)
                {
                    HandlerFailRespone(context, OTHER_ERROR, tip);
                    return;
                }

                // 使用Session
                HttpContext.Current.Session.Add("mobilecontext", bosContext);


                //CallContext上下文处理
                CommonSession.AddOrUpdateContext(bosContext.UserToken, bosContext);

                // A successful login returns code 0 with null data; the client reads the context
                // later through QUERYCONTEXT.
                HandlerSuccessRespone(context, SUCCESS, null);
            }
            else
            {
                // The failure reply carries the login service's message, and the user name with
                // the full serialized result is logged at info level.
                HandlerFailRespone(context, LOGIN_FAIL, loginResult.Message);

                //错误日志记录
                Kingdee.BOS.Log.Logger.Info(MethodInfo.GetCurrentMethod().DeclaringType.Namespace, "user login fail: " + loginInfo.Username + ", " + KDObjectConverter.SerializeObject(loginResult));
            }


        }



        /// <summary>
        /// Returns true without further work unless the browser is the WeChat client; for that
        /// client it checks the three WeChat fields, sets the version from the module code and
        /// binds the account, putting the reason in msg on any failure.
        /// </summary>
        private bool ProcessWXPublicClient(HttpContext context, Context bosContext, LoginArg loginArg,ref string msg)
        {
            //登录时根据useragent判断是否是微信公众号登录，如是则绑定云之家用户
            var userAgent = (context.Request.UserAgent ?? string.Empty).ToLowerInvariant();
            // The user agent is lower-cased first, so "MicroMessenger" matches, while an agent
            // that also contains "wxwork" is treated as an ordinary browser.
            if (userAgent.IndexOf("micromessenger") != -1 && userAgent.IndexOf("wxwork") == -1)
            {
                #region 参数检查
                // The checks run in this order and stop at the first missing field, so only one
                // missing parameter is reported at a time.
                if (String.IsNullOrEmpty(loginArg.WXAppId))
                {
                    msg = "缺少appid参数，请检查微信授权链接";
                    return false;
                }
                if (String.IsNullOrEmpty(loginArg.WXModuleCode))
                {
                    msg = "缺少version参数，请检查微信授权链接";
                    return false;
                }
                if (String.IsNullOrEmpty(loginArg.WXCode))
                {
                    msg = "缺少code参数，请检查微信授权链接";
                    return false;
                }
                #endregion
                // The version is set from the module code before binding, so the binding runs
                // under that version.
                var licenseVerifSvr = ServiceFactory.GetService<IMobileOrderLicenseService>(bosContext);
                licenseVerifSvr.SetVersionByModuleCode(bosContext, loginArg.WXModuleCode);
                var wxService = new WeChatService();

                var bindResult = wxService.BindToCloudUser(bosContext, context, loginArg.WXAppId, loginArg.WXCode);
                // A non-zero code from the binding service fails the login with that service's own
                // msg.
                if (bindResult.GetInt("code") != 0)
                {
                    msg = bindResult.GetString("msg");
                    return false;
                }
            }
            return true;
        }
		/// <summary>
		/// 统一处理调用标准webapi结果方法
		/// </summary>
		/// <param name="context"></param>
		/// <param name="resultObj"></param>
		public void HandlerCommonResponse(HttpContext context, object resultObj, string postData)
		{
			// Serialized before the check so both the normal path and the catch path write the
			// same text.
			string returnMessage = KDObjectConverter.SerializeObject(resultObj);
            try
            {
                // The casts assume Result, then ResponseStatus, then IsSuccess as nested
                // dictionaries; when IsSuccess reads "false" the request JSON and the result are
                // logged together.
                if (resultObj != null && ((Dictionary<string, object>)((Dictionary<string, object>)((Dictionary<string, object>)resultObj)["Result"])["ResponseStatus"])["IsSuccess"].ToString() == "false")
                {
                    string msg = string.Format("传入json为{0},返回结果为{1}", postData, returnMessage);
                    Kingdee.BOS.Log.Logger.Error(MethodInfo.GetCurrentMethod().DeclaringType.Namespace, msg, new Exception());
                }
            }
            catch
            {
                // A result of any other shape makes the casts or lookups throw; that only skips
                // the logging, and the response is still written here.
                context.Response.ContentType = "application/json";
                context.Response.Write(returnMessage);
                return;
            }
            

			context.Response.ContentType = "application/json";
			context.Response.Write(returnMessage);
		}

        /// <summary>
        /// 统一处理调用成功返回消息
        /// </summary>
        /// <param name="context"></param>
        /// <param name="code"></param>
        /// <param name="result"></param>
        public void HandlerSuccessRespone(HttpContext context, int code, JSONObject result)
        {
            // Builds the success envelope: the given code, the result object as data, and an empty
            // msg.
            JSONObject messageBack = new JSONObject();

            messageBack.Add("code", code);
            messageBack.Add("data", result);
            messageBack.Add("msg", "");

            string returnMessage = KDObjectConverter.SerializeObject(messageBack);

            context.Response.ContentType = "application/json";
            context.Response.Write(returnMessage);
        }

        /// <summary>
        /// 统一处理调用失败返回消息
        /// </summary>
        /// <param name="context"></param>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        public void HandlerFailRespone(HttpContext context, int code, string msg)
        {
            // Builds the failure envelope with null data and the message in msg.
            JSONObject messageBack = new JSONObject();

            messageBack.Add("code", code);
            messageBack.Add("data", null);
            messageBack.Add("msg", msg);

            string returnMessage = KDObjectConverter.SerializeObject(messageBack);

            context.Response.ContentType = "application/json";
            context.Response.Write(returnMessage);
            //记录日志
            System.Threading.Tasks.Task.Factory.StartNew(() => { Kingdee.BOS.Log.Logger.Error(MethodInfo.GetCurrentMethod().DeclaringType.Namespace, "", new Exception(msg)); });
        }

        /// <summary>
        /// 获取请求流
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public string GetRequest(HttpContext ctx)
        {
            // Reads the whole request body into a byte array sized from the stream length and
            // decodes it as UTF-8.
            HttpRequest request = ctx.Request;
            string html = string.Empty;
            using (Stream stream = request.InputStream) //获取POST的流
            {
                //将byte化成string
                int streamLength = Convert.ToInt32(stream.Length);
                byte[] streamArray = new byte[streamLength];
                stream.Read(streamArray, 0, streamLength);
                stream.Close();
                html = System.Text.Encoding.UTF8.GetString(streamArray);
            }
            return html;
        }

		/// <summary>
		/// Returning true lets ASP.NET reuse one instance for several requests; BOSContext is read
		/// again from the session on each request other than LOGIN.
		/// </summary>
		public bool IsReusable
		{
			get
			{
				return true;
			}
		}
	}
}
