/*
 * Declares the data objects exchanged with an external service: store lists, price and combo data,
 * goods categories with time periods, tables, settlement types and result objects. It also holds
 * HttpHelper, which sends GET, raw POST and multipart form POST requests and returns the response
 * body as a UTF-8 string. The model classes have no logic beyond constructors that start some
 * lists empty. HttpPost with a string and HttpPostForm both fill a MemoryStream and hand it to the
 * stream overload of HttpPost, which does all the network work. Each request method takes a
 * timeout that defaults to five minutes.
 */
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;
using System;
using System.Web;

namespace IxbeNo.DE.Core.O2O
{
    /// <summary>
    /// 返回的门店列表Model
    /// </summary>
    public class CompanyInfoList
    {
        /// <summary>
        /// Starts data_info as an empty list so code can Add stores to it without a null check.
        /// </summary>
        public CompanyInfoList()
        {
            data_info =
                new List<CompanyInfo>();
        }
        /// <summary>
        /// 门店信息
        /// </summary>
        public List<CompanyInfo> data_info
        {
            get;
            set;
        }
        /// <summary>
        /// 错误代码，返回结果正确时返回: success
        /// </summary>
        public string error_description
        {
            get;
            set;
        }
        /// <summary>
        /// 错误信息，返回结果正确时返回:错误信息为空
        /// </summary>
        public string error
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 门店基础资料Model
    /// </summary>
    public class CompanyInfo
    {
        /// <summary>
        /// 排序代码，小到大排序
        /// </summary>
        public int FCompanyID
        {
            get; 
            set;
        }

        /// <summary>
        /// 门店APPID
        /// </summary>
        public string FAppID
        {
            get;
            set;
        }

        /// <summary>
        /// APPSECRET
        /// </summary>
        public string FAppSecret
        {
            get;
            set;
        }

        /// <summary>
        /// 集团_ID
        /// </summary>
        public int FGroupID
        {
            get;
            set;
        }

        /// <summary>
        /// 门店_编号
        /// </summary>
        public string FNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string FName
        {
            get;
            set;
        }
        /// <summary>
        /// 微信公众账号APPID
        /// </summary>
        public string FWechatAppID
        {
            get;
            set;
        }
        /// <summary>
        /// 微信公众账号名称
        /// </summary>
        public string FWechatName
        {
            get;
            set;
        }

    }


    /// <summary>
    /// 价目数据
    /// </summary>
    public class Food
    {
        /// <summary>
        /// Leaves dataDetails null, unlike the lists on FoodInfo, so it has to be assigned before
        /// items are added.
        /// </summary>
        public Food()
        {

        }
        /// <summary>
        /// 价目详细
        /// </summary>
        public List<FoodInfo> dataDetails
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 价目信息
    /// </summary>
    public class FoodInfo
    {
        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 顺序号
        /// </summary>
        public int FOrderNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 菜单价
        /// </summary>
        public decimal FPrice
        {
            get;
            set;
        }
        /// <summary>
        /// 会员价
        /// </summary>
        public decimal FVipPrice
        {
            get;
            set;
        }
        /// <summary>
        /// 单位
        /// </summary>
        public string FUnit
        {
            get;
            set;
        }
        /// <summary>
        /// 分类编码
        /// </summary>
        public string FGoodsCategoryNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 助记码
        /// </summary>
        public string FGoodInfo
        {
            get;
            set;
        }
        /// <summary>
        /// 成本价 品牌折扣价
        /// </summary>
        public decimal FCostPrice
        {
            get;
            set;
        }
        /// <summary>
        /// 指导价
        /// </summary>
        public decimal FGuidePrice
        {
            get;
            set;
        }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string FNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FName
        {
            get;
            set;
        }
        /// <summary>
        /// 1 下架
        /// 0 上架
        /// </summary>
        public int FDelete
        {
            get;
            set;
        }
        /// <summary>
        /// CRM商品是否使用会员价 1项会员价
        /// </summary>
        public int FIsUseVipPrice
        {
            get;
            set;
        }
        /// <summary>
        /// CRM商品是否折扣 1 代金券不能使用
        /// </summary>
        public int IsDisc
        {
            get;
            set;
        }
        /// <summary>
        /// 箱条码
        /// </summary>
        public string FBardCode
        {
            get;
            set;
        }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string FMaterialBarCode
        {
            get;
            set;
        }
        public int O2OOrderBy
        {
            get;
            set;
        }

        public decimal LeastScheduled
        {
            get;
            set;
        }

        /// <summary>
        /// Started empty by the constructor, as are FoodCombineGroups and FoodCombineGroupFoods.
        /// </summary>
        public List<FoodCombine> FoodCombines
        {
            get;
            set;
        }

        /// <summary>
        /// 组合选项组设定 enum
        /// </summary>
        public string FCombineGroupSet
        {
            get;
            set;
        }
        /// <summary>
        /// 组合分组数
        /// </summary>
        public int FCombineGroupSum
        {
            get;
            set;
        }
        /// <summary>
        /// 组合分组可选数
        /// </summary>
        public int FCombineGroupQty
        {
            get;
            set;
        }

        /// <summary>
        /// 组合选项组
        /// </summary>
        public List<FoodCombineGroup> FoodCombineGroups
        {
            get;
            set;
        }

        /// <summary>
        /// 组合选项组商品明细
        /// </summary>
        public List<FoodCombineGroupFood> FoodCombineGroupFoods
        {
            get;
            set;
        }
        /// <summary>
        /// 微信：门店id
        /// </summary>
        public string shopID
        {
            get;
            set;
        }

        /// <summary>
        /// 微信：门店编码
        /// </summary>
        public string shopNum
        {
            get;
            set;
        }

        /// <summary>
        /// 微信：商品编码
        /// </summary>
        public string goodsNum
        {
            get;
            set;
        }

        /// <summary>
        /// 微信：商品ID
        /// </summary>
        public int goodsID
        {
            get;
            set;
        }

        /// <summary>
        /// Starts all three combo lists empty, so a plain item carries empty lists rather than null
        /// ones. The other properties keep their defaults: 0 for the numbers and null for the
        /// strings.
        /// </summary>
        public FoodInfo()
        {
            FoodCombines = new List<FoodCombine>();
            FoodCombineGroups = new List<FoodCombineGroup>();
            FoodCombineGroupFoods = new List<FoodCombineGroupFood>();
        }
    }

    /// <summary>
    /// CRM组合商品选项组
    /// </summary>
    public class FoodCombineGroup
    {
        /// <summary>
        /// CRM 关联商品单据体ID
        /// </summary>
        public int FGroupEntryID
        {
            get;
            set;
        }
        /// <summary>
        ///  编码
        /// </summary>
        public string FCombineGroupNumber
        {
            get;
            set;
        }
        /// <summary>
        ///  名称
        /// </summary>
        public string FCombineGroupName
        {
            get;
            set;
        }
        /// <summary>
        ///  组合分组规则
        /// </summary>
        public string FCombineChoose
        {
            get;
            set;
        }
        /// <summary>
        ///  组合及分组选择设定数
        /// </summary>
        public int FCombineChooseSum
        {
            get;
            set;
        }
        /// <summary>
        ///  组合分组允许数
        /// </summary>
        public int FCombineChooseQty
        {
            get;
            set;
        }
    }

    /// <summary>
    /// CRM组合商品选项组商品明细
    /// </summary>
    public class FoodCombineGroupFood
    {
        /// <summary>
        /// T_PRO_FOODGROUPENTRY.FID
        /// </summary>
        public int FGroupEntryID
        {
            get;
            set;
        }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string FNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FName
        {
            get;
            set;
        }
        /// <summary>
        /// 基本单位
        /// </summary>
        public string FUnit
        {
            get;
            set;
        }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal FPrice
        {
            get;
            set;
        }
        /// <summary>
        /// 会员价
        /// </summary>
        public decimal FVipPrice
        {
            get;
            set;
        }
        /// <summary>
        /// 默认数量，当商品为组合商品时，此为必选商品的数量，小于1时表示让客户自选数量
        /// </summary>
        public decimal FQty
        {
            get;
            set;
        }
        public decimal FGROUPFOODAMT { get; set; }
    }

    /// <summary>
    /// 套餐替换商品
    /// </summary>
    public class FoodCombine
    {
        /// <summary>
        /// Starts CombReplace empty so replacement items can be added without a null check.
        /// </summary>
        public FoodCombine()
        {
            CombReplace = new List<FoodCombReplace>();
        }
        /// <summary>
        ///  商品编码
        /// </summary>
        public string FNumber
        {
            get;
            set;
        }
        /// <summary>
        ///  名称
        /// </summary>
        public string FName
        {
            get;
            set;
        }
        /// <summary>
        ///  单位
        /// </summary>
        public string FUnit
        {
            get;
            set;
        }
        /// <summary>
        ///  价格
        /// </summary>
        public decimal FPrice
        {
            get;
            set;
        }
        /// <summary>
        ///  会员价
        /// </summary>
        public decimal FVipPrice
        {
            get;
            set;
        }
        /// <summary>
        ///  最多可选数
        /// </summary>
        public double FCanSelectNum
        {
            // A double, while the prices beside it are decimal, so arithmetic mixing it with them
            // needs an explicit conversion.
            get;
            set;
        }
        /// <summary>
        ///  替换商品
        /// </summary>
        public List<FoodCombReplace> CombReplace
        {
            get;
            set;
        }

    }

    /// <summary>
    /// 套餐替换商品明细
    /// </summary>
    public class FoodCombReplace
    {
        /// <summary>
        ///  套餐替换商品编码
        /// </summary>
        public string FNumber
        {
            get;
            set;
        }
        /// <summary>
        ///  名称
        /// </summary>
        public string FName
        {
            get;
            set;
        }
        /// <summary>
        ///  单位
        /// </summary>
        public string FUnit
        {
            get;
            set;
        }
        /// <summary>
        ///  价格
        /// </summary>
        public decimal FPrice
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 推送的商品类别数据
    /// </summary>
    public class FoodKind
    {
        /// <summary>
        /// Leaves dataDetails null, like Food, so it must be assigned before use.
        /// </summary>
        public FoodKind()
        {

        }
        /// <summary>
        /// 商品类别详细
        /// </summary>
        public List<FoodKindInfo> dataDetails
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 商品类别
    /// </summary>
    public class FoodKindInfo
    {
        /// <summary>
        /// 门店编码
        /// </summary>
        public string ShopNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 顺序号
        /// </summary>
        public int FOrderNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 编码
        /// </summary>
        public string FNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string FName
        {
            get;
            set;
        }

        public int FDelete
        {
            get;
            set;
        }

        public int O2OOrderBy
        {
            get;
            set;
        }

        /// <summary>
        /// 微信：门店id
        /// </summary>
        public string shopID
        {
            get;
            set;
        }

        /// <summary>
        /// 微信：门店编码
        /// </summary>
        public string shopNum
        {
            get;
            set;
        }

        /// <summary>
        /// 微信：商品类别编码
        /// </summary>
        public string goodsCategoryNum
        {
            get;
            set;
        }
        /// <summary>
        /// 微信：商品类别id
        /// </summary>
        public int goodsCategoryID
        {
            get;
            set;
        }

        /// <summary>
        /// 餐段
        /// </summary>
        public List<FoodKindPeriod> FoodKindPeriod
        {
            // No constructor sets this list, so it stays null until one is assigned.
            get;
            set;
        }
    }

    /// <summary>
    /// 商品时段
    /// </summary>
    public class FoodKindPeriod
    {
        /// <summary>
        /// 餐段ID
        /// </summary>
        public int FID
        {
            get;
            set;
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string FShortTimeStart
        {
            get;
            set;
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string FShortTimeEnd
        {
            get;
            set;
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginTime
        {
            // BeginTime and EndTime sit beside FShortTimeStart and FShortTimeEnd with the same
            // descriptions. All four are strings, so no time format is checked here.
            get;
            set;
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime
        {
            get;
            set;
        }
    }


    /// <summary>
    /// HttpHelper工具类
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 超时时限
        /// </summary>
        private const int TIME_OUT = 5 * 60 * 1000;

        /// <summary>
        /// 发送post数据
        /// </summary>
        /// <param name="url">Url</param>
        /// <param name="dataString">要发送的字符串</param>
        /// <param name="contentType">发送请求的类型
        /// </param>
        /// <param name="timeOut">超时时限</param>
        /// <returns>响应的内容</returns>
        public static string PostGetString(string url, string dataString = "", string contentType = "", int timeOut = TIME_OUT)
        {
            // Same as HttpPost with a string body. The defaults send an empty body with no content
            // type, and the limit is TIME_OUT, 5 * 60 * 1000 = 300000 milliseconds.
            return HttpPost(url, dataString, contentType, timeOut);
        }
        /// <summary>
        /// Reads a URL with GET. The default content type, text/html with UTF-8, is set on the
        /// request unless the caller passes a blank value.
        /// </summary>
        public static string HttpGetString(string url, string contentType = "text/html;charset=UTF-8", int timeOut = TIME_OUT)
        {
            // WebRequest.Create picks the request type from the URL scheme, and the cast to
            // HttpWebRequest fails for schemes other than http and https.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            // Timeout is in milliseconds and applies to GetResponse and GetRequestStream.
            request.Timeout = timeOut;
            // A blank contentType leaves the header unset rather than sending an empty value.
            if (!string.IsNullOrWhiteSpace(contentType))
            {
                request.ContentType = contentType;
            }
            // GetResponse throws WebException for error status codes and for timeouts, so callers
            // get an exception rather than an error body.
            HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse();


            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                // The body is always decoded as UTF-8, whatever charset the response declares.
                using (StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    // ReadToEnd buffers the whole body in memory before returning it.
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// 发送post数据
        /// </summary>
        /// <param name="url">Url</param>
        /// <param name="dataString">要发送的字符串</param>
        /// <param name="contentType">发送请求的类型
        /// </param>
        /// <param name="timeOut">超时时限</param>
        /// <returns>响应的内容</returns>
        public static string HttpPost(string url, string dataString = "", string contentType = "", int timeOut = TIME_OUT)
        {
            // The string is encoded as UTF-8 into a memory stream, which is rewound so the stream
            // overload sends it from the first byte. An empty string gives a zero-length body, and
            // a null one makes GetBytes throw.
            MemoryStream stream = new MemoryStream();

            byte[] data = Encoding.UTF8.GetBytes(dataString);
            stream.Write(data, 0, data.Length);
            stream.Seek(0, SeekOrigin.Begin);


            return HttpPost(url, stream, contentType, timeOut);
        }
        /// <summary>
        /// Sends each dictionary entry as a text field of a multipart/form-data POST. Keys and
        /// values are written as given, UTF-8 encoded, with no file parts.
        /// </summary>
        public static string HttpPostForm(string url, Dictionary<string, string> input, int timeOut = TIME_OUT)
        {
            MemoryStream stream = new MemoryStream();

            // The boundary joins a fixed run of dashes with the current tick count in hexadecimal,
            // so calls at different ticks get different boundaries. The same string has to appear
            // in both the content type and every part delimiter.
            var boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

            var encoding = "multipart/form-data;boundary=" + boundary;
            if (input != null)
            {
                // Each pair becomes one part: the delimiter line, a Content-Disposition header
                // naming the field, a blank line, then the value. For example, key a with value 1
                // writes --B, then Content-Disposition:form-data;name="a", an empty line and 1,
                // each ending in CRLF, where B is the boundary.
                string format = "--" + boundary + "\r\nContent-Disposition:form-data;name=\"{0}\"\r\n\r\n{1}\r\n";
                foreach (string key in input.Keys)
                {
                    string s = string.Format(format, key, input[key]);
                    byte[] data = Encoding.UTF8.GetBytes(s);
                    stream.Write(data, 0, data.Length);
                }
            }

            // The closing delimiter is the boundary followed by two dashes. With null or empty
            // input it is the whole body.
            byte[] foot_data = Encoding.UTF8.GetBytes(("--" + boundary + "--\r\n"));
            stream.Write(foot_data, 0, foot_data.Length);

            stream.Seek(0, SeekOrigin.Begin);

            // The multipart type with its boundary is passed as contentType, so the stream
            // overload sets the header that tells the receiver where the parts split.
            return HttpPost(url, stream, encoding, timeOut);
        }

        /// <summary>
        /// 发送post数据
        /// </summary>
        /// <param name="url">Url</param>
        /// <param name="postStream">要发送的数据流</param>
        /// <param name="contentType">发送请求的类型
        /// </param>
        /// <param name="timeOut">超时时限</param>
        /// <returns>响应的内容</returns>
        public static string HttpPost(string url, Stream postStream = null, string contentType = "", int timeOut = TIME_OUT)
        {
            // Unlike HttpGetString, there is no default content type here, so with the defaults
            // the POST goes out without a Content-Type header.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Timeout = timeOut;
            // postStream must support Length and Position, which a MemoryStream does.
            // ContentLength has to be set before GetRequestStream is called. A null stream sends a
            // zero-length POST.
            request.ContentLength = postStream != null ? postStream.Length : 0;
            if (!string.IsNullOrWhiteSpace(contentType))
            {
                request.ContentType = contentType;
            }
            if (postStream != null)
            {
                Stream tempStream = null;
                // Rewinding sends the whole stream wherever the caller left its position, keeping
                // the byte count equal to ContentLength.
                postStream.Position = 0;
                tempStream = request.GetRequestStream();
                // Copies in 1024-byte chunks until Read returns 0 at the end of the stream.
                byte[] buffer = new byte[1024];
                int bytesRead = 0;
                while ((bytesRead = postStream.Read(buffer, 0, buffer.Length)) != 0)
                {

                    tempStream.Write(buffer, 0, bytesRead);

                }

                // The caller's stream is closed here, so it cannot be read again after the call.
                postStream.Close();

            }

            // As in HttpGetString, an error status or a timeout surfaces as WebException, and a
            // successful body is read to the end as UTF-8.
            HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse();


            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }

    /// <summary>
    /// 餐桌品项对象类
    /// </summary>
    public class OpenRoomFoodInfo
    {
        public int FoodID { get; set; }
        public string FoodNumber { get; set; }
        public string FoodName { get; set; }
        public decimal ChgRate { get; set; }
        public decimal ChgAmt { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal Qty { get; set; }
        public int QtyFlag { get; set; }
    }

    /// <summary>
    /// 餐桌返回结果类
    /// </summary>
    public class RoomTypeInfo
    {
        /// <summary>
        /// Starts Foods empty, but Rooms is left null and has to be assigned before rooms are
        /// added.
        /// </summary>
        public RoomTypeInfo()
        {
            Foods = new List<OpenRoomFoodInfo>();
        }
        public string ShopNumber { get; set; }
        public int RoomTypeID { get; set; }
        public string RoomTypeNo { get; set; }
        public string RoomTypeName { get; set; }
        public List<OpenRoomFoodInfo> Foods { get; set; }
        public List<Room> Rooms { get; set; }
        public int FDelete { get; set; }
    }
    /// <summary>
    /// Holds only a number and a name. A RoomTypeInfo lists these in Rooms.
    /// </summary>
    public class Room
    {
        public string RoomNo { get; set; }
        public string RoomName { get; set; }
    }
    /// <summary>
    /// 结算方式接口结果对象类
    /// </summary>
    public class SettleTypeResult
    {
        /// <summary>
        /// Unlike CompanyInfoList there is no error_description field; the text goes in
        /// description.
        /// </summary>
        public string error { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }
    }
    /// <summary>
    /// 线上结算方式请求对象类
    /// </summary>
    public class SettleType
    {
        /// <summary>
        /// 数据类型：SettleType
        /// </summary>
        public string data_type { get; set; }
        /// <summary>
        /// No constructor sets this list, so it is null until assigned.
        /// </summary>
        public List<SettleTypeInfo> data_info { get; set; }
    }
    /// <summary>
    /// 线上结算方式对象类
    /// </summary>
    public class SettleTypeInfo
    {
        /// <summary>
        /// 门店编码
        /// </summary>
        public string shopNumber { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public string displayOrder { get; set; }
        /// <summary>
        /// 状态(1:启用,0:未启用)
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// enum:CloudPayment.Id
        /// </summary>
        public string cloudPaymentId { get; set; }
        /// <summary>
        /// enum:CloudBlnc.Id
        /// </summary>
        public string cloudBlncId { get; set; }
        /// <summary>
        /// 会员余额名称
        /// </summary>
        public string cloudBlncName { get; set; }
        /// <summary>
        /// enum:CloudBlnc.Type
        /// </summary>
        public string cloudBlncType { get; set; }
        /// <summary>
        /// 会员余额类型名称
        /// </summary>
        public string cloudBlncTypeName { get; set; }
        /// <summary>
        /// 默认结算方式代号1标识POS消费找不到相关属性时使用此结算方式
        /// </summary>
        public string isDefault { get; set; }
        /// <summary>
        /// 云端POS结算方式代号2标识POS点击结算时高亮显示此结算方式
        /// </summary>
        public string isPOSDefSetTleMode { get; set; }
    }

    /// <summary>
    /// 微信接口返回对象类
    /// </summary>
    public class WechatContract
    {
        /// <summary>
        /// Like CompanyInfoList, it reports failures through error and error_description, with an
        /// extra code string.
        /// </summary>
        public string error { get; set; }
        public string error_description { get; set; }
        public string code { get; set; }
    }

    /// <summary>
    /// 微信充值或者退款对象类
    /// </summary>
    public class WechatRefoundContract
    {
        /// <summary>
        /// Uses errcode and errmsg instead of error and error_description. Every field, refundId
        /// included, is a string.
        /// </summary>
        public string errcode { get; set; }
        public string errmsg { get; set; }
        public string refundId { get; set; }

    }

    /// <summary>
    /// CRM引用结果对象类
    /// </summary>
    public class CRMQuoteResult
    {
        /// <summary>
        /// status is an int while errcode is a string, so the two hold values of different types.
        /// </summary>
        public string errcode { get; set; }
        public string errmsg { get; set; }
        public string name { get; set; }
        public int status { get; set; }
    }
}
