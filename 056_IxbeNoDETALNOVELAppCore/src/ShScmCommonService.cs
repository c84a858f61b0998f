/*
 * Sends a purchase order from the ERP database to an external supply-chain platform as a sale
 * order, then polls the platform for the resulting order number and writes the outcome back onto
 * the purchase order. Every remote call goes through ShApiAccess. It loads the platform address
 * and credentials from the third-mall configuration tables, signs a set of header values with MD5
 * and posts the JSON body through GetHttpResponseData. GetEntCode maps a purchase organization to
 * the merchant code that each request carries as "ent". Two further entry points use the same
 * signed channel to read shipped and refunded quantities for an order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    [Description("蜀海供应链对接服务")]
    public class ShScmCommonService : IShScmCommonService
    {

        /// <summary>
        /// Sends one purchase order, identified by bill number, as a sale order and waits for the
        /// platform to assign its order number. The result is marked successful only when a poll
        /// returns a non-empty order number, which is also written into the purchase order.
        /// </summary>
        public OperateResult UploadShSaleBill(Context ctx, string fbillno)
        {
            OperateResult result = new OperateResult() { SuccessStatus = false };
            // The line, material and unit joins yield one row per order entry. The unit-name join
            // is limited to the user's locale so an entry does not repeat per language. The locale
            // id is formatted into the text, while the bill number is bound as a parameter.
            string sql = string.Format(@"/*dialect*/ SELECT a.fid, a.FBILLNO,FPurchaseOrgId,org.FNUMBER as ORGBM,b.FMaterialId,ml.fnumber AS WLBM,b.FUNITID,ul.FNAME AS UNITNAME,ISNULL(b.FQty,0) AS FQty,FDELIVERYDATE FROM t_PUR_POOrder a
                            INNER JOIN t_PUR_POOrderEntry b ON a.FID=b.FID 
                            INNER JOIN T_PUR_POORDERENTRY_D c ON b.FENTRYID=c.FENTRYID 
                            INNER JOIN T_ORG_ORGANIZATIONS org ON a.FPurchaseOrgId=org.FORGID
                            INNER JOIN T_BD_MATERIAL ml ON b.FMaterialId=ml.FMATERIALID
                            INNER JOIN T_BD_UNIT_L ul ON ul.FUNITID= b.FUNITID WHERE FBILLNO=@FBillNo AND ul.FLOCALEID={0}", ctx.UserLocale.LCID);

            DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, new SqlParam("@FBillNo", KDDbType.String, fbillno));

            // An unknown bill number returns here, before any configuration lookup or remote call.
            if (dyc == null || dyc.Count() ==0)
            {
                BuildMessage(result, "采购订单不存在！", string.Format("单据编码{0}的采购订单", fbillno));
                return result;
            }

            // All rows share the one bill number, so this grouping gives a single header per order
            // and organization. The delivery date sent is the latest of the line dates: lines due
            // on the 3rd and the 5th send the 5th.
            var listsh = dyc.GroupBy(p => new {
                fbillno = p["FBILLNO"].ToString(),
                orgbm = p["ORGBM"].ToString(),
                forgid = Convert.ToInt32(p["FPurchaseOrgId"])
            }).Select(g => new
            {
                fbillno = g.Key.fbillno,
                forgid = g.Key.forgid,
                orgbm = g.Key.orgbm,
                FDELIVERYDATE = g.Max(x=>x["FDELIVERYDATE"])
            });

            // The merchant code is looked up by the ordering organization's id; if there is none,
            // nothing is sent.
            string entcode = GetEntCode(ctx, listsh.ElementAt(0).forgid);

            if (string.IsNullOrEmpty(entcode))
            {
                BuildMessage(result, "未配置第三方商城商户信息中对应商城为蜀海所关联门店的基础参数，请核查！", "第三方商城商户信息");
                return result;
            }

            UploadShXsddModel rt = new UploadShXsddModel();
            List<UploadShXsddModelItem> shoplist = new List<UploadShXsddModelItem>();
            List<UploadShXsddModelItemItem> itemlist = new List<UploadShXsddModelItemItem>();
            // Builds one product entry per order line, keyed by material number with the unit name
            // as spec. Convert.ToInt32 rounds a fractional quantity to the nearest integer with
            // ties to even, so 2.5 becomes 2 and 3.5 becomes 4.
            foreach (var item in dyc)
            {
                var shwlitem = new UploadShXsddModelItemItem();
                shwlitem.productId = item["WLBM"].ToString();
                shwlitem.quantity = Convert.ToInt32(item["FQty"]);
                shwlitem.spec = item["UNITNAME"].ToString();
                itemlist.Add(shwlitem);
            }

            UploadShXsddModelItem shitem = new UploadShXsddModelItem();
            shitem.products = itemlist;
            shitem.shopCode = listsh.ElementAt(0).orgbm;
            // ToShortDateString formats the date with the server's current culture.
            shitem.deliveryDate = Convert.ToDateTime(listsh.ElementAt(0).FDELIVERYDATE).ToShortDateString();
            shoplist.Add(shitem);

            rt.ent = entcode;
            // The request always holds a single shop containing every line. The purchase bill
            // number goes in as customerOrderId, and the later query sends the same number as
            // thirdOrderId.
            rt.productType ="SPU";
            rt.customerOrderId = listsh.ElementAt(0).fbillno;
            rt.bizType = "1";
            rt.shops = shoplist;

			string jsonData;
			ShXsddRtModel rtmodel;
			QuseryXsddModelItem qresult;
			
            try
            {

				// Any exception here, including a missing configuration row or a transport error,
				// ends the call with a generic failure and leaves the purchase order untouched.
				jsonData = ShApiAccess(ctx, JsonConvert.SerializeObject(rt), "platformApi/v1/order/sale/receive");


                Logger.Error("蜀海销售订单上传返回json：", jsonData);
                rtmodel = JsonConvert.DeserializeObject<ShXsddRtModel>(jsonData);

                // A non-200 status in the reply body records the platform's message on the
                // purchase order as a failed upload.
                if (rtmodel.status != 200)
                {
                    BuildMessage(result, rtmodel.message, "调用蜀海销售订单上传API");
                    ReWriteCgdd(ctx, listsh.ElementAt(0).fbillno, "", false, rtmodel.message);
                    return result;
                }

            }
            catch (Exception ex)
            {
                BuildMessage(result, "调用接口异常！", "蜀海销售订单上传");
                Logger.Error("蜀海销售订单上传接口", ex.Message);
                return result;
            }

            qresult = new QuseryXsddModelItem();
            try
            {
                // Polls up to five times, at i = 0, 3, 6, 9 and 12, and sleeps three seconds after
                // each unsuccessful try except the last, so waiting totals at most twelve seconds.
                // Only code -1 stops the loop early; codes 2 and 3 keep retrying until i reaches
                // 12.
                for (int i = 0; i < 15; i = i + 3)
                {
                    qresult = QueryShSaleBill(ctx, listsh.ElementAt(0).fbillno, entcode);

                    // Code -1 comes from QueryShSaleBill's catch block, and this path does not
                    // update the purchase order.
                    if (qresult.code == -1)
                    {
                        BuildMessage(result, $"查询异常", "蜀海销售订单");
                        break;
                    }

                    if (qresult.code != 200)
                    {
                        // On the fifth attempt the loop gives up without writing anything back to
                        // the purchase order.
                        if (i == 12)
                        {
                            BuildMessage(result, "上传失败！", "蜀海销售订单");
                            break;
                        }
                        Thread.Sleep(3000);
                        continue;
                    }

                    // A 200 reply with an order number stores that number on the purchase order;
                    // this is the only success outcome.
                    if (!string.IsNullOrEmpty(qresult.omsOrderNo))
                    {
                        ReWriteCgdd(ctx, listsh.ElementAt(0).fbillno, qresult.omsOrderNo, true, "");
                        BuildMessage(result, string.Format("蜀海销售订单号{0}生成成功", qresult.omsOrderNo), "蜀海销售订单上传", true);
                        break;
                    }
                    else
                    {
                        // Records the query message on the purchase order as a failure.
                        ReWriteCgdd(ctx, listsh.ElementAt(0).fbillno, "", false, qresult.message);
                        BuildMessage(result, qresult.message, "蜀海销售订单");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("蜀海销售订单查询接口", ex.Message);
                BuildMessage(result, ex.Message, "蜀海销售订单");
            }

            return result;
        }


        /// <summary>
        /// Asks the platform for the sale order created from a purchase bill and returns a status
        /// item instead of throwing. It returns code 200 with the order number when found, 2 when
        /// no merchant code is given, 3 when the platform has no order or no number, and -1 when
        /// any call or parse step throws.
        /// </summary>
        public QuseryXsddModelItem QueryShSaleBill(Context ctx, string cgddbh, string entcode)
        {
            QuseryXsddModelItem result = new QuseryXsddModelItem();

            if (string.IsNullOrEmpty(entcode))
            {
                BuildQueryMessage(result, "未配置第三方商城商户信息中对应商城为蜀海的基础参数，请核查！", 2);
                return result;
            }

            Dictionary<string, string> paramtData = new Dictionary<string, string>();
            paramtData.Add("ent", entcode);
            paramtData.Add("thirdOrderId", cgddbh);

            try
            {
                string jsonData = ShApiAccess(ctx, JsonConvert.SerializeObject(paramtData), "platformApi/v1/order/sale/get");
                Logger.Error("蜀海销售订单查询返回json：", jsonData);
                QueryShXsddModel qr = JsonConvert.DeserializeObject<QueryShXsddModel>(jsonData);

                // The platform returns data as a string when no order exists and as an array
                // otherwise; only the first array element is read.
                if (qr.data is string)
                {
                    BuildQueryMessage(result, "没有该销售订单信息！", 3);
                    return result;
                }

                // If data is neither a string nor an array, this cast throws and the catch maps it
                // to code -1. An empty array fails the same way at the index below.
                JArray jarry = (JArray)qr.data;


                List<QuseryXsddModelItem> qritem = JsonConvert.DeserializeObject<List<QuseryXsddModelItem>>(jarry.ToString());


                string shbillno = qritem[0].omsOrderNo;

                if (string.IsNullOrEmpty(shbillno))
                {
                    BuildQueryMessage(result, "没有该销售订单信息！", 3);
                }
                else
                {
                    BuildQueryMessage(result, "查询成功", 200, shbillno);
                }

            }
            catch (Exception ex)
            {
                Logger.Error("查询蜀海销售订单接口", ex.Message);
                BuildQueryMessage(result, "调用蜀海接口异常！", -1);
            }

            return result;
        }


        /// <summary>
        /// Reads shipped quantities for a purchase order from the platform. On success ReturnValue
        /// holds the first shop of the first data element; on failure Result is false and
        /// ReturnValue holds a readable message.
        /// </summary>
        public ResponseInfo GetSendQuantity(Context ctx, int orgId, string purchaseOrderNo)
        {
            ResponseInfo responseInfo = new ResponseInfo();
            try
            {
                string entCode = GetEntCode(ctx, orgId);
                if (string.IsNullOrWhiteSpace(entCode))
                {
                    responseInfo.Result = false;
                    responseInfo.ReturnValue = $"获取当前采购组织的客户ent码失败！请检查蜀海基础资料是否维护客户ent码！";
                    return responseInfo;
                }
                Dictionary<string, string> paramtData = new Dictionary<string, string>();
                paramtData.Add("ent", entCode);
                paramtData.Add("thirdOrderId", purchaseOrderNo);
                string jsonData = ShApiAccess(ctx, JsonConvert.SerializeObject(paramtData), "platformApi/v1/order/sale/getSendQuantity");
                // These are plain substring checks on the raw text, not JSON parsing. A body that
                // lacks any of the four envelope words, or lacks "products", is returned verbatim
                // inside the failure message.
                if (!jsonData.Contains("status") || !jsonData.Contains("message") || !jsonData.Contains("timestamp") || !jsonData.Contains("data"))
                {
                    responseInfo.Result = false;
                    responseInfo.ReturnValue = $"采购订单单号为【{purchaseOrderNo}】的单据获取蜀海销售订单实发数量失败！失败原因：{jsonData}！";
                    return responseInfo;
                }
                if (!jsonData.Contains("products"))
                {
                    responseInfo.Result = false;
                    responseInfo.ReturnValue = $"采购订单单号为【{purchaseOrderNo}】的单据获取蜀海销售订单实发数量失败！失败原因：{jsonData}！";
                    return responseInfo;
                }
                SaleOrderSendQtyRecModel modelRec = JsonConvert.DeserializeObject<SaleOrderSendQtyRecModel>(jsonData);
                responseInfo.Result = true;
                // Here data is a list, unlike the refund call, where data is a single object.
                responseInfo.ReturnValue = modelRec.data[0].shops[0];
                return responseInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("获取蜀海销售订单实发数量", ex.Message);
                responseInfo.Result = false;
                responseInfo.ReturnValue = $"采购订单单号为【{purchaseOrderNo}】的单据获取蜀海销售订单实发数量失败！失败原因：{ex.Message}！";
                return responseInfo;
            }
        }

        /// <summary>
        /// Follows the same flow as GetSendQuantity but calls the refund endpoint and returns the
        /// refund quantities of the first shop.
        /// </summary>
        public ResponseInfo GetRefundQuantity(Context ctx, int orgId, string purchaseOrderNo)
        {
            ResponseInfo responseInfo = new ResponseInfo();
            try
            {
                string entCode = GetEntCode(ctx, orgId);
                if (string.IsNullOrWhiteSpace(entCode))
                {
                    responseInfo.Result = false;
                    responseInfo.ReturnValue = $"获取当前采购组织的客户ent码失败！请检查蜀海基础资料是否维护客户ent码！";
                    return responseInfo;
                }
                Dictionary<string, string> paramtData = new Dictionary<string, string>();
                paramtData.Add("ent", entCode);
                paramtData.Add("thirdOrderId", purchaseOrderNo);
                string jsonData = ShApiAccess(ctx, JsonConvert.SerializeObject(paramtData), "platformApi/v1/order/sale/refund/get");
                if (!jsonData.Contains("status") || !jsonData.Contains("message") || !jsonData.Contains("timestamp") || !jsonData.Contains("data"))
                {
                    responseInfo.Result = false;
                    responseInfo.ReturnValue = $"采购订单单号为【{purchaseOrderNo}】的单据获取蜀海退货单数量失败！失败原因：{jsonData}！";
                    return responseInfo;
                }
                if (!jsonData.Contains("products"))
                {
                    responseInfo.Result = false;
                    responseInfo.ReturnValue = $"采购订单单号为【{purchaseOrderNo}】的单据获取蜀海退货单数量失败！失败原因：{jsonData}！";
                    return responseInfo;
                }
                SaleRefundQtyRecModel modelRec = JsonConvert.DeserializeObject<SaleRefundQtyRecModel>(jsonData);
                responseInfo.Result = true;
                // The refund reply carries data as one object, so shops is read directly from it.
                responseInfo.ReturnValue = modelRec.data.shops[0];
                return responseInfo;
            }
            catch (Exception ex)
            {
                Logger.Error("获取蜀海退货单数量", ex.Message);
                responseInfo.Result = false;
                responseInfo.ReturnValue = $"采购订单单号为【{purchaseOrderNo}】的单据获取蜀海退货单数量失败！失败原因：{ex.Message}！";
                return responseInfo;
            }
        }

        /// <summary>
        /// 获取门店的EntCode
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgid"></param>
        /// <returns></returns>
        private string GetEntCode(Context ctx, int orgid)
        {
            string entCode = "";
            // Selects rows for this third mall whose header passes the document and forbid status
            // filters and whose shop entry lists this organization number. Only FENTCODE of the
            // first row is used; with no row the empty default is returned, and callers treat that
            // as unconfigured.
            string sql = $@"SELECT SHOPAPPID AS apiKey, 
                            APPKEY AS secret,AUTHADDRESS,FENTCODE,ORGNUM  FROM POS_YZInfoDEF a
                            INNER JOIN t_TALNOVEL_YZShopInfo b ON a.FID=b.FID
                            INNER JOIN t_TALNOVEL_YZWDInfo c ON b.FEntryID=c.FEntryID
                            WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND a.FTHIRDMALL='SH'  AND c.ORGNUM={orgid}";
            DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (dyc != null && dyc.Count() > 0)
            {
                entCode = dyc[0]["FENTCODE"].ToString();
            }
            return entCode;
        }

		
		/// <summary>
		/// 调用蜀海API的接口方法
		/// </summary>
		/// <param name="paramJsonData"></param>
		/// <param name="method"></param>
		/// <returns></returns>
		private string ShApiAccess(Context ctx, string paramJsonData, string method)
		{

			// Credentials and address come from the first active third-mall configuration row,
			// whatever the organization. With no row the index below throws, and each public
			// caller catches that.
			string sql = @"SELECT SHOPAPPID AS apiKey, 
                            APPKEY AS secret,AUTHADDRESS FROM POS_YZInfoDEF a
                            INNER JOIN t_TALNOVEL_YZShopInfo b ON a.FID=b.FID
                            WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND a.FTHIRDMALL='SH'";

			DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(ctx, sql);

			string url = dyc[0]["AUTHADDRESS"].ToString();


			Dictionary<string, string> parmtdata = new Dictionary<string, string>();

			parmtdata.Add("method", method);

			// The Unix epoch is converted from UTC to local time and subtracted from local now.
			// Dividing by 10,000 ticks per millisecond gives milliseconds, so a difference of
			// 15,000,000,000 ticks yields 1,500,000.
			DateTime Jan1st1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));

			long timestamp = (DateTime.Now.Ticks - Jan1st1970.Ticks) / 10000;

			parmtdata.Add("timestamp", timestamp.ToString());

			parmtdata.Add("apiKey", dyc[0]["apiKey"].ToString());

			parmtdata.Add("secret", dyc[0]["secret"].ToString());


			// The signed string is the four entries sorted by key and joined as key=value pairs
			// with '&', as in apiKey=…&method=…&secret=…&timestamp=…. The trailing '&' is trimmed
			// before hashing.
			var newtab = parmtdata.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);

			string test = "";

			foreach (var item in newtab)
			{
				test = test + item.Key + "=" + item.Value + "&";
			}
			string sign = MD5(test.TrimEnd('&'));

			// sign and signType are added after hashing, so they are left out of the signed
			// string. All six entries are then sent as HTTP headers, and the JSON payload becomes
			// the body.
			parmtdata.Add("sign", sign);

			parmtdata.Add("signType", "Md5");


			return GetHttpResponseData(url, paramJsonData, parmtdata);
		}

        /// <summary>
        /// 接口访问
        /// </summary>
        /// <param name="url"></param>
        /// <param name="jsonData"></param>
        /// <param name="headerParams"></param>
        /// <returns></returns>
        public string GetHttpResponseData(string url, string jsonData, Dictionary<string, string> headerParams = null)
        {
            // Create a request using a URL that can receive a post.

            HttpWebRequest httppost = null;
            // Set the Method property of the request to POST.

            httppost = (HttpWebRequest)WebRequest.Create(url);

            // Posts the JSON as UTF-8. Content-Length is the number of encoded bytes, not
            // characters, so two Chinese characters count as six bytes.
            httppost.ContentType = "application/json";

            httppost.Method = "post";

            if (headerParams != null && headerParams.Count() > 0)
                foreach (var item in headerParams)
                {
                    httppost.Headers.Add(item.Key, item.Value);
                }

            byte[] sendbytes = Encoding.UTF8.GetBytes(jsonData);

            httppost.ContentLength = sendbytes.Length;

            using (Stream writer = httppost.GetRequestStream())
            {
                writer.Write(sendbytes, 0, sendbytes.Length);
                writer.Close();
            }
            // GetResponse throws a WebException for non-success HTTP statuses, so error replies
            // reach callers as exceptions, not as strings.
            WebResponse response = httppost.GetResponse();

            using (Stream stream = response.GetResponseStream())
            {
                string responseStr = string.Empty;

                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    responseStr = reader.ReadToEnd();
                    reader.Close();
                }
                response.Close();
                return responseStr;
            }
        }

        /// <summary>
        /// 给反馈消息赋值所用的私有方法
        /// </summary>
        /// <param name="opResult"></param>
        /// <param name="message"></param>
        /// <param name="name"></param>
        /// <param name="IsSuccess"></param>
        private void BuildMessage(OperateResult opResult, string message, string name, bool IsSuccess = false)
        {
            // Overwrites every field, so the last call on a path decides the result. PKValue is
            // always the fixed marker "ShBill".
            opResult.Message = message;
            opResult.Name = name;
            opResult.SuccessStatus = IsSuccess;
            opResult.PKValue = "ShBill";
        }

        private void BuildQueryMessage(QuseryXsddModelItem item, string message, int code, string billno = "")
        {
            // Sets code, message and order number together. billno defaults to empty, so failure
            // codes never carry an order number.
            item.code = code;
            item.message = message;
            item.omsOrderNo = billno;
        }

        //MD5加密算法
        string MD5(string s)
        {
            // Renders the 16-byte hash as 32 uppercase hex characters, high nibble first, so byte
            // 0x3A becomes "3A". The input is ASCII-encoded, so any non-ASCII character is hashed
            // as '?'.
            char[] hexDigits = {
            '0','1','2','3','4','5','6','7','8','9',
        'A','B','C','D','E','F'};
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s);
            byte[] md5Bytes = md5.ComputeHash(bytes);
            int j = md5Bytes.Length;
            char[] chars = new char[j * 2];
            int k = 0;
            for (int i = 0; i < j; i++)
            {
                byte b = md5Bytes[i];
                chars[k++] = hexDigits[b >> 4 & 0xf];
                chars[k++] = hexDigits[b & 0xf];
            }
            return new string(chars);
        }

        /// <summary>
        /// 上传成功，失败后重写采购订单的蜀海掌柜单号
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="billno"></param>
        /// <param name="shbillno"></param>
        private void ReWriteCgdd(Context ctx, string billno, string shbillno, bool status, string errmessage)
        {
            string sql = "";
            List<SqlParam> paramList = new List<SqlParam>();
            // On success, stores the platform order number, stamps the date, sets status '2' and
            // clears the remarks. On failure, keeps any earlier order number, stamps the date,
            // sets status '4' and stores the error text. The user's date-time is embedded as text,
            // while the bill numbers and message are bound parameters, and every row with this
            // bill number is updated.
            if (status)
            {
                sql = $@"UPDATE t_PUR_POOrder SET FThirdMallBillNo=@ShBillNo,FThirdMallDate='{Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetUserDateTime(ctx)}',FTHIRDMALLBILLSTATUS='2' ,FThirdMallRemarks='' WHERE FBILLNO=@BillNo";
                paramList.Add(new SqlParam("@ShBillNo", KDDbType.String, shbillno));
            }
            else
            {
                sql = $@"UPDATE t_PUR_POOrder SET FThirdMallDate='{Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetUserDateTime(ctx)}',FTHIRDMALLBILLSTATUS='4',FThirdMallRemarks=@ErrMessage WHERE FBILLNO=@BillNo";
                paramList.Add(new SqlParam("@ErrMessage", KDDbType.String, errmessage));
            }
            paramList.Add(new SqlParam("@BillNo", KDDbType.String, billno));

            DBUtils.Execute(ctx, sql, paramList);
        }

    }
}
