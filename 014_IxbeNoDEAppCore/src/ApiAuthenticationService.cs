/*
 * Decides whether an API request for a given shop or organization is licensed, by asking a remote
 * authorization service and caching a positive answer. isPermitted skips the check when there is
 * no ID, for demo or non-official licenses, when a cache entry exists, and when the serial is
 * blank or the all-zero serial it compares against. Otherwise GetAuthenticationUrl fetches the
 * authorization host from a fixed discovery URL, and a signed form post goes to that host. A
 * success is cached for 24 hours per database, request type and ID, so repeat calls return before
 * any network access. Helper queries turn an organization number or a bill into the organization
 * ID used as the check key.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Log;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Kingdee.BOS.KDHttpUtility;

namespace IxbeNo.DE.App.Core
{
    public class ApiAuthenticationService : IApiAuthenticationService
    {
        private const string O2OUrl = "http://o2o-service.example/OpenApi/public/getServiceUrl.action";

        /// <summary>
        /// API鉴权
        /// </summary>
        public bool isPermitted(Context ctx ,string reqType, string id, ref string message)
        {
            if(string.IsNullOrEmpty(id))
            {
                //此时是保存、分配这类并没有id的服务接口，无需鉴权
                return true;
            }
            var container = ProductModelContainerFactory.TryGetCurrent(ctx);
            KDProduct kdProdcut = container.KDProduct;
            if (kdProdcut == null)
            {
                // A missing product model ends the call with an exception rather than a false
                // result.
                throw new ArgumentNullException("KDProduct is null");
            }

            if (kdProdcut.BOS.IsDemoVersion)
            {
                //试用环境不进行权限验证,认为是永久权限
                return true;
            }

            if(!kdProdcut.BOS.IsOfficialLic)
            {
                //非正式许可版本不进行鉴权,即免鉴权,演示版、测试开发默认免鉴权
                return true;
            }

            //存在本地授权缓存，无需连接互联网，快速响应
            if (IsCached(ctx, reqType, id))
            {
                return true;
            }

            //获取访问API的url
            var url = GetAuthenticationUrl(ctx);
            // An empty URL means the discovery call failed or was refused. GetAuthenticationUrl
            // has already logged the cause; here it becomes a denial with a configuration message.
            if(string.IsNullOrWhiteSpace(url))
            {
                message = "获取餐饮业务子系统服务域名接口出错，请检查O2O平台服务地址配置！";
                return false;
            }

            Dictionary<string, string> paramList = new Dictionary<string, string>();
            paramList.Add("reqType", reqType);

            // A fresh GUID on each call makes every signature differ, even for identical requests.
            var nonceStr = Guid.NewGuid().ToString();
            paramList.Add("nonce_str", nonceStr);

            //补全签名所需的其他参数
            paramList.Add("clientID", "YOUR_CLIENT_ID");
            paramList.Add("clientSecret", "YOUR_CLIENT_SECRET");
            paramList.Add("shopid", id);

            var clientSN =  GetSN(ctx, kdProdcut);
            if(string.IsNullOrWhiteSpace(clientSN) || StringUtils.EqualsIgnoreCase(clientSN, "0000000000"))
            {
                //评估版一般无法取得有效的产品序列号，不进行鉴权
                return true;
            }

            paramList.Add("clientSN", clientSN);
            // The serial fills both clientSN and clientCDKEY, so it enters the signature in three
            // places: its own slot, the CDKEY slot and the concatenated values.
            var clientCDKEY =  clientSN;
            paramList.Add("clientCDKEY", clientCDKEY);

            //请求授权验证
            Dictionary<string, string> dicParam = paramList.OrderBy(o => o.Key).ToDictionary(p=>p.Key, p=>p.Value);
            string str = "";
            foreach (string item in dicParam.Values)
            {
                str += item;
            }
            var sign = MD5($"{paramList["clientID"]}{paramList["clientSN"]}{paramList["nonce_str"]}{str}{paramList["clientSecret"]}{paramList["clientCDKEY"]}");
            paramList.Add("sign", sign);

            ApiPublicSerUrl apiPublicSerUrl = null;
            try
            {
                // 对url进行处理，防止路径处理不当
                var baseUrl = url.EndsWith("/") ? url : url + "/";
                var serviceUrl = baseUrl + "pubController/checkAuth.action";
                apiPublicSerUrl = Post.PostGetJson<ApiPublicSerUrl>(serviceUrl, paramList, null, null, 30000);
            }
            catch(Exception ex)
            {
                message = "访问API授权接口错误！" + ex.Message;
                return false;
            }

            // Reply code 1 grants access, code 3 reports a signature mismatch, and any other code
            // is a plain denial.
            if (apiPublicSerUrl.code == 1)
            {
                // The cache is checked again because another call may have stored the entry since
                // the early check. The stored value is just the date; the presence of the key is
                // what grants access.
                if (!IsCached(ctx, reqType, id))
                {
                    CacheUtil.SetCache(ctx.DBId, reqType, id, DateTime.Now.ToShortDateString(), new TimeSpan(24, 0, 0));
                }
                return true; //鉴权授权通过
            }
            else if (apiPublicSerUrl.code == 3) //签名校验失败
            {
                message = "访问API授权接口签名错误！";
                return false; 
            }
           
            message = "API授权未通过，无权限访问！";
            return false; //未授权拒绝请求            
        }

        /// <summary>
        /// API鉴权
        /// </summary>
        public bool isPermitted(Context ctx, string reqType, int orgId, ref string message)
        {
            // Organization 0 passes without a check. Any other ID is checked under its decimal
            // string form.
            if(orgId==0)
            {
                return true;
            }
            return isPermitted(ctx, reqType, orgId.ToString(), ref message);
        }

        public int GetOrgIdByNumber(Context ctx, string orgNumber)
        {
            var sqlOrgIndo = @"SELECT FORGID FROM T_ORG_ORGANIZATIONS WHERE FNUMBER=@FNumber";
            // 0 is passed as the default result, and the integer isPermitted overload treats 0 as
            // allowed.
            return DBUtils.ExecuteScalar<int>(ctx, sqlOrgIndo, 0, new SqlParam[] { new SqlParam("@FNumber", DbType.String, orgNumber) });
        }

        /// <summary>
        /// 是否有缓存
        /// </summary>
        private bool IsCached(Context ctx,string reqType,string id)
        {
            // Entries are keyed by database ID, request type and ID, so a grant for one shop or
            // request type never covers another.
            return CacheUtil.GetCache(ctx.DBId, reqType, id) != null;
        }

        public int GetOrgIdByBillId(Context ctx, long billId, string formId)
        {
            string sql = string.Empty;

            // Allot receipts are keyed by their stock organization. Every other form ID is looked
            // up as an apply bill by its application organization.
            if (formId == "DE_SCMS_ALLOTRECEIPT")
            {
                sql = string.Format(@"SELECT FSTOCKORGID FROM  T_SCMS_ALLOTRECEIPT WHERE FID={0}", billId);
            }
            else
            {
                sql = string.Format(@"SELECT FAPPLICATIONORGID FROM T_SCMS_ApplyGools WHERE FID={0}", billId);
            }

            return DBUtils.ExecuteScalar<int>(ctx, sql, 0);
        }

        private string GetSN(Context ctx, KDProduct kdProduct)
        {
            string clientSN = string.Empty;
            KDSimpleProduct kdsimpleProduct = DataCenterService.GetSimpleProductInfo(ctx);
            //评估版装订序列号为"0000000000"，通过**申请手机号**
            if (kdProduct.IsPublicCloud)
            {
                if (kdsimpleProduct.ProductLicInfo.Count > 0 && kdsimpleProduct.ProductLicInfo[0].UserName != null)
                {
                    clientSN = kdsimpleProduct.ProductLicInfo[0].UserName;
                }
            }
            else
            {
                clientSN = kdsimpleProduct.ProductRegNO;
            }

            return clientSN;
        }

        /// <summary>
        /// 获取外网地址
        /// </summary>
        public string GetAuthenticationUrl(Context ctx)
        {

            Dictionary<string, string> paramList = new Dictionary<string, string>();

            // The discovery request uses a timestamp with one-second resolution as its nonce and
            // carries no signature.
            paramList.Add("nonce_str", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            paramList.Add("shopTag", "checkAuth");
            paramList.Add("serviceType", "checkAuth");

            ApiPublicSerUrl apiPublicSerUrl =null;
            try
            {
                apiPublicSerUrl = Post.PostGetJson<ApiPublicSerUrl>(O2OUrl, paramList, null, null, 30000);
            }
            catch(Exception ex)
            {
                Logger.Error("CYApiAuth", ex.Message, ex);
                return string.Empty;
            }

            // Any reply other than code 1, including no reply at all, is logged and turned into an
            // empty string. isPermitted then reports that as a configuration error.
            if (apiPublicSerUrl != null && apiPublicSerUrl.code == 1)//鉴权授权通过
            {
                return apiPublicSerUrl.serviceUrl;

            }
            else
            {
                Logger.Error("CYApiAuth", apiPublicSerUrl != null ? apiPublicSerUrl.message : "服务地址接口无返回数据", null);
                return string.Empty;
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of the input; characters outside ASCII become '?' before hashing.
        /// Each hash byte is written as two uppercase hex digits, high nibble first, so the result
        /// is always 32 characters. Example: byte 0x3C becomes '3' then 'C'.
        /// </summary>
        private string MD5(string s)
        {
            char[] digits = new char[] {'0', '1', '2', '3', '4', '5', '6', '7',
                                        '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] btInput = Encoding.ASCII.GetBytes(s);
            byte[] hash = md5.ComputeHash(btInput);
            int j = hash.Length;
            char[] str = new char[j * 2];
            int k = 0;
            for (int i = 0; i < j; i++)
            {
                byte b = hash[i];
                str[k++] = digits[b >> 4 & 0xf];
                str[k++] = digits[b & 0xf];
            }
            return new string(str);
        }

    }
}
