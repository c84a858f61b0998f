/*
 * Downloads takeaway orders and bills for one shop and one business day from remote HTTP
 * endpoints, and queries local tables to support reconciliation and recording. Every public method
 * returns a ResponseInfo whose Result flags the outcome and whose ReturnValue holds either a typed
 * list or a message string; exceptions are caught, logged by message only, and turned into such a
 * message. Requests are signed through GetMD5Str by hashing a parameter string that ends with the
 * account key or the store key, and the same values are also posted as form fields so the server
 * can recompute the hash. The two bill downloads page through results 100 rows at a time and
 * re-sign each page, and any page failure goes through SetErrorMsg. The existence checks set
 * Result to true when data is already present or the check fails, so a true there means "stop"
 * rather than success.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.KDHttpUtility;
using Kingdee.BOS.Log;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.Contracts;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 外卖引入
    /// </summary>
    public class TakeAwayDownloadService : ITakeAwayDownloadService
    {
        #region 下载数据
        /// <summary>
        /// 下载外卖订单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billType">单据类型</param>
        /// <param name="accInfo">收款账户信息</param>
        /// <param name="shop">门店数据</param>
        /// <param name="date">开始日期（2021-01-01）</param>
        /// <returns></returns>
        public ResponseInfo DownloadTakeAwayOrder(Context ctx, BillType billType, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date)
        {
            // Created before the try block so the catch block can fill in the same object.
            var resInfo = new ResponseInfo();
            // Declared outside the try block so the catch message can use it; it stays empty if
            // billType matches neither branch below.
            string orderType = string.Empty;
            try
            {
                List<TakeAwayOrder> orderList = null;
                string strAppId = accInfo.FAppID;
                string strMD5Str = accInfo.FMD5Key;
                string strSourceUrl = accInfo.FServerUrl;
                // The window covers the whole day, assuming date has no time part: "2021-01-01"
                // gives start "2021-01-01" and end "2021-01-01 23:59:59".
                string startTime = date;
                string endTime = date + " 23:59:59";

                // Default value, so any other bill type is still requested with this source while
                // orderType stays empty in messages.
                string source = "9";
                if (billType == BillType.MianTuanBill)
                {
                    source = "9";
                    orderType = "美团订单";
                }
                else if (billType == BillType.ELMBill)
                {
                    source = "10";
                    orderType = "饿了么订单";
                }

                // sign 参数： MD5(参数 + app_secret)  参数必须按照字典升序排序，拼接后进行 32 位 md5
                string strStr = $"endtime={endTime}&is_quitpos=1&orderstatus=5&source={source}&starttime={startTime}&store_id={shop.FStoreId}{strMD5Str}";
                // The keys appear in ascending order (endtime, is_quitpos, orderstatus, source,
                // starttime, store_id), and the key is appended with no separator. Each value must
                // equal the matching form field added below, or the server's recomputed hash will
                // differ.
                string strSign = GetMD5Str(strStr);
                // 请求地址
                string strUrl = $"{strSourceUrl}/thirdorderapi/thirdpos/getorders?app_id={strAppId}&sign={strSign}";
                // 请求参数
                Dictionary<string, string> pars = new Dictionary<string, string>();
                // The order of insertion into the dictionary does not affect the signature; only
                // the values must match the signed string.
                pars.Add("endtime", endTime);//结束时间
                pars.Add("orderstatus", "5");//订单状态
                pars.Add("source", source);//单据类型 9 美团 10 饿了么
                pars.Add("starttime", startTime);//开始时间
                pars.Add("store_id", shop.FStoreId);
                pars.Add("is_quitpos", "1");

                // The response is deserialized straight into TakeAwayOrderRecInfo, and its data
                // list carries the orders.
                var res = Post.PostGetJson<TakeAwayOrderRecInfo>(strUrl, pars, null, null, 30000);

                // A missing body or a missing data list is reported as a source error, which is
                // separate from an empty list.
                if (res == null || res.data == null)
                {
                    resInfo.Result = false;
                    resInfo.ReturnValue = string.Format("{0}：下载外卖订单错误，源数据返回错误！", orderType);
                    return resInfo;
                }

                // If success is false but data is present, orderList stays null, and the method
                // falls through to the "no data" message instead of an error.
                if (res.success && res.data.Count > 0)
                {
                    orderList = res.data;
                }
                
                if (orderList != null && orderList.Count > 0)
                {
                    // Each order is stamped with the shop's organization and the requested day,
                    // not a value from the server. Convert.ToDateTime throws on an unparsable
                    // date, and the catch below handles that.
                    foreach (var item in orderList)
                    {
                        item.FOrgID = shop.FOrgId;
                        item.FDate = Convert.ToDateTime(date);
                    }
                    resInfo.Result = true;
                    // The caller receives the List<TakeAwayOrder> itself and must cast ReturnValue
                    // back to that type.
                    resInfo.ReturnValue = orderList;
                }
                else
                {
                    resInfo.Result = false;
                    resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】的外卖订单数据不存在！", orderType, shop.FOrgName, date);
                }
                return resInfo;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace.
                Logger.Error("下载外卖订单", ex.Message);
                resInfo.Result = false;
                resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】的外卖订单数据下载报错：{3}！", orderType, shop.FOrgName, date, ex.Message);
                return resInfo;
            }
        }

        /// <summary>
        /// 下载外卖订单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billType">单据类型</param>
        /// <param name="accInfo">收款账户信息</param>
        /// <param name="shop">门店数据</param>
        /// <param name="date">开始日期（2021-01-01）</param>
        /// <returns></returns>
        public ResponseInfo DownloadTakeoutOrder(Context ctx, BillType billType, TakeAwayAccountInfo accInfo,
            ShopIdRelationEntity shop, string date)
        {
            // Same result convention as DownloadTakeAwayOrder: Result is false with a message on
            // every failure path.
            var resInfo = new ResponseInfo();
            var orderType = string.Empty;
            try
            {
                // For bill types other than the two handled, source stays empty, so the channel
                // filter further down compares against an empty string.
                var source = string.Empty;
                if (billType == BillType.MianTuanBill)
                {
                    source = "2011003";
                    orderType = "美团订单";
                }
                else if (billType == BillType.ELMBill)
                {
                    source = "2011015";
                    orderType = "饿了么订单";
                }

                // When the account has no server URL configured, a fixed base address is used
                // instead.
                var strSourceUrl = string.IsNullOrWhiteSpace(accInfo.FServerUrl)
                    ? "http://takeout.example"
                    : accInfo.FServerUrl;
                var url = $"{strSourceUrl}/takeout/zlController/takeout.action";
                var reqType = "getHisOrderList";
                var device_info = shop.FStoreId;
                // A new nonce is generated on every call; it is both posted and included twice in
                // the signed string.
                var nonce_str = Guid.NewGuid().ToString();
                var productId = "2020";
                var needDetails = "Y";
                // Asks for int.MaxValue rows on page 1 so the whole day arrives in one response,
                // which is why this method has no paging loop, unlike the bill downloads.
                var pageSize = $"{int.MaxValue}";
                var pageIndex = "1";
                // The date and time values are URL-encoded before being signed and posted.
                // HttpUtility.UrlEncode writes lowercase escapes, so "00:00:00" becomes
                // "00%3a00%3a00".
                var businessDate = HttpUtility.UrlEncode(date);
                var beginTime = HttpUtility.UrlEncode("00:00:00");
                var endTime = HttpUtility.UrlEncode("23:59:59");
                // The values are joined without keys in this fixed order, with device_info and
                // nonce_str each appearing twice, and the store key comes last. Changing the order
                // or any value changes the hash.
                var strStr = $"{device_info}{nonce_str}{beginTime}{businessDate}{device_info}{endTime}{needDetails}{nonce_str}{pageIndex}{pageSize}{productId}{reqType}{shop.FStoreKey}";
                // The whole string is URL-encoded a second time before hashing, so escapes already
                // present are escaped again; for example "%3a" turns into "%253a" inside the
                // hashed text.
                var MD5Code = HttpUtility.UrlEncode(strStr);
                MD5Code = GetMD5Str(MD5Code);

                var pars = new Dictionary<string, string>();
                pars.Add("reqType", reqType);
                pars.Add("device_info", device_info);
                pars.Add("nonce_str", nonce_str);
                pars.Add("productid", productId);
                pars.Add("pageSize", pageSize);
                pars.Add("needDetails", needDetails);
                pars.Add("pageIndex", pageIndex);
                pars.Add("businessDate", businessDate);
                pars.Add("beginTime", beginTime);
                pars.Add("endTime", endTime);
                // This is the only field that is not also part of the signed string.
                pars.Add("MD5Code", MD5Code);

                // The raw string is kept because it is parsed several times: once for code, once
                // for totalCount or message, and once fully.
                var str = Post.PostGetString(url, pars, null, null, 30000);
                // If the body has no "code" property, Value is called on null and throws, and the
                // catch reports the exception message.
                var code = JObject.Parse(str)["code"].Value<string>();
                // Only code "1" is treated as success; any other value leads to reading the
                // message property.
                if (code == "1")
                {
                    var totalCount = JObject.Parse(str)["totalCount"].Value<int>();
                    // A zero total returns early without deserializing the order list.
                    if (totalCount == 0)
                    {
                        resInfo.Result = false;
                        resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】的外卖订单数据不存在！", orderType, shop.FOrgName, date);
                        return resInfo;
                    }

                    // The full body is deserialized into the typed receive object with
                    // JavaScriptSerializer, separately from the JObject reads above.
                    var serializer = new JavaScriptSerializer();
                    var res = serializer.Deserialize<TakeoutOrderRecInfo>(str);
                    // Only orders whose status is ORDER_CHECKOUT and whose channelId equals the
                    // source chosen above are kept. When the day has orders but none pass this
                    // filter, the "checked-out orders do not exist" message at the else branch is
                    // returned.
                    List<TakeoutOrder> orderList = res.orderList.Where(p => p.orderStatusCode == "ORDER_CHECKOUT" &&
                        p.channelId == source).ToList();
                    if (orderList != null && orderList.Count > 0)
                    {
                        foreach (var item in orderList)
                        {
                            item.FOrgID = shop.FOrgId;
                            item.FDate = Convert.ToDateTime(date);
                        }
                        resInfo.Result = true;
                        resInfo.ReturnValue = orderList;
                    }
                    else
                    {
                        resInfo.Result = false;
                        resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】的已结单的外卖订单数据不存在！", orderType, shop.FOrgName, date);
                    }
                }
                else
                {
                    // On a non-success code, the server's message property becomes part of the
                    // returned text.
                    var strMessage = JObject.Parse(str)["message"].Value<string>();
                    resInfo.Result = false;
                    resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】的外卖订单数据下载报错：{3}！", orderType, shop.FOrgName, date, strMessage);
                }

                return resInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("下载外卖订单", ex.Message);
                resInfo.Result = false;
                resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】的外卖订单数据下载报错：{3}！", orderType, shop.FOrgName, date, ex.Message);
                return resInfo;
            }
        }

        /// <summary>
        /// 下载美团账单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="accInfo">收款账户信息</param>
        /// <param name="shop">门店数据</param>
        /// <param name="date">营业日期</param>
        /// <returns></returns>
        public ResponseInfo DownloadMTTakeAwayBill(Context ctx, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date)
        {
            // Result false always comes with a message. Failures in any page go through
            // SetErrorMsg, which discards the pages already collected.
            var resInfo = new ResponseInfo();
            try
            {
                string strAppId = accInfo.FAppID;
                string strMD5Str = accInfo.FMD5Key;
                string strSourceUrl = accInfo.FServerUrl;
                string strMcode = accInfo.FMCode;
                string strTakeawayUrl = accInfo.FTakeawayUrl;
                // The initial "1" values are overwritten right away by the converted day bounds.
                string startTime = "1", endTime = "1";

                // The start and end of the day are converted by DECommon into integer values, and
                // these are sent as start_date and end_date.
                startTime = DECommon.ConvertDateTimeToInt32(date).ToString();

                endTime = DECommon.ConvertDateTimeToInt32(date + " 23:59:59").ToString();

                // The offset starts at 0 and grows by 100 for each page.
                int offset = 0;

                // The keys are in ascending order and the secret is appended last. The literal
                // limit 100 must match the "limit" field, and offset must match the current
                // "offset" field.
                string strStr = $"ePoiId={shop.FStoreId}&end_date={endTime}&limit={100}&method=GET&offset={offset}&sourcefrom=2&start_date={startTime}&url={strTakeawayUrl}{strMD5Str}";//参数 + app_secret
                string strSign = GetMD5Str(strStr);

                // mcode is sent only in the URL and is not part of the signed string.
                string strUrl = $"{strSourceUrl}/thirdorderapi/thirdpos/getwebapi?app_id={strAppId}&sign={strSign}&mcode={strMcode}";

                Dictionary<string, string> pars = new Dictionary<string, string>();
                pars.Add("sourcefrom", "2");
                pars.Add("url", strTakeawayUrl);
                pars.Add("method", "GET");//请求方式
                pars.Add("ePoiId", shop.FStoreId);//美团门店组编码
                pars.Add("start_date", $"{startTime}");//开始时间
                pars.Add("end_date", $"{endTime}");//结束时间
                pars.Add("offset", $"{offset}");
                pars.Add("limit", $"{100}");//每页条数

                // A body containing the text "error" anywhere has every "data" substring renamed
                // to "data1", so the data property is not bound from an error body. Replace acts
                // on every occurrence, including ones inside other keys or values.
                var str = Post.PostGetString(strUrl, pars, null, null, 30000);
                if (str.Contains("error"))
                {
                    str = str.Replace("data", "data1");//只是为了解决data即为对象也为数组的混乱问题
                }
                var serializer = new JavaScriptSerializer();
                // A non-null msg or error on the deserialized object marks the response as a
                // failure.
                var aa = serializer.Deserialize<MTBills>(str);

                if (aa == null || aa.msg != null || aa.error != null)
                {
                    return SetErrorMsg(shop.FOrgName, date, BillType.MianTuanBill1, aa?.msg, aa?.error);
                }

                List<MTBillEntity> orderList = new List<MTBillEntity>();
                // Paging stops only when a page comes back empty. For example, 250 rows cause
                // requests at offsets 0, 100, 200 and 300, four requests in all, with the last one
                // empty. A null data list throws here and is caught below.
                while (aa.data.Count > 0)
                {
                    orderList.AddRange(aa.data);

                    offset += 100;
                    // The signature is rebuilt for each page because offset is part of the signed
                    // string.
                    strStr = $"ePoiId={shop.FStoreId}&end_date={endTime}&limit={100}&method=GET&offset={offset}&sourcefrom=2&start_date={startTime}&url={strTakeawayUrl}{strMD5Str}";//参数 + app_secret
                    strSign = GetMD5Str(strStr);

                    strUrl = $"{strSourceUrl}/thirdorderapi/thirdpos/getwebapi?app_id={strAppId}&sign={strSign}&mcode={strMcode}";

                    // Only the offset field changes between pages; the other form fields stay as
                    // first built.
                    pars["offset"] = offset.ToString();

                    str = Post.PostGetString(strUrl, pars, null, null, 30000);
                    if (str.Contains("error"))
                    {
                        str = str.Replace("data", "data1");//只是为了解决data即为对象也为数组的混乱问题
                    }
                    aa = serializer.Deserialize<MTBills>(str);
                    if (aa == null || aa.msg != null || aa.error != null)
                    {
                        // An error on a later page returns only the error message, and the rows
                        // gathered so far are dropped.
                        return SetErrorMsg(shop.FOrgName, date, BillType.MianTuanBill1, aa?.msg, aa?.error);
                    }
                }

                if (orderList.Count > 0)
                {
                    resInfo.Result = true;
                    // Only rows with orderState "8" or "9" are kept. Result stays true even if
                    // none of the downloaded rows pass this filter.
                    resInfo.ReturnValue = orderList.Where(p => p.orderState == "8" || p.orderState == "9").ToList();
                }
                else
                {
                    resInfo.Result = false;
                    resInfo.ReturnValue = string.Format("美团账单：组织【{0}】日期【{1}】的外卖账单数据不存在！", shop.FOrgName, date);
                }
                return resInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("下载美团外卖账单", ex.Message);
                resInfo.Result = false;
                resInfo.ReturnValue = string.Format("美团账单：组织【{0}】日期【{1}】的外卖账单数据下载报错：{2}！", shop.FOrgName, date, ex.Message);
                return resInfo;
            }
        }

        /// <summary>
        /// 下载饿了么账单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="accInfo">收款账户信息</param>
        /// <param name="shop">门店数据</param>
        /// <param name="date">营业日期</param>
        /// <returns></returns>
        public ResponseInfo DownloadELMTakeAwayBill(Context ctx, TakeAwayAccountInfo accInfo, ShopIdRelationEntity shop, string date)
        {
            // Same shape as DownloadMTTakeAwayBill, but the paging stops on the reported total and
            // the query travels as a JSON string.
            var resInfo = new ResponseInfo();
            try
            {
                string strAppId = accInfo.FAppID;
                string strMD5Str = accInfo.FMD5Key;
                string strSourceUrl = accInfo.FServerUrl;
                string strMcode = accInfo.FMCode;
                string strTakeawayUrl = accInfo.FTakeawayUrl;//账单请求接口
                long startTime = 0; long endTime = 0;

                // The start and end of the day are converted by DECommon into long values for the
                // JSON query.
                startTime = DECommon.ConvertDateTimeToLong(Convert.ToDateTime(date));

                endTime = DECommon.ConvertDateTimeToLong(Convert.ToDateTime(date + " 23:59:59"));

                int offset = 0;
                string strQuery = string.Empty;
                // FAPISource 1 pairs with the queryHeadOrders action set in GetShopInfo and sends
                // only checkoutDate. Any other value sends a start/end range, for example
                // {"range":{"start": S,"end": E},"paging": {"offset": 0,"limit": 100}}. The
                // doubled braces are escapes for literal braces in the string.
                if (shop.FAPISource == 1)
                {
                    strQuery = $"{{\"checkoutDate\": {startTime},\"paging\": {{\"offset\": {offset},\"limit\": {100}}}}}";
                }
                else
                {
                    strQuery = $"{{\"range\":{{\"start\": {startTime},\"end\": {endTime}}},\"paging\": {{\"offset\": {offset},\"limit\": {100}}}}}";//请求参数query
                }                

                // The exact JSON text, spaces included, is part of the signature, so pars["query"]
                // must carry the identical string.
                string strStr = $"action={shop.FAPI}&ePoiId={shop.FStoreId}&method=POST&query={strQuery}&sourcefrom=3&url={strTakeawayUrl}{strMD5Str}";
                string strSign = GetMD5Str(strStr);

                string strUrl = $"{strSourceUrl}/thirdorderapi/thirdpos/getwebapi?app_id={strAppId}&sign={strSign}&mcode={strMcode}";

                Dictionary<string, string> pars = new Dictionary<string, string>();
                pars.Add("sourcefrom", "3");
                pars.Add("url", strTakeawayUrl);
                pars.Add("method", "POST");//请求方式
                pars.Add("ePoiId", shop.FStoreId);//饿了么分店ID
                pars.Add("action", shop.FAPI);
                pars.Add("query", strQuery);//用于传递业务相关的请求参数及分页内容

                // A null response, a msg, or an error object ends the download with a message
                // built by SetErrorMsg.
                var eleAccountInfo = Post.PostGetJson<ELMBillRecInfo>(strUrl, pars, null, null, 30000);
                if (eleAccountInfo == null || eleAccountInfo.msg != null || eleAccountInfo.error != null)
                {
                    return SetErrorMsg(shop.FOrgName, date, BillType.ELMBill1, eleAccountInfo?.msg, eleAccountInfo?.error);
                }

                List<ELMBillEntity> orderList = new List<ELMBillEntity>();
                // Each loop adds one page, advances the offset, and stops once the offset reaches
                // result.count or a page is empty. With count 230, requests go to offsets 0, 100
                // and 200, and the loop breaks when the offset reaches 300. A null result throws
                // and is caught below.
                while (eleAccountInfo.result.orders.Count > 0)
                {
                    orderList.AddRange(eleAccountInfo.result.orders);
                    offset += 100;
                    if (offset >= eleAccountInfo.result.count)
                    {
                        break;
                    }

                    // The query is rebuilt with the same shape choice as the first request, so the
                    // new offset goes into both the body and the signature.
                    if (shop.FAPISource == 1)
                    {
                        strQuery = $"{{\"checkoutDate\": {startTime},\"paging\": {{\"offset\": {offset},\"limit\": {100}}}}}";
                    }
                    else
                    {
                        strQuery = $"{{\"range\":{{\"start\": {startTime},\"end\": {endTime}}},\"paging\": {{\"offset\": {offset},\"limit\": {100}}}}}";//请求参数query
                    }

                    strStr = $"action={shop.FAPI}&ePoiId={shop.FStoreId}&method=POST&query={strQuery}&sourcefrom=3&url={strTakeawayUrl}{strMD5Str}";
                    strSign = GetMD5Str(strStr);

                    strUrl = $"{strSourceUrl}/thirdorderapi/thirdpos/getwebapi?app_id={strAppId}&sign={strSign}&mcode={strMcode}";
                    // Only the query field changes between pages.
                    pars["query"] = strQuery;

                    eleAccountInfo = Post.PostGetJson<ELMBillRecInfo>(strUrl, pars, null, null, 30000);
                    if (eleAccountInfo == null || eleAccountInfo.msg != null || eleAccountInfo.error != null)
                    {
                        return SetErrorMsg(shop.FOrgName, date, BillType.ELMBill1, eleAccountInfo?.msg, eleAccountInfo?.error);
                    }
                }

                if (orderList.Count > 0)
                {
                    resInfo.Result = true;
                    resInfo.ReturnValue = orderList;
                }
                else
                {
                    resInfo.Result = false;
                    resInfo.ReturnValue = string.Format("饿了么账单：组织【{0}】日期【{1}】的外卖账单数据不存在！", shop.FOrgName, date);
                }
                // Unlike the other bill download, no status filter is applied; every collected row
                // is returned.
                return resInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("饿了么下载外卖账单", ex.Message);
                resInfo.Result = false;
                resInfo.ReturnValue = string.Format("饿了么账单：组织【{0}】日期【{1}】的外卖账单数据下载报错：{2}！", shop.FOrgName, date, ex.Message);
                return resInfo;
            }
        }
        #endregion

        #region 外卖转入账对账

        /// <summary>
        /// 是否有外卖单据数据（对账时需要）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billType">单据类型</param>
        /// <param name="shop">门店数据</param>
        /// <param name="date">日期（2021-01-01）</param>
        /// <returns></returns>
        public ResponseInfo IsExistTakeAwayData(Context ctx, BillType billType, ShopIdRelationEntity shop, string date)
        {
            // Result is left at the ResponseInfo default when no rows are found and is set to true
            // when rows exist or when the check throws.
            var resInfo = new ResponseInfo();
            var orderType = string.Empty;
            try
            {
                string strStart = date;
                // The end bound normalizes the date to yyyy-MM-dd plus end of day, while the start
                // bound uses date exactly as given. Both bounds are bound as strings against
                // FOrderTime.
                string strEnd = Convert.ToDateTime(date).ToString("yyyy-MM-dd") + " 23:59:59";
                string strSql = string.Empty;
                int count = 0;
                List<SqlParam> paramList = new List<SqlParam>();
                // A bill type outside these four leaves strSql empty, so no query runs and count
                // stays 0.
                switch (billType)
                {
                    case BillType.MianTuanBill:
                        orderType = "美团订单";
                        // The organization id is formatted into the SQL text, while the time
                        // bounds are passed as parameters.
                        strSql = string.Format("SELECT COUNT(*) cn FROM T_TALNOVEL_MTTakeAwayOrder WHERE FOrgId={0} AND FOrderTime >= @StartTime and FOrderTime <= @EndTime;"
                            , shop.FOrgId);
                        paramList.Add(new SqlParam("@StartTime", KDDbType.String, strStart));
                        paramList.Add(new SqlParam("@EndTime", KDDbType.String, strEnd));
                        break;
                    case BillType.ELMBill:
                        orderType = "饿了么订单";
                        strSql = string.Format("SELECT COUNT(*) cn FROM T_TALNOVEL_ELMTakeAwayOrder WHERE FOrgId={0} AND FOrderTime >= @StartTime and FOrderTime <= @EndTime;"
                            , shop.FOrgId);
                        paramList.Add(new SqlParam("@StartTime", KDDbType.String, strStart));
                        paramList.Add(new SqlParam("@EndTime", KDDbType.String, strEnd));
                        break;
                    case BillType.MianTuanBill1:
                        orderType = "美团账单";
                        // Bill checks join the header to its entries on FID and match the entry
                        // date to the date string exactly.
                        strSql = string.Format("SELECT COUNT(*) cn FROM T_TALNOVEL_MTTakeAway a inner join T_TALNOVEL_MTTakeAwayEntry b on a.FID=b.FID  WHERE a.FOrgId={0} AND b.FBillDate = @BillDate ;"
                            , shop.FOrgId);
                        paramList.Add(new SqlParam("@BillDate", KDDbType.String, date));
                        break;
                    case BillType.ELMBill1:
                        orderType = "饿了么账单";
                        strSql = string.Format("SELECT COUNT(*) cn FROM T_TALNOVEL_ELMTakeAway a inner join T_TALNOVEL_ELMTakeAwayEntry b on a.FID=b.FID  WHERE a.FOrgId={0} AND b.FCheckoutDate = @BillDate ;"
                            , shop.FOrgId);
                        paramList.Add(new SqlParam("@BillDate", KDDbType.String, date));
                        break;
                }
                // Guards the query so unhandled bill types do not send an empty statement to the
                // database.
                if (!string.IsNullOrWhiteSpace(strSql))
                {
                    count = DBUtils.ExecuteScalar<int>(ctx, strSql, 0, paramList.ToArray());
                }
                // Result true with a message here means data already exists and the download
                // should not repeat.
                if (count > 0)
                {
                    resInfo.Result = true;
                    resInfo.ReturnValue = string.Format("{0}：组织【{1}】在日期【{2}】的外卖单据数据已存在，如果想再次下载，请先删除原有数据！", orderType, shop.FOrgName, date);
                }
                return resInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("判断是否有外卖单据数据", ex.Message);
                // An exception also sets Result to true, so a failed check blocks the download
                // just as existing data does.
                resInfo.Result = true;
                resInfo.ReturnValue = string.Format("{0}：组织【{1}】在日期【{2}】判断是否有单据数据报错：{3}！", orderType, shop.FOrgName, date, ex.Message);
                return resInfo;
            }
        }

        /// <summary>
        /// 获取收款账户配置的组织信息（编码+门店ID）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="accID"></param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public ResponseInfo GetShopInfo(Context ctx, long accID, BillType billType)
        {
            var resInfo = new ResponseInfo();
            var orderType = string.Empty;
            try
            {
                // orderType is used only in the messages; the query below does not depend on
                // billType.
                switch (billType)
                {
                    case BillType.MianTuanBill:
                    case BillType.MianTuanBill1:
                        orderType = "美团账户";
                        break;
                    case BillType.ELMBill:
                    case BillType.ELMBill1:
                        orderType = "饿了么账户";
                        break;
                }
                List<ShopIdRelationEntity> shopList = new List<ShopIdRelationEntity>();

                // Reads the entries of one collection account, only when the account has document
                // status 'C' and forbid status 'A'. The organization name is left-joined for the
                // current user's locale, so a missing translation still returns the row.
                string strSql = string.Format(@" select b.FOrgId,o.FName FOrgName,b.FStoreId,b.FInterfaceSource,b.FStoreKey FROM T_TALNOVEL_CollectionAccount A
                                inner join T_TALNOVEL_CollectionAccountEntry B  ON A.FID=B.FID 
                                left join T_ORG_ORGANIZATIONS_L O on b.FORGID=o.FORGID and o.FLOCALEID={0}
                                WHERE a.fdocumentstatus='C' AND a.fforbidstatus='A' and a.FID = {1};", ctx.UserLocale.LCID.ToString(), accID);

                var dyCollection = DBUtils.ExecuteDynamicObject(ctx, strSql);
                if (dyCollection != null && dyCollection.Count > 0)
                {
                    // 遍历
                    foreach (var item in dyCollection)
                    {
                        ShopIdRelationEntity shop = new ShopIdRelationEntity();
                        // These conversions throw on values they cannot parse, and the catch turns
                        // that into an error message.
                        shop.FOrgId = Convert.ToInt64(item["FOrgId"].ToString());
                        shop.FOrgName = Convert.ToString(item["FOrgName"]);
                        shop.FStoreId = item["FStoreId"].ToString();
                        shop.FAPISource = Convert.ToInt32(item["FInterfaceSource"]);
                        shop.FStoreKey = item["FStoreKey"].ToString();
                        // FInterfaceSource 1 selects the head-orders action and any other value
                        // selects the branch-orders action. DownloadELMTakeAwayBill uses the same
                        // value to choose the query shape.
                        if (shop.FAPISource == 1)
                        {
                            shop.FAPI = "eleme.finance.queryHeadOrders";
                        }
                        else
                        {
                            shop.FAPI = "eleme.finance.queryBranchOrders";
                        }
                        shopList.Add(shop);
                    }
                }
                // An account with no matching entries is reported as not configured, not as an
                // error.
                if (shopList != null && shopList.Count > 0)
                {
                    resInfo.Result = true;
                    resInfo.ReturnValue = shopList;
                }
                else
                {
                    resInfo.Result = false;
                    resInfo.ReturnValue = string.Format("{0}：当前收款账户未设置收款组织信息，请去【收款账户】进行设置！", orderType);
                }
                return resInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("获取收款账户组织信息", ex.Message);
                resInfo.Result = false;
                resInfo.ReturnValue = string.Format("{0}：获取收款账户组织信息报错：{1}", orderType, ex.Message);
                return resInfo;
            }
        }

        /// <summary>
        /// 是否有门店外卖入账信息数据（转入账时需要）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="date">营业日期</param>
        /// <returns></returns>
        public ResponseInfo IsExistTakeoutRecordedData(Context ctx, string date)
        {
            // Uses the same convention as IsExistTakeAwayData: true means rows already exist or
            // the check failed.
            var resInfo = new ResponseInfo();
            try
            {
                string strSql = string.Empty;
                int count = 0;
                // Matches rows whose FDate equals the date string exactly, with the value bound as
                // a string.
                strSql = "SELECT COUNT(*) cn FROM T_TALNOVEL_TakeoutRecorded WHERE FDate = @FDate;";
                count = DBUtils.ExecuteScalar<int>(ctx, strSql, 0, new SqlParam("@FDate", KDDbType.String, date));
                if (count > 0)
                {
                    resInfo.Result = true;
                    resInfo.ReturnValue = string.Format("营业日期【{0}】的门店外卖入账信息数据已存在，如果想再次生成，请先删除原有数据！", date);
                }
                return resInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("判断是否有门店外卖入账信息数据", ex.Message);
                // A failed check returns true so the caller does not generate the record a second
                // time.
                resInfo.Result = true;
                resInfo.ReturnValue = string.Format("营业日期【{0}】判断是否有门店外卖入账信息数据报错：{1}！", date, ex.Message);
                return resInfo;
            }
        }

        /// <summary>
        /// 获取外卖订单信息（为转入账准备的数据）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="date">营业日期</param>
        /// <returns></returns>
        public ResponseInfo GetTakeoutOrder(Context ctx, DateTime date)
        {
            var resInfo = new ResponseInfo();
            try
            {
                // Combines approved ('C') orders from both order tables for the day and groups
                // them by organization. Each source puts its settle amount in its own column and 0
                // in the other. For example, one organization with settle amounts 30 and 20 in the
                // first table and 15 in the second yields FMTAmount 50 and FELMAmount 15. CONVERT
                // style 120 truncated to 10 characters gives yyyy-MM-dd, which matches the
                // formatted date.
                string strSql = string.Format(@"/*dialect*/  select MAX(a.FDate) FDate,a.FORGID, SUM(FMTAmount) FMTAmount, SUM(FELMAmount) FELMAmount from (
                select CONVERT(char(10), FORDERTIME, 120) FDate,FOrgId,isnull(FSettleAmount,0) FMTAmount,0 FELMAmount 
                from T_TALNOVEL_MTTakeAwayOrder where FDocumentStatus='C' and CONVERT(char(10), FORDERTIME, 120) ='{0}'
                union all
                select CONVERT(char(10), FORDERTIME, 120) FDate,FOrgId,0 FMTAmount,isnull(FSettleAmount,0) FELMAmount 
                from T_TALNOVEL_ELMTakeAwayOrder where FDocumentStatus='C' and CONVERT(char(10), FORDERTIME, 120) ='{0}'
                ) a group by a.FOrgId", date.ToString("yyyy-MM-dd"));

                var orderCollection = DBUtils.ExecuteDynamicObject(ctx, strSql);
                if (orderCollection != null && orderCollection.Count > 0)
                {
                    resInfo.Result = true;
                    // The raw dynamic object collection is returned; callers read the FDate,
                    // FORGID, FMTAmount and FELMAmount columns by name.
                    resInfo.ReturnValue = orderCollection;
                }
                else
                {
                    resInfo.Result = false;
                    resInfo.ReturnValue = string.Format("营业日期【{0}】的外卖订单不存在，不能生成门店外卖入账信息！", date.ToString("yyyy-MM-dd"));
                }
                return resInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("获取外卖订单（为门店外卖入账信息准备的数据）", ex.Message);
                resInfo.Result = false;
                resInfo.ReturnValue = string.Format("营业日期【{0}】获取外卖订单（为门店外卖入账信息准备的数据）报错：{1}！", date.ToString("yyyy-MM-dd"), ex.Message);
                return resInfo;
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 获取签名
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns></returns>
        private string GetMD5Str(string str)
        {
            string cl = str;
            string pwd = "";
            MD5 md5 = MD5.Create(); //实例化一个md5对像
                                    // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(cl));

            // Each of the 16 bytes becomes two lowercase hex digits, giving 32 characters in
            // total. For example, byte 10 formats as "a" and is padded to "0a".
            for (int i = 0; i < s.Length; i++)
            {
                // 将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符 
                pwd += s[i].ToString("x").PadLeft(2, '0');
            }

            return pwd;
        }

        /// <summary>
        /// 设置错误信息
        /// </summary>
        /// <param name="orgName">组织名称</param>
        /// <param name="date">营业日期</param>
        /// <param name="billType">0：美团账单；1：饿了么账单</param>
        /// <param name="msg"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        private ResponseInfo SetErrorMsg(string orgName, string date, BillType billType, string msg, TakeAWayBillError error)
        {
            ResponseInfo resInfo = new ResponseInfo();
            // Any bill type other than MianTuanBill1 is labelled as the second bill type.
            string strBillType = billType == BillType.MianTuanBill1 ? "美团账单" : "饿了么账单";
            resInfo.Result = false;
            // A top-level msg takes priority over the error object.
            if (msg != null)
            {
                resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】下载外卖账单错误:{3}！", strBillType, orgName, date, msg);
            }
            else if (error != null)
            {
                // The error object exposes its text under different members: msg for MianTuanBill1
                // and message for the other type.
                resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】下载外卖账单错误:{3}！", strBillType, orgName, date, billType == BillType.MianTuanBill1 ? error.msg : error.message);
            }
            else
            {
                // Reached when both msg and error are null, for example when the response itself
                // could not be deserialized into an object.
                resInfo.ReturnValue = string.Format("{0}：组织【{1}】日期【{2}】下载外卖账单错误:未知错误，请检查源账单数据！", strBillType, orgName, date);
            }
            return resInfo;
        }
        #endregion

    }
}
