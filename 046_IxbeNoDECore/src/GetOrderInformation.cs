/*
 * Looks up licence order data for the current database and publishes it through two static cache
 * fields. getOrderInformation reads the stored serial number and key and then takes one of two
 * routes. It either fills trial data, or calls getCloudPlatformOrder, which resolves the service
 * base address, posts a signed request and maps the returned group counts onto rows of a local map
 * table. An online success is encoded and written to local tables. When the request fails, that
 * stored copy is used until its cache end date passes, and the detail rows are finally merged per
 * module.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.KDHttpUtility;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.VerificationHelper;
using System.Net;
using System.IO;
using System.Web;
using RestSharp;

namespace IxbeNo.DE.Core
{
    [Description("取平台（星云、云平台）订单信息")]
    public class GetOrderInformation
    {
        /// <summary>
        /// Shared by all instances; getOrderInformation replaces it with an empty OrderInfo on
        /// entry and refills it only when the result ends with VersionIdentification 1.
        /// </summary>
        public static OrderInfo CyOrderInfoCache = new OrderInfo(); //缓存许可数据
        /// <summary>
        /// Set together with CyOrderInfoCache to the formatted system time; it is empty whenever no
        /// licensed result is cached.
        /// </summary>
        public static string CyOrderInfoCacheTime = ""; //缓存许可数据时间戳

        /// <summary>
        /// 获取许可信息
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public OrderInfo getOrderInformation(Context context)
        {
            // Clearing first means a call that ends in trial or failure leaves no earlier licensed
            // result in the cache.
            CyOrderInfoCache = new OrderInfo(); //清空缓存
            CyOrderInfoCacheTime = "";
            string sn = "", cdkey = "";
            // Version 0 is the start; only the online success path and the valid offline-copy path
            // raise it to 1.
            OrderInfo oderInfo = new OrderInfo() { VersionIdentification = 0 };
            sn = this.GetSn(context);
            cdkey = this.GetCdkey(context);
            ProductModelContainer productModelContainer = ProductModelContainerFactory.TryGetCurrent(context);
            Kingdee.BOS.ProductModel.KDProduct kdProduct = productModelContainer.KDProduct;
            // Trial data is used when either stored value is missing, no product is found, or the
            // platform reports a demo version.
            if (string.IsNullOrEmpty(sn) || string.IsNullOrEmpty(cdkey) || kdProduct == null ||
                kdProduct.BOS.IsDemoVersion)
            {
                //未填写sn和cdkey
                TrialLincenseSetData(context, oderInfo, "当前版本为试用版！");
            }
            else
            {
                // Platform-side serial number, compared below with the one read from the store
                // table.
                var kingdSn = this.GetSnFromKDProduct(context, kdProduct); //获取KD_LI表中的SN
  
                // getCloudPlatformOrder returns errcode 0 only on full success and -1 otherwise,
                // including network errors and an empty group list.
                oderInfo = this.getCloudPlatformOrder(context, sn, cdkey);
                if (oderInfo.errcode == 0)
                {
                    Logger.Info("CLOUD序列号SN:",kingdSn);
                    // A serial mismatch gives trial data unless the licence end time is on or
                    // after the fixed date in the condition.
                    if (sn != kingdSn && Convert.ToDateTime(oderInfo.end_time) < Convert.ToDateTime("2089-12-30"))
                    {
                        
                        TrialLincenseSetData(context, oderInfo,"门店设备混合云与公有云不能共用！");
                    }
                    else
                    {
                        // Online success replaces the local copy in one batch: delete, insert one
                        // row, then one update per detail row.
                        oderInfo.VersionIdentification = 1;
                        var sqlStrBu = new StringBuilder();
                        // Deleting first keeps the table at a single row, which the offline branch
                        // relies on when it reads rows[0].
                        sqlStrBu.Append($"delete  from  t_talnovel_SnCdkeyLisence;");
                        sqlStrBu.Append($@"INSERT  INTO t_talnovel_SnCdkeyLisence (Fid,SN,FMODIFYDATE,CDKEY,ENDTIME,CACHEENDTIME,FVERSION,FVERSIONCODE) VALUES(NEWID(),@SN,
                GETDATE(),@CDKEY,@ENDTIME,@CACHEENDTIME,@FVERSION,@FVERSIONCODE);");
                        var pars = new List<SqlParam>
                        {
                            new SqlParam("@SN", KDDbType.String, sn),
                            new SqlParam("@CDKEY", KDDbType.String, cdkey),
                            new SqlParam("@ENDTIME", KDDbType.String,EncryptHelper.TcpEncode(oderInfo.end_time)),
                            new SqlParam("@FVERSIONCODE", KDDbType.String, EncryptHelper.TcpEncode(oderInfo.fversioncode)),
                            new SqlParam("@FVERSION", KDDbType.String, EncryptHelper.TcpEncode(oderInfo.fversion)),
                            new SqlParam("@CACHEENDTIME", KDDbType.String, EncryptHelper.TcpEncode(TimeServiceHelper.GetUserDateTime(context).AddDays(7).ToShortDateString()))
                        };
                        // The index gives each row its own parameter names in the shared batch;
                        // for example, the second row uses @GROUPNUM1, @FAPPLICATIONTYPE1 and
                        // @GROUPCODE1.
                        int index = 0;
                        foreach (var item in oderInfo.OrderInfoDetailList)
                        {
                            sqlStrBu.Append(string.Format("update  t_talnovel_MapLisence  set  GROUPNUM=@GROUPNUM{0},FAPPLICATIONTYPE=@FAPPLICATIONTYPE{0} where GROUPCODE=@GROUPCODE{0};", index));
                            // Counts are stored encoded, matching GetOrderInfoDetailList, which
                            // decodes any stored value other than "0".
                            pars.Add(new SqlParam("@GROUPNUM" + index, KDDbType.String, EncryptHelper.TcpEncode(item.GROUPNUM.ToString())));
                            pars.Add(new SqlParam("@FAPPLICATIONTYPE" + index, KDDbType.String, item.FAPPLICATIONTYPE));
                            pars.Add(new SqlParam("@GROUPCODE" + index, KDDbType.String, item.GROUPCODE));
                            index++;
                        }

                        // Every statement runs in this one Execute call with the combined
                        // parameter list.
                        DBUtils.Execute(context, sqlStrBu.ToString(), pars);
                    }
                }
                else if (oderInfo.errcode == -1)
                {

                    var sqlStr = "select * from t_talnovel_SnCdkeyLisence";
                    var rowsOrder = DBUtils.ExecuteDynamicObject(context, sqlStr);

                    // With no stored row, or an expired cache end date, the result has no details
                    // and VersionIdentification stays 0, so nothing is cached.
                    if (rowsOrder == null || rowsOrder.Count() == 0)
                    {
                        oderInfo.end_time = "";
                        oderInfo.OrderInfoDetailList = new List<OrderInfoDetail>();
                    }
                    else if (
                        Convert.ToDateTime(EncryptHelper.TcpDecode(rowsOrder[0]["CACHEENDTIME"].ToString())) < Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(context).ToShortDateString()))
                    {
                        //检查离线缓存时间有没有过期                         
                        oderInfo.end_time = "";
                        oderInfo.OrderInfoDetailList = new List<OrderInfoDetail>();
                    }
                    else
                    {
                        // The stored copy is still valid: values are decoded and counts come from
                        // the map table as last written online. errcode is set to 0 so the result
                        // looks like an online success.
                        oderInfo.VersionIdentification = 1;
                        oderInfo.end_time = EncryptHelper.TcpDecode(rowsOrder[0]["ENDTIME"].ToString());
                        oderInfo.fversion = EncryptHelper.TcpDecode(rowsOrder[0]["FVERSION"].ToString());
                        oderInfo.fversioncode = EncryptHelper.TcpDecode(rowsOrder[0]["FVERSIONCODE"].ToString());
                        var orderInfoDetailList = GetOrderInfoDetailList(context);
                        oderInfo.OrderInfoDetailList = orderInfoDetailList;
                        oderInfo.errcode = 0;
                    }


                }
                else
                {
                    //订单数随便写个值，不影响描述信息
                    oderInfo.end_time = "";
                    // Only non-0, non-(-1) codes reach here; the result keeps no details.
                    oderInfo.OrderInfoDetailList = new List<OrderInfoDetail>();
                }
            }

            List<OrderInfoDetail> orgOrderInfoDetailList = new List<OrderInfoDetail>();
            if (oderInfo.OrderInfoDetailList != null &&
                oderInfo.OrderInfoDetailList.Count() > 0)
            {
                // Detail rows are grouped by MODULEID, keeping the first application type and
                // summing counts. For example, two POS rows with counts 3 and 2 become one POS row
                // with 5 and no GROUPCODE.
                var tempInfoNumList = oderInfo.OrderInfoDetailList.GroupBy(p => new {p.MODULEID,}).Select(s =>
                    {
                        return new
                        {
                            MODULEID = s.Key.MODULEID,
                            FAPPLICATIONTYPE = s.Select(c => c.FAPPLICATIONTYPE).First(),
                            GROUPNUM = s.Sum(c => c.GROUPNUM),
                        };
                    }
                );
                foreach (var item in tempInfoNumList)
                {
                    OrderInfoDetail or = new OrderInfoDetail();
                    or.MODULEID = item.MODULEID;
                    or.FAPPLICATIONTYPE = item.FAPPLICATIONTYPE;
                    or.GROUPNUM = item.GROUPNUM;
                    // Splitting an empty application type yields a one-element array holding an
                    // empty string.
                    or.FAPPLICATIONTYPESTR = item.FAPPLICATIONTYPE.Split(',');
                    orgOrderInfoDetailList.Add(or);
                }

                oderInfo.OrderInfoDetailList = orgOrderInfoDetailList;
            }

            //容错处理缓存订单信息
            if (oderInfo.VersionIdentification == 1)
            {
                // Only licensed results are cached; trial and failed lookups are returned without
                // touching the cache.
                CyOrderInfoCache = oderInfo;
                CyOrderInfoCacheTime = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(context)
                    .ToString("yyy-MM-dd HH:mm:ss");
            }

            return oderInfo;
        }

        /// <summary>
        /// Fills the passed object in place as a trial result: errcode 1, version 0, and an end
        /// time at the last second of the current local year.
        /// </summary>
        private void TrialLincenseSetData(Context context, OrderInfo oderInfo,string msg)
        {
            oderInfo.errcode = 1;
            oderInfo.VersionIdentification = 0;
            oderInfo.end_time = $"{DateTime.Now.Year}-12-31 23:59:59";
            //获取试用版许可明细
            var orderInfoDetails = GetOrderInfoDetailList(context, true);
            foreach (OrderInfoDetail item in orderInfoDetails)
            {
             
                // POS gets 5 only on its CY_POS group row, while YDT and GWP rows get 5 whatever
                // their group code.
                if (item.MODULEID == "POS" && item.GROUPCODE == "CY_POS")
                {
                    item.GROUPNUM = 5;
                }

                if (item.MODULEID == "YDT")
                {
                    item.GROUPNUM = 5;
                }

                if (item.MODULEID == "GWP")
                {
                    item.GROUPNUM = 5;
                }
            }

            oderInfo.description = msg;
            oderInfo.OrderInfoDetailList = orderInfoDetails;
        }


        /// <summary>
        /// 获取Map许可明细表
        /// </summary>
        /// <returns></returns>
        private List<OrderInfoDetail> GetOrderInfoDetailList(Context ctx, bool groupnumzero = false, bool yddh = false)
        {
            List<OrderInfoDetail> orderInfoDetailList = new List<OrderInfoDetail>();
            var sqlStr = "";
            // yddh switches to the second map table; both tables must expose the same four
            // columns.
            if (!yddh)
            {
                sqlStr = "SELECT MODULEID,GROUPCODE,FAPPLICATIONTYPE,GROUPNUM FROM t_talnovel_MapLisence;";
            }
            else
            {
                sqlStr = "SELECT MODULEID,GROUPCODE,FAPPLICATIONTYPE,GROUPNUM FROM t_SCM_YddhMapLisence;";
            }

            var rows = DBUtils.ExecuteDynamicObject(ctx, sqlStr);

            foreach (DynamicObject item in rows)
            {
                OrderInfoDetail orderInfoDetail = new OrderInfoDetail();
                orderInfoDetail.MODULEID = item["MODULEID"].ToString();
                orderInfoDetail.GROUPCODE = item["GROUPCODE"].ToString();
                orderInfoDetail.FAPPLICATIONTYPE = item["FAPPLICATIONTYPE"] == null
                    ? ""
                    : item["FAPPLICATIONTYPE"].ToString();
                if (!groupnumzero)
                {
                    // A raw "0" is taken as zero without decoding. Any other value must decode to
                    // an integer, or Convert.ToInt32 throws.
                    orderInfoDetail.GROUPNUM = item["GROUPNUM"].ToString() == "0"
                        ? 0
                        : Convert.ToInt32(EncryptHelper.TcpDecode(item["GROUPNUM"].ToString()));
                }
                else
                {
                    // With groupnumzero, counts are left at 0 for the caller to set, as the trial
                    // path and the online reply mapping do.
                    orderInfoDetail.GROUPNUM = 0;
                }

                orderInfoDetailList.Add(orderInfoDetail);
            }

            return orderInfoDetailList;
        }

        /// <summary>
        /// 获得支撑平台地址（O2O）
        /// </summary>
        private string GetServiceOpenUrl()
        {
            // An empty return on any failure is what getCloudPlatformOrder reads as being unable
            // to get the licence address.
            string id = "";
            try
            {
                string urlGetServiceOpenUrl = "https://license-portal.example/OpenApi/public/getServiceUrl.action";

                Dictionary<string, string> paraOpen = new Dictionary<string, string>();
                // The nonce is the local time to the second.
                paraOpen.Add("nonce_str", DateTime.Now.ToString("yyyyMMddHHmmss"));
                paraOpen.Add("shopTag", "checkAuth");
                paraOpen.Add("serviceType", "checkAuth");
                ApiPublicSerUrl apiPublicSerUrl = Post.PostGetJson<ApiPublicSerUrl>(urlGetServiceOpenUrl, paraOpen);
                // For this endpoint, code 1 means success; any other code logs the returned
                // message and leaves the result empty.
                if (apiPublicSerUrl.code == 1)
                {
                    id = apiPublicSerUrl.serviceUrl;
                }
                else
                {
                    Logger.Error("访问O2O餐饮业务子系统服务域名接口-POS", apiPublicSerUrl.message);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("访问O2O餐饮业务子系统服务域名接口-POS", exception.Message);
            }

            return id;
        }

        private DynamicObjectCollection GetOpenApiAuthInfo(Context ctx)
        {
            // The name is a fixed literal inside the SQL text, so the query takes no parameters.
            string sqlAppInfo = $@"/*dialect*/ select FAppId, FAppSecret from openapiauthinfo where fname='{"Kingdee_JALMEREN_Open"}';";

            return DBUtils.ExecuteDynamicObject(ctx, sqlAppInfo);
        }

        public string PostHttpResponseData(string url, Dictionary<string, string> param,
            Dictionary<string, string> headerParams = null, string objJson = null)
        {
            HttpWebRequest webRequest = null;
            // When objJson is given it is sent as is and param is ignored; otherwise param is
            // serialized. This is why getCloudPlatformOrder passes null for param.
            string postData = objJson ?? KDObjectConverter.SerializeObject(param);
            webRequest = (HttpWebRequest) WebRequest.Create(url);
            webRequest.ContentType = "application/json";
            webRequest.Method = "post";
            if (headerParams != null && headerParams.Count() > 0)
            {
                foreach (var item in headerParams)
                {
                    webRequest.Headers.Add(item.Key, item.Value);
                }
            }
            byte[] bytesToPost = Encoding.UTF8.GetBytes(postData);
            // ContentLength is the UTF-8 byte count rather than the character count, so multi-byte
            // text such as Chinese names is sized correctly.
            webRequest.ContentLength = bytesToPost.Length;
            using (Stream stream = webRequest.GetRequestStream())
            {
                stream.Write(bytesToPost, 0, bytesToPost.Length);
                stream.Close();
            }

            // GetResponse throws a WebException on an error HTTP status; in getCloudPlatformOrder
            // that lands in its catch block.
            WebResponse response = webRequest.GetResponse();
            using (Stream sm = response.GetResponseStream())
            {
                string result = string.Empty;
                using (StreamReader smReader = new StreamReader(sm, Encoding.UTF8))
                {
                    result = smReader.ReadToEnd();
                    smReader.Close();
                }

                response.Close();
                return result;
            }
        }


        private string GetOrgName(Context ctx)
        {
            string name = "";
            // Reads the locale 2052 (Simplified Chinese) name of organization 0 or 1. If both
            // exist, the query does not fix which row comes first.
            var sqlStr = "select fname from T_ORG_Organizations_l WHERE FORGID IN (0,1) AND FLOCALEID=2052;";
            var rows = DBUtils.ExecuteDynamicObject(ctx, sqlStr);
            if (rows.Count > 0)
            {
                name = rows[0]["fname"].ToString();
            }

            return name;
        }

        public string GetCloudAppid(Context ctx)
        {
            string appid = "";
            // Takes FAppId from the first row of an unfiltered, unordered query; it is empty when
            // the table has no rows.
            var sqlStr = "select FAppId, FAppSecret from openapiauthinfo;";
            var rows = DBUtils.ExecuteDynamicObject(ctx, sqlStr);
            if (rows.Count > 0)
            {
                appid = rows[0]["FAppId"].ToString();
            }

            return appid;
        }

        private string UrlEncode(string str)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in str)
            {
                // Each character is encoded alone and escapes are upper-cased, so ':' becomes
                // "%3A", not "%3a". A space encodes to "+", which has length 1, so the space
                // itself is kept.
                if (HttpUtility.UrlEncode(c.ToString()).Length > 1)
                {
                    builder.Append(HttpUtility.UrlEncode(c.ToString()).ToUpper());
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        private string MD5(string s)
        {
            char[] hexDigits = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            // Under ASCII encoding, non-ASCII characters become '?', but the input here has
            // already passed through UrlEncode.
            byte[] btInput = System.Text.Encoding.ASCII.GetBytes(s);
            byte[] md5Data = md5.ComputeHash(btInput);
            int j = md5Data.Length;
            char[] str = new char[j * 2];
            int k = 0;
            // Each hash byte becomes two upper-case hex digits, giving 32 characters; for example,
            // byte 0x3F yields '3' then 'F'.
            for (int i = 0; i < j; i++)
            {
                byte byte0 = md5Data[i];
                str[k++] = hexDigits[(byte0 >> 4) & 0xf];
                str[k++] = hexDigits[byte0 & 0xf];
            }

            return new string(str);
        }

        public OrderInfo getCloudPlatformOrder(Context ctx, string sn, string cd_key, bool yddh = false)
        {
            // errcode starts at -1, so every early return and caught exception reports failure;
            // only the end of the full path sets 0.
            OrderInfo oderInfo = new OrderInfo() {VersionIdentification = 0, errcode = -1, description = "获取订单许可信息异常!"};
            try
            {
                var urlReponse = GetServiceOpenUrl();
                if (string.IsNullOrEmpty(urlReponse))
                {
                    oderInfo.description = "获取线上许可地址失败！";
                    return oderInfo;
                }

                // Seconds since the Unix epoch in UTC, rounded to a whole number by
                // Convert.ToInt64.
                System.TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);

                LincenseApiTo lincenseApiTo = new LincenseApiTo();
                lincenseApiTo.appid = "YOUR_APP_ID";
                lincenseApiTo.timestamp = Convert.ToInt64(ts.TotalSeconds).ToString();
                lincenseApiTo.nonce_str = Guid.NewGuid().ToString();
                lincenseApiTo.actionName = "getAuthInfo";
                LincenseApiToEntry lincenseApiToEntry = new LincenseApiToEntry();
                lincenseApiToEntry.cdkey = cd_key;
                lincenseApiToEntry.sn = sn;
                lincenseApiToEntry.clientName = GetOrgName(ctx);
                lincenseApiToEntry.cloudappid = ctx.DBId;

                lincenseApiTo.postData = lincenseApiToEntry;
                // The signature input joins action, app id, nonce, timestamp, the serialized entry
                // and the secret in this fixed order. The sign is the MD5 of its upper-cased URL
                // encoding.
                string firstparam =
                    $"{lincenseApiTo.actionName}{lincenseApiTo.appid}{lincenseApiTo.nonce_str}{lincenseApiTo.timestamp}{KDObjectConverter.SerializeObject(lincenseApiToEntry)}{"YOUR_APP_SECRET"}";
                lincenseApiTo.sign = MD5(UrlEncode(firstparam));
                string url = $"{urlReponse}/pubController/cyauth.action";
                var LincenseApiresult =
                    KDObjectConverter.DeserializeObject<LincenseApiresult>(PostHttpResponseData(url, null, null,
                        KDObjectConverter.SerializeObject(lincenseApiTo)));
                // The reply is logged on every call, successful or not.
                Logger.Error("访问O2O许可接口结果", KDObjectConverter.SerializeObject(LincenseApiresult));
                // Any code other than 200 returns at once with the service message and errcode -1.
                if (LincenseApiresult.code != 200)
                {
                    oderInfo.description = LincenseApiresult.message;
                    return oderInfo;
                }

                oderInfo.end_time = LincenseApiresult.returnData.end_time;
                oderInfo.fversioncode = LincenseApiresult.returnData.product_sales_code;
                // fversion takes flicensename when that name contains "cy"; otherwise it takes the
                // reply's own fversion.
                if (LincenseApiresult.returnData.flicensename.Contains("cy"))
                {
                    oderInfo.fversion = LincenseApiresult.returnData.flicensename;
                }
                else
                {
                    oderInfo.fversion = LincenseApiresult.returnData.fversion;
                }
                

                // With no group data, end time and version are set but errcode stays -1 and no
                // details are attached. getOrderInformation then takes its offline branch.
                if (LincenseApiresult.returnData.group_data == null ||
                    LincenseApiresult.returnData.group_data.Count() == 0)
                {
                    return oderInfo;
                }

                // Starting from the map table with zero counts means any group missing from the
                // reply stays at 0.
                var orderInfoDetailList = GetOrderInfoDetailList(ctx, true, yddh);
                foreach (var item in LincenseApiresult.returnData.group_data)
                {
                    foreach (var order in orderInfoDetailList)
                    {
                        // icm_gnum is matched against GROUPCODE, and the first match takes the
                        // count. Unknown codes are ignored, and a non-numeric group_num makes
                        // int.Parse throw into the catch below.
                        if (order.GROUPCODE == item.icm_gnum)
                        {
                            order.GROUPNUM = int.Parse(item.group_num);
                            break;
                        }
                    }
                }

                oderInfo.OrderInfoDetailList = orderInfoDetailList;
                oderInfo.errcode = 0;
                oderInfo.description = "成功";
            }
            catch (Exception ex)
            {
                oderInfo.description = "获取许可失败！";
                Logger.Error("访问O2O许可接口", ex.Message);
            }
            return oderInfo;
        }

        private string GetSn(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            // Only the first row with a non-null fid is used, trimmed; the result is an empty
            // string when there is none.
            sb.Append($"select * from  t_talnovel_Storesn where fid IS NOT null;");

            var rows = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            if (rows.Count() > 0)
            {
                string str = Convert.ToString(rows[0]["SN"]).Trim();
                return str;
            }

            return "";
        }

        private string GetCdkey(Context ctx)
        {
            StringBuilder sb = new StringBuilder();
            // Same pattern as GetSn: the first row's CDKEY, trimmed, or an empty string.
            sb.Append($"select * from  t_talnovel_cdkey where fid IS NOT null;");

            var rows = DBUtils.ExecuteDynamicObject(ctx, sb.ToString());
            if (rows.Count() > 0)
            {
                string str = Convert.ToString(rows[0]["CDKEY"]).Trim();
                return str;
            }

            return "";
        }

        /// <summary>  
        /// 从DK_LI中取SN序列号，用于判断门店设备混合云与公有云不能共用 
        /// </summary>  
        /// <param name="ctx"></param>
        /// <param name="kdProduct"></param>  
        /// <returns></returns>  
        private string GetSnFromKDProduct(Context ctx, KDProduct kdProduct)
        {
            // On public cloud, sn is the user name of the first product licence entry, otherwise
            // the registration number. It stays empty when that list is empty or the name is null.
            KDSimpleProduct simpleProductInfo = Kingdee.BOS.ServiceHelper.DataCenterService.GetSimpleProductInfo(ctx);
            string sn = string.Empty;
            if (kdProduct.IsPublicCloud)
            {
                if (simpleProductInfo.ProductLicInfo.Count > 0)
                {
                    if (simpleProductInfo.ProductLicInfo[0].UserName != null)
                    {
                        sn = simpleProductInfo.ProductLicInfo[0].UserName;
                    }
                }
            }
            else
            {
                sn = simpleProductInfo.ProductRegNO;
            }

            return sn;
        }
    }
}
