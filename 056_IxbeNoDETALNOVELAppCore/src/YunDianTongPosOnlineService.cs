/*
 * Reads food-service master data (users, shops, food, printers, payment methods, roles, discount
 * schemes, rooms and more) from the local database with raw SQL and pushes it as JSON to the
 * remote POS platform's open API. Each public Post… method runs one or more private Get… queries,
 * which return null when no rows match. It maps each row to an anonymous object whose ids carry
 * the merchant number as a prefix and whose shop ids are zero-padded to ten digits. It then wraps
 * the list in a RequestEntity or one of its subclasses and sends it through PostPosOnline. Callers
 * first get an access token from GetPortalToken or GetBasePortalToken and pass it in, because each
 * API URL carries it as a query parameter. Food pictures take their own path: they are written to
 * a GUID folder under the temp path, shrunk, zipped, streamed to the API, and then copied locally
 * from master food rows to allocated copies on a background task.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.IO.Packaging;
using System.Threading.Tasks;
using IxbeNo.DE.TALNOVEL.Contracts;
using IxbeNo.DE.TALNOVEL.App.Core.Security;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// Keeps no state between calls apart from the fixed picture temp path. Every public method
    /// receives the Context, the selected ids, the token and the access parameters it needs as
    /// arguments, so calls do not depend on each other except through the token the caller obtains
    /// first.
    /// </summary>
    public class YunDianTongPosOnlineService : IYunDianTongPosOnlineService
    {
        /// <summary>
        /// The picture working folder and the zip files sit under the JALMEREN subfolder of the temp
        /// file path. Each upload uses its own GUID-named subfolder.
        /// </summary>
        private string tempPicturePath = Path.Combine(PathUtils.GetPhysicalPath("TempfilePath"), "JALMEREN");

        /// <summary>
        /// Success value of the response code, compared as a string. The token methods, the picture
        /// upload and PostPosOnline compare it with KdCode, while the company-info upload compares
        /// it with the raw "code" field of the response JSON.
        /// </summary>
        private static readonly string OKCode = "200";

        /// <summary>
        /// 拼装数据实体
        /// </summary>
        public class RequestEntity
        {
            /// <summary>
            /// 数据类型
            /// </summary>
            public string data_Type { get; set; }
            /// <summary>
            /// 数据名称
            /// </summary>
            public string data_Name { get; set; }
            /// <summary>
            /// 商户Id
            /// </summary>
            public string data_CompanyId { get; set; }
            /// <summary>
            /// 商户Name
            /// </summary>
            public string data_CompanyName { get; set; }
            /// <summary>
            /// 数据所属系统的AppId
            /// </summary>
            public string data_AppId { get; set; }
            /// <summary>
            /// 待同步至商户平台数据
            /// </summary>
            public object data_info { get; set; }
            /// <summary>
            /// 待删除数据主键
            /// </summary>
            public object delete_info { get; set; }

            /// <summary>
            /// Copies only AppId and CompanyId from the access parameters. data_CompanyName,
            /// data_info and delete_info stay null unless an object initializer sets them. The
            /// discount, gift, buy-send and portal user requests never set data_CompanyName, so
            /// those payloads go out without it.
            /// </summary>
            public RequestEntity(string dataType, string dataName, PlatformAccessParamInfo platformAccessParamInfo)
            {
                data_Type = dataType;
                data_Name = dataName;
                data_AppId = platformAccessParamInfo.AppId;
                data_CompanyId = platformAccessParamInfo.CompanyId;
            }
        }

        /// <summary>
        /// 拼装数据实体
        /// 优惠方案专用
        /// </summary>
        public class DiscSchemeRequestEntity : RequestEntity
        {
            /// <summary>
            /// The discount upload fills the four lists below and never sets the inherited
            /// data_info, so the payload carries the scheme data only in these top-level
            /// properties. Each list may be empty, but none is null, because
            /// PostDiscPrefSchemeToPosOnLine always creates all four.
            /// </summary>
            public DiscSchemeRequestEntity(string dataType, string dataName, PlatformAccessParamInfo platformAccessParamInfo) : base(dataType, dataName, platformAccessParamInfo)
            {
            }
            /// <summary>
            /// 账单折扣方案列表
            /// </summary>
            public object billDiscList { get; set; }
            /// <summary>
            /// 账单折扣方案条件列表
            /// </summary>
            public object billDiscConList { get; set; }
            /// <summary>
            /// 食品折扣方案列表
            /// </summary>
            public object foodDiscList { get; set; }
            /// <summary>
            /// 折扣优惠方案适用组织
            /// </summary>
            public object orgDisList { get; set; }
        }

        /// <summary>
        /// 拼装数据实体
        /// 赠送食品方案专用
        /// </summary>
        public class GiftSchemeRequestEntity : RequestEntity
        {
            /// <summary>
            /// Used only by the gift-food upload, which puts scheme rows, condition rows and
            /// applicable organizations into these three lists and leaves the inherited data_info
            /// null.
            /// </summary>
            public GiftSchemeRequestEntity(string dataType, string dataName, PlatformAccessParamInfo platformAccessParamInfo) : base(dataType, dataName, platformAccessParamInfo)
            {
            }
            /// <summary>
            /// 整单赠送食品方案列表
            /// </summary>
            public object billGiftList { get; set; }
            /// <summary>
            /// 整单赠送食品方案条件列表
            /// </summary>
            public object billGiftConList { get; set; }
            /// <summary>
            /// 整单赠送食品方案适用组织
            /// </summary>
            public object billGiftOrgList { get; set; }
        }

        /// <summary>
        /// 拼装数据实体
        /// 买送方案专用
        /// </summary>
        public class BuySendSchemeRequestEntity : RequestEntity
        {
            /// <summary>
            /// Used only by the buy-send upload, which puts the buy rules, each with its nested
            /// send rules, into data_info and the applicable organizations into sendOrgList.
            /// </summary>
            public BuySendSchemeRequestEntity(string dataType, string dataName, PlatformAccessParamInfo platformAccessParamInfo) : base(dataType, dataName, platformAccessParamInfo)
            {
            }
            /// <summary>
            /// Declared with new, so it hides the inherited data_info. The initializer in
            /// PostBuySendScheme assigns this property and not the base one, because the compiler
            /// binds the name to the static type BuySendSchemeRequestEntity.
            /// </summary>
            public new object data_info { get; set; }
            /// <summary>
            /// 适用组织
            /// </summary>
            public object sendOrgList { get; set; }
        }

        /// <summary>
        /// 拼装数据实体
        /// 用户专用
        /// </summary>
        public class UserRequestEntity : RequestEntity
        {
            /// <summary>
            /// Used only by PostUserToPortal, which sends cashiers and cashier-shop links as two
            /// flat lists here instead of one nested data_info list.
            /// </summary>
            public UserRequestEntity(string dataType, string dataName, PlatformAccessParamInfo platformAccessParamInfo) : base(dataType, dataName, platformAccessParamInfo)
            {
            }
            /// <summary>
            /// 操作工列表
            /// </summary>
            public object posCashierList { get; set; }
            /// <summary>
            /// POS收银员门店表
            /// </summary>
            public object posCashierShopList { get; set; }
        }

        /// <summary>
        /// Gets an access token for the later Post… calls. It checks that a merchant number is
        /// bound, posts AppId and Token as JSON to an endpoint chosen by IsLocalPos, and returns
        /// data.token from the reply. Every failure leaves as a new exception whose text starts
        /// with one of two fixed prefixes, so callers can show the message directly.
        /// </summary>
        public string GetPortalToken(Context ctx, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            try
            {
                // CompanyNo is checked before any request because every id sent later begins with
                // it. The exception thrown here is caught by the catch below; its text does not
                // start with the failure prefix, so it comes back as "登录商户平台异常：请先进行…".
                if (string.IsNullOrEmpty(platformAccessParamInfo.CompanyNo))
                {
                    throw new Exception("请先进行\"金蝶食神开发者参数配置\"绑定商户编号");
                }
                // The body holds only AppId and Token. CompanyNo serves only the check above and
                // is not sent.
                var param = new
                {
                    AppId = platformAccessParamInfo.AppId,
                    Token = platformAccessParamInfo.Token
                };

                string portalTokenUrl = string.Empty;
                // IsLocalPos picks between the portal auth endpoint and the private-cloud getToken
                // endpoint, both built on Url. TrimEnd('/') drops any trailing slashes so the path
                // joins with exactly one slash, whether or not the stored Url ends in one.
                if (!platformAccessParamInfo.IsLocalPos)
                {
                    portalTokenUrl = string.Format("{0}/portal/out/auth/token.action",  platformAccessParamInfo.Url.TrimEnd('/'));
                }
                else
                {
                    portalTokenUrl = string.Format("{0}/CY-PosOnlineOpenApi/privateCloud/getToken.action", platformAccessParamInfo.Url.TrimEnd('/'));
                }

                //请求商户平台
                var requestData = KDObjectConverter.SerializeObject(param);
                Logger.Debug("YunDianTongPosOnlineService", string.Format("获取商户平台Token.url:{0}", portalTokenUrl));

                // A synchronous call. A network error, or a body that JSONObject.Parse cannot
                // read, raises an exception that the catch below wraps with the 异常 prefix.
                var responseData = HttpHelper.PostGetString(portalTokenUrl, requestData, "application/json", 300000);

                JSONObject responseJson = JSONObject.Parse(responseData);
                KdPortalResponse<KdPortalToken> response = responseJson.ConvertToObject<KdPortalResponse<KdPortalToken>>();

                // Any code other than "200" becomes an exception whose text begins with 登录商户平台失败
                // and ends with the server message, so the catch passes it on without a second
                // prefix.
                if (response.KdCode != OKCode)
                {
                    throw new Exception(string.Format("登录商户平台失败：{0}", response.message));
                }

                // If the response has no data object, reading token throws, and the catch turns
                // that into a 登录商户平台异常 message.
                return response.data.token;
            }
            catch (Exception ex)
            {
                Logger.Error("YunDianTongPosOnlineService.GetPortalToken", "获取Token失败！", ex);
                string exMessage;
                // The failure exception thrown inside the try is caught here as well, so this
                // prefix test keeps it from being wrapped twice. Every other error, including the
                // CompanyNo check and network faults, gets the 异常 prefix. The original exception
                // goes only to the log; the new one carries no InnerException.
                if (ex.Message.StartsWith("登录商户平台失败"))
                {
                    exMessage = ex.Message;
                }
                else
                {
                    exMessage = string.Format("登录商户平台异常：{0}", ex.Message);
                }
                throw new Exception(exMessage);
            }
        }

        /// <summary>
        /// 获取商户平台Token（平台地址）
        /// </summary>
        public string GetBasePortalToken(Context ctx, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Same flow as GetPortalToken, but it ignores IsLocalPos and always calls the portal
            // auth endpoint on PlatUrl instead of Url. PostUserToPortal builds its address on the
            // same PlatUrl, so a token from here matches that call.
            try
            {
                if (string.IsNullOrEmpty(platformAccessParamInfo.CompanyNo))
                {
                    throw new Exception("请先进行\"金蝶食神开发者参数配置\"绑定商户编号");
                }
                var param = new
                {
                    AppId = platformAccessParamInfo.AppId,
                    Token = platformAccessParamInfo.Token
                };

                // PlatUrl with its trailing slashes trimmed gives the base. There is no
                // private-cloud branch in this method.
                string portalTokenUrl = string.Format("{0}/portal/out/auth/token.action", platformAccessParamInfo.PlatUrl.TrimEnd('/'));

                //请求商户平台
                var requestData = KDObjectConverter.SerializeObject(param);
                Logger.Debug("YunDianTongPosOnlineService", string.Format("获取商户平台Token.url:{0}", portalTokenUrl));

                var responseData = HttpHelper.PostGetString(portalTokenUrl, requestData, "application/json", 300000);

                JSONObject responseJson = JSONObject.Parse(responseData);
                KdPortalResponse<KdPortalToken> response = responseJson.ConvertToObject<KdPortalResponse<KdPortalToken>>();

                // As in GetPortalToken, a non-"200" code raises an exception carrying the 失败
                // prefix, which the catch passes through unchanged.
                if (response.KdCode != OKCode)
                {
                    throw new Exception(string.Format("登录商户平台失败：{0}", response.message));
                }

                return response.data.token;
            }
            catch (Exception ex)
            {
                Logger.Error("YunDianTongPosOnlineService.GetPortalToken", "获取Token失败！", ex);
                string exMessage;
                // Same prefix rule as GetPortalToken: only messages that already start with
                // 登录商户平台失败 stay as they are, and all others are prefixed once with 登录商户平台异常.
                if (ex.Message.StartsWith("登录商户平台失败"))
                {
                    exMessage = ex.Message;
                }
                else
                {
                    exMessage = string.Format("登录商户平台异常：{0}", ex.Message);
                }
                throw new Exception(exMessage);
            }
        }

        /// <summary>
        /// 将CompanyInfo上传到本地云店通
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="companyInfo"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool PostCompanyInfoToLocalPos(Context ctx, string companyInfo, string url)
        {
            try
            {
                // The whole company-info string is encrypted with DESEncryptor and the ciphertext
                // is sent as the raw request body with content type "Text", unlike the JSON bodies
                // used everywhere else. The reply is still parsed as JSON.
                DESEncryptor des = new DESEncryptor();
                //加密
                string securityStr = des.Encrypt(companyInfo);
                // The url parameter arrives as a base address and is reassigned to the full
                // syncCompany endpoint, with trailing slashes removed first.
                url = string.Format("{0}/CY-PosOnlineOpenApi/privateCloud/syncCompany.action", url.TrimEnd('/'));
                //请求商户平台
                Logger.Debug("YunDianTongPosOnlineService", string.Format("上传商户信息到本地云店通PostCompanyInfoToLocalPos.url:{0},securityStr:{1}", url, securityStr));

                // The request and response are both logged at debug level, so the ciphertext and
                // the raw reply can be checked in the log when the local service rejects a call.
                var responseData = HttpHelper.PostGetString(url, securityStr, "Text", 300000);
                Logger.Debug("YunDianTongPosOnlineService", string.Format("上传商户信息到本地云店通PostCompanyInfoToLocalPos.response:{0}", responseData));
                JSONObject responseJson = JSONObject.Parse(responseData);
                // Reads the plain "code" field instead of mapping to KdPortalResponse. If the
                // field is absent, ToString on the missing value throws, and the catch wraps that
                // exception like any other.
                string response = responseJson.Get("code").ToString();
                if (response != OKCode)
                {
                    throw new Exception(string.Format("上传商户信息到本地云店通失败：{0}", responseJson.Get("message").ToString()));
                }
                return true;

            }
            catch (Exception ex)
            {
                Logger.Error("YunDianTongPosOnlineService.PostCompanyInfoToLocalPos", "上传商户信息到本地云店通失败！", ex);

                string exMessage;
                // Only a message that already starts with 上传商户信息到本地化云店通失败 passes through
                // unchanged; all others get that prefix once. The method returns true on code
                // "200" and throws in every other case.
                if (ex.Message.StartsWith("上传商户信息到本地化云店通失败"))
                {
                    exMessage = ex.Message;
                }
                else
                {
                    exMessage = string.Format("上传商户信息到本地化云店通失败：{0}", ex.Message);
                }
                throw new Exception(exMessage);
            }
        }

        /// <summary>
        /// 用户数据接口
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostUserToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetUserData returns one row per pair of user and audited, enabled organization,
            // limited to users whose phone is not empty. It returns null when no row matches, and
            // that null is the only thing tested here.
            var optDyCol = GetUserData(ctx, selectIds);

            // A null result means none of the selected users has a phone number and a valid
            // organization, which is what the message below tells the user.
            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recCloudUser.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                // Grouping by FUSERID folds the per-organization rows back into one entry per
                // user. Example: user 100 linked to orgs 1001 and 1002 gives two rows, one group,
                // and one user object with two crmCashierShopList items.
                var userGroupList = from item in optDyCol
                                    group item by item["FUSERID"].ToString() into userGroup
                                    select userGroup;
                var data_info = new List<object>();
                foreach (var u in userGroupList)
                {
                    // Each group starts a fresh list, so shop links never leak from one user into
                    // the next.
                    List<object> crmCashierShopList = new List<object>();
                    foreach (var uo in u)
                    {
                        // Every id is CompanyNo followed by the raw key. Only shopId pads the org
                        // id to ten digits first: with CompanyNo "C01", org 1001 gives
                        // "C010000001001", while entity 57 gives userEntityId "C0157".
                        var optCashierShopInfo = new
                        {
                            userEntityId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, uo["FENTITYID"]),
                            userId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, uo["FUSERID"]),
                            shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, uo["FORGID"].ToString().PadLeft(10, '0'))
                        };
                        crmCashierShopList.Add(optCashierShopInfo);
                    }

                    // The user-level fields come from the group's first row. They repeat on every
                    // row of a group because they come from T_SEC_user; only the organization
                    // columns differ between rows.
                    var dyFirst = u.First();
                    // FPASSWORD is the FPOSPassword column renamed in SQL; it is upper-cased, and
                    // null or DBNull becomes an empty string. The discount and amount limits go
                    // through Convert, so a null value gives 0. modifyTime repeats createTime
                    // because the query returns FCREATEDATE under the name FMODIFYDATE.
                    var optUserInfo = new
                    {
                        userId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dyFirst["FUSERID"]),
                        FUSERID = dyFirst["FUSERID"],
                        FNUMBER = dyFirst["FNUMBER"],
                        FNAME = dyFirst["FNAME"],
                        companyId = platformAccessParamInfo.CompanyId,
                        FPHONE = dyFirst["FPHONE"],
                        FPASSWORD = (dyFirst["FPASSWORD"] == null || dyFirst["FPASSWORD"] == DBNull.Value) ? "" : dyFirst["FPASSWORD"].ToString().ToUpper(),//FPOSPassword列名还是FPASSWORD
                        FSTATUS = dyFirst["FSTATUS"],
                        FTYPE = dyFirst["FTYPE"],
                        maxDiscPercent = Convert.ToInt32(dyFirst["FDiscPercent"]),
                        maxFreeAmt = Convert.ToDecimal(dyFirst["FMAXFREEAMT"]),
                        maxDiscAmt = Convert.ToDecimal(dyFirst["FMAXDISCAMT"]),
                        crmCashierShopList = crmCashierShopList,
                        createTime = dyFirst["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dyFirst["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dyFirst["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dyFirst["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    data_info.Add(optUserInfo);
                }

                // The type "userInfo" and the data-center name go out with the list. The response
                // JSON filled by PostPosOnline is not read afterwards.
                var request = new RequestEntity("userInfo", "用户", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            else
            {
                // Shown when GetUserData found nothing, which happens when every selected user has
                // an empty phone or no audited, enabled organization.
                message = "请勾选手机号码不为空的用户";
                return false;
            }
        }
        public bool PostUserToPortal(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Sends the same user rows to the portal rather than the POS API, in another shape:
            // cashiers and cashier-shop links travel as two flat lists instead of one nested list.
            var optDyCol = GetUserData(ctx, selectIds);

            if (optDyCol != null)
            {
                // The address uses PlatUrl, the same base that GetBasePortalToken calls, so a
                // token from that method matches this endpoint.
                var apiUrl = string.Format("{0}/portal/out/auth/cloud/data/userinfo/upload.action?access_token={1}", platformAccessParamInfo.PlatUrl.TrimEnd('/'), accessToken);

                //FUSERID一样的用户数据分组
                var userGroupList = from item in optDyCol
                                    group item by item["FUSERID"].ToString() into userGroup
                                    select userGroup;
                var posCashierList = new List<object>();
                foreach (var u in userGroupList)
                {
                    // One cashier per user, taken from the group's first row. Password handling
                    // matches PostUserToPosOnLine, but the limits and times are left out of this
                    // payload.
                    var dyFirst = u.First();
                    var optUserInfo = new
                    {
                        cashierId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dyFirst["FUSERID"]),
                        FUSERID = dyFirst["FUSERID"],
                        FNUMBER = dyFirst["FNUMBER"],
                        FNAME = dyFirst["FNAME"],
                        companyId = platformAccessParamInfo.CompanyId,
                        FPHONE = dyFirst["FPHONE"],
                        FPASSWORD = (dyFirst["FPASSWORD"] == null || dyFirst["FPASSWORD"] == DBNull.Value) ? "" : dyFirst["FPASSWORD"].ToString().ToUpper(),//FPOSPassword列名还是FPASSWORD
                        FSTATUS = dyFirst["FSTATUS"],
                        FTYPE = dyFirst["FTYPE"]
                    };
                    posCashierList.Add(optUserInfo);
                }


                // Walks the ungrouped rows, so each pair of user and organization gives one link.
                // Here shopId is the bare org id with neither the CompanyNo prefix nor padding,
                // unlike the POS payloads.
                var posCashierShopList = new List<object>();
                foreach (var o in optDyCol)
                {
                    var optCashierShopInfo = new
                    {
                        cashierShopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, o["FENTITYID"]),
                        POSUSERID = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, o["FUSERID"]),
                        shopId = o["FORGID"].ToString()
                    };
                    posCashierShopList.Add(optCashierShopInfo);
                }
                // Only the two lists are set, so data_info and data_CompanyName stay null in this
                // request.
                var request = new UserRequestEntity("userInfo", "用户(商户平台)", platformAccessParamInfo)
                {
                    posCashierList = posCashierList,
                    posCashierShopList = posCashierShopList
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            else
            {
                // The same message as the POS variant, since both read the same query with its
                // phone filter.
                message = "请勾选手机号码不为空的用户";
                return false;
            }
        }
        public bool PostShopToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, CRMAccessParamInfo crmAccessParamInfo, ref string message)
        {
            // GetShopData returns one row per selected organization, together with its localized
            // name and the pivoted SYS_OPTION values. A null result makes the method return false
            // without setting a message.
            var optDyCol = GetShopData(ctx, selectIds);

            if (optDyCol != null)
            {
                // The endpoint uses Url, not PlatUrl, like all the POS uploads.
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recCloudShop.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var o in optDyCol)
                {
                    // status is the bitwise OR of FShopStatus, which is 1 when forbidden, and
                    // IsRevoked, which is 1 when forbidden or not audited. Example: an enabled but
                    // unaudited shop gives 0 | 1 = 1, and an enabled audited one gives 0. A null
                    // option becomes "" or 0. The CRM and platform access values are copied into
                    // every shop object, and accId is the database id from the context.
                    var optShopInfo = new
                    {
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, o["FORGID"].ToString().PadLeft(10, '0')),
                        FORGID = o["FORGID"],
                        FNUMBER = o["FNUMBER"],
                        FNAME = o["FNAME"],
                        companyId = platformAccessParamInfo.CompanyId,
                        FADDRESS = o["FADDRESS"],
                        FTEL = o["FTEL"],
                        wxDeviceInfo = (o["OptWXDeviceInfo"] == null) ? "" : o["OptWXDeviceInfo"].ToString(),
                        posOnLinePayToken = (o["OptKDPayToken"] == null) ? "" : o["OptKDPayToken"].ToString(),
                        posOnLinePayServer = (o["OptKDPayServer"] == null) ? "" : o["OptKDPayServer"].ToString(),
                        isBillPayForm4To5 = (o["OptIsBillPayForm4To5"] == null) ? 0 : o["OptIsBillPayForm4To5"],
                        status = Convert.ToInt32(o["FShopStatus"]) | Convert.ToInt32(o["IsRevoked"]),
                        createTime = o["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(o["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = o["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(o["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        crmApiUrl = crmAccessParamInfo.Url,//CRM接口信息
                        crmClientID = crmAccessParamInfo.ClientID,//CRM接口CLIENT_ID
                        crmToken = crmAccessParamInfo.Token,//CRM接口鉴权码
                        portalApiUrl = platformAccessParamInfo.Url,//平台接口信息
                        portalAppId = platformAccessParamInfo.AppId,//平台接口AppId
                        portalToken = platformAccessParamInfo.Token,//平台接口Token
                        cloudApiUrl = platformAccessParamInfo.CloudUrl,//订餐点菜中心接口信息
                        cloudUser = platformAccessParamInfo.CloudUser,//订餐点菜中心账号
                        cloudUserPassWord = platformAccessParamInfo.CloudUserPassWord,//订餐点菜中心密码
                        accId = ctx.DBId,//账套名字
                        financeUrl = (o["FinancePayUrl"] == null) ? "" : o["FinancePayUrl"].ToString(),//微生活接口地址
                        financeMerchantNo = (o["FinancePayMerchantNo"] == null) ? "" : o["FinancePayMerchantNo"].ToString(),//微生活商户号
                        financePrivateKey = (o["FinancePayPrivateKey"] == null) ? "" : o["FinancePayPrivateKey"].ToString(),//服务商或云店通融合平台私钥
                        financePublicKey = (o["FinancePayPublicKey"] == null) ? "" : o["FinancePayPublicKey"].ToString(),//服务商或云店通融合平台公钥
                        financeEncKey = (o["FinancePayEncKey"] == null) ? "" : o["FinancePayEncKey"].ToString(),//微生活验签公钥 
                        allinPayUrl = (o["AllinPayUrl"] == null) ? "" : o["AllinPayUrl"].ToString(),//通联
                        allinPayOrgId = (o["AllinPayOrgId"] == null) ? "" : o["AllinPayOrgId"].ToString(),
                        allinPayCusId = (o["AllinPayCusId"] == null) ? "" : o["AllinPayCusId"].ToString(),//通联客户ID
                        allinPayAppId = (o["AllinPayAppId"] == null) ? "" : o["AllinPayAppId"].ToString(),//通联应用Id
                        allinPayAppkey = (o["AllinPayAppkey"] == null) ? "" : o["AllinPayAppkey"].ToString(),//通联接口后缀秘钥
                        payChannel = (o["PayChannel"] == null) ? 0 : Convert.ToInt32(o["PayChannel"])//餐厅支付渠道
                    };
                    data_info.Add(optShopInfo);
                }

                // The type "ShopInfo" and the data-center name are sent with the list of shops.
                var request = new RequestEntity("ShopInfo", "门店", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };


                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Returns false with message unchanged when no selected organization was found.
            return false;
        }
        public bool PostFoodKindToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetKindData returns the selected food kinds with their localized names; kinds with
            // no name row in the user's locale are left out by the inner join.
            var optDyCol = GetKindData(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recFoodKind.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // categoryId is CompanyNo plus FID, and deptId is CompanyNo plus DEPTID
                    // without padding. Only shopId pads FUSEORGID to ten digits. status is
                    // KindStatus, which is 0 only when the kind is both enabled and audited.
                    var optKindInfo = new
                    {
                        categoryId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"]),
                        number = dy["FNUMBER"],
                        name = dy["FNAME"],
                        sortId = dy["FOrderNumber"],
                        status = dy["KindStatus"],
                        companyId = platformAccessParamInfo.CompanyId,
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FUSEORGID"].ToString().PadLeft(10, '0')),
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        deptId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["DEPTID"])
                    };
                    data_info.Add(optKindInfo);
                }

                // Sent as type "foodKind". The method returns the result of PostPosOnline or false
                // when no kind was found.
                var request = new RequestEntity("foodKind", "食品类别", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };
                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public int PostKindPrintToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Returns an int instead of a bool: 0 when the selected kinds have no printer entries,
            // otherwise 1 after a successful post. PostPosOnline throws on a failed reply, so that
            // case leaves as an exception.
            var optDyCol = GetKindSumPrnt(ctx, selectIds);
            // No rows is treated as nothing to send rather than as an error, so message stays
            // unchanged.
            if (optDyCol == null)
            {
                return 0;
            }

            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recKindPrint.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
            var data_info = new List<object>();
            foreach (var dy in optDyCol)
            {
                // One object per kind-printer entry. categoryPrinterId uses the entry id and
                // categoryId the kind id, both with the CompanyNo prefix. lastModified is the
                // server's current time, not a stored date.
                var request = new
                {
                    categoryPrinterId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FENTRYID"]),
                    categoryId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["KindID"]),
                    categoryNumber = dy["KindNo"],
                    printerNumber = dy["PrntNo"],
                    printerFloor = dy["FloorNo"],
                    companyId = platformAccessParamInfo.CompanyId,
                    shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                    lastModified = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
                data_info.Add(request);
            }

            // The list goes out as type "kindPrint" with the data-center name.
            var req = new RequestEntity("kindPrint", "大类印机", platformAccessParamInfo)
            {
                data_info = data_info,
                data_CompanyName = ctx.DataCenterName
            };

            JSONObject responseJson = null;
            // Maps the bool result of PostPosOnline onto the int contract used by the other
            // printer and attribute uploads.
            if (!PostPosOnline(apiUrl, req, ref responseJson))
            {
                return -1;
            }

            return 1;
        }
        public bool PostFoodToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetFoodData returns the selected foods with their localized names and unit names;
            // foods without a name in the user's locale are left out.
            var optDyCol = GetFoodData(ctx, selectIds);
            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recFood.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // Food ids and categoryId carry the CompanyNo prefix, and categoryId is built
                    // from the KINDNO column. status is 1 for a usable food and 2 otherwise. type
                    // is -1 when FOODTYPE is 1 and 1 otherwise. whichTable is always -1 and
                    // isPackage always 0. Null prices become 0 and null text fields become "".
                    var optProduct = new
                    {
                        foodId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FOODID"]),
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FUSEORGID"].ToString().PadLeft(10, '0')),
                        foodNumber = dy["FNUMBER"],
                        foodName = dy["FNAME"],
                        foodMemo = dy["FREMARK"] == null ? "" : dy["FREMARK"],
                        categoryId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["KINDNO"]),
                        foodUnit = dy["FUNIT"] == null ? "" : dy["FUNIT"],
                        sortId = dy["FORDERNUMBER"],
                        status = dy["FOODSTATUS"],
                        type = dy["FOODMEALTYPE"] == null ? 0 : Convert.ToInt32(dy["FOODMEALTYPE"]),
                        price = dy["FPRICE"] == null ? 0 : Convert.ToDecimal(dy["FPRICE"]),
                        price2 = dy["FVIPPRICE"] == null ? 0 : Convert.ToDecimal(dy["FVIPPRICE"]),
                        whichTable = -1,
                        isPackage = 0,
                        companyId = platformAccessParamInfo.CompanyId,
                        barcodeContainer = dy["BardCode"] == null ? "" : dy["BardCode"],
                        barcodeMaterial = dy["FMaterialBarCode"] == null ? "" : dy["FMaterialBarCode"],
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        eatInTimesRestrict = dy["LIMITED"],
                        isPrint = Convert.ToInt32(dy["ISPRINT"]),
                        isLocalBill = Convert.ToInt32(dy["LOCABILL"]),
                        isNotDisc = Convert.ToInt32(dy["CanDisc"]),
                        discNoFoodAmt = Convert.ToInt32(dy["ISDISCALL"])
                    };
                    data_info.Add(optProduct);
                }

                // Sent as type "foodInfo". As in the other food uploads, the response JSON is
                // discarded once the code check passes.
                var request = new RequestEntity("foodInfo", "食品", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public int PostFoodFeelToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetFoodFeelData returns one row per pair of selected food and linked attribute,
            // joined with the attribute's own data. It returns null when the foods have no
            // attributes, which gives a 0 result.
            var optDyCol = GetFoodFeelData(ctx, selectIds);
            if (optDyCol == null)
            {
                return 0;
            }
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recFoodAttr.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);

            var data_info = new List<object>();
            //食品属性规则
            foreach (var dy in optDyCol)
            {
                // entryId is the relation entry and foodId the food, both with the CompanyNo
                // prefix. addAmtType and addWeightType are always 0. Null mutex, takeout and
                // default flags become 0. Both times are the current server time, because the
                // query returns no stored dates.
                var feelGroup = new
                {
                    entryId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FENTRYID"]),
                    foodId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FOODID"]),
                    attrNumber = dy["FeelNo"],
                    attrName = dy["FeelName"],
                    attrType = dy["FeelKind"],
                    attrTypeName = dy["FeelKindName"],
                    attrCalType = dy["FeelCalType"],
                    addAmtType = 0,
                    addWeightType = 0,
                    addAmt = dy["FeelCalcAmt"] == null ? 0 : Convert.ToDecimal(dy["FeelCalcAmt"]),
                    attrTypeMutex = dy["FeelKindMutex"] == null ? 0 : Convert.ToInt32(dy["FeelKindMutex"]),
                    isTakeFee = dy["FTakeoutFeelMap"] == null ? 0 : dy["FTakeoutFeelMap"],
                    isDefaultSelected = dy["ISDEFAULT"] == null ? 0 : dy["ISDEFAULT"],//通用单规则
                    isDefault = dy["FISGROUPDEFAULT"] == null ? 0 : dy["FISGROUPDEFAULT"],
                    sortId = dy["OrderNumber"],
                    companyId = platformAccessParamInfo.CompanyId,
                    createTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    modifyTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
                data_info.Add(feelGroup);
            }

            // Sent as type "foodAttr". The method returns 1 on success, and failures arrive as
            // exceptions from PostPosOnline.
            var request = new RequestEntity("foodAttr", "食品属性", platformAccessParamInfo)
            {
                data_info = data_info,
                data_CompanyName = ctx.DataCenterName
            };

            JSONObject responseJson = null;
            if (!PostPosOnline(apiUrl, request, ref responseJson))
            {
                return -1;
            }
            return 1;
        }
        public int PostFoodCombineToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetFoodComBineData returns one row per component of the selected set meals whose
            // main food is audited and enabled. Set meals that fail that check add no rows.
            var optDyCol = GetFoodComBineData(ctx, selectIds);
            if (optDyCol == null)
            {
                return 0;
            }
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recFoodSetmeal.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);

            var data_info = new List<object>();
            foreach (var dy in optDyCol)
            {
                // foodCombineId is CompanyNo plus the main food id, so every component of one set
                // meal shares it, while foodId names the component. foodSelNum is always 0. Null
                // price, quantity and mutex values become 0, and both times are the current server
                // time.
                var optProductCompose = new
                {
                    foodCombineId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["mainFoodId"]),
                    combineFoodNo = dy["mainFoodNo"].ToString(),
                    foodId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["foodId"]),
                    foodNumber = dy["foodNo"],
                    foodName = dy["foodName"],
                    foodUnit = dy["foodUnit"],
                    foodPrice = dy["foodPrice"] == null ? 0 : Convert.ToDecimal(dy["foodPrice"]),
                    foodSelNum = 0,
                    foodQty = dy["foodQty"] == null ? 0 : Convert.ToDecimal(dy["foodQty"]),
                    mutexGroup = dy["mutexGroup"] == null ? 0 : Convert.ToInt32(dy["mutexGroup"]),
                    mutexIsSelect = dy["mutexIsSelect"] == null ? 0 : Convert.ToInt32(dy["mutexIsSelect"]),
                    mutexQty = dy["mutexQty"] == null ? 0 : Convert.ToDecimal(dy["mutexQty"]),
                    mutexDefaultSelected = dy["mutexDefaultSelect"] == null ? 0 : Convert.ToInt32(dy["mutexDefaultSelect"]),
                    companyId = platformAccessParamInfo.CompanyId,

                    createTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    modifyTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                };
                data_info.Add(optProductCompose);
            }

            // Sent as type "foodSetmeal". The method returns 1 on success and 0 when no component
            // row was found.
            var request = new RequestEntity("foodSetmeal", "食品套餐明细", platformAccessParamInfo)
            {
                data_info = data_info,
                data_CompanyName = ctx.DataCenterName
            };

            JSONObject responseJson = null;
            if (!PostPosOnline(apiUrl, request, ref responseJson))
            {
                return -1;
            }
            return 1;
        }
        public int PostFoodPrintToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetFoodSumPrnt returns one row per food-printer entry. Entries whose printer no
            // longer exists are dropped by the inner join with POS_PServer.
            var optDyCol = GetFoodSumPrnt(ctx, selectIds);

            if (optDyCol == null)
            {
                return 0;
            }
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recFoodPrint.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
            var data_info = new List<object>();
            foreach (var dy in optDyCol)
            {
                // foodPrinterId and foodId carry the CompanyNo prefix. printerNumber and
                // printerFloor are numbers rather than ids, and FloorNo may be null because the
                // floor is left-joined. lastModified is the current server time.
                var optFoodPrn = new
                {
                    foodPrinterId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FENTRYID"]),
                    foodId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FOODID"]),
                    foodNumber = dy["FoodNo"],
                    printerNumber = dy["PrntNo"],
                    printerFloor = dy["FloorNo"],
                    companyId = platformAccessParamInfo.CompanyId,
                    shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                    lastModified = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
                data_info.Add(optFoodPrn);
            }
            // Sent as type "foodPrint". The int result follows the same 0 or 1 contract as
            // PostKindPrintToPosOnLine.
            var request = new RequestEntity("foodPrint", "食品印机", platformAccessParamInfo)
            {
                data_info = data_info,
                data_CompanyName = ctx.DataCenterName
            };

            JSONObject responseJson = null;
            if (!PostPosOnline(apiUrl, request, ref responseJson))
            {
                return -1;
            }
            return 1;
        }
        public int PostPrintServerToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, string printType, ref string message)
        {
            // printType decides what selectIds means: "1" means food ids, "2" means kind ids, and
            // any other value means printer ids. The query then returns the printers that those
            // ids reach.
            var optDyCol = GetPrintServer(ctx, printType, selectIds);

            if (optDyCol == null)
            {
                return 0;
            }

            // The endpoint is the same for all three printType values; only the set of printers
            // sent changes.
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recPrintServer.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
            var data_info = new List<object>();
            foreach (var dy in optDyCol)
            {
                // printerId is CompanyNo plus the printer FID. summary, isDvdBill and
                // canChgRoomBill are sent as the ToString form of their bit columns. isRevoked is
                // 0 only for an enabled, audited printer.
                var printServer = new
                {
                    printerId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"]),
                    printerNumber = dy["PrntNo"],
                    printerName = dy["PrntName"],
                    printerFloor = dy["FloorNo"],
                    summary = dy["SUMMARY"].ToString(),
                    isDvdBill = dy["IsDvdBill"].ToString(),
                    canChgRoomBill = dy["CanChgRoomBill"].ToString(),
                    posServerIP = dy["FPServerIp"],
                    isRevoked = dy["isRevoked"],
                    companyId = platformAccessParamInfo.CompanyId,
                    shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                    createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                };
                data_info.Add(printServer);
            }
            // Sent as type "printServer". The method returns 0 when no printer was found and 1
            // after a successful post.
            var request = new RequestEntity("printServer", "印机信息", platformAccessParamInfo)
            {
                data_info = data_info,
                data_CompanyName = ctx.DataCenterName
            };
            JSONObject responseJson = null;
            if (!PostPosOnline(apiUrl, request, ref responseJson))
            {
                return -1;
            }

            return 1;
        }
        public bool PostFoodGroupToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetFoodGroup returns the selected food groups with their localized names and the
            // number of their parent kind, which is null when the kind link is empty.
            var optDyCol = GetFoodGroup(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recFoodGroup.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);

                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // foodGroupId is CompanyNo plus FID. kindNo is the parent kind's number, sent
                    // without a prefix, and status carries the isRevoked bit.
                    var optFoodGrp = new
                    {
                        foodGroupId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"]),
                        number = dy["FoodGrpNo"],
                        chName = dy["FoodGrpName"],
                        kindNo = dy["KindNo"],
                        status = dy["isRevoked"],
                        companyId = platformAccessParamInfo.CompanyId,
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    };
                    data_info.Add(optFoodGrp);
                }


                // Sent as type "foodGroup" with the data-center name.
                var request = new RequestEntity("foodGroup", "食品小类", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public int PostFoodGroupFoodToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Sends the foods inside the selected groups, one row per group-food entry. It returns
            // an int: 0 when the groups hold no foods and 1 after a successful post.
            var optDyCol = GetFoodGroupFood(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recFoodGroupFood.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // Only entryId and shopId are built with the CompanyNo prefix. foodGroupId and
                    // foodId are passed as the raw database ids. modifyTime is the current server
                    // time.
                    var optKindInfo = new
                    {
                        entryId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FEntryID"]),
                        foodGroupId = dy["FoodGrpId"],
                        foodGroupNumber = dy["FoodGrpNo"],
                        foodId = dy["FoodId"],
                        foodNumber = dy["FoodNo"],
                        companyId = platformAccessParamInfo.CompanyId,
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                        modifyTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    data_info.Add(optKindInfo);
                }
                // This request uses the same type and name as PostFoodGroupToPosOnLine, so only
                // the endpoint tells the two payloads apart.
                var request = new RequestEntity("foodGroup", "食品小类", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };
                JSONObject responseJson = null;
                if (!PostPosOnline(apiUrl, request, ref responseJson))
                {
                    return -1;
                }

                return 1;
            }
            return 0;
        }
        public bool PostBlncToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetBlncData pairs each selected settlement type with every organization, so one type
            // yields one row per organization and the payload repeats it for each shop.
            var optDyCol = GetBlncData(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recPayment.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // blncId is the settlement number and cloudBlncId the raw FID, both without a
                    // prefix. blncClass and blncType both carry BLNCKIND. status is BLNCSTATUS
                    // from the query. The two flags become 1 only when the column text is exactly
                    // "1", and anything else gives 0.
                    var optBlncInfo = new
                    {
                        blncId = dy["BLNCID"],
                        cloudBlncId = dy["CloudBLNCID"],
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FORGID"].ToString().PadLeft(10, '0')),
                        blncNumber = dy["BLNCNAME"],
                        blncClass = dy["BLNCKIND"],
                        blncClassDesc = dy["BLNCKINDNAME"],
                        useDrawer = Convert.ToInt32(dy["ISAUTOOPENCASHBOX"]),
                        blncType = dy["BLNCKIND"],
                        sortId = Convert.ToInt32(dy["DISPLAYORDER"]),
                        status = Convert.ToInt32(dy["BLNCSTATUS"]),
                        companyId = platformAccessParamInfo.CompanyId,
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        isDefaultPayType = dy["FISDEFPAYMODE"].ToString() == "1" ? 1 : 0,
                        validTakeoutPay = dy["NOTTAKING"].ToString() == "1" ? 1 : 0
                    };
                    data_info.Add(optBlncInfo);
                }

                // Sent as type "payment". Each settlement type appears once per organization, so
                // the list length is the number of types times the number of organizations.
                var request = new RequestEntity("payment", "结算方式", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public bool PostTakeawaySettleToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetTakeawaySettleData returns one row per selected takeaway mapping, with the
            // settlement type's number and localized name resolved through T_BD_SETTLETYPE.
            var optDyCol = GetTakeawaySettleData(ctx, selectIds);
            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recTakeoutChannelMap.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();

                foreach (var dy in optDyCol)
                {
                    // shopId is the only prefixed id. channelId is the mapping number,
                    // channelPayType its localized name, and paymentId the settlement number.
                    // deliverFeeIsIncome is the bit column cast in SQL.
                    var optBlncInfo = new
                    {
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["shopId"].ToString().PadLeft(10, '0')),
                        channelId = dy["channelId"],
                        channelPayType = dy["channelPayType"],
                        paymentId = dy["paymentId"],
                        paymentName = dy["paymentName"],

                        companyId = platformAccessParamInfo.CompanyId,
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        deliverFeeIsIncome = dy["DELIVERFEEISINCOME"]
                    };
                    data_info.Add(optBlncInfo);
                }

                // Sent as type "takeoutChannelMap". The method returns false when no mapping was
                // found.
                var request = new RequestEntity("takeoutChannelMap", "外卖渠道结算方式映射", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public bool PostRoleToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetRoleData returns the selected roles with their localized names and descriptions,
            // where a null description becomes "".
            var optDyCol = GetRoleData(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recRole.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var roleList = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // roleId is CompanyNo plus FROLEID, and roleCode is the role number. isRevoked
                    // is 0 only for an enabled, audited role. modifyTime equals createTime because
                    // the query returns the create date under both names.
                    var optRoleInfo = new
                    {
                        roleId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["RoleId"]),
                        roleCode = dy["RoleCode"],
                        roleName = dy["RoleName"],
                        roleNote = dy["RoleNote"],
                        isRevoked = dy["IsRevoked"],
                        companyId = platformAccessParamInfo.CompanyId,
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    roleList.Add(optRoleInfo);
                }
                // The list goes into data_info under type "Role".
                var request = new RequestEntity("Role", "角色定义", platformAccessParamInfo)
                {
                    data_info = roleList,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public bool PostUserRoleMapToPosOnLine(Context ctx, int[] userIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Takes user ids, not role ids. GetUserRoleMapData returns each distinct pair of role
            // and user found through the user's organization links, for users with a phone number
            // only.
            var optDyCol = GetUserRoleMapData(ctx, userIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recUserRoleMap.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var userRoleMapList = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // empRoleId is built from the role id and empId from the user id, both with
                    // the CompanyNo prefix. isRevoked follows the user's forbid status only.
                    var optUserRoleMapInfo = new
                    {
                        empRoleId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["EmpRoleId"]),
                        empId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["EmpId"]),
                        isRevoked = dy["IsRevoked"],
                        companyId = platformAccessParamInfo.CompanyId,
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    userRoleMapList.Add(optUserRoleMapInfo);
                }
                // Sent as type "UserRoleMap" with the data-center name.
                var request = new RequestEntity("UserRoleMap", "用户角色关系映射", platformAccessParamInfo)
                {
                    data_info = userRoleMapList,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Reached when none of the selected users has a role through any organization link, or
            // none has a phone number.
            message = "请先设置用户角色关系";
            return false;
        }
        public bool PostPurposeToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetPurposeData returns the selected permission items with their localized names and
            // the number of their group, which may be null.
            var optDyCol = GetPurposeData(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recPurpose.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var purposeList = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // purpId is CompanyNo plus PurpId, and purpCode is the same PurpId without a
                    // prefix. purpParentId is read from the purpGroupNumber column. isRevoked
                    // follows the forbid status only.
                    var optPurposeInfo = new
                    {
                        purpId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["PurpId"]),
                        purpCode = dy["PurpId"],
                        purpName = dy["PurpName"],
                        isRevoked = dy["IsRevoked"],
                        companyId = platformAccessParamInfo.CompanyId,
                        purpParentId = dy["purpGroupNumber"],
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    purposeList.Add(optPurposeInfo);
                }

                // Sent as type "Purpose".
                var request = new RequestEntity("Purpose", "门店权限项", platformAccessParamInfo)
                {
                    data_info = purposeList,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public bool PostPosRolePurpMapHasPermissionToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // The ids are permission items. GetPosRolePurpMapHasPermissionData returns every
            // role's permission row for those items, with no filter on role status.
            var optDyCol = GetPosRolePurpMapHasPermissionData(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recRolePurpMap.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var rolePurpMapList = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // roleId and purpId both carry the CompanyNo prefix. hasPermission is the
                    // stored flag passed as read.
                    var optRolePurpMapInfo = new
                    {
                        roleId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["RoleId"]),
                        purpId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["PurpId"]),
                        hasPermission = dy["HasPermission"],
                        companyId = platformAccessParamInfo.CompanyId,
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    rolePurpMapList.Add(optRolePurpMapInfo);
                }
                // Sent as type "RolePurpMap" with the data-center name.
                var request = new RequestEntity("RolePurpMap", "角色门店POS权限关系映射", platformAccessParamInfo)
                {
                    data_info = rolePurpMapList,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Reached when no role has a permission row for any selected item.
            message = "请先设置角色门店权限";
            return false;
        }
        /// <summary>
        /// Builds a zip of shrunk food pictures named after a fresh GUID, streams it to the picture
        /// endpoint, and in the finally block deletes the zip and starts the background copy of
        /// pictures to allocated foods. That copy starts whether the upload succeeded or threw.
        /// </summary>
        public bool UpLoadFoodPictureToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // The GUID in upper-case hex without dashes names both the working folder and the zip,
            // so uploads running at the same time do not share files.
            var tempGuid = System.Guid.NewGuid().ToString("N").ToUpper();
            var optDyCol = GetFoodPictureData(ctx, selectIds);
            // GetFoodPictureData returns only foods that have a picture of their own or on their
            // master row, so null means no selected food has any picture.
            if (optDyCol == null)
            {
                message = "请先设置食品图片";
                return false;
            }

            // The picture preparation that follows runs before the try block. If it throws, for
            // example on a bad image, the method leaves without reaching the finally, so the zip
            // cleanup and the background copy are skipped for that call.
            var zipName = tempGuid + ".zip";
            /*预处理图片：压缩等*/
            PreUpLoadFoodPictureFileCompress(zipName, optDyCol, platformAccessParamInfo, ref message);
            var zipPath = Path.Combine(tempPicturePath, zipName);
            // The zip name also goes in the picFileName query parameter, so the receiving side
            // gets the file name alongside the raw stream.
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/ImageOpenApi/recGoodsPicData.action?access_token={1}&picFileName={2}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken, zipName);
            var responseData = string.Empty;
            try
            {
                Logger.Debug("YunDianTongPosOnlineService", string.Format("图片发布商户平台请求.url:{0},zipPath:{1}", apiUrl, zipPath));

                // The zip is opened read-only with shared read and sent as the raw request body.
                // The using block closes the handle before the finally deletes the file.
                using (FileStream dataStream = new FileStream(zipPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    responseData = HttpHelper.HttpPost(apiUrl, dataStream, "", 300000);
                }
                Logger.Debug("YunDianTongPosOnlineService", string.Format("图片发布商户平台返回值.response:{0}", responseData));

                JSONObject responseJson = JSONObject.Parse(responseData);
                KdPortalResponse<KdPortalToken> response = responseJson.ConvertToObject<KdPortalResponse<KdPortalToken>>();

                // A non-"200" code throws the server message as is. The exception passes out
                // through the finally, which still deletes the zip and starts the background copy.
                if (response.KdCode != OKCode)
                {
                    throw new Exception(response.message);
                }

                return true;
            }
            finally
            {
                //删除生成的zip包                
                if (File.Exists(zipPath))
                {
                    // The zip is deleted after every attempt. The working folder was already
                    // removed when the zip was built.
                    File.Delete(zipPath);
                }
                // Runs after the upload attempt whatever its outcome, so the local copy of master
                // pictures does not depend on the remote call.
                AsyncFoodPicture(ctx, selectIds);
            }

        }

        /// <summary>
        /// Queues a task on the thread pool and returns at once. The caller never waits for it or
        /// sees its result, and the task uses the same Context that the request came with.
        /// </summary>
        private void AsyncFoodPicture(Context ctx, int[] selectIds)
        {
            Task.Factory.StartNew(() =>
            {
                // Finds the selected foods that were allocated to organizations whose data control
                // policy locks the FPicture property (FCONTROLTYPEID 1, FLOCKED 1) for
                // DE_TALNOVEL_Food. FDESTID is the food id of the allocated copy in the target
                // organization.
                string querySql = $@"/*dialect*/ SELECT  data.FDESTID
FROM    T_ORG_BDCtrlPolicy TOB
        INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
        INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                 AND FKEY = 'FPicture'
                                                 AND FCONTROLTYPEID = 1
                                                 AND FLOCKED = 1
                                                 INNER JOIN T_ORG_BASEDATAALLOCATEENTRY data ON tobt.FTARGETORGID = data.FDESTORGID
WHERE  data.FDESTID IN ({ string.Join(",", selectIds) })
        AND FBASEDATATYPEID = 'DE_TALNOVEL_Food'";

                // Any error, including a failed query or update, is caught and discarded, so this
                // task never reports a problem.
                try
                {
                    // The query is materialised by Any and then enumerated again in the next
                    // statement. When no allocated copy matches, the task ends without an update.
                    var dsTemp = DBUtils.ExecuteEnumerable(ctx, querySql);
                    if (dsTemp.Any() == false)
                        return;
                    // Copies PICTURE from the master row, found through FMASTERID, into each
                    // matched copy. Only copies whose own id is greater than their master id,
                    // whose picture is still null, and whose master has a picture are changed, so
                    // existing pictures are never overwritten.
                    querySql = $@"/*dialect*/ update a set a.PICTURE = b.PICTURE FROM pos_fooddef a 
INNER JOIN POS_FOODDEF b ON a.FMASTERID = b.foodid
 WHERE A.FOODID IN ({ string.Join(",", dsTemp.Select(x => x.GetString(0))) }) AND a.foodid>a.FMASTERID AND a.PICTURE IS NULL
 AND b.PICTURE IS NOT null";
                    // A plain update through DBUtils on the captured context, run with no
                    // transaction of its own.
                    DBUtils.Execute(ctx, querySql);
                }
                catch (Exception)
                {

                }
            });
        }
        /// <summary>
        /// 门店营业设置
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostShopBusinessSetToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {

            // selectIds are pos_sysset ids. Each row adds the matching shop card and the POS
            // platform config by the same FID, and both are left joins, so missing rows give
            // nulls.
            var optDyCol = GetShopBusinessSetData(ctx, selectIds);
            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recShopBusinessSet.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();


                foreach (var dy in optDyCol)
                {

                    // The three int settings go through Convert, so a null value from a missing
                    // config row gives 0. phone, address and welcome come from the shop card and
                    // settings. isTakeout and takeoutShopId come from the config row and may be
                    // null.
                    var optShopBusinessSetInfo = new
                    {
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FUSEORGID"].ToString().PadLeft(10, '0')),
                        billInitNo = Convert.ToInt32(dy["FBILLINITNO"]),
                        billInitNoRule = Convert.ToInt32(dy["FBILLINITNORULE"]),
                        purposeAmountRounding = Convert.ToInt32(dy["FAMTROUNDTYPE"]),
                        companyId = platformAccessParamInfo.CompanyId,
                        phone = dy["PHONE"],
                        address = dy["ADDR"],
                        welcome = dy["WELCOME"],
                        isTakeout = dy["FTAKEOUT"],
                        takeoutShopId = dy["FTAKEOUTSHOPID"],
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    };
                    data_info.Add(optShopBusinessSetInfo);
                }

                // Sent as type "ShopBusinessSet" with the data-center name.
                var request = new RequestEntity("ShopBusinessSet", "门店营业设置", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        /// <summary>
        /// 取消原因
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostPosCauseToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {

            // GetPosCauseData keeps only audited causes (FDOCUMENTSTATUS 'C'), so selecting only
            // unaudited causes leads to the message below.
            var optDyCol = GetPosCauseData(ctx, selectIds);
            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recPosCause.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();


                foreach (var dy in optDyCol)
                {
                    // Here entryID pads FID to ten digits before the CompanyNo prefix, unlike most
                    // other entity ids, which carry no padding. The three flags go through
                    // Convert.ToInt32.
                    var optPosCauseInfo = new
                    {
                        entryID = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"].ToString().PadLeft(10, '0')),
                        number = dy["FNUMBER"].ToString(),
                        name = dy["FNAME"].ToString(),
                        isOutCause = Convert.ToInt32(dy["ISOUT"]),
                        isFreeCause = Convert.ToInt32(dy["ISFREE"]),
                        isRevoked = Convert.ToInt32(dy["ISREVOKED"]),
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FUSEORGID"].ToString().PadLeft(10, '0')),
                        companyId = platformAccessParamInfo.CompanyId,
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = dy["FMODIFYDATE"] == null ? (string)null : Convert.ToDateTime(dy["FMODIFYDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    };
                    data_info.Add(optPosCauseInfo);
                }

                // Sent as type "posCause" with the data-center name.
                var request = new RequestEntity("posCause", "取消原因", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };
                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Set only when no selected cause was audited.
            message = "请选择已审核数据";
            return false;
        }

        /// <summary>
        /// 食品属性资料
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostPosAttrToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetPosAttrData returns the selected attribute definitions on their own, with no food
            // link, and their localized kind names.
            var optDyCol = GetPosAttrData(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recPosAttr.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // entryId is CompanyNo plus the attribute FID. addAmtType and addWeightType
                    // are always 0. A null amount, common-remark flag or mutex group becomes 0.
                    // Both times are the current server time.
                    var optKindInfo = new
                    {
                        entryId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FeelID"]),
                        attrNumber = dy["FeelNo"].ToString(),
                        attrName = dy["FeelName"].ToString(),
                        attrType = dy["FeelKind"].ToString(),
                        attrTypeName = dy["FeelKindName"].ToString(),
                        attrCalType = dy["FeelCalType"].ToString(),
                        sortId = dy["OrderNumber"],
                        addAmtType = 0,//计费方式: 0是价格加减；1是价格倍增
                        addWeightType = 0,//计重方式:0不计重；1按份数计重；2按克数计重
                        addAmt = dy["FeelCalcAmt"] == null ? 0 : Convert.ToDecimal(dy["FeelCalcAmt"]),
                        isCanModifyName = Convert.ToInt32(dy["IsCanModifyName"]),
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                        companyId = platformAccessParamInfo.CompanyId,
                        createTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        modifyTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        isRevoked = dy["IsRevoked"],
                        isCommonRemark = dy["IsCommonRemark"] == null ? 0: Convert.ToInt32(dy["IsCommonRemark"]),
                        attrMutex = dy["attrMutex"] == null ? 0 : Convert.ToInt32(dy["attrMutex"])
                    };
                    data_info.Add(optKindInfo);
                }
                // Sent as type "posAttr" with the data-center name.
                var request = new RequestEntity("posAttr", "门店食品属性资料", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };
                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Unlike most uploads, finding no attribute counts as success and returns true without
            // a request.
            return true;
        }
        public bool PostDiscPrefSchemeToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Four queries run for every call whatever their results: bill-level details
            // (FDISCTYPE '1'), their conditions, food-level details (FDISCTYPE '2') and applicable
            // organizations. Each returns null when empty.
            var optDyCol = GetDiscPrefSchemeData(ctx, selectIds);
            var optDyCol_conditions = GetDiscPrefSchemeConData(ctx, selectIds);
            var optDyCol_Food = GetDiscPrefSchemeData_Food(ctx, selectIds);
            var optDyCol_Org = GetDiscPrefSchemeData_Org(ctx, selectIds);

            // The upload goes ahead when either the bill or the food detail query found rows.
            // Conditions and organizations are optional, and missing ones are sent as empty lists.
            if (optDyCol != null || optDyCol_Food != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recDiscPrefSchemeAll.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var billDiscList = new List<object>();
                // Each bill detail row becomes one entry. A scheme with three amount bands
                // therefore sends three entries sharing billId and schemeNo.
                if (optDyCol != null)
                {
                    foreach (var dy in optDyCol)
                    {
                        // id is CompanyNo plus the detail id, and billId is CompanyNo plus the
                        // scheme FID. Null time-period names and dates become "", and present ones
                        // are formatted as yyyy-MM-dd HH:mm:ss. isRevoked is 0 only for an
                        // enabled, audited scheme.
                        var optBlncInfo = new
                        {
                            id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["Id"]),

                            shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ShopId"].ToString().PadLeft(10, '0')),
                            billId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["BillId"]),
                            schemeNo = dy["SchemeNo"],
                            schemeName = dy["SchemeName"],
                            billSchemeName = dy["BillSchemeName"],
                            discRule = dy["discRule"],
                            lowerAmt = dy["LowerAmt"],
                            upperAmt = dy["UpperAmt"],
                            billDiscAmt = dy["BillDiscAmt"],
                            billDiscStyle = dy["BillDiscStyle"],
                            billDIscRate = dy["BillDIscRate"],
                            prdName = (dy["PrdName"]) == null ? "" : dy["PrdName"],
                            prdBeginTime = (dy["PrdBeginTime"]) == null ? "" : Convert.ToDateTime(dy["PrdBeginTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            prdEndTime = (dy["PrdEndTime"]) == null ? "" : Convert.ToDateTime(dy["PrdEndTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            isRevoked = dy["IsRevoked"],

                            companyId = platformAccessParamInfo.CompanyId,
                            createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            startDate = (dy["StartDate"]) == null ? "" : Convert.ToDateTime(dy["StartDate"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            endDate = (dy["EndDate"]) == null ? "" : Convert.ToDateTime(dy["EndDate"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            cbYunDt= dy["CbYunDt"]
                        };
                        billDiscList.Add(optBlncInfo);
                    }
                }
                var billDiscConList = new List<object>();
                // The condition query has no FDISCTYPE filter, so conditions of both bill and food
                // schemes are collected here.
                if (optDyCol_conditions != null)
                {
                    foreach (var dy in optDyCol_conditions)
                    {
                        // A null or "0" kind or food id becomes "", so a condition naming only a
                        // kind sends an empty foodId rather than "C010".
                        var optBlncInfo = new
                        {
                            id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["Id"]),

                            shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ShopId"].ToString().PadLeft(10, '0')),
                            schemeNo = dy["SchemeNo"],
                            objectType = dy["ObjectType"],
                            foodKindId = (dy["FoodKindId"] == null || dy["FoodKindId"].ToString() == "0") ? "" : string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FoodKindId"]),
                            foodId = (dy["FoodId"] == null || dy["FoodId"].ToString() == "0") ? "" : string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FoodId"])
                        };
                        billDiscConList.Add(optBlncInfo);
                    }
                }

                var foodDiscList = new List<object>();
                // Food-level details are built with the same rules as the bill rows, plus
                // DiscObjType and the kind or food target.
                if (optDyCol_Food != null)
                {
                    foreach (var dy in optDyCol_Food)
                    {
                        var optBlncInfo = new
                        {
                            id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["Id"]),

                            shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ShopId"].ToString().PadLeft(10, '0')),
                            billId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["BillId"]),
                            schemeNo = dy["SchemeNo"],
                            schemeName = dy["SchemeName"],
                            foodSchemeName = dy["FoodSchemeName"],
                            discObjType = dy["DiscObjType"],
                            kindId = (dy["KindId"] == null || dy["KindId"].ToString() == "0") ? "" : string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["KindId"]),
                            foodId = (dy["FoodId"] == null || dy["FoodId"].ToString() == "0") ? "" : string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FoodId"]),
                            foodDiscStyle = dy["FoodDiscStyle"],
                            foodDiscRate = dy["FoodDiscRate"],
                            foodDiscAmt = dy["FoodDiscAmt"],
                            prdName = (dy["PrdName"]) == null ? "" : dy["PrdName"],
                            prdBeginTime = (dy["PrdBeginTime"]) == null ? "" : Convert.ToDateTime(dy["PrdBeginTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            prdEndTime = (dy["PrdEndTime"]) == null ? "" : Convert.ToDateTime(dy["PrdEndTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            isRevoked = dy["IsRevoked"],

                            companyId = platformAccessParamInfo.CompanyId,
                            createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            startDate = (dy["StartDate"]) == null ? "" : Convert.ToDateTime(dy["StartDate"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            endDate = (dy["EndDate"]) == null ? "" : Convert.ToDateTime(dy["EndDate"]).ToString("yyyy-MM-dd HH:mm:ss"),
                            cbYunDt = dy["CbYunDt"]
                        };
                        foodDiscList.Add(optBlncInfo);
                    }
                }

                var orgDisList = new List<object>();
                // One entry per applicable organization. id is the scheme FID, so every
                // organization of one scheme shares the same id. applyOrgId is padded to ten
                // digits.
                if (optDyCol_Org != null)
                {
                    foreach (var dy in optDyCol_Org)
                    {
                        var optBlncInfo = new
                        {
                            id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["Id"]),

                            schemeNo = dy["SchemeNo"],
                            applyOrgId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ApplyOrgId"].ToString().PadLeft(10, '0'))
                        };
                        orgDisList.Add(optBlncInfo);
                    }
                }
                // The four lists go into the subclass properties and data_info stays null. The
                // data-center name is not set for this request.
                var request = new DiscSchemeRequestEntity("DiscPrefSchemeAll", "客户端折扣优惠方案", platformAccessParamInfo)
                {
                    billDiscList = billDiscList,
                    billDiscConList = billDiscConList,
                    foodDiscList = foodDiscList,
                    orgDisList = orgDisList
                };
                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public bool PostGiftFoodSchemeToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // The gift upload runs three queries: scheme detail rows, conditions and applicable
            // organizations. Only the first one decides whether anything is sent.
            var optDyCol = GetGiftFoodSchemeData(ctx, selectIds);
            var optConditionDyCol = GetGiftFoodSchemeConData(ctx, selectIds);
            var optGiftOrgDyCol = GetGiftFoodSchemeApplyOrg(ctx, selectIds);
            // Without detail rows the method returns false even if conditions or organizations
            // exist.
            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recGiftFoodScheme.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var dataList = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // One entry per gift-food sub-entry. billId uses the scheme FID and id the
                    // detail id. The amount band and gift quantity come from the parent entry, so
                    // they repeat for every gift food under that entry. sgiftFoodId carries the
                    // CompanyNo prefix.
                    var requestData = new
                    {
                        billId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["BillId"]),
                        id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["DetailID"]),

                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ShopId"].ToString().PadLeft(10, '0')),
                        schemeNo = dy["SchemeNo"],
                        schemeName = dy["SchemeName"],
                        lowerAmt = dy["LowerAmt"],
                        upperAmt = dy["UpperAmt"],
                        sgiftQyt = dy["SgiftQyt"],
                        sgiftFoodId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["SgiftFoodId"]),
                        sgiftFoodNo = dy["SgiftFoodNo"],
                        sgiftFoodName = dy["SgiftFoodName"],
                        sgiftFoodQty = dy["SgiftFoodQty"],
                        prdName = (dy["PrdName"]) == null ? "" : dy["PrdName"],
                        prdBeginTime = (dy["PrdBeginTime"]) == null ? "" : Convert.ToDateTime(dy["PrdBeginTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        prdEndTime = (dy["PrdEndTime"]) == null ? "" : Convert.ToDateTime(dy["PrdEndTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        isRevoked = dy["IsRevoked"],

                        companyId = platformAccessParamInfo.CompanyId,
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        startDate = (dy["StartDate"]) == null ? "" : Convert.ToDateTime(dy["StartDate"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        endDate = (dy["EndDate"]) == null ? "" : Convert.ToDateTime(dy["EndDate"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        cbYunDt = dy["CbYunDt"]
                    };
                    dataList.Add(requestData);
                }
                // Conditions are optional; a null query result leaves the list empty rather than
                // failing.
                var billGiftConList = new List<object>();
                if (optConditionDyCol != null)
                {
                    foreach (var dy in optConditionDyCol)
                    {
                        // A null or "0" kind or food id is sent as "", using the same rule as the
                        // discount conditions.
                        var requested = new
                        {
                            id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["Id"]),
                            shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ShopId"].ToString().PadLeft(10, '0')),
                            schemeNo = dy["SchemeNo"],
                            objectType = dy["ObjectType"],
                            foodKindId = (dy["FoodKindId"] == null || dy["FoodKindId"].ToString() == "0") ? "" : string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FoodKindId"]),
                            foodId = (dy["FoodId"] == null || dy["FoodId"].ToString() == "0") ? "" : string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FoodId"])
                        };
                        billGiftConList.Add(requested);
                    }
                }

                // The applicable organizations share the scheme FID as their id, as in the
                // discount upload.
                var billApplyOrgList = new List<object>();
                if (optGiftOrgDyCol != null)
                {
                    foreach (var dy in optGiftOrgDyCol)
                    {
                        var optBlncInfo = new
                        {
                            id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["Id"]),

                            schemeNo = dy["SchemeNo"],
                            applyOrgId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ApplyOrgId"].ToString().PadLeft(10, '0'))
                        };
                        billApplyOrgList.Add(optBlncInfo);
                    }
                }

                // The three lists go into billGiftList, billGiftConList and billGiftOrgList.
                // data_info and data_CompanyName are not set.
                var request = new GiftSchemeRequestEntity("GiftFoodScheme", "整单送食品方案", platformAccessParamInfo)
                {
                    billGiftList = dataList,
                    billGiftConList = billGiftConList,
                    billGiftOrgList = billApplyOrgList
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            return false;
        }
        public bool PostFoodBarCodeRule(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetFoodBarCodeRule returns the selected rules with their localized names in any
            // status. Status is turned into the status flag below instead of being filtered in
            // SQL.
            var optDyCol = GetFoodBarCodeRule(ctx, selectIds);
            if (optDyCol == null)
            {
                // The message lists the requested ids, so the user can see which selection gave no
                // rules.
                message = $"数据为空！FID IN ({string.Join(",", selectIds)})";
                return false;
            }
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recGoodsBarCode.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
            var data_info = new List<object>();


            foreach (var dy in optDyCol)
            {
                // The five segment lengths are converted once, because they are both sent one by
                // one and summed for the total code length.
                var FStartLength = Convert.ToInt32(dy["FStartLength"]);
                var FBarCodeLength = Convert.ToInt32(dy["FBarCodeLength"]);
                var FQtyLength = Convert.ToInt32(dy["FQtyLength"]);
                var FAmountLength = Convert.ToInt32(dy["FAmountLength"]);
                var FEndLength = Convert.ToInt32(dy["FEndLength"]);
                // status is 0 only when the rule is audited ('C') and enabled ('A'). Any other
                // pair, such as audited but forbidden, gives 1.
                int status = 0;
                if (!(dy["FDOCUMENTSTATUS"].ToString() == "C" && dy["FFORBIDSTATUS"].ToString() == "A"))
                    status = 1;
                // FCodeLenth is the sum of the five segments. Example: start 2, item code 5,
                // quantity 0, amount 5, end 1 give 13. The digit counts and the start and end
                // strings are passed as read.
                var optFoodBarCodeInfo = new
                {
                    id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"]),
                    orgId = dy["FUSEORGID"],
                    FNumber = dy["FNUMBER"],
                    FName = dy["FNAME"],
                    FCodeLenth = FStartLength + FBarCodeLength + FQtyLength + FAmountLength + FEndLength,
                    FStartLength,
                    FBarCodeLength,
                    FQtyLength,
                    FQtyPointLength = dy["FQTYDIGIT"],
                    FAmountLength,
                    FAmountPointLength = dy["FAMOUNTDIGIT"],
                    FEndLength,
                    FStartStringLength = dy["FSTARTSTRING"],
                    FEndStringLength = dy["FENDSTRING"],
                    status
                };
                data_info.Add(optFoodBarCodeInfo);
            }

            // Sent as type "goodsBarCode" with the data-center name.
            var request = new RequestEntity("goodsBarCode", $"食品条码规则", platformAccessParamInfo)
            {
                data_info = data_info,
                data_CompanyName = ctx.DataCenterName
            };

            JSONObject responseJson = null;
            return PostPosOnline(apiUrl, request, ref responseJson);
        }
        /// <summary>
        /// 外卖门店同步
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SyncTakeoutShop(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // No database read happens here. The selected ids themselves are treated as
            // organization ids and sent as a list of shop ids.
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataSyncTakeoutApi/syncShopInfo.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
            var data_info = new List<string>();

            // Every id becomes CompanyNo plus the id padded to ten digits: org 1001 gives
            // "C010000001001". An empty selection sends an empty list.
            foreach (var id in selectIds)
            {
                var shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, id.ToString().PadLeft(10, '0'));
                data_info.Add(shopId);
            }

            // data_info is a list of plain strings here, not objects.
            var request = new RequestEntity("syncShopInfo", "外卖门店同步", platformAccessParamInfo)
            {
                data_info = data_info,
                data_CompanyName = ctx.DataCenterName
            };

            JSONObject responseJson = null;
            return PostPosOnline(apiUrl, request, ref responseJson);
        }
        /// <summary>
        /// 外卖食品同步
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SyncTakeoutFood(Context ctx, long orgId, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Syncs one shop's takeaway food, named by orgId, with no database read.
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataSyncTakeoutApi/syncFoodInfo.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
            // An anonymous object is used instead of RequestEntity, so shopId sits at the top
            // level next to the usual data_ fields, and no data_info or company name is sent.
            var request = new
            {
                data_Type = "syncFoodInfo",
                data_Name = "外卖食品同步",
                data_CompanyId = platformAccessParamInfo.CompanyId,
                data_AppId = platformAccessParamInfo.AppId,
                shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, orgId.ToString().PadLeft(10, '0'))
            };
            JSONObject responseJson = null;
            return PostPosOnline(apiUrl, request, ref responseJson);
        }
        /// <summary>
        /// 买赠食品方案
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostBuySendScheme(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Three queries run up front: buy rules, send rules and applicable organizations. Send
            // rules are matched to buy rules in memory below by buyRuleId.
            var optDyCol = GetBuySendSchemeBuyRule(ctx, selectIds);
            var optBuyDyCol = GetBuySendSchemeSendRule(ctx, selectIds);
            var optOrgDyCol = GetBuySendSchemeOrgRule(ctx, selectIds);
            // Without buy rules nothing is sent; send rules and organizations alone are not
            // enough.
            if (optDyCol == null)
            {
                return false;
            }
            var dataList = new List<object>();
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recBuySendScheme.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
            foreach (var dy in optDyCol)
            {
                // buyRuleId is compared as text, so the send rules and buy rules must render the
                // same entry id the same way.
                var dbBuyRuleId = dy["buyRuleId"].ToString();
                // Picks the send rules that belong to the current buy rule. The filter runs again
                // on each loop, so the cost grows with the number of buy rules times send rules.
                var filterBuyRule = optBuyDyCol.Where(p => p["buyRuleId"].ToString() == dbBuyRuleId);

                List<object> sendRuleList = new List<object>();
                if (filterBuyRule != null)
                {
                    foreach (var d in filterBuyRule)
                    {
                        // Each send rule keeps its own buyRuleId and sendRuleId, both with the
                        // CompanyNo prefix, and shopId padded to ten digits. maxQty is passed as
                        // read.
                        var requested = new
                        {
                            buyRuleId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, d["buyRuleId"]),
                            sendRuleId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, d["sendRuleId"]),
                            sendFoodId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, d["sendFoodId"]),
                            maxQty = d["maxQty"],
                            shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, d["ShopId"].ToString().PadLeft(10, '0')),
                            companyId = platformAccessParamInfo.CompanyId
                        };
                        sendRuleList.Add(requested);
                    }
                }

                // One entry per buy rule, with its send rules nested in sendRuleList. kindId and
                // foodId always get the prefix, even when the column is empty. Null period names
                // and dates become "".
                var requestData = new
                {
                    billId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["billId"]),
                    shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ShopId"].ToString().PadLeft(10, '0')),
                    schemeNo = dy["SchemeNo"],
                    schemeName = dy["SchemeName"],
                    buyRuleId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["buyRuleId"]),//明细Id
                    buyType = dy["buyType"],//规则类型                                
                    kindId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["kindId"]),
                    foodId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["foodId"]),
                    buyQty = dy["buyQty"],
                    sendQty = dy["sendQty"],
                    prdName = (dy["prdName"]) == null ? "" : dy["prdName"],
                    prdBeginTime = (dy["prdBeginTime"]) == null ? "" : Convert.ToDateTime(dy["prdBeginTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    prdEndTime = (dy["prdEndTime"]) == null ? "" : Convert.ToDateTime(dy["prdEndTime"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    isRevoked = dy["IsRevoked"],
                    companyId = platformAccessParamInfo.CompanyId,
                    sendRuleList = sendRuleList,
                    createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    startDate = dy["StartDate"] == null ? "" : Convert.ToDateTime(dy["StartDate"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    endDate = dy["EndDate"] == null ? "" : Convert.ToDateTime(dy["EndDate"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    cbYunDt= dy["CbYunDt"]
                };
                dataList.Add(requestData);
            }
            // The applicable organizations are collected separately and sent in sendOrgList, not
            // nested in the rules.
            var sendOrgList = new List<object>();
            if (optOrgDyCol != null)
            {
                foreach (var dy in optOrgDyCol)
                {
                    var requestData = new
                    {
                        id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["Id"]),
                        schemeNo = dy["SchemeNo"],
                        applyOrgId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ApplyOrgId"].ToString().PadLeft(10, '0')),

                    };
                    sendOrgList.Add(requestData);
                }
            }
            // data_info here is the hiding property on the subclass, so the rule list is stored
            // there. The data-center name is not set.
            var request = new BuySendSchemeRequestEntity("BuySendScheme", "食品买送方案", platformAccessParamInfo)
            {
                data_info = dataList,
                sendOrgList = sendOrgList
            };

            JSONObject responseJson = null;
            return PostPosOnline(apiUrl, request, ref responseJson);

        }
        /// <summary>
        /// 楼层
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostFloor(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetFloor returns the selected floors with their localized names.
            var optDyCol = GetFloor(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recPosFloor.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // floorId is CompanyNo plus FID, and shopId is padded. isRevoked is 0 only for
                    // an enabled, audited floor.
                    var apiDate = new
                    {
                        floorId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"]),
                        floorNumber = dy["FloorNo"].ToString(),
                        floorName = dy["FloorName"].ToString(),
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                        companyId= platformAccessParamInfo.CompanyId,
                        isRevoked = dy["isRevoked"]
                    };
                    data_info.Add(apiDate);
                }
                var request = new RequestEntity("posFloor", "门店楼层资料", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };
                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Finding no floor counts as success, as in the other room and lookup uploads below.
            return true;
        }

        /// <summary>
        /// 房台类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostRoomType(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetRoomType returns the selected room types with their localized names, meal times
            // and takeaway flags.
            var optDyCol = GetRoomType(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recPosRoomType.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // estTime falls back to 0 when null. status carries the isRevoked bit. There
                    // is no modifyTime in this payload.
                    var apiDate = new
                    {
                        roomTypeId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"]),
                        roomTypeNumber = dy["RoomType"].ToString(),
                        roomTypeName = dy["RoomTypeName"].ToString(),
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                        companyId= platformAccessParamInfo.CompanyId,
                        estTime = (dy["ESTTIME"] == null) ? 0 : dy["ESTTIME"],
                        service = dy["SERVICE"],
                        bookChar = dy["BOOKNOCHAR"],
                        isToGo = dy["ISTOGO"],
                        status = dy["isRevoked"],
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    data_info.Add(apiDate);
                }
                var request = new RequestEntity("posRoomType", "房台类型", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };
                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Finding no room type returns true without a request.
            return true;
        }

        /// <summary>
        /// 房台
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostRoom(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetRoom returns the selected rooms with their localized names and the flags cast to
            // bits in SQL.
            var optDyCol = GetRoom(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recPosRoom.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // roomId is CompanyNo plus FID. roomType and roomFloor are the stored
                    // references passed as read. minDinnerFee comes from the PRICE1 column,
                    // returned by the query under the name price.
                    var apiDate = new
                    {
                        roomId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"]),
                        roomNumber = dy["RoomNo"].ToString(),
                        roomName = dy["RoomName"].ToString(),
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                        companyId= platformAccessParamInfo.CompanyId,
                        roomType = dy["RoomType"],
                        roomFloor = dy["FloorNo"],
                        personNum = dy["PersonNum"],
                        bookNo = dy["BookNo"],
                        minDinnerFee = dy["price"],
                        isPollLowFee = dy["IsPollLowFee"],
                        canBook = dy["CanBook"],
                        isService = dy["IsService"],
                        status = dy["isRevoked"],
                        displayIndex = dy["DisplayIndex"],
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    data_info.Add(apiDate);
                }
                var request = new RequestEntity("posRoom", "房台", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };
                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Finding no room returns true without a request.
            return true;
        }
        /// <summary>
        /// 积分兑换方案
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostConvertIntegralScheme(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // Loads the selected schemes and all their detail rows in two queries. The details are
            // then grouped under their scheme in memory by SchemeId.
            var optDyCol = GetConvertIntegralScheme(ctx, selectIds);
            var optDetailDyCol = GetConvertIntegralSchemeCash(ctx, selectIds);

            // Without scheme rows the method returns false; details alone are never sent.
            if (optDyCol == null)
            {
                return false;
            }

            var santerList = new List<object>();
            var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recConvertIntegralScheme.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
            foreach (var dy in optDyCol)
            {
                // The scheme id is compared as text with each detail's SchemeId, so the two
                // columns must render the same value.
                var schemeId = dy["Id"].ToString();
                var subData = new List<object>();
                // A null or empty detail result leaves convertIntegralDetail as an empty list on
                // every scheme.
                if (optDetailDyCol != null && optDetailDyCol.Count > 0)
                {
                    var optDetailFilterTemp = optDetailDyCol.Where(p => p["SchemeId"].ToString() == schemeId);
                    if (optDetailFilterTemp != null)
                    {
                        foreach (var d in optDetailFilterTemp)
                        {
                            // Each detail takes shopId and createTime from its parent scheme row
                            // dy, not from the detail row. Its own id and schemeId carry the
                            // CompanyNo prefix. Level, card type, points and amount pass through
                            // as read.
                            var requestDetail = new
                            {
                                id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, d["Id"]),
                                shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ShopId"].ToString().PadLeft(10, '0')),
                                schemeId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, d["SchemeId"]),
                                schemeNo = d["SchemeNo"],
                                guestLevelId = d["GuestLevelId"],
                                cardTypeId = d["CardTypeId"],
                                convertIntegral = d["ConvertIntegral"],
                                convertAmount = d["ConvertAmount"],

                                createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                                companyId = platformAccessParamInfo.CompanyId
                            };
                            subData.Add(requestDetail);
                        }
                    }
                }
                // The scheme entry carries its details nested in convertIntegralDetail. isRevoked
                // is 0 only for an enabled, audited scheme.
                var optData = new
                {
                    id = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["Id"]),
                    shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["ShopId"].ToString().PadLeft(10, '0')),
                    schemeNo = dy["SchemeNo"],
                    schemeName = dy["SchemeName"],
                    isRevoked = dy["IsRevoked"],
                    companyId = platformAccessParamInfo.CompanyId,
                    convertIntegralDetail = subData,
                    createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                };
                santerList.Add(optData);
            }

            // Sent as type "ConvertIntegralScheme" with the data-center name.
            var request = new RequestEntity("ConvertIntegralScheme", "积分兑换方案", platformAccessParamInfo)
            {
                data_info = santerList,
                data_CompanyName = ctx.DataCenterName
            };

            JSONObject responseJson = null;

            return PostPosOnline(apiUrl, request, ref responseJson);
        }
        /// <summary>
        /// 常用默认项
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostCommonConst(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetCommonConst returns one row per value entry of the selected default items,
            // together with the localized caption of the item's type.
            var optDyCol = GetCommonConst(ctx, selectIds);

            if (optDyCol != null)
            {
                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recCommonConst.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();
                foreach (var dy in optDyCol)
                {
                    // entryId is CompanyNo plus the entry id, so each value of one item is a
                    // separate entry sharing commonConstNo and commonConstName.
                    var optKindInfo = new
                    {
                        entryId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FID"]),
                        commonConstNo = dy["ConstNo"].ToString(),
                        commonConstName = dy["ConstName"].ToString(),
                        commonConstType = dy["ConstType"],
                        commonConstTypeName = dy["ConstTypeName"],
                        companyId = platformAccessParamInfo.CompanyId,
                        commonValue = dy["CommonValue"],
                        isRevoked = dy["isRevoked"],
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss"),
                    };
                    data_info.Add(optKindInfo);
                }
                // The type is sent as "PostCommonConst", unlike the other uploads, which use an
                // entity name.
                var request = new RequestEntity("PostCommonConst", "常用默认项", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Finding no item returns true without a request.
            return true;
        }
        /// <summary>
        /// 部门
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <param name="accessToken"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PostDeptToPosOnLine(Context ctx, int[] selectIds, string accessToken, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            // GetDept returns the selected departments with their names and descriptions.
            var optDyCol = GetDept(ctx, selectIds);

            if (optDyCol != null)
            {

                var apiUrl = string.Format("{0}/CY-PosOnlineOpenApi/CloudBasicDataApi/recDept.action?access_token={1}", platformAccessParamInfo.Url.TrimEnd('/'), accessToken);
                var data_info = new List<object>();

                foreach (var dy in optDyCol)
                {
                    // deptId is CompanyNo plus the department id, and number is the same id as
                    // text. remarks is the description and may be null.
                    var optInfo = new
                    {
                        deptId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["DeptID"]),
                        number = dy["DeptID"].ToString(),
                        name = dy["DeptName"].ToString(),
                        shopId = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FShopID"].ToString().PadLeft(10, '0')),
                        remarks = dy["Note"],
                        companyId = platformAccessParamInfo.CompanyId,
                        isRevoked = dy["IsRevoked"],
                        createTime = dy["FCREATEDATE"] == null ? (string)null : Convert.ToDateTime(dy["FCREATEDATE"]).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    data_info.Add(optInfo);
                }

                var request = new RequestEntity("Dept", "部门", platformAccessParamInfo)
                {
                    data_info = data_info,
                    data_CompanyName = ctx.DataCenterName
                };

                JSONObject responseJson = null;
                return PostPosOnline(apiUrl, request, ref responseJson);
            }
            // Finding no department returns true without a request.
            return true;
        }

        #region 数据获取

        /// <summary>
        /// 获取菜单操作工数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="userIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetUserData(Context ctx, int[] userIds)
        {
            // Joins users to their organization links and keeps only organizations that are
            // audited ('C') and enabled ('A'), so a user appears once per such organization.
            // FSTATUS is 0 for an enabled user, FTYPE is always 0, and the create date also stands
            // in as FMODIFYDATE. The FPHONE test drops users whose phone is empty or null. The ids
            // go straight into the IN list, so at least one id is needed.
            string querySql = $@"/*dialect*/ 
            SELECT tu.FUSERID, tu.FNAME, tu.FPHONE, tu.FPOSPassword FPASSWORD,
                tu.FNUMBER, 
	            CASE tu.FFORBIDSTATUS 
	            WHEN 'A' THEN 0
	            ELSE 1 END FSTATUS,
	            0 FTYPE,
                FDiscPercent,FMAXFREEAMT,FMAXDISCAMT,
	            tu.FCREATEDATE, 
	            tu.FCREATEDATE FMODIFYDATE,
	            tuo.FENTITYID,
                tuo.FORGID
            from  T_SEC_user tu 
            INNER JOIN t_sec_userorg tuo ON tuo.FUSERID = tu.FUSERID  
            inner join T_ORG_ORGANIZATIONS too on too.FORGID = tuo.FORGID AND too.FDOCUMENTSTATUS = 'C' AND too.FFORBIDSTATUS = 'A'
            WHERE tu.FUSERID in ({string.Join(",", userIds)}) and tu.FPHONE <>''
            ";
            // Returns null when no user passes the filters; the callers test only for null.
            return GetDBData(ctx, querySql);
        }

        private DynamicObjectCollection GetUserOrgData(Context ctx, int[] userIds)
        {
            // Returns the links from the selected users to audited, enabled organizations, one row
            // per link, without user details.
            string querySql = $@"/*dialect*/ 
            SELECT tu.FENTITYID, tu.FUSERID, 
                tu.FORGID
            from  t_sec_userorg tu 
            inner join T_ORG_ORGANIZATIONS too on too.FORGID = tu.FORGID AND too.FDOCUMENTSTATUS = 'C' AND too.FFORBIDSTATUS = 'A'
            WHERE tu.FUSERID in ({string.Join(",", userIds)})
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 获取门店数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="shopIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetShopData(Context ctx, int[] shopIds)
        {
            // FShopStatus is 0 only when the organization is enabled, while IsRevoked also needs
            // it to be audited. The SYS_OPTION rows for the listed option names are pivoted into
            // one column each per FUSEORGID, and MIN picks one value if an option repeats. The
            // left join gives null columns to shops with no options.
            string querySql = $@"/*dialect*/ 
            SELECT org.FORGID, FNUMBER, orgl.FNAME, orgl.FADDRESS, org.FTEL, 
            CASE org.FFORBIDSTATUS
	            WHEN 'A' THEN 0
	            ELSE 1 END FShopStatus,
            CAST(CASE WHEN ( org.FFORBIDSTATUS = 'A'
							 AND org.FDOCUMENTSTATUS = 'C'
						   ) THEN 0
					  ELSE 1
				 END AS BIT) AS IsRevoked ,
            FCREATEDATE, FMODIFYDATE, opt.OptKDPayToken, opt.OptWXDeviceInfo, opt.OptIsBillPayForm4To5, opt.OptKDPayServer	,
            opt.FinancePayUrl, opt.FinancePayMerchantNo,opt.FinancePayPrivateKey,opt.FinancePayPublicKey,opt.FinancePayEncKey,
            opt.AllinPayUrl,opt.AllinPayOrgId,opt.AllinPayCusId,opt.AllinPayAppId,opt.AllinPayAppkey,opt.PayChannel	 
            FROM 
            (SELECT * FROM T_ORG_Organizations WHERE FORGID IN ({string.Join(",", shopIds)})) org
            inner join
            T_ORG_ORGANIZATIONS_L orgl on org.FORGID = orgl.FORGID and orgl.FLOCALEID = {ctx.UserLocale.LCID}
            left join 
            (	
	            SELECT * FROM 
	            (
		            SELECT STRVALUE ,FUSEORGID, FNUMBER FROM SYS_OPTION
		            WHERE FNUMBER  IN('OptWXDeviceInfo', 'OptKDPayToken', 'OptIsBillPayForm4To5', 'OptKDPayServer','FinancePayUrl','FinancePayMerchantNo','FinancePayPrivateKey','FinancePayPublicKey','FinancePayEncKey','AllinPayUrl','AllinPayOrgId','AllinPayCusId','AllinPayAppId','AllinPayAppkey','PayChannel')
	            )
	            AS P
	            PIVOT 
	            (
		            MIN(STRVALUE) FOR 
		            p.FNUMBER IN (OptWXDeviceInfo, OptKDPayToken, OptIsBillPayForm4To5, OptKDPayServer,FinancePayUrl, FinancePayMerchantNo,FinancePayPrivateKey,FinancePayPublicKey,FinancePayEncKey,AllinPayUrl,AllinPayOrgId,AllinPayCusId,AllinPayAppId,AllinPayAppkey,PayChannel)
	            ) AS T
            )opt on org.FORGID = opt.FUSEORGID
            ";
            // Returns null when none of the selected organizations has a name row in the user's
            // locale.
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食品类别数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="kindIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetKindData(Context ctx, int[] kindIds)
        {
            // The selected kinds are filtered first and then joined to their localized names.
            // KindStatus is 0 only for an enabled, audited kind.
            string querySql = $@"/*dialect*/ 
            SELECT  
            kd.FID ,
            kd.DEPTID,
            FNUMBER ,
            kdl.FNAME ,
            kd.FOrderNumber ,
            FUSEORGID ,
            kd.FCREATEDATE ,
            kd.FMODIFYDATE ,
            ( CASE WHEN ( kd.FFORBIDSTATUS = 'A'
                          AND kd.FDOCUMENTSTATUS = 'C'
                        ) THEN 0
                   ELSE 1
              END ) KindStatus
            FROM    ( SELECT * FROM POS_FoodKind WHERE FID IN ( {string.Join(",", kindIds)} ) ) kd
            INNER JOIN POS_FOODKIND_L kdl ON kd.FID = kdl.FID AND kdl.FLOCALEID = {ctx.UserLocale.LCID}
            ";

            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食品大类印机数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetKindSumPrnt(Context ctx, int[] selectIds)
        {
            // One row per kind-printer entry of the selected kinds. The floor is left-joined, so
            // FloorNo is null when an entry has no floor, and shop id is the kind's use
            // organization.
            string querySql = $@"/*dialect*/ 	
SELECT  A.FEntryID,		--大类印机Id		
        HA.FID AS KindID ,	    --大类Id
        HA.FNUMBER AS KindNo ,	--大类编号
        A.PRNTNO AS PrntNo ,	--大类印机编号
        F.FNumber FloorNo ,		--大类印机下单楼层
        HA.FUSEORGID AS FShopID	--使用组织      
FROM    POS_FoodKind HA
        INNER JOIN POS_KindSumPrnt A ON A.FID = HA.FID
        LEFT JOIN POS_Floor F ON F.FID = A.FLOORINFO
WHERE   HA.FID IN ({string.Join(",", selectIds)})";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食品数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fooIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFoodData(Context ctx, int[] fooIds)
        {
            // FOODSTATUS is 1 only when the food is enabled, audited and not revoked, and 2
            // otherwise. FOODMEALTYPE maps FOODTYPE 1 to -1 and every other value to 1. The unit
            // name is left-joined and may be null.
            string querySql = $@"/*dialect*/ 
            SELECT fd.FOODID, Fd.FUSEORGID, fd.FNUMBER, fdl.FNAME, fd.FREMARK, fd.KINDNO, ul.FNAME FUNIT, fd.FORDERNUMBER, 
            CASE WHEN  (fd.FFORBIDSTATUS = 'A' AND fd.FDOCUMENTSTATUS = 'C' AND fd.ISREVOKED = '0')  THEN 1 ELSE 2 END  FOODSTATUS,
            CASE fd.FOODTYPE WHEN 1 THEN -1 ELSE 1 END FOODMEALTYPE, fd.FPRICE, fd.FVIPPRICE, fd.FCREATEDATE, fd.FMODIFYDATE, fd.LIMITED,
            fd.BardCode, fd.FMaterialBarCode, fd.ISPRINT, fd.LOCABILL, fd.CanDisc, fd.ISDISCALL
            FROM(SELECT * FROM POS_FOODDEF WHERE FOODID IN ({string.Join(",", fooIds)})) fd 
            INNER JOIN POS_FOODDEF_L fdl ON fd.FOODID = fdl.FOODID and fdl.FLOCALEID = {ctx.UserLocale.LCID}
            LEFT JOIN T_BD_UNIT_L ul ON fd.FUNIT = ul.FUNITID and ul.FLOCALEID = {ctx.UserLocale.LCID}
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食品图片
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fooIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFoodPictureData(Context ctx, int[] fooIds)
        {
            // A food without its own picture falls back to the picture of its master row through
            // FMASTERID. Rows that still have no picture are dropped, so every row returned holds
            // picture bytes.
            string querySql = $@"/*dialect*/ SELECT FOODID ,
       FNUMBER , 
       PICTURE FROM (
SELECT FOODID ,
       FNUMBER ,
       CASE WHEN PICTURE IS NULL THEN ( SELECT PICTURE
                                        FROM   POS_FOODDEF b
                                        WHERE  b.foodid = a.fmasterid
                                      )
            ELSE a.PICTURE
       END AS picture
FROM   POS_FOODDEF a
WHERE  FOODID IN ( {string.Join(",", fooIds)} )) T WHERE T.picture IS NOT NULL ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食品属性
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fooIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFoodFeelData(Context ctx, int[] fooIds)
        {
            // The name rows are filtered by food id first, and the locale is applied in the join.
            // Each food-feel relation then joins the feel data, with its kind number and localized
            // kind name from left joins. One row per food and attribute pair comes back.
            string querySql = $@"/*dialect*/ 
SELECT FFR.FENTRYID,
TF.*, fdl.FNAME,FFR.FOODID,FFR.FISGROUPDEFAULT,FFR.ISDEFAULT FROM
(SELECT * FROM POS_FOODDEF_L Where FOODID in({string.Join(",", fooIds)}))fdl
INNER JOIN POS_FOODFEELRELATION FFR ON FFR.FOODID = fdl.FOODID and fdl.FLOCALEID = {ctx.UserLocale.LCID}
INNER JOIN 
(
	SELECT        
			a.FID AS FeelID,
			a.FNUMBER AS FeelNo,
			al.FNAME AS FeelName,  
			c.FNUMBER FeelKind,
			cl.FNAME FeelKindName,
			a.FUSEORGID AS FShopID,
            a.CALCTYPE FeelCalType,
			a.CalcAmt FeelCalcAmt,
			a.MUTEXGROUP FeelKindMutex,
            a.FTakeoutFeelMap,
            a.FOrderNumber OrderNumber
	FROM    POS_FEELS a
			INNER JOIN POS_FEELS_L al ON a.FID = al.FID and al.FLOCALEID = {ctx.UserLocale.LCID}
			LEFT JOIN POS_FEELKIND c ON a.FEELKINDENTRY = c.FID
			LEFT JOIN POS_FEELKIND_L cl ON a.FEELKINDENTRY = cl.FID and cl.FLOCALEID = {ctx.UserLocale.LCID}
)TF
ON FFR.FFEELID = TF.FeelID     
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食品套餐
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fooIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFoodComBineData(Context ctx, int[] fooIds)
        {
            // One row per component of the selected set meals. The main food must be audited and
            // enabled, a null unit name becomes '', and ISSELECT is cast to a bit.
            string querySql = $@"/*dialect*/ 
SELECT 
    A.FOODID mainFoodId,
    HA.FNUMBER mainFoodNo,
    A.FOGNO foodId,
    a.QTY foodQty,
    HAC.FNUMBER foodNo ,
    HACL.FNAME foodName ,
    isnull(ul.FNAME,'')  foodUnit,   
    A.AMT foodPrice,    
    A.QTY foodSelNum,
    A.MUTEXGROUP mutexGroup,
    CAST(A.ISSELECT AS BIT) mutexIsSelect ,
    a.SELECTQTY mutexQty,
    a.FISDEFAULTFOOD mutexDefaultSelect,
    HA.FUSEORGID shopID ,
    HA.FMODIFYDATE 
 FROM   
	(SELECT * FROM POS_FOODCOMBINE WHERE FOODID IN({string.Join(",", fooIds)})) A
    INNER JOIN POS_FOODDEF HA ON HA.FOODID = A.FOODID
                                    AND HA.FDOCUMENTSTATUS = 'C'
                                    AND HA.FFORBIDSTATUS = 'A'
    INNER JOIN POS_FOODDEF HAC ON A.FOGNO = HAC.FOODID
    INNER JOIN POS_FOODDEF_L HACL ON HAC.FOODID = HACL.FOODID AND HACL.FLOCALEID = {ctx.UserLocale.LCID}
    LEFT JOIN T_BD_UNIT_L ul ON HAC.FUNIT = ul.FUNITID AND ul.FLOCALEID = {ctx.UserLocale.LCID}   
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食品印机
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fooIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFoodSumPrnt(Context ctx, int[] fooIds)
        {

            // One row per food-printer entry of the selected foods. The printer is inner-joined,
            // so entries without a valid printer are left out, while the floor is left-joined.
            string querySql = $@"/*dialect*/ 
SELECT  A.FENTRYID ,				-- 食品印机主键Id
        a.FoodID ,					-- 食品Id	
        HA.FNumber FoodNo,			-- 食品编号
        p.FNumber AS PrntNo ,		-- 印机编号
        f.FNumber AS FloorNo ,		-- 下单楼层编号
        HA.FUSEORGID FShopID 		-- 使用组织
FROM    POS_FoodSumPrnt A
        INNER JOIN POS_FoodDEF HA ON HA.FoodID = A.FoodID
        INNER JOIN POS_PServer p ON p.FID = A.PrintNo
        LEFT JOIN POS_Floor f ON f.FID = A.FLOORNO
WHERE A.FOODID IN({string.Join(",", fooIds)})
            ";

            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取结算方式数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBlncData(Context ctx, int[] selectIds)
        {
            // The inner part resolves each selected settlement type's name and kind caption from
            // the form enum items, then cross-joins with every organization. BLNCSTATUS is 1 for a
            // forbidden type. For an enabled type with FDISPLAYRULE 1, it is 0 only when a display
            // entry exists for that organization. For other rules it is 0 only when no entry
            // exists.
            string querySql = $@"/*dialect*/ 
SELECT TB.FID CloudBLNCID, TB.FNUMBER BLNCID, TB.FNAME BLNCNAME, TB.BLNCKIND BLNCKIND, TB.BLNCKINDNAME, TB.BLNCTYPEINDEX DISPLAYORDER, TB.FORGID, TB.FCREATEDATE, TB.FMODIFYDATE,
CASE WHEN TB.FFORBIDSTATUS = 'A'
     THEN CASE WHEN TB.FDISPLAYRULE = 1
			   THEN CASE WHEN AE.FENTRYID IS NULL THEN 0
               ELSE 1
               END
ELSE CASE WHEN AE.FENTRYID IS NOT NULL THEN 0
                                 ELSE 1
                            END
     END
ELSE 1 END AS BLNCSTATUS,
TB.FISDEFPAYMODE,
isnull(TB.ISAUTOOPENCASHBOX,0) ISAUTOOPENCASHBOX,
isnull(TB.NOTTAKING,0) NOTTAKING
FROM
(
	SELECT TB.*, org.FORGID FROM        
	(        
		SELECT A.FID, A.FNUMBER, al.FNAME, b.BLNCKIND, b.BLNCKINDNAME, a.BLNCTYPEINDEX, a.FFORBIDSTATUS, a.FDISPLAYRULE, a.FCREATEDATE, a.FMODIFYDATE, a.FISDEFPAYMODE, a.ISAUTOOPENCASHBOX, a.NOTTAKING FROM 
		(SELECT FID, FNUMBER, BLNCTYPEINDEX, FFORBIDSTATUS, FDISPLAYRULE, FCREATEDATE, FMODIFYDATE, FSETTLECATEGORY, FISDEFPAYMODE, ISAUTOOPENCASHBOX, NOTTAKING FROM T_BD_SETTLETYPE WHERE FID IN({string.Join(",", selectIds)})) a
		INNER JOIN T_BD_SETTLETYPE_l al ON a.FID = al.FID AND al.FLOCALEID = {ctx.UserLocale.LCID}
		INNER JOIN 
		(
			SELECT DISTINCT
					CAST(a.FValue AS TINYINT) BlncKind ,
					al.FCaption BlncKindName 			       
			FROM    T_META_FORMENUMITEM a
					INNER JOIN T_META_FORMENUMITEM_l al ON a.FEnumID = al.FEnumID
			WHERE   a.FID = '8c4ceb92-08d3-47d5-8f04-0e20df4fc769'
					AND a.FENUMID <> '4b05929a-cbe2-4295-a8c5-5ff22dfae491'
					AND al.FLOCALEID = {ctx.UserLocale.LCID}
		)b on a.FSETTLECATEGORY = b.BlncKind
	)TB, T_ORG_ORGANIZATIONS org 
)TB
LEFT JOIN T_BD_SETTLETYPEDISPLAY AE ON AE.FID = TB.FID AND AE.FOrgID = TB.FORGID 
            ";
            // Returns null only when no selected settlement type has a localized name and a
            // matching enum caption.
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取外卖渠道结算方式数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="takeawayIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetTakeawaySettleData(Context ctx, int[] takeawayIds)
        {
            // Resolves each selected takeaway mapping's localized name and its settlement type's
            // number and name. FDELIVERFEEISINCOME is cast to a bit.
            string querySql = $@"/*dialect*/ 
 SELECT TA.FUSEORGID shopId,
		TA.FNUMBER AS channelId ,
        TB.FNAME AS channelPayType ,
        TBS.FNUMBER AS paymentId ,
        TBSL.FNAME AS paymentName ,
        TA.FCREATEDATE, TA.FMODIFYDATE,
        CAST(FDELIVERFEEISINCOME AS BIT) AS DELIVERFEEISINCOME
 FROM   (SELECT * FROM T_TALNOVEL_TAKEAWAYSETTLE WHERE FID IN ({string.Join(",", takeawayIds)})) TA
        INNER JOIN T_TALNOVEL_TAKEAWAYSETTLE_L TB ON TA.FID = TB.FID AND TB.FLOCALEID = {ctx.UserLocale.LCID}
        INNER JOIN T_BD_SETTLETYPE TBS ON TA.FSETTLETYPE = TBS.FID
        INNER JOIN T_BD_SETTLETYPE_l TBSL ON TBs.FID = TBSL.FID AND TBSL.FLOCALEID = {ctx.UserLocale.LCID}
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 角色定义
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="roleIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetRoleData(Context ctx, int[] roleIds)
        {
            // The selected roles come with their localized names. A null description becomes '',
            // IsRevoked is 0 only for an enabled, audited role, and the create date is returned
            // under both date names.
            string querySql = $@"/*dialect*/ 
SELECT 
        a.FROLEID RoleId ,
        a.FNUMBER RoleCode ,
        AL.FNAME  RoleName ,
        ISNULL(AL.FDESCRIPTION ,'') RoleNote ,
        CASE WHEN a.FFORBIDSTATUS = 'A'
                  AND a.FDOCUMENTSTATUS = 'C' THEN 0
             ELSE 1
        END IsRevoked,
        A.FCREATEDATE ,A.FCREATEDATE FMODIFYDATE
FROM    (SELECT FROLEID ,FNUMBER ,FFORBIDSTATUS ,FDOCUMENTSTATUS ,FCREATEDATE FROM T_SEC_ROLE WHERE FROLEID IN ({string.Join(",", roleIds)})) A
        INNER JOIN T_SEC_ROLE_l AL ON AL.FROLEID = A.FROLEID AND AL.FLOCALEID = {ctx.UserLocale.LCID}
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        ///  用户角色关系映射
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="userIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetUserRoleMapData(Context ctx, int[] userIds)
        {
            // Users with an empty phone are excluded first. The left joins through organization
            // links to role maps, followed by the FROLEID IS NOT NULL filter, keep only users with
            // a role, and DISTINCT removes duplicates when a role comes through several
            // organizations.
            string querySql = $@"/*dialect*/ 
SELECT  DISTINCT
        c.FROLEID EmpRoleId ,
        a.FUSERID EmpId ,
        ( CASE WHEN a.FFORBIDSTATUS = 'A' THEN 0
               ELSE 1
          END ) IsRevoked,
        a.FCREATEDATE ,a.FCREATEDATE FMODIFYDATE
FROM    (SELECT * FROM T_SEC_user WHERE FUSERID in ({string.Join(",", userIds)}) AND FPHONE <>'')  a
        LEFT JOIN t_sec_userorg b ON a.FUSERID = b.FUSERID
        LEFT JOIN t_sec_userrolemap c ON b.FENTITYID = c.FENTITYID     
WHERE   c.FROLEID IS NOT NULL
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        ///  门店权限项
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="purposeFIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetPurposeData(Context ctx, int[] purposeFIds)
        {
            // IsRevoked follows only the forbid status here. The group number is left-joined and
            // is null for an item without a group.
            string querySql = $@"/*dialect*/ 
SELECT
        a.PurpID PurpId,
        al.FName PurpName ,
        pg.FNUMBER PurpGroupNumber,
        a.FCREATEDATE ,a.FMODIFYDATE,
        ( CASE WHEN a.FFORBIDSTATUS = 'A' THEN 0
               ELSE 1
          END ) IsRevoked
FROM    (SELECT FID ,PurpID ,FCREATEDATE ,FMODIFYDATE ,FPURPGROUP ,FFORBIDSTATUS FROM SYS_Purpose WHERE FID IN ({string.Join(",", purposeFIds)}) )a
        INNER JOIN SYS_Purpose_l al ON al.FID = a.FID AND al.FLOCALEID = {ctx.UserLocale.LCID}
        LEFT JOIN t_TALNOVEL_PurpGroup pg ON pg.FID = a.FPURPGROUP
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        ///  角色门店POS权限关系映射
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="purposeFIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetPosRolePurpMapHasPermissionData(Context ctx, int[] purposeFIds)
        {
            // Returns every permission row that points at a selected item, for all roles, with no
            // status filter. The dates come from the item, not the permission row.
            string querySql = $@"/*dialect*/
SELECT  a.FROLEID RoleId,
        s.PURPID PurpId ,
        a.FHASPERMISSION HasPermission ,
        s.FCREATEDATE ,s.FMODIFYDATE 
FROM    T_TALNOVEL_POSPERMISSIONINFO a
        INNER JOIN SYS_Purpose s ON s.FID = a.FPERMISSIONID AND s.FID IN ({string.Join(",", purposeFIds)}) ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 门店营业设置
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetShopBusinessSetData(Context ctx, int[] selectIds)
        {
            // The ids are pos_sysset FIDs, and both the config table and the shop card are joined
            // on that same FID.
            string querySql = $@"/*dialect*/
            select s.FUSEORGID, ydt.FBILLINITNO, ydt.FBILLINITNORULE, ydt.FAMTROUNDTYPE, s.FCREATEDATE, s.FMODIFYDATE,
            b.ADDR ADDR , b.PHONE PHONE , s.WELCOME , ydt.FTAKEOUT , ydt.FTAKEOUTSHOPID 
            from pos_sysset s
            left join T_TALNOVEL_YunDianTongCONFIG ydt on s.FID = ydt.FID
            LEFT JOIN POS_ShopDayTableCard b ON b.FID = s.FID  
            where s.FID in ({string.Join(",", selectIds)})
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 取消原因
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetPosCauseData(Context ctx, int[] selectIds)
        {
            // Only audited causes are returned. The name table is left-joined without a locale
            // filter.
            string querySql = $@"/*dialect*/
            select c.FID, c.FNUMBER, cl.FNAME, c.ISOUT, c.ISFREE, c.ISREVOKED, c.FUSEORGID, c.FCREATEDATE, c.FMODIFYDATE
            from POS_Cause c
            left join POS_CAUSE_L cl on c.FID = cl.FID
            where c.FID in ({string.Join(",", selectIds)}) and c.FDOCUMENTSTATUS = 'C'
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 食品属性基础
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetPosAttrData(Context ctx, int[] selectIds)
        {
            // The selected attribute definitions, with kind number and localized kind name from
            // left joins. IsRevoked is 0 only for an enabled, audited attribute.
            string querySql = $@"/*dialect*/
            SELECT        
			        a.FID AS FeelID,
			        a.FNUMBER AS FeelNo,
			        al.FNAME AS FeelName,  
			        c.FNUMBER FeelKind,
			        cl.FNAME FeelKindName,
			        a.FUSEORGID AS FShopID,
                    a.CALCTYPE FeelCalType,
			        a.CalcAmt FeelCalcAmt,
                    CAST(CASE WHEN ( a.FFORBIDSTATUS = 'A'
								AND A.FDOCUMENTSTATUS = 'C'
							   ) THEN 0
						  ELSE 1
					 END AS BIT) AS IsRevoked,
                    a.FISCANMODIFYNAME IsCanModifyName,
                    a.IsCommonRemark,
                    a.MutexGroup attrMutex,
                    a.FOrderNumber OrderNumber
	        FROM    POS_FEELS a
			        INNER JOIN POS_FEELS_L al ON a.FID = al.FID and al.FLOCALEID = {ctx.UserLocale.LCID}
			        LEFT JOIN POS_FEELKIND c ON a.FEELKINDENTRY = c.FID
			        LEFT JOIN POS_FEELKIND_L cl ON a.FEELKINDENTRY = cl.FID and cl.FLOCALEID = {ctx.UserLocale.LCID}
            where a.FID in ({string.Join(",", selectIds)})    
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 普通折扣优惠方案基础
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDiscPrefSchemeData(Context ctx, int[] selectIds)
        {
            // One row per bill-discount detail of the selected schemes with FDISCTYPE '1', so
            // schemes of the other type add nothing here. The time period and its name are
            // left-joined and may be null.
            string querySql = $@"/*dialect*/
            SELECT  A.FDetailID Id ,
                HA.FID BillId ,
                HA.FNUMBER SchemeNo ,
                HAL.FNAME SchemeName ,
                HA.FUSEORGID ShopId ,
                HA.FDISCRULE discRule,
                EA.FSCHEMENAME BillSchemeName ,
                A.FLOWERAMT LowerAmt ,
                A.FUPPERAMT UpperAmt ,
                A.FBILLDISCAMT BillDiscAmt ,
                A.FBILLDISCSTYLE BillDiscStyle ,
                A.FBILLDISCRATE BillDIscRate ,
                PSPL.FName PrdName ,
                PSP.BEGINTIME PrdBeginTime ,
                PSP.ENDTIME PrdEndTime ,
                CAST(CASE WHEN ( HA.FFORBIDSTATUS = 'A'
                                 AND HA.FDOCUMENTSTATUS = 'C'
                               ) THEN 0
                          ELSE 1
                     END AS BIT) AS IsRevoked ,
                HA.FCREATEDATE,
                HA.FSTARTDATE StartDate ,
                HA.FENDDATE EndDate ,
                HA.FCBYUNDT CbYunDt
        FROM    T_CRM_Normal_DiscPrefScheme HA
                INNER JOIN T_CRM_Normal_DiscPrefScheme_L HAL ON HAL.FID = HA.FID
                                                                AND HAL.FLOCALEID = {ctx.UserLocale.LCID}
                INNER JOIN T_CRM_BillDiscPrefScheme EA ON EA.FID = HA.FID
                INNER JOIN T_CRM_BillDiscPrefSchemeDetail A ON A.FENTRYID = EA.FENTRYID
                LEFT JOIN POS_ShopPeriod PSP ON PSP.FID = A.FBILLTIMENAME
                LEFT JOIN POS_ShopPeriod_l PSPL ON PSPL.FID = PSP.FID
                                                   AND PSPL.FLOCALEID = {ctx.UserLocale.LCID}
        WHERE   HA.FID IN ( {string.Join(",", selectIds)} ) and HA.FDISCTYPE = '1'    
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 食品折扣优惠方案基础
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDiscPrefSchemeData_Food(Context ctx, int[] selectIds)
        {
            // The food-level counterpart: one row per food-discount detail of the selected schemes
            // with FDISCTYPE '2'.
            string querySql = $@"/*dialect*/
            SELECT A.FDetailID Id ,
                HA.FID BillId ,
                HA.FNUMBER SchemeNo ,
                HAL.FNAME SchemeName ,
                HA.FUSEORGID ShopId ,
                EA.FSCHEMENAME FoodSchemeName ,
                A.FDISCOBJTYPE DiscObjType,
                A.FFOODKINDNO  KindId,
                A.FFOODNO FoodId,
                A.FFOODDISCSTYLE  FoodDiscStyle,
                A.FFOODDISCRATE FoodDiscRate,        
                A.FFOODDISCAMT FoodDiscAmt,
                PSPL.FName PrdName ,
                PSP.BEGINTIME PrdBeginTime ,
                PSP.ENDTIME PrdEndTime ,
                CAST(CASE WHEN ( HA.FFORBIDSTATUS = 'A'
                                 AND HA.FDOCUMENTSTATUS = 'C'
                               ) THEN 0
                          ELSE 1
                     END AS BIT) AS IsRevoked ,
                HA.FCREATEDATE,
                HA.FSTARTDATE StartDate ,
                HA.FENDDATE EndDate ,
                HA.FCBYUNDT CbYunDt
         FROM   T_CRM_Normal_DiscPrefScheme HA
                INNER JOIN T_CRM_Normal_DiscPrefScheme_L HAL ON HAL.FID = HA.FID
                                                                AND HAL.FLOCALEID = {ctx.UserLocale.LCID}
                INNER JOIN T_CRM_FoodDiscPrefScheme EA ON EA.FID = HA.FID
                INNER JOIN T_CRM_FoodDiscPrefSchemeDetail A ON A.FENTRYID = EA.FENTRYID
                LEFT JOIN POS_ShopPeriod PSP ON PSP.FID = A.FFOODTIMENAME
                LEFT JOIN POS_ShopPeriod_l PSPL ON PSPL.FID = PSP.FID
                                               AND PSPL.FLOCALEID = {ctx.UserLocale.LCID}
        WHERE   HA.FID IN ( {string.Join(",", selectIds)} ) and HA.FDISCTYPE = '2'         
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取折扣优惠方案适用组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDiscPrefSchemeData_Org(Context ctx, int[] selectIds)
        {
            // One row per applicable organization of each selected scheme. Id is the scheme FID,
            // so it repeats across that scheme's organizations.
            string querySql = $@"/*dialect*/
            SELECT 
            HA.FID Id ,
            HA.FNUMBER SchemeNo ,
            HA.FUSEORGID ShopId ,
            HAA.FAPPLYORGID ApplyOrgId
            FROM T_CRM_Normal_DiscPrefScheme HA
            INNER JOIN T_CRM_KhzkyhApplyOrgEntity HAA ON HAA.FID = HA.FID
            WHERE HA.FID IN ( {string.Join(",", selectIds)} )
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 普通折扣优惠方案条件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDiscPrefSchemeConData(Context ctx, int[] selectIds)
        {
            // One condition row per entry of the selected schemes, of either discount type, joined
            // to the name table in the user's locale.
            string querySql = $@"/*dialect*/
            SELECT  A.FEntryID Id ,
                HA.FNUMBER SchemeNo ,
                HA.FUSEORGID ShopId ,
                A.FOBJECTTYPE ObjectType ,
                A.FFOODKINDID FoodKindId ,
                A.FFOODID FoodId 
        FROM    T_CRM_Normal_DiscPrefScheme HA
                INNER JOIN T_CRM_Normal_DiscPrefScheme_L HAL ON HAL.FID = HA.FID AND HAL.FLOCALEID = {ctx.UserLocale.LCID}
                INNER JOIN T_CRM_BillDiscSchemeCon A ON A.FID = HA.FID
        WHERE   HA.FID IN ( {string.Join(",", selectIds)} )   
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 赠送食品方案基础
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetGiftFoodSchemeData(Context ctx, int[] selectIds)
        {

            // One row per gift food of each scheme entry. The amount band and gift quantity come
            // from the entry level, and the gift food's number and localized name must exist or
            // the row is dropped.
            string querySql = $@"/*dialect*/
            SELECT  EA.FID BillId ,
                    A.FDetailID DetailId ,
                    HA.FNUMBER SchemeNo ,
                    HAL.FNAME SchemeName ,
                    EA.FLFOODFEE LowerAmt ,
                    EA.FHFOODFEE UpperAmt ,
                    EA.FSGIFTQTY SgiftQyt ,
                    A.FGIFTFOODID SgiftFoodId ,
                    D.FNUMBER SgiftFoodNo ,
                    DL.FNAME SgiftFoodName ,
                    A.FGIFTFOODQTY SgiftFoodQty ,
                    HA.FUSEORGID ShopId ,
                    CAST(CASE WHEN ( HA.FFORBIDSTATUS = 'A'
                                     AND HA.FDOCUMENTSTATUS = 'C'
                                   ) THEN 0
                              ELSE 1
                         END AS BIT) AS IsRevoked ,
                    PSPL.FName PrdName ,
                    PSP.BEGINTIME PrdBeginTime ,
                    PSP.ENDTIME PrdEndTime ,
                    HA.FCREATEDATE ,
                    HA.FMODIFYDATE,
                    HA.FSTARTDATE StartDate ,
                    HA.FENDDATE EndDate ,
                    HA.FCBYUNDT CbYunDt
            FROM    T_CRM_GiftFoodScheme HA
                    INNER JOIN T_CRM_GiftFoodScheme_L HAL ON HA.FID = HAL.FID
                                                             AND HAL.FLocaleID = {ctx.UserLocale.LCID}
                    INNER JOIN T_CRM_GiftFoodSchemeEntry EA ON EA.FID = HA.FID
                    INNER JOIN T_CRM_GiftFoodSchemeSubEntry A ON A.FENTRYID = EA.FENTRYID
                    INNER JOIN POS_FOODDEF D ON D.FOODID = A.FGIFTFOODID
                    INNER JOIN POS_FOODDEF_L DL ON DL.FOODID = A.FGIFTFOODID
                                                   AND DL.FLocaleID = {ctx.UserLocale.LCID}
                    LEFT JOIN POS_ShopPeriod PSP ON PSP.FID = EA.FTIMENAME
                    LEFT JOIN POS_ShopPeriod_l PSPL ON PSPL.FID = PSP.FID
                                                       AND PSPL.FLOCALEID = {ctx.UserLocale.LCID}     
            WHERE   HA.FID IN ( {string.Join(",", selectIds)} )   
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 赠送食品方案条件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetGiftFoodSchemeConData(Context ctx, int[] selectIds)
        {
            // One condition row per object entry of the selected gift schemes.
            string querySql = $@"/*dialect*/
            SELECT  A.FEntryID Id ,
                HA.FNUMBER SchemeNo ,
                HA.FUSEORGID ShopId ,
                A.FOBJECTTYPE ObjectType ,
                A.FFOODKINDID FoodKindId ,
                A.FFOODID FoodId 
        FROM    T_CRM_GiftFoodScheme HA
                INNER JOIN T_CRM_GiftFoodScheme_L HAL ON HAL.FID = HA.FID AND HAL.FLOCALEID = {ctx.UserLocale.LCID}
                INNER JOIN T_CRM_GiftFoodSchemeObjEntry A ON A.FID = HA.FID
        WHERE   HA.FID IN ( {string.Join(",", selectIds)} )
            ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 赠送食品方案适用组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetGiftFoodSchemeApplyOrg(Context ctx, int[] selectIds)
        {
            // One row per applicable organization of each selected gift scheme, with the scheme
            // FID as Id.
            string querySql = $@"/*dialect*/
            SELECT 
            HA.FID Id ,
            HA.FNUMBER SchemeNo ,
            HA.FUSEORGID ShopId ,
            HAA.FAPPLYORGID ApplyOrgId
            FROM T_CRM_GiftFoodScheme HA
            INNER JOIN T_CRM_ZdsspApplyOrgEntity HAA ON HAA.FID = HA.FID
            WHERE HA.FID IN ( {string.Join(",", selectIds)} )
            ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食品条码规则
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFoodBarCodeRule(Context ctx, int[] selectIds)
        {
            // Returns the selected rules in any status, with their localized names. The upload
            // derives its status flag from FDOCUMENTSTATUS and FFORBIDSTATUS.
            string querySql = $@"/*dialect*/ 
SELECT A.FID
,A.FUSEORGID
,A.FNUMBER
,L.FNAME
,A.FSTARTLENGTH
,A.FBARCODELENGTH
,A.FQTYLENGTH
,A.FAMOUNTLENGTH
,A.FENDLENGTH
,A.FQTYDIGIT
,A.FAMOUNTDIGIT
,A.FSTARTSTRING
,A.FENDSTRING
,A.FDOCUMENTSTATUS
,A.FFORBIDSTATUS FROM T_TALNOVEL_FOODBARCODERULE A
INNER JOIN T_TALNOVEL_FOODBARCODERULE_L L ON A.FID = L.FID AND L.FLocaleID = {ctx.UserLocale.LCID}
WHERE A.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 买赠食品基础
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBuySendSchemeBuyRule(Context ctx, int[] selectIds)
        {
            // One row per buy detail of the selected schemes. The name table is joined without a
            // locale filter, and the time period is left-joined.
            string querySql = $@"/*dialect*/ 
SELECT 	HA.FID billId,
		HA.FNUMBER schemeNo,
		HAL.FNAME schemeName,
		HA.FUSEORGID AS shopId,
	    A.FEntryID buyRuleId,       
        A.FDISCOBJTYPE buyType,
        A.FFOODKINDNO kindId,
        A.FFOODNO foodId,
        A.FBUYQTY buyQty,
        A.FSENDQTY sendQty,      
        PSPL.FName prdName ,
        PSP.BEGINTIME prdBeginTime ,
        PSP.ENDTIME prdEndTime ,
        HA.FCREATEDATE,
        CAST(CASE WHEN ( HA.FFORBIDSTATUS = 'A'
                                     AND HA.FDOCUMENTSTATUS = 'C'
                                   ) THEN 0
                              ELSE 1
                         END AS BIT) AS isRevoked ,
        HA.FSTARTDATE StartDate ,
        HA.FENDDATE EndDate ,
        HA.FCBYUNDT CbYunDt
 FROM   T_CRM_BuySendSchemeDetail A
        INNER JOIN T_CRM_BuySendScheme HA ON HA.FID = A.FID
        INNER JOIN T_CRM_BuySendScheme_l HAL ON HAL.FID = HA.FID
        LEFT JOIN POS_ShopPeriod PSP ON PSP.FID = A.FTIMENAME
        LEFT JOIN POS_ShopPeriod_l PSPL ON PSPL.FID = PSP.FID
WHERE HA.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 买赠食品-赠送规则
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBuySendSchemeSendRule(Context ctx, int[] selectIds)
        {
            // One row per send detail. FEntryID links it back to its buy rule and is returned as
            // buyRuleId for the match in PostBuySendScheme.
            string querySql = $@"/*dialect*/ 
SELECT 
        A.FEntryID buyRuleId,
        A.FDetailID sendRuleId,
        A.FSENDFOODNO sendFoodId,
        A.FMAXQTY maxQty,
        HA.FUSEORGID AS shopId
 FROM   T_CRM_BuySendSchemeSendDetail A
        INNER JOIN T_CRM_BuySendSchemeDetail EA ON EA.FENTRYID = A.FENTRYID
        INNER JOIN T_CRM_BuySendScheme HA ON HA.FID = EA.FID
WHERE HA.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 买赠食品-适用组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBuySendSchemeOrgRule(Context ctx, int[] selectIds)
        {
            // One row per applicable organization of each selected buy-send scheme, with the
            // scheme FID as Id.
            string querySql = $@"/*dialect*/ 
            SELECT 
            HA.FID Id ,
            HA.FNUMBER SchemeNo ,
            HA.FUSEORGID ShopId ,
            HAA.FAPPLYORGID ApplyOrgId
            FROM T_CRM_BuySendScheme HA
            INNER JOIN T_CRM_SpmsApplyOrgEntity HAA ON HAA.FID = HA.FID
            WHERE HA.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取楼层
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFloor(Context ctx, int[] selectIds)
        {
            // Selected floors with their localized names; isRevoked is 0 only for an enabled,
            // audited floor.
            string querySql = $@"/*dialect*/ 
SELECT  a.FID FID ,
        a.FNUMBER FloorNo ,
        al.FNAME FloorName ,
        a.FUSEORGID FShopID ,
        CAST(CASE WHEN ( A.FFORBIDSTATUS = 'A'
                         AND A.FDOCUMENTSTATUS = 'C'
                       ) THEN 0
                  ELSE 1
             END AS BIT) AS isRevoked
FROM    POS_Floor AS a
        INNER JOIN POS_Floor_l al ON a.fid = al.fid  AND al.FLOCALEID = {ctx.UserLocale.LCID} 	
WHERE a.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取房台
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetRoom(Context ctx, int[] selectIds)
        {
            // Selected rooms with their localized names. The yes/no columns are cast to bits, and
            // the minimum spend is PRICE1, returned under the name price.
            string querySql = $@"/*dialect*/ 
SELECT  a.FID FID ,
        a.FNUMBER RoomNo ,                          --房台编号
        a.ROOMTYPE RoomType ,                       --类型
        a.FLOORNO FloorNo ,	                        --楼层
        al.FNAME RoomName ,	                        --名称
        a.PERSONNUM PersonNum ,                     --可容人数
        a.BOOKNO BookNo ,                           --预约号        
        a.PRICE1 price ,                            --最低消费
        CAST(a.ISPOLLLOWFEE AS BIT) IsPollLowFee ,  --最低消费按人数统计
        CAST(a.CANBOOK AS BIT) CanBook ,            --能否预订
        CAST(a.ISSERVICE AS BIT) IsService ,        --是否收服务费
        CAST(CASE WHEN ( A.FFORBIDSTATUS = 'A'      
                         AND A.FDOCUMENTSTATUS = 'C'
                       ) THEN 0
                  ELSE 1
             END AS BIT) AS isRevoked ,
        a.DISPLAYINDEX DisplayIndex ,               --显示序号
        a.FUSEORGID FShopID ,
        a.FCREATEDATE 
FROM    POS_Rooms a
        INNER JOIN POS_Rooms_l al ON a.fid = al.fid  AND al.FLOCALEID = {ctx.UserLocale.LCID} 	
WHERE a.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取房台状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetRoomState(Context ctx, int[] selectIds)
        {
            // Returns the selected room states with the number cast to TINYINT, the localized
            // name, a constant StateColor of 0 and the revoked bit.
            string querySql = $@"/*dialect*/ 
SELECT 
        CAST(a.FNumber AS TINYINT) RoomState ,
        al.FName StateName ,
        0 AS StateColor ,
        A.FDOCUMENTSTATUS ,
        A.FFORBIDSTATUS ,
        a.FCREATEDATE ,
         CAST(CASE WHEN ( A.FFORBIDSTATUS = 'A'
                         AND A.FDOCUMENTSTATUS = 'C'
                       ) THEN 0
                  ELSE 1
             END AS BIT) AS isRevoked
FROM    POS_RoomState a
        INNER JOIN POS_RoomState_l al ON a.fid = al.fid	AND al.FLOCALEID = {ctx.UserLocale.LCID} 		
WHERE a.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取房台类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetRoomType(Context ctx, int[] selectIds)
        {
            // Selected room types with their localized names, meal time, rate, booking prefix and
            // the takeaway flag cast to a bit.
            string querySql = $@"/*dialect*/ 
SELECT  a.FID ,
        a.FNUMBER RoomType ,			--类型编码
        al.FNAME RoomTypeName ,			--类型名称
        a.ESTTIME ,						--用餐时间（分钟）
        a.SERVICE ,						--费率
        a.BOOKNOCHAR ,					--预订号首字母
        CAST(a.ISTOGO AS BIT) ISTOGO ,	--外卖类型
        a.FUSEORGID FShopID ,			--门店
        CAST(CASE WHEN ( A.FFORBIDSTATUS = 'A'
                         AND A.FDOCUMENTSTATUS = 'C'
                       ) THEN 0
                  ELSE 1
             END AS BIT) AS isRevoked ,
        a.FCREATEDATE
FROM    POS_RoomType a
        INNER JOIN POS_RoomType_l al ON a.fid = al.fid AND al.FLOCALEID = {ctx.UserLocale.LCID} 	
WHERE a.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取房台类型食品
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetRoomTypeFood(Context ctx, int[] selectIds)
        {
            // One row per food entry of the selected room types, with the food's number, localized
            // name and price, the quantity and rate settings, and the daily time window.
            string querySql = $@"/*dialect*/ 
SELECT  A.FEntryID FEntryID ,
        HA.FNUMBER RoomType ,				--房台类型
        F.FPrice PeriodIdx ,				--单价
        A.FOODID FoodID ,					--食品ID
        F.FNumber FoodNo ,					--食品编号	
        FL.fname FoodName ,					--食品名称
        A.QTY Qty ,							--数量
        CAST(A.QTYFLAG AS BIT) QtyFlag ,	--数量随人数变化
        A.CHGRATE ChgRate ,					--单价比率
        A.CHGAMT ChgAmt ,					--附加金额
        A.STARTDATE StartDate ,				--开始日期
        A.STARTTIME StartTime ,				--每天开始时间
        A.ENDFTIME EndTime ,				--每天结束时间       
        HA.FUSEORGID FShopID 				--门店
FROM    POS_RoomFood A
        INNER JOIN POS_RoomType HA ON HA.FID = A.FID
        INNER JOIN POS_FoodDEF F ON F.FoodID = A.FoodID
        INNER JOIN POS_FoodDEF_l FL ON FL.FoodID = F.FoodID	AND FL.FLOCALEID = {ctx.UserLocale.LCID} 	
WHERE a.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取打印服务器
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="printType"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetPrintServer(Context ctx, string printType, int[] selectIds)
        {
            // Starts as the literal id list. For printType "1" or "2" it is replaced by a subquery
            // that picks the distinct printer ids used by the selected foods or kinds.
            string dataSql = string.Join(",", selectIds);
            // Food ids are resolved through the PRINTNO column of the food printer entries.
            if (printType == "1")  //食品
            {
                dataSql = $@"SELECT DISTINCT PRINTNO PRINTID FROM POS_FoodSumPrnt WHERE FOODID IN ({string.Join(",", selectIds)})";
            }
            else if (printType == "2")  //大类
            {
                // Kind ids are resolved through the PRINTER column of the kind printer entries.
                dataSql = $@"SELECT DISTINCT PRINTER PRINTID FROM POS_KindSumPrnt WHERE FID IN ({string.Join(",", selectIds)})";
            }

            // dataSql is placed inside the IN clause, so it works both as a plain id list and as a
            // subquery. The floor is left-joined, and the yes/no columns are cast to bits.
            string querySql = $@"/*dialect*/ 	
SELECT  a.FID FID ,										--印机Id
        a.FNumber PrntNo ,								--印机编号
        al.FName PrntName ,								--印机名称 
        f.FNumber FloorNo ,								--印机楼层
        CAST(a.SUMMARY AS BIT) SUMMARY ,				--列印总单
        CAST(a.CanChgRoomBill AS BIT) CanChgRoomBill ,	--出转房单
        CAST(a.ISDVDBILL AS BIT) IsDvdBill ,			--分单档口
        a.FUSEORGID FShopID ,							--使用门店
        a.FPServerIp ,									--云店通印机Ip
        CAST(CASE WHEN ( A.FFORBIDSTATUS = 'A'
                         AND A.FDOCUMENTSTATUS = 'C'
                       ) THEN 0
                  ELSE 1
             END AS BIT) AS isRevoked,
        A.FCREATEDATE,
        A.FMODIFYDATE
FROM    POS_PServer A
        INNER JOIN POS_PServer_l al ON a.fid = al.fid AND al.FLOCALEID = {ctx.UserLocale.LCID} 
        LEFT JOIN POS_Floor f ON f.FID = a.Floor
WHERE   a.FID IN ({dataSql})";

            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食物分组
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFoodGroup(Context ctx, int[] selectIds)
        {
            // Selected food groups with their localized names. The parent kind is left-joined to
            // get its number, and isRevoked is 0 only for an enabled, audited group.
            string querySql = $@"/*dialect*/ 	
SELECT  A.FID ,											--小类Id
        A.FNUMBER FoodGrpNo ,							--小类编号
        fk.FNUMBER KindNo ,								--大类编号
        AL.FName FoodGrpName ,
        CAST(CASE WHEN ( A.FFORBIDSTATUS = 'A'
                         AND A.FDOCUMENTSTATUS = 'C'
                       ) THEN 0
                  ELSE 1
             END AS BIT) AS isRevoked ,					--状态
        A.FUseOrgID FShopID,							--使用组织
        A.FCREATEDATE,
        A.FMODIFYDATE
FROM    POS_FoodGroup A
        INNER JOIN POS_FoodGroup_l AL ON A.FID = AL.FID AND al.FLOCALEID = {ctx.UserLocale.LCID} 
        LEFT JOIN POS_FoodKind fk ON fk.FID = A.KindNo
WHERE   a.FID IN ({string.Join(",", selectIds)})";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取食物分组食品
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetFoodGroupFood(Context ctx, int[] selectIds)
        {
            // One row per food entry of the selected groups, with the group's id, number and use
            // organization and the food's number.
            string querySql = $@"/*dialect*/ 	
SELECT  A.FEntryID ,		--组内食品主键Id
        HA.FID  FoodGrpID,      --分组ID
        HA.FNUMBER FoodGrpNo ,	--分组编号
        A.FoodID ,				--食品Id
        f.FNumber FoodNo ,		--食品编号
        HA.FUseOrgID FShopID	--使用门店
FROM    POS_FoodGroupFood A
        INNER JOIN POS_FoodGroup HA ON HA.FID = A.FID
        INNER JOIN POS_FoodDef f ON f.FoodID = A.FoodID
WHERE   HA.FID IN ({string.Join(",", selectIds)})";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取积分兑换
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetConvertIntegralScheme(Context ctx, int[] selectIds)
        {
            // Selected exchange schemes with their localized names; IsRevoked is 0 only for an
            // enabled, audited scheme.
            string querySql = $@"/*dialect*/ 	
SELECT  A.FID Id ,				--方案Id
        FUSEORGID ShopId ,		--使用门店Id
        FNUMBER SchemeNo ,		--方案编号
        FNAME SchemeName ,		--方案名称
        CAST(CASE WHEN ( A.FFORBIDSTATUS = 'A'
                         AND A.FDOCUMENTSTATUS = 'C'
                       ) THEN 0
                  ELSE 1
             END AS BIT) AS IsRevoked,
        A.FCREATEDATE 
FROM    T_CRM_SetConvertIntegral A
        INNER JOIN T_CRM_SETCONVERTINTEGRAL_L AL ON A.FID = AL.FID AND AL.FLOCALEID = {ctx.UserLocale.LCID}
WHERE   A.FID IN({string.Join(",", selectIds)})";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 获取积分兑换明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetConvertIntegralSchemeCash(Context ctx, int[] selectIds)
        {
            // One row per cash-exchange entry of the selected schemes. SchemeId is the parent FID
            // used to group the entries in PostConvertIntegralScheme.
            string querySql = $@"/*dialect*/ 	
SELECT  HA.FENTRYID Id ,					--方案明细Id
        A.FNUMBER SchemeNo ,				--方案编号
        A.FID SchemeId ,					    --方案Id
        HA.FCASHGUESTLEVELID GuestLevelId ,			--客户级别Id
        HA.FCASHCARDTYPEID CardTypeId ,				--卡类型Id
        HA.FCASHCONVERTINTEGRAL ConvertIntegral ,	--消费积分
        HA.FCONVERTAMOUNT ConvertAmount ,			--兑换额度
        A.FUSEORGID ShopId ,
        A.FCREATEDATE
FROM    T_CRM_SetConvertCashEntry HA
        INNER JOIN T_CRM_SetConvertIntegral A ON A.FID = HA.FID
WHERE   A.FID IN({string.Join(",", selectIds)})";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 常用默认项
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetCommonConst(Context ctx, int[] selectIds)
        {
            // One row per value entry of the selected items. The type caption is found through the
            // form enum whose FVALUE equals FCONSTTYPE and is left-joined in the user's locale.
            string querySql = $@"/*dialect*/ 
SELECT  ae.FENTRYID FID ,
        a.FNUMBER ConstNo,                          --编号
        a.FCONSTTYPE ConstType ,                    --类型
        ae.FCOMMONVALUE CommonValue ,               --常用值
        al.FNAME ConstName ,	                    --名称
        CAST(CASE WHEN ( A.FFORBIDSTATUS = 'A'      
                         AND A.FDOCUMENTSTATUS = 'C'
                       ) THEN 0
                  ELSE 1
             END AS BIT) AS isRevoked ,
        a.FCREATEDATE,
        TMEL.FCAPTION ConstTypeName
FROM    T_TALNOVEL_CommonConst a
        INNER JOIN T_TALNOVEL_CommonConst_L al ON a.fid = al.fid  AND al.FLOCALEID = {ctx.UserLocale.LCID} 	
        INNER JOIN T_TALNOVEL_CommonConstEntry ae ON a.fid = ae.fid 
        INNER JOIN T_META_FORMENUMITEM TME ON TME.FVALUE = a.FCONSTTYPE AND TME.FID = 'f9920a44-7606-43a2-b958-938a80fc67f5' 
		LEFT JOIN T_META_FORMENUMITEM_L TMEL ON TMEL.FENUMID = TME.FENUMID AND TMEL.FLOCALEID = {ctx.UserLocale.LCID}
WHERE a.FID IN ({string.Join(",", selectIds)}) ";
            return GetDBData(ctx, querySql);
        }
        /// <summary>
        /// 部门
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDept(Context ctx, int[] selectIds)
        {
            // Selected departments, with IsRevoked 0 only when enabled and audited. The name table
            // is joined without a locale filter.
            string querySql = $@"/*dialect*/ 
 SELECT A.FDEPTID DeptID ,
        A.FNumber DeptNo ,
        A.FUSEORGID FShopID ,
        AL.FNAME DeptName ,
        AL.FDESCRIPTION Note ,
        A.FCREATEDATE FCREATEDATE,
        ( CASE WHEN ( a.FFORBIDSTATUS = 'A'
                      AND A.FDOCUMENTSTATUS = 'C'
                    ) THEN 0
               ELSE 1
          END ) AS IsRevoked
 FROM   ( SELECT FDEPTID ,FNumber ,FUSEORGID ,FFORBIDSTATUS ,FDOCUMENTSTATUS ,FCREATEDATE FROM T_BD_DEPARTMENT WHERE FDEPTID IN({string.Join(",", selectIds)}) ) A
        INNER JOIN T_BD_DEPARTMENT_l AL ON AL.FDEPTID = A.FDEPTID ";
            return GetDBData(ctx, querySql);
        }

        /// <summary>
        /// 获取DB数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDBData(Context ctx, string sql)
        {
            var optDyCol = DBUtils.ExecuteDynamicObject(ctx, sql);

            // An empty result is turned into null, so every caller checks for null and never for
            // zero rows.
            if (optDyCol.Count > 0)
            {
                return optDyCol;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 请求云店通
        /// </summary>
        /// <returns></returns>
        private bool PostPosOnline(string url, object request, ref JSONObject responseJson)
        {
            // Serializes the request, posts it as JSON, parses the reply into responseJson for the
            // caller, and returns true when KdCode is "200". Any other code, and any transport or
            // parse error, is logged and thrown, so this method never returns false.
            try
            {
                // The anonymous row objects and the RequestEntity subclasses are all serialized by
                // their public properties, which is why the field names in the anonymous types
                // form the wire format.
                var requestData = KDObjectConverter.SerializeObject(request);
                Logger.Info("YunDianTongPosOnlineService", string.Format("发布商户平台请求.url:{0}", url));

                // Only the URL and the response are logged at info level; the request body is not.
                var responseData = HttpHelper.PostGetString(url, requestData, "application/json", 300000);
                Logger.Info("YunDianTongPosOnlineService", string.Format("发布商户平台返回值.response:{0}", responseData));
                // responseJson is assigned before the code check, so a caller would still see the
                // parsed reply when the code is not "200".
                responseJson = JSONObject.Parse(responseData);
                KdPortalResponse<KdPortalToken> response = responseJson.ConvertToObject<KdPortalResponse<KdPortalToken>>();
                // KdCode is compared as a string with "200".
                if (response.KdCode == OKCode)
                {
                    return true;
                }
                else
                {
                    throw new Exception(response.message);
                }

            }
            catch (Exception ex)
            {
                // Failures are logged here once and then rethrown, so the callers do not need to
                // log them again.
                Logger.Error("YunDianTongPosOnlineService.PostPosOnline", "请求远程服务失败！", ex);
                throw ex;
            }
        }

        /// <summary>
        /// 文件夹压缩功能
        /// </summary>
        /// <param name="sourceCompressFolder"></param>
        /// <param name="compressFileName"></param>
        /// <param name="IsOverride"></param>
        /// <returns></returns>
        public static bool CompressFile(string sourceCompressFolder, string compressFileName, bool IsOverride)
        {
            // A trailing backslash is removed so the folder path matches the directory part of
            // each file path in the part name below.
            if (sourceCompressFolder.EndsWith("\\"))
                sourceCompressFolder = sourceCompressFolder.Remove(sourceCompressFolder.Length - 1);

            bool result = false;
            // A missing source folder returns false without creating a file.
            if (!Directory.Exists(sourceCompressFolder))
            {
                return result;
            }
            else if (!IsOverride && File.Exists(compressFileName))
            {
                // An existing target is kept and false returned unless IsOverride is set. The
                // picture upload passes true.
                return result;
            }
            try
            {
                // FileMode.Create replaces any existing file. Package writes an OPC zip, which
                // also contains the package's own content-type entry next to the files.
                using (Package compressFile = System.IO.Packaging.Package.Open(compressFileName, FileMode.Create))
                {
                    // Files in subfolders are included as well, and their folder paths become part
                    // of the part name.
                    var files = Directory.EnumerateFiles(sourceCompressFolder, "*", SearchOption.AllDirectories);
                    foreach (var f in files)
                    {
                        // The source folder is stripped from the directory, and the file name is
                        // appended after a forward slash. Example: folder C:\t\ABC and file
                        // C:\t\ABC\C01123.jpg give "/C01123.jpg".
                        string partUriPath = System.IO.Path.GetDirectoryName(f).Replace(sourceCompressFolder, string.Empty) + "/" + System.IO.Path.GetFileName(f);
                        // CreatePartUri turns the relative path into a valid part URI and escapes
                        // characters a part name cannot hold.
                        Uri partUri = PackUriHelper.CreatePartUri(new Uri(partUriPath, UriKind.Relative));
                        // An empty content type is used, and CompressionOption.Maximum asks for
                        // the strongest deflate level.
                        var part = compressFile.CreatePart(partUri, "", CompressionOption.Maximum);
                        using (var currentFileStream = new FileStream(f, FileMode.Open, FileAccess.Read))
                        {
                            // Each file is copied into its part stream while the file is held open
                            // for reading only.
                            currentFileStream.CopyTo(part.GetStream());
                        }
                    }
                }
                // result becomes true only after the package is disposed, which writes the zip to
                // disk.
                result = true;
            }
            catch (Exception e)
            {
                // Any failure is rethrown with the folder name and the original exception
                // attached.
                throw new Exception("Error zipping folder " + sourceCompressFolder, e);
            }
            return result;

        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="sFile"></param>
        /// <param name="dFile"></param>
        /// <param name="flag"></param>
        /// <param name="size"></param>
        /// <param name="sfsc"></param>
        public static void CompressImage(String sFile, String dFile, int flag = 90, int size = 50, Boolean sfsc = true)
        {
            //如果是true，判断大小如果小于size KB就不压缩了，如果大于就压缩 ，如果是false就不判断大小 直接压缩
            FileInfo firstFileInfo = new FileInfo(sFile);
            // With sfsc true, a file under size KB is copied unchanged: with the defaults,
            // anything below 51200 bytes. The recursive retries pass false so that they always
            // re-encode.
            if (sfsc == true && firstFileInfo.Length < size * 1024)
            {
                firstFileInfo.CopyTo(dFile);
                return;
            }
            // The source image is loaded again on every retry, so each quality level starts from
            // the original picture, not from the last save.
            Image iSource = Image.FromFile(sFile);
            ImageFormat tFormat = iSource.RawFormat;
            // Both targets are half of the source. Example: an 800×600 image gives fixWidth 300
            // and fixHeight 400.
            int fixWidth = iSource.Height / 2;
            int fixHeight = iSource.Width / 2;
            int ow;
            int oh;
            Size tem_size = new Size(iSource.Width, iSource.Height);
            // For the 800×600 example, width 800 exceeds 300, so the scaled size is computed
            // below.
            if (tem_size.Width > fixWidth || tem_size.Width > fixHeight)
            {

                // The test reduces to comparing fixWidth with fixHeight. For 800×600 it is false,
                // so oh = 300 and ow = 800 × 300 / 600 = 400. For a 600×800 portrait it is true,
                // giving ow = 300 and oh = 400.
                if ((tem_size.Width * fixWidth) > (tem_size.Width * fixHeight))
                {
                    ow = fixHeight;
                    oh = fixHeight * tem_size.Height / tem_size.Width;
                }
                else
                {
                    oh = fixWidth;
                    ow = tem_size.Width * fixWidth / tem_size.Height;
                }

            }
            else
            {
                ow = tem_size.Width;
                oh = tem_size.Height;
            }
            // The canvas is fixHeight wide and fixWidth high, which is 400×300 for the 800×600
            // example, so the result is the original scaled to half size in each dimension.
            Bitmap ob = new Bitmap(fixHeight, fixWidth);
            Graphics g = Graphics.FromImage(ob);
            g.Clear(Color.WhiteSmoke);
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // The image is drawn centred; with ow and oh equal to the canvas size, as in both
            // examples, the offsets are 0, and any uncovered margin shows the WhiteSmoke fill.
            g.DrawImage(iSource, new Rectangle((fixHeight - ow) / 2, (fixWidth - oh) / 2, ow, oh), 0, 0, iSource.Width, iSource.Height, GraphicsUnit.Pixel);
            g.Dispose();

            EncoderParameters ep = new EncoderParameters();
            long[] qy = new long[1];
            // Quality runs from 1 to 100. Each retry below lowers it by 10, and retries stop
            // before the value would reach zero.
            qy[0] = flag;//设置压缩的比例1-100
            EncoderParameter eParam = new EncoderParameter(Encoder.Quality, qy);
            ep.Param[0] = eParam;

            try
            {
                // Looks for the encoder whose FormatDescription is "JPEG", the standard GDI+ name,
                // so that the quality parameter can be applied.
                ImageCodecInfo[] arrayICI = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo jpegICIinfo = null;
                for (int x = 0; x < arrayICI.Length; x++)
                {
                    if (arrayICI[x].FormatDescription.Equals("JPEG"))
                    {
                        jpegICIinfo = arrayICI[x];
                        break;
                    }
                }
                // Without a JPEG encoder the image is saved once in its original format, without
                // the quality setting and without the size retry.
                if (jpegICIinfo != null)
                {
                    // Saving overwrites dFile, so each retry replaces the previous attempt.
                    ob.Save(dFile, jpegICIinfo, ep);//dFile是压缩后的新路径

                    FileInfo fi = new FileInfo(dFile);//判断压缩后的图片大小是否符合要求，不符合则降低质量递归压缩
                    // Retries while the file is still above size KB, each time with quality
                    // lowered by 10. From the default of 90 the levels are 80, 70 and so on down
                    // to 10, after which the last file is kept whatever its size.
                    if (fi.Length > 1024 * size && flag > 10)
                    {
                        flag = flag - 10;
                        CompressImage(sFile, dFile, flag, size, false);
                    }

                }
                else
                {
                    // Falls back to the source's own format taken from RawFormat before any
                    // drawing.
                    ob.Save(dFile, tFormat);
                }
            }
            finally
            {
                // Both the source image and the canvas are released even when saving throws, so
                // the files they use are not left locked.
                iSource.Dispose();
                ob.Dispose();
            }
        }

        /// <summary>
        /// 处理食品图片
        /// </summary>
        /// <param name="zipName"></param>
        /// <param name="optDyCol"></param>
        /// <param name="platformAccessParamInfo"></param>
        /// <param name="message"></param>
        /// <exception cref="Exception"></exception>
        private void PreUpLoadFoodPictureFileCompress(string zipName, DynamicObjectCollection optDyCol, PlatformAccessParamInfo platformAccessParamInfo, ref string message)
        {
            //文件上传地址不需要混账套路径
            var zipFile = Path.Combine(tempPicturePath, zipName);
            // The working folder has the zip's name without the extension and sits next to the zip
            // under the temp picture path.
            var folderPath = Path.Combine(tempPicturePath, Path.GetFileNameWithoutExtension(zipName));

            // The folder is created on first use, because the GUID name is new for each upload.
            if (!System.IO.Directory.Exists(folderPath))
            {
                //如果文件夹不存在则新建文件夹
                System.IO.Directory.CreateDirectory(folderPath);
            }

            // Each row must hold picture bytes, which GetFoodPictureData guarantees by dropping
            // rows without one.
            foreach (var dy in optDyCol)
            {
                var foodNumber = (dy["FNUMBER"]).ToString();
                // PICTURE is cast directly to byte[], so the column must come back as binary.
                var optImgResultData = (byte[])dy["PICTURE"];
                // The raw bytes go to a Pre_-prefixed file, and the shrunk version takes the plain
                // name CompanyNo plus food id with a .jpg extension. For company "C01" and food
                // 123 that is C01123.jpg, which becomes the part name in the zip.
                var preFileName = string.Format("Pre_{0}{1}", platformAccessParamInfo.CompanyNo, dy["FOODID"]) + ".jpg";
                var fileName = string.Format("{0}{1}", platformAccessParamInfo.CompanyNo, dy["FOODID"]) + ".jpg";

                var filePath = Path.Combine(folderPath, preFileName);
                var resfilePath = Path.Combine(folderPath, fileName);

                //预处理文件
                try
                {
                    //将数组中的数据转存图片
                    using (FileStream fs = new FileStream(filePath, System.IO.FileMode.OpenOrCreate))
                    {
                        // The bytes are written unchanged; any conversion happens in
                        // CompressImage.
                        fs.Write(optImgResultData, 0, optImgResultData.Length);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug("YunDianTongPosOnlineService", string.Format("食品图片字节数组转文件异常：{0}，EX：{1}", preFileName, ex));
                    // The failure is logged with the exception, and then a new exception naming
                    // the target file aborts the whole upload.
                    throw new Exception("食品图片字节数组转文件失败：" + fileName);
                }

                try
                {
                    //压缩图片
                    YunDianTongPosOnlineService.CompressImage(filePath, resfilePath);
                    // The Pre_ file is removed so that only the shrunk pictures remain in the
                    // folder that gets zipped.
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    Logger.Debug("YunDianTongPosOnlineService", string.Format("图片压缩失败：{0}，{1}，EX：{2}", preFileName, fileName, ex));
                    // A compression failure names the food number and stops the upload; the
                    // picture files already written stay in the working folder.
                    throw new Exception(string.Format("食品{0}图片压缩失败：{1}", foodNumber, ex.Message));
                }

            }
            // With override set, the zip is always rebuilt from the folder's current content.
            CompressFile(folderPath, zipFile, true);

            // The working folder and all its pictures are deleted once the zip exists; the zip
            // itself is removed by the caller after the upload.
            Directory.Delete(folderPath, true);
        }


    }
}
