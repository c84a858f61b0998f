/*
 * Converts payment result objects into the mobile JSON envelope. All four methods follow one
 * pattern. When IsSuccess is true, they copy selected fields into a JSONObject under fixed keys
 * and return WrapSuccess with the result's Message. Otherwise they return WrapError carrying only
 * the Message, and every other field is dropped.
 */
using Kingdee.BOS.JSON;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.SCM.Common.BusinessEntity;

namespace IxbeNo.DE.SCM.App.Core
{
    public static class OnlinePayWrapResult
    {
        /// <summary>
        /// 包装支付对象结果对象
        /// </summary>
        /// <param name="payResult"></param>
        /// <returns></returns>
        public static JSONObject WrapPayResult(PayResult payResult)
        {
            // IsSuccess is read first, so a null payResult throws NullReferenceException here;
            // callers must pass a result object.
            if (payResult.IsSuccess)
            {
                JSONObject data = new JSONObject();
                // The key strings define the JSON the caller receives, so renaming one changes the
                // output. For example, TransStatus is written as kdTransStatus.
                data.Add("merOrderId", payResult.MerOrderId);
                data.Add("payUrl",payResult.PayUrl);
                data.Add("kdTransStatus", payResult.TransStatus);
                data.Add("wexinJsapi", payResult.WeixinJsapi);
                return MobileCommonService.WrapSuccess(data, msg: payResult.Message);
            }
            return MobileCommonService.WrapError(payResult.Message);
        }

        /// <summary>
        /// 包装查单结果对象
        /// </summary>
        /// <param name="queryOrderResult"></param>
        /// <returns></returns>
        public static JSONObject WrapQueryOrderResult(QueryOrderResult queryOrderResult)
        {
            if (queryOrderResult.IsSuccess)
            {
                JSONObject data = new JSONObject();
                data.Add("attach", queryOrderResult.Attach);
                data.Add("channelName", queryOrderResult.ChannelName);
                data.Add("merOrderId", queryOrderResult.MerOrderId);
                // Here the keys differ from the property names: PayChannel is written as payType
                // and TransDate as kdTransDate.
                data.Add("payType", queryOrderResult.PayChannel);
                data.Add("tradeOrderId", queryOrderResult.TradeOrderId);
                data.Add("transAmt", queryOrderResult.TransAmt);
                data.Add("kdTransDate", queryOrderResult.TransDate);
                data.Add("kdTransStatus", queryOrderResult.TransStatus);
                return MobileCommonService.WrapSuccess(data, msg: queryOrderResult.Message);
            }
            // On failure, no order fields are returned; the message becomes the error text.
            return MobileCommonService.WrapError(queryOrderResult.Message);
        }

        /// <summary>
        /// 包装订单退款结果对象
        /// </summary>
        /// <param name="refundResult"></param>
        /// <returns></returns>
        public static JSONObject WrapRefundResult(RefundResult refundResult)
        {
            if (refundResult.IsSuccess)
            {
                JSONObject data = new JSONObject();
                data.Add("merOrderId", refundResult.MerOrderId);
                // Both the refunded amount and the original transaction amount are returned, under
                // refundAmt and transAmt.
                data.Add("refundAmt", refundResult.RefundAmt);
                data.Add("refundOrerId",refundResult.RefundOrerId);
                data.Add("transAmt", refundResult.TransAmt);
                data.Add("kdTransStatus", refundResult.TransStatus);
                return MobileCommonService.WrapSuccess(data, msg: refundResult.Message);
            }
            return MobileCommonService.WrapError(refundResult.Message);
        }

        /// <summary>
        /// 包装退款查询结果对象
        /// </summary>
        /// <param name="queryRefundResult"></param>
        /// <returns></returns>
        public static JSONObject WrapQueryRefundResult(QueryRefundResult queryRefundResult)
        {
            // Produces the same keys as WrapRefundResult, plus channelName and tradeOrderId.
            if (queryRefundResult.IsSuccess)
            {
                JSONObject data = new JSONObject();
                data.Add("channelName", queryRefundResult.ChannelName);
                data.Add("merOrderId", queryRefundResult.MerOrderId);
                data.Add("refundAmt", queryRefundResult.RefundAmt);
                data.Add("refundOrerId", queryRefundResult.RefundOrerId);
                data.Add("tradeOrderId", queryRefundResult.TradeOrderId);
                data.Add("transAmt", queryRefundResult.TransAmt);
                data.Add("kdTransStatus", queryRefundResult.TransStatus);
                return MobileCommonService.WrapSuccess(data, msg: queryRefundResult.Message);
            }
            return MobileCommonService.WrapError(queryRefundResult.Message);
        }
    }
}
