/*
 * Drives a developer-parameter form. It loads the OpenAPI app ID and secret from the
 * openapiauthinfo row on open and lets only "administrator" regenerate that secret. It shows the
 * local POS address and upload button according to "FUseLocal" and the stored customer ID. Toolbar
 * items register a merchant number with the online platform (token request, then bind call) or
 * post merchant data to a local POS. Form buttons probe the Cloud, member and O2O endpoints. After
 * a successful save or draft, it pushes "FVipPlatform" through CardCommon.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
	/// <summary>
	/// 开发者参数配置插件（食神维护)
	/// </summary>
	[Description("金蝶食神开发者参数配置插件")]
	public class DevelopParameters: AbstractDynamicFormPlugIn
	{ 
		/// <summary>
		/// 签名密钥
		/// </summary>
		private const string SECRET = "<SIGNATURE_SECRET>";

		public override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The name comparison is case-insensitive through ToLower. CreateCloudSecret and
			// SetOpenApiAuthInfo repeat the same check, so the button's hidden state is not the
			// only guard.
			if (this.Context.UserName.ToLower() != "administrator")
			{
				this.View.GetControl("FBtnCreate").Visible = false;
				this.View.GetControl("FBtnCreate").Enabled = false;
			}

			// OpenAPI授权信息
			var apiInfo = GetOpenApiAuthInfo();
			// Only the first returned row is used. With no row, FCloudAppID and FCloudToken keep
			// whatever the form bound.
			var model = apiInfo.Count > 0 ? apiInfo[0] : null;
			if (model != null)
			{
				this.View.Model.SetValue("FCloudAppID", model["FAppId"] != null ? model["FAppId"].ToString() : string.Empty);
				this.View.Model.SetValue("FCloudToken", model["FAppSecret"] != null ? model["FAppSecret"].ToString() : string.Empty);
			}
		}

		/// <summary>
		/// Both visibility checks run once field values are bound, so the opened form matches the
		/// saved "FUseLocal". DataChanged repeats them when that checkbox changes.
		/// </summary>
		public override void AfterBindData(EventArgs e)
		{
			base.AfterBindData(e);
			//界面“使用本地云店通”控制“本地POS中台地址”是否可见
			SetLocalPosAddressVisible();
			//“使用本地云店通”且“基础资料标识ID”不为空，则“信息上传到本地云店通”按钮可见，否则不可见
			SetSynLocalPosBtnVisible();

		}

		public override void BarItemClick(BarItemClickEventArgs e)
		{
			base.BarItemClick(e);
			// Keys are upper-cased, so "tbSynInfoToLocal" matches "TBSYNINFOTOLOCAL" whatever its
			// casing.
			string fBarKey = e.BarItemKey.ToUpperInvariant();
			switch (fBarKey)
			{
				case "TBBUTTON":        //详见：228088 【抖音】服务端不停打印日志
					SetCustomerNo(e);
					// Visibility is re-evaluated after registration. SetSynLocalPosBtnVisible
					// reads the customer ID through SystemParameterServiceHelper, not from the
					// model value that registration just set.
					SetSynLocalPosBtnVisible();
					return;
				case "TBSYNINFOTOLOCAL":    //信息上传到本地云店通 详见192116需求	
					// Only this case falls through to the upload code below; every other key
					// returns.
					break;
				default:
					return;
			}


			var FPlatformAppID = this.Model.GetValue("FPlatformAppID");
			var FPlatformToken = this.Model.GetValue("FPlatformToken");
			var FKDCustomerNo = this.Model.GetValue("FKDCustomerNo");
			var FKDCustomerID = this.Model.GetValue("FKDCustomerID");
			var FLocalPosUrl = this.Model.GetValue("FLocalPosUrl");
			// Only null is tested, so empty strings pass and are sent as they are.
			if (FPlatformAppID == null || FPlatformToken == null || FKDCustomerNo == null || FLocalPosUrl == null)
			{
				this.View.ShowErrMessage("请先填写本地本地云店通地址，在线平台AppID，在线平台密钥，金蝶食神商户编号！");
				return;
			}
			// The anonymous property names become the JSON keys, e.g.
			// {"PlatFormID":"...","KDCustomenNo":"..."}.
			var customerInfo = new { PlatFormID = FPlatformAppID.ToString(), PlatFormToken = FPlatformToken.ToString(), KDCustomenID = FKDCustomerID.ToString(), KDCustomenNo = FKDCustomerNo.ToString() };
			string customerInfoStr = KDObjectConverter.SerializeObject(customerInfo);
			bool postResult = YunDianTongPosOnlineServiceHelper.PostCompanyInfoToLocalPos(Context, customerInfoStr, FLocalPosUrl.ToString());
			// Only success produces a message here.
			if (postResult)
			{
				this.View.ShowMessage("上传商户信息到本地云店通成功");
			}
		}

		public override void ButtonClick(ButtonClickEventArgs e)
		{
			base.ButtonClick(e);
			// Both CRM test buttons share CheckCRMInfo. Each passes the keys of its own URL,
			// client ID and secret fields.
			switch (e.Key.ToLower())
			{
				case "fbtncreate":
					this.CreateCloudSecret(e);
					break;
				case "ftestcloudurlbtn":
					this.CheckCloudInfo();
					break;
				case "ftestvipbtn":
					this.CheckCRMInfo("FOutUrl", "FOutClientID", "FOutToken");
					break;
				case "ftestorderbtn":
					this.CheckCRMInfo("FO2OUrl", "FO2OClientID", "FO2OToken");
					break;
				default:break;
			}
		}

		/// <summary>
		/// 生成API密钥
		/// </summary>
		private void CreateCloudSecret(ButtonClickEventArgs e)
		{
			if (this.Context.UserName.ToLower() != "administrator")
			{
				this.View.ShowErrMessage("只有管理员才能更新此密钥！");
				return;
			}
			string message = "【Cloud密钥】是第三方系统对接Cloud的凭证，更新后原秘钥就不能登录到系统，请谨慎操作！";
			// The callback runs after the user answers. A new secret is generated only on Yes, and
			// No cancels the click.
			this.View.ShowMessage(message, MessageBoxOptions.YesNo, result =>
			{
				if (result == MessageBoxResult.Yes)
				{
					// 生成密钥
					var appSecret = Guid.NewGuid().ToString().ToUpper();
					string updateMessage = "";
					if (SetOpenApiAuthInfo(appSecret))
					{
						updateMessage = "密钥更新成功！";
						// The form field changes only after the database update reports a changed
						// row, so the form never shows a secret the table does not hold.
						this.View.Model.SetValue("FCloudToken", appSecret);
					}
					else
					{
						updateMessage = "密钥更新失败！";
					}
					this.View.ShowMessage(updateMessage);
				}
				else
					e.Cancel = true;
			}, "");
		}

		/// <summary>
		/// 校验金蝶云Cloud服务地址
		/// </summary>
		private void CheckCloudInfo()
		{
			if (this.View.Model.GetValue("FCloudUrl") == null || string.IsNullOrWhiteSpace(this.View.Model.GetValue("FCloudUrl").ToString()))
			{
				this.View.ShowWarnningMessage("未填写Cloud地址", "", MessageBoxOptions.OK, null, MessageBoxType.Advise);
				return;
			}
			string cloudurl = this.View.Model.GetValue("FCloudUrl").ToString();
			// "FCloudUser" holds a base-data object, and its "Name" is sent as the login user
			// name. A null field yields an empty string.
			string strCloudUser = this.View.Model.GetValue("FCloudUser") == null ? "" : ((DynamicObject)this.View.Model.GetValue("FCloudUser"))["Name"].ToString();
			string strCloudUserPassWord = this.View.Model.GetValue("FCloudUserPassWord") == null ? "" : this.View.Model.GetValue("FCloudUserPassWord").ToString();


			try
			{
				// A login is attempted only when both user name and password are non-empty.
				// Otherwise a plain GET checks only that the address responds.
				if (!string.IsNullOrEmpty(strCloudUser) && !string.IsNullOrEmpty(strCloudUserPassWord))
				{
					var obj = new { param = new { DBId = Context.DBId, UserName = strCloudUser, PassWord = strCloudUserPassWord } };
					// The trailing slash is trimmed so the path joins as ".../login.galvivio",
					// whether or not the user typed a slash. The timeout is 300000 ms, which is 5
					// minutes.
					string strReturn = HttpHelper.PostGetString(cloudurl.TrimEnd('/') + "/login.galvivio", JsonConvert.SerializeObject(obj), "application/json", 300000);
					JSONObject returnJson = JsonConvert.DeserializeObject<JSONObject>(strReturn);
					// A "Result" of false shows the server's "ReturnValue" as the failure reason.
					if (!returnJson.GetBool("Result"))
					{
						this.View.ShowErrMessage(returnJson.Get("ReturnValue").ToString(), "校验失败！");
						return;
					}
					else
						this.View.ShowMessage("校验成功！");
				}
				else
				{
					// The response body is ignored; success means the GET did not throw.
					HttpHelper.HttpGetString(cloudurl, "text/html;charset=UTF-8", 300000);
					this.View.ShowMessage("校验Cloud地址成功！" + Environment.NewLine + "注：用户，密码为空，没有加入校验");
				}

			}
			catch (Exception ex)
			{
				// Network errors and unparsable responses from either branch end up here as a
				// message.
				this.View.ShowErrMessage(ex.Message, "校验失败！");
				return;
			}

		}

		/// <summary>
		/// 校验云CRM和O2O信息
		/// </summary>
		/// <param name="fUrl"></param>
		/// <param name="fClientID"></param>
		/// <param name="fSecret"></param>
		private void CheckCRMInfo(string fUrl, string fClientID, string fSecret)
		{
			#region 参数校验
			if (this.View.Model.GetValue(fUrl) == null || string.IsNullOrWhiteSpace(this.View.Model.GetValue(fUrl).ToString()))
			{
				this.View.ShowWarnningMessage("未填写地址", "", MessageBoxOptions.OK, null, MessageBoxType.Advise);
				return;
			}
			if (this.View.Model.GetValue(fClientID) == null || string.IsNullOrWhiteSpace(this.View.Model.GetValue(fClientID).ToString()))
			{
				this.View.ShowWarnningMessage("未填写客户端ID", "", MessageBoxOptions.OK, null, MessageBoxType.Advise);
				return;
			}
			if (this.View.Model.GetValue(fSecret) == null || string.IsNullOrWhiteSpace(this.View.Model.GetValue(fSecret).ToString()))
			{
				this.View.ShowWarnningMessage("未填写密钥", "", MessageBoxOptions.OK, null, MessageBoxType.Advise);
				return;
			}
			#endregion
			CRMAccessParamInfo para = new CRMAccessParamInfo()
			{
				Url = this.View.Model.GetValue(fUrl).ToString().TrimEnd('/') + "/",
				ClientID = this.View.Model.GetValue(fClientID).ToString(),
				Token = this.View.Model.GetValue(fSecret).ToString(),
			};

			try
			{
				string access_token = CommonServiceHelper.GetToken(this.Context, para);
				// A null or empty token counts as a failure even when no exception was thrown.
				if (string.IsNullOrEmpty(access_token))
				{
					this.View.ShowErrMessage("服务响应access_token为空", "校验失败！");
					return;
				}
			}

			catch (Exception ex)
			{
				this.View.ShowErrMessage(ex.Message, "校验失败！");
				return;
			}
		}

		/// <summary>
		/// 监测当前字段与业务规则
		/// </summary>
		/// <param name="e"></param>
		public override void DataChanged(DataChangedEventArgs e)
		{
			base.DataChanged(e);
			switch (e.Field.Key.ToUpper())
			{
				case "FUSELOCAL":
					//界面“使用本地云店通”控制“本地POS中台地址”是否可见
					SetLocalPosAddressVisible();
					//“使用本地云店通”且“基础资料标识ID”不为空，则“信息上传到本地云店通”按钮可见，否则不可见
					SetSynLocalPosBtnVisible();
					break;
				default: return;
			}

		}

		public override void AfterDoOperation(AfterDoOperationEventArgs e)
		{
			base.AfterDoOperation(e);

			// Both draft and save trigger the push, and only a successful result does, so a failed
			// save leaves the previous VIP platform in place.
			if (e.Operation.OperationId == FormOperation.Operation_Draft
				|| e.Operation.OperationId == FormOperation.Operation_Save)
			{
				if (e.OperationResult.IsSuccess)
				{
					string vipPlatform = this.View.Model.GetValue("FVipPlatform").ToString();
					CardCommon.SetVipPlatform(this.Context, vipPlatform);
				}
			}
		}

		/// <summary>
		/// 保存时，判断食神商户号，如果以前没有则提交到iCloudServer上注册商户号（详见219790需求）
		/// </summary>
		/// <param name="e"></param>
		private void SetCustomerNo(BarItemClickEventArgs e)
		{
			// The stored system parameters are compared with the form values. An empty form AppID
			// returns when a stored AppID exists; with neither set, nothing happens. A non-empty
			// form AppID triggers registration when none is stored, when it differs from the
			// stored one, or when "FKDCustomerNo" is empty. Example: stored "A1", form "A1" and
			// number "K01" skip registration, while form "A2" registers.
			string remoteErrorMsg = string.Empty;
			string PlatFormIDKey = "FPlatformAppID";	//FPlatFormID为控件key。FPlatformAppID为实际的key
			object oldPlatFormID = SystemParameterServiceHelper.GetParamter(this.Context, 0, 0, "JALMEREN_DevelopParameters", PlatFormIDKey);
			object oldPlatFormToken = SystemParameterServiceHelper.GetParamter(this.Context, 0, 0, "JALMEREN_DevelopParameters", "FPlatformToken");
			var usePlatFormID = this.View.Model.GetValue(PlatFormIDKey)==null? "":this.View.Model.GetValue(PlatFormIDKey).ToString(); ;
			string useCustomerNo = this.View.Model.GetValue("FKDCustomerNo") == null ? "" : this.View.Model.GetValue("FKDCustomerNo").ToString();

			if (string.IsNullOrEmpty(usePlatFormID))   //如果在线平台AppID 为空，保存应该正常保存. 注：此处如果本地库中有值，则不能保存
			{
				if (null != oldPlatFormID)
				{
					return; //详见：235402 【113批量检测】开发者参数在线配置，在线平台AppID 和 在线平台密钥 点击保存提示服务端报错
				}
			}
			else if ((oldPlatFormID == null) || (oldPlatFormID != null && (usePlatFormID != oldPlatFormID.ToString()) || string.IsNullOrEmpty(useCustomerNo)))   //在线平台AppID有更改，则重新提交到云服务上进行配置食神商户&在线平台（② 之前未配置过在线平台信息（检查方法：开发者参数中本地是否有 在线平台AppID 信息，如果没有则表示之前未配置）；③ 修改在线平台信息（检查方法：开发者参数中本地存储的在线平台AppID信息和界面上显示的不一致））
			{
				
				// On failure, the AppID and token revert to the stored values; a null stored AppID
				// clears the field. The remote error is shown alongside the save message.
				if (!RegisterCustomerNumber(out remoteErrorMsg))
				{
					//失败则还原原有的在线平台配置
					this.View.Model.SetValue(PlatFormIDKey, oldPlatFormID);
					this.View.Model.SetValue("FPlatformToken", oldPlatFormToken);
					this.View.ShowMessage($"保存成功！{Environment.NewLine}保存在线平台配置异常：{remoteErrorMsg}");
				}
			}
		}

		/// <summary>
		/// 取消保存操作
		/// </summary>
		/// <param name="e"></param>
		/// <param name="msg"></param>
		private void CancelSaveAndShowError(BarItemClickEventArgs e, string msg)
		{
			this.View.ShowErrMessage(msg, "", MessageBoxType.Error);
			e.Cancel = true;
		}

		/// <summary>
		/// 更新线上付款端口
		/// </summary>
		/// <returns></returns>
		private bool UpdatePaySysOption()
		{
			int count = 0;
			count += UpdateSysOption("OptKDPayServer", this.View.Model.GetValue("FPayServer"));
			count += UpdateSysOption("OptKDPayToken", this.View.Model.GetValue("FPayToken"));
			count += UpdateSysOption("OptWXDeviceInfo", this.View.Model.GetValue("FWXDeviceInfo"));
			return count > 0;
		}

		/// <summary>
		/// 更新单个系统选项
		/// </summary>
		/// <param name="optionNumber"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		private int UpdateSysOption(string optionNumber, object value)
		{
			string sql = "update sys_option set STRVALUE = @STRVALUE where fnumber = @FNUMBER";
			List<SqlParam> paramList = new List<SqlParam>();
			paramList.Add(new SqlParam("@STRVALUE", KDDbType.String, Convert.ToString(value)));
			paramList.Add(new SqlParam("@FNUMBER", KDDbType.String, optionNumber));
			return DBUtils.Execute(this.Context, sql, paramList);
		}
		/// <summary>
		/// 向云平台注册对应的商户编号
		/// </summary>
		/// <param name="remoteErrorMsg"></param>
		/// <returns></returns>
		private bool RegisterCustomerNumber(out string remoteErrorMsg)
		{

			// Token errors from GetToken arrive as plain Exceptions and land in the second catch.
			// A response body that is not JSON lands in the JsonReaderException catch.
			try
			{
				remoteErrorMsg = "";
				string url = this.View.Model.GetValue("FPlatformUrl").ToString();
				// The trailing slash lets both "portal/..." paths be appended directly.
				if (!url.EndsWith("/"))	url += "/";

				#region 获取连接平台的access_token
				string access_token = GetToken(url);
				#region 将信息提交到平台
				// The token obtained above is passed as a query-string parameter of the bind call.
				string register_url = url + @"portal/out/auth/cloud/company/bind.action?access_token=" + access_token;
				// The request body carries the database ID, the data center number looked up for
				// that ID, and the data center name.
				string param = KDObjectConverter.SerializeObject(new { DCID = this.Context.DBId, AccountId = DataCenterService.GetBusinessDataCenterInfo(Context.DBId).DataCenterNumber, Companyname = this.Context.DataCenterName });
				string regRequestRes = HttpHelper.HttpPost(register_url, param, "application/json", 300000);
				Kingdee.BOS.Log.Logger.Info(this.GetType().Name, regRequestRes);	//注册返回：{"code":"200","data":{"companyid":"...","companynumber":"..."},"message":"..."}
				RemoteObject res = JsonConvert.DeserializeObject<RemoteObject>(regRequestRes);
				#endregion
				#region 将服务返回保存到这个界面的下面的FKDPublicInfoEntity
				// Success here is the string "200", while the token endpoint signals success with
				// the number 1200.
				if (res.Code == "200")//200表示操作成功
				{
					// Only the model is written here; the values persist when the form itself is
					// saved.
					this.View.Model.SetValue("FKDCustomerNo", res.Data.CompanyNumber);
					this.View.Model.SetValue("FKDCustomerID", res.Data.CompanyID);
				}
				else
				{
					// The error text comes from the lowercase "message" property, not from "Msg".
					remoteErrorMsg = res.message;//message是服务端返回的提示
					return false;
				}

				#endregion

				#endregion
				return true;
			}
			catch (JsonReaderException ex)
			{
				remoteErrorMsg = "注册商户编码服务异常 - " + ex.Message; return false;
			}
			catch (Exception ex)
			{
				remoteErrorMsg = "请求注册商户服务异常 - " + ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 获取token
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		private string GetToken(string url)
		{
			// Posts the AppID and token from the form as {"clientid","token"} and returns the
			// response's "token" when "code" is 1200. Every other outcome, including the explicit
			// throw, is logged and rethrown as a new Exception whose message carries the URL and
			// request text.
			string returnText = string.Empty;

			string access_token = string.Empty;
			string param = string.Empty;


			url += "portal/out/auth/token.action";
			string usePlatFormID = this.View.Model.GetValue("FPlatformAppID").ToString();
			string usePlatFormToken = this.View.Model.GetValue("FPlatformToken").ToString();
			param = KDObjectConverter.SerializeObject(new { clientid = usePlatFormID, token = usePlatFormToken });

			try
			{
				returnText = HttpHelper.HttpPost(url, param, "application/json", 300000);
				JSONObject json = KDObjectConverter.DeserializeObject<JSONObject>(returnText);
				// A missing "code" defaults to 0 and so counts as a failure.
				if (json.GetValue<int>("code", 0) == 1200)
				{
					access_token = json.GetValue<string>("token", "");
				}
				else
				{
					throw new Exception("获取token失败！服务器响应:" + returnText);
				}
			}
			catch (Exception ex)
			{
				Kingdee.BOS.Log.Logger.Error("开发者参数", $"获取token错误！url:{url}", ex);
				throw new Exception($"url:{url} - param:{param} {Environment.NewLine} {ex.Message}");
			}
			return access_token;
		}
		/// <summary>
		/// HMACSHA1加密
		/// </summary>
		/// <param name="value"></param>
		/// <param name="secret"></param>
		/// <returns></returns>
		private static string SignatureEncrypt(string value, string secret)
		{
			HMACSHA1 hmac = new HMACSHA1();
			// 签名密钥
			hmac.Key = Encoding.UTF8.GetBytes(value + "&");
			// 待签名内容
			byte[] inBytes = Encoding.UTF8.GetBytes(secret);

			byte[] outBytes = hmac.ComputeHash(inBytes);
			return Convert.ToBase64String(outBytes);
		}
		/// <summary>
		/// 设置OpenApi
		/// </summary>
		/// <param name="appSecret"></param>
		/// <returns></returns>
		private bool SetOpenApiAuthInfo(string appSecret)
		{
			// Non-administrators get false without touching the table, which CreateCloudSecret
			// reports as "update failed".
			if (this.Context.UserName.ToLower() != "administrator")
			{
				return false;
			}
			// Only the row named "Kingdee_JALMEREN_Open" is updated. Returning false when no row
			// matched lets the caller report the failure.
			var sql = string.Format(@"/*dialect*/ update openapiauthinfo 
					set FAppSecret='{0}' where fname='{1}';", appSecret, "Kingdee_JALMEREN_Open");
			return DBUtils.Execute(this.Context, sql) > 0;
		}
		/// <summary>
		/// 获取OpenApi
		/// </summary>
		/// <returns></returns>
		private DynamicObjectCollection GetOpenApiAuthInfo()
		{
			// Reads the same named row that SetOpenApiAuthInfo writes, so OnLoad shows the most
			// recently generated secret.
			var sql = string.Format(@"/*dialect*/ select FAppId, FAppSecret from openapiauthinfo where fname='{0}';", "Kingdee_JALMEREN_Open");
			return DBUtils.ExecuteDynamicObject(this.Context, sql);
		}

		/// <summary>
		/// 界面“使用本地云店通”控制“本地POS中台地址”是否可见
		/// </summary>
		private void SetLocalPosAddressVisible()
		{
			// Convert.ToBoolean returns false for null, so an unset checkbox hides the address
			// field.
			bool fuseLocal = Convert.ToBoolean(this.Model.GetValue("FUseLocal"));
			if (fuseLocal)
			{
				this.View.GetControl("FLocalPosUrl").Visible = true;
			}
			else
			{
				this.View.GetControl("FLocalPosUrl").Visible = false;
			}
		}

		/// <summary>
		/// “使用本地云店通”且“基础资料标识ID”不为空，则“信息上传到本地云店通”按钮可见，否则不可见
		/// </summary>
		private void SetSynLocalPosBtnVisible()
		{
			bool fuseLocal = Convert.ToBoolean(this.Model.GetValue("FUseLocal"));
			// The stored parameter is read, not the form field, so the upload button appears only
			// once a customer ID has been saved.
			object customerID = SystemParameterServiceHelper.GetParamter(this.Context, 0, 0, "JALMEREN_DevelopParameters", "FKDCustomerID");
			if ((fuseLocal) && (customerID !=null))
			{
				this.View.GetMainBarItem("tbSynInfoToLocal").Visible = true;
			}
			else
			{
				this.View.GetMainBarItem("tbSynInfoToLocal").Visible = false;
			}
		}
	}

	/// <summary>
	/// 注册商户返回对象
	/// </summary>
	public class RemoteObject
	{
		/// <summary>
		/// Json.NET matches property names case-insensitively by default, so the response keys
		/// "code", "data" and "message" fill Code, Data and message.
		/// </summary>
		public string Code { get; set; }
		public string Msg { get; set; }
		public string ServerTime { get; set; }
		public OrderDetails Data { get; set; }
		public string message { get; set; }
	}
	/// <summary>
	/// 详细信息
	/// </summary>
	public class OrderDetails
	{
		/// <summary>
		/// Filled from "companyid" and "companynumber" inside the response's "data" object.
		/// </summary>
		public string CompanyID { get; set; }
		public string CompanyNumber { get; set; }
	}
}
