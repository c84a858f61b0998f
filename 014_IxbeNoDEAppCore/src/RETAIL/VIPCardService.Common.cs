/*
 * Provides shared helpers for the VIP card service. One sends a JSON or form-encoded HTTP request
 * to the VIP platform. Two read local tables: one gets a gift ticket's status and one checks that
 * a card number exists. The last builds the discount payload that pairs a guest card ID with its
 * discount data. The card check writes its failure reason into the caller's JObject, which the
 * caller then returns.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.App.Core.RETAIL
{
    internal static partial class VIPCardService
    {
        /// <summary>
        /// 礼券消费（k3retailBissiness1）的处理结果：Result、Message
        /// </summary>
        private static JObject result;

        /// <summary>
        /// 向 VIP 平台发请求：isJson 时正文为 JSON，否则为表单（Params=...）；返回平台的应答
        /// </summary>
        internal static HttpWebResponse CreateHttpResponse(string url, string data, string method, bool isJson)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method.ToUpperInvariant();
            request.ContentType = isJson ? "application/json;charset=UTF-8" : "application/x-www-form-urlencoded;charset=UTF-8";
            // A null data string becomes an empty body, so ContentLength is 0 but the request
            // stream is still opened and written.
            byte[] body = Encoding.UTF8.GetBytes(data ?? string.Empty);
            request.ContentLength = body.Length;
            // The body must be written and the stream closed before GetResponse is called.
            // HttpWebRequest raises a WebException for non-success status codes instead of
            // returning them.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            // The response is returned open, so the caller owns it and must dispose it to release
            // the connection.
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// 礼券状态（FTICKETSTATUS）；无此券时为空串
        /// </summary>
        internal static string getTicketStatus(Context ctx, string ticketNo)
        {
            // The empty-string default is what callers receive when no ticket row exists. A null
            // ticketNo is queried as an empty string.
            return DBUtils.ExecuteScalar<string>(ctx, "select FTICKETSTATUS from CMK_RT_TicketsInfo where FTICKETNO = @FTicketNo", string.Empty,
                new SqlParam("@FTicketNo", KDDbType.String, ticketNo ?? string.Empty));
        }

        /// <summary>
        /// 卡能否在门店使用：卡号须是 VIP 平台的卡；否则在 result 写原因
        /// </summary>
        internal static bool CheckCardUseBranch(Context ctx, long branchId, string cardNumber, JObject result)
        {
            // The parameter result hides the static field of the same name, so the message goes to
            // the caller's object. The card is matched by number (FNUMBER), not by card ID.
            int cards = DBUtils.ExecuteScalar<int>(ctx, "select count(1) from CMK_T_VIP_CARD where FNUMBER = @FNumber", 0,
                new SqlParam("@FNumber", KDDbType.String, cardNumber ?? string.Empty));
            if (cards == 0)
            {
                result["Message"] = string.Format("会员卡【{0}】不存在！", cardNumber);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps the card ID and the discount collection under the keys FGuestCardID and FDiscInfo.
        /// Both are passed through as given.
        /// </summary>
        private static JSONObject BuildDiscInfo(object cardId, object discCollection)
        {
            var returnValue = new JSONObject();
            returnValue.Add("FGuestCardID", cardId);
            returnValue.Add("FDiscInfo", discCollection);
            return returnValue;
        }
    }
}
