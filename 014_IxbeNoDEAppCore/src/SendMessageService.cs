/*
 * Sends text messages for a request. Process takes the second segment of the action path, passes
 * "sendmessage" to SendMessage, and answers any other action with message 303. SendMessage reads
 * the message text, an organization id and a phone list from the posted data. If that organization
 * has an enabled gateway URL in its system parameters, it sends one HTTP GET to that gateway and
 * parses the '&'-separated reply; otherwise it passes the message to the platform SMS service
 * helper. Both methods catch exceptions and return a failed response instead of throwing.
 */
using Kingdee.BOS;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.BusinessEntity.CloudPlatform;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Msg;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.O2O;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 短信服务。
    /// </summary>
    public class SendMessageService : ISendMessageService
    {
        /// <summary>
        /// Action names look like "prefix/SendMessage"; segment 1 is the action and is matched
        /// case-insensitively. A name without '/' makes ElementAt throw, and the catch below turns
        /// that into a failed response.
        /// </summary>
        public ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            // Result starts false, so the unknown-action branch also reports failure.
            ResponseInfo resInfo = new ResponseInfo { Result = false };
            string action = string.Empty;
            try
            {
                action = contactInfo.ActionName.Split('/').ElementAt(1);
                switch (action.ToLower())
                {
                    case "sendmessage":
                        resInfo = SendMessage(ctx, contactInfo);
                        break;
                    default:
                        resInfo.ReturnValue = MessageHelper.BuildMessage(303, "");
                        break;
                }
                return resInfo;
            }
            catch (Exception ex)
            {
                resInfo.Result = false;
                resInfo.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
                return resInfo;
            }
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="ctx">上下文对象</param>
        /// <param name="contactInfo">请求对象</param>
        /// <returns>响应对象</returns>
        private ResponseInfo SendMessage(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo resInfo = new ResponseInfo { Result = false };
            string smsMsg = string.Empty;
            // If orgId stays 0, the gateway branch is skipped and the message goes straight to the
            // platform SMS service.
            long orgId = 0;

            try
            {
                var resultInfo = new ResultInfo<CloudApiInfo>(string.Empty, null, false);
                CloudSMSInfo smsMsgInfo = new CloudSMSInfo();
                List<PhoneInfo> phoneInfoList = new List<PhoneInfo>();
                // The callback fills smsMsg, orgId and phoneInfoList before the gateway check
                // below reads them. Each PhoneInfos entry becomes one PhoneInfo with its PhoneNo
                // and ReceiverUser, and a missing or empty array leaves the list empty.
                contactInfo.PostData.HandleToken(filter =>
                {
                    smsMsg = filter.GetValue<string>("SMSMessage");
                    orgId = filter.GetValue<long>("orgId");
                    if (filter["PhoneInfos"] != null && filter["PhoneInfos"].Count() > 0)
                    {
                        foreach (var item in filter["PhoneInfos"])
                        {
                            PhoneInfo phoneInfo = new PhoneInfo();
                            phoneInfo.Phone = item.GetValue<string>("PhoneNo");
                            phoneInfo.ReceiverUser = item.GetValue<long>("ReceiverUser");
                            phoneInfoList.Add(phoneInfo);
                        }
                    }
                });
                #region 选择网关发送方式
                // The gateway is used only when orgId is positive, the Url parameter exists and
                // Enable converts to true. If any check fails, control falls through to the
                // platform service further down.
                if (orgId > 0)
                {
                    object smsUrl = SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "JALMEREN_SMSSetting", "Url", 0);
                    if (smsUrl != null)
                    {
                        bool enable = Convert.ToBoolean(SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "JALMEREN_SMSSetting", "Enable", 0));
                        if (enable)
                        {
                            object userNo = SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "JALMEREN_SMSSetting", "UserNo", 0);
                            object password = SystemParameterServiceHelper.GetParamter(ctx, orgId, 0, "JALMEREN_SMSSetting", "Password", 0);
                            // Each number is URL-encoded on its own and then joined with commas,
                            // so two phones give dst=a,b. The message text is encoded with the
                            // system default code page.
                            var uri = string.Format("{0}?name={1}&pwd={2}&dst={3}&msg={4}", 
                                smsUrl, userNo, password, string.Join(",", phoneInfoList.Select(x => HttpUtility.UrlEncode(x.Phone, Encoding.Default))), 
                                HttpUtility.UrlEncode(smsMsg, Encoding.Default));
                            // Same address with the password masked; it is used only in the log
                            // entries below.
                            var logUri = string.Format("{0}?name={1}&pwd={2}&dst={3}&msg={4}",
                                smsUrl, userNo, "******", string.Join(",", phoneInfoList.Select(x => HttpUtility.UrlEncode(x.Phone, Encoding.Default))),
                                HttpUtility.UrlEncode(smsMsg, Encoding.Default));
                            string result = string.Empty;
                            try
                            {
                                result = HttpHelper.HttpGetString(uri, "text/html;charset=UTF-8", 300000);
                                // The reply is read as key=value pairs split on '&'. The value of
                                // the first pair is the success count, and the value of the second
                                // is put into errorCount. When nothing succeeded, the value of the
                                // fifth pair is the gateway error code. For example, a reply
                                // starting "n=3&" gives sucCount 3. A reply with fewer pairs or a
                                // non-numeric value throws, and the catch below logs it.
                                var resArr = result.Split('&');
                                var sucCount = Convert.ToInt32(resArr[0].Split('=')[1]);
                                var errorCount = resArr[1].Split('=')[1];
                                if (sucCount > 0)
                                {
                                    resInfo.Result = true;
                                    resInfo.ReturnValue = string.Format("成功发送{0}条短信，发送成功号码：{1}", sucCount, errorCount);
                                }
                                else
                                {
                                    // A zero success count is logged with the masked address and
                                    // the raw reply before the code is turned into text.
                                    Logger.Info("SendMessageService", string.Format("发送短信失败。地址：[{0}]响应{1}", logUri, result));
                                    resInfo.ReturnValue = MessageHelper.BuildExceptionMessage(GetErrorMsg(Convert.ToInt32(resArr[4].Split('=')[1])));
                                }
                            }
                            catch(Exception ex)
                            {
                                Logger.Error("SendMessageService", string.Format("发送短信失败。地址：[{0}]响应{1}", logUri, result), ex);
                                resInfo.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
                            }
                            // The method returns after a gateway attempt whatever the outcome, so
                            // a failed gateway send is never retried through the platform service.
                            return resInfo;
                        }
                    }
                }
                #endregion
                smsMsgInfo.SMSMessage = smsMsg;
                smsMsgInfo.PhoneInfos = phoneInfoList;
                // The platform service's Successful flag becomes Result, and its Result becomes
                // ReturnValue.
                resultInfo = SMSServiceHelper.SendMessage(ctx, smsMsgInfo);
                resInfo.Result = resultInfo.Successful;
                resInfo.ReturnValue = resultInfo.Result;

                if (!resInfo.Result)
                {
                    // On failure, the helper's Message replaces the return value, wrapped as an
                    // exception message.
                    resInfo.ReturnValue = MessageHelper.BuildExceptionMessage(resultInfo.Message);
                }
                return resInfo;
            }
            catch (Exception ex)
            {
                resInfo.Result = false;
                resInfo.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
                return resInfo;
            }
        }

        /// <summary>
        /// Turns a numeric gateway error code into fixed Chinese text for the response; any code
        /// not listed gets a generic undefined-code text.
        /// </summary>
        private string GetErrorMsg(int code)
        {
            string temp = string.Empty;
            switch (code)
            {
                case 6001: temp = "短信用户无效"; break;
                case 6002: temp = "账号不存在，注意区分大小写"; break;
                case 6008: temp = "无效的手机号码"; break;
                case 6009: temp = "手机号码是黑名单"; break;
                case 6010: temp = "短信用户验证失败"; break;
                case 6011: temp = "短信内容超过了最大长度限制"; break;
                case 6012: temp = "短信用户设置了ip限制"; break;
                case 6013: temp = "短信用户余额不足"; break;
                case 6014: temp = "短信内容不能为空"; break;
                case 6015: temp = "发送内容中含非法字符"; break;
                case 6019: temp = "此接口已经停止使用"; break;
                case 6021: temp = "扩展号码未备案"; break;
                case 6023: temp = "发送手机号码超过太长，已超过70个号码"; break;
                case 6024: temp = "定制时间不正确"; break;
                case 6025: temp = "扩展号码太长"; break;
                case 6030: temp = "此帐号是营销版帐号，无法使用"; break;
                case 6080: temp = "提交异常，请联系服务商解决"; break;
                case 6085: temp = "内容为空"; break;
                default: temp = "未定义code"; break;
            }
            return temp;
        }
    }
}
