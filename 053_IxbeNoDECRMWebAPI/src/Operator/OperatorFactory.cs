/*
 * Picks the operation that serves a data request from the first slash-separated segment of
 * ContactInfo.ActionName. Any case it does not recognise, missing input, or an error falls back to
 * a plain BaseAsyncOperation that writes nothing and only completes the request.
 */
using System;
using System.Linq;
using System.Web;
using Kingdee.BOS;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper.CRM;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.CRM.Web.API.Operator
{
    public class OperatorFactory
    {

        public static BaseAsyncOperation GetOperation(AsyncCallback callback, HttpContext context, Object state,Context ctx,ContactInfo contactInfo,string urlType)
        {

            // This default is returned whenever no subclass is chosen.
            BaseAsyncOperation result = new BaseAsyncOperation(callback, context, state);

            // With no session context or parsed body there is nothing to dispatch. This happens,
            // for example, after a failed session lookup or for the data-center list.
            if (ctx==null || contactInfo==null)
            {
                //参数为空时，如果是http://{{serverUrl}}/alpha/CRM/V1/restaurants?pagesize=1、http://{{serverUrl}}/alpha/CRM/V1/cities?pagesize=1、http://{{serverUrl}}/alpha/CRM/V1/cities?pagesize=1这样没有webcontext请求，需正常返回
                return result;
            }

            try
            {
                // For example, "coupon/list" gives "coupon", and case is ignored, so "Coupon/List"
                // also maps to the coupon operation. A null ActionName throws here and lands in
                // the catch.
                string methodName = contactInfo.ActionName.Split('/').ElementAt<string>(0);
                switch (methodName.ToLower())
                {



                    case "common":

                        result = new CRMCommonOperation(callback, context, state, ctx, contactInfo, urlType);

                        break;//处理餐厅、地址、品类、标签请求

                    case "coupon":

                        result = new CoupouOperation(callback, context, state, ctx, contactInfo, urlType);
                        break;  // 处理优惠券请求(包括用户已发放,可用,不可用优惠券；创建新券并发放)
                    // "dining" keeps the default operation, as does any segment not listed.
                    case "dining":

                        break;
                    case "membership":

 

                        result = new MembershipOperation(callback, context, state, ctx, contactInfo, urlType);

                        break;  // 处理会员请求
                    case "guest":

                        result = new GuestOperatoion(callback, context, state, ctx, contactInfo, urlType);

                        break;  // 处理客人请求

                    case "sendmessage":

                        result = new SendMessageOperation(callback, context, state, ctx, contactInfo, urlType);

                        break;  // 处理消息发送


                    case "marketing":

                        result = new MarketingOperator(callback, context, state, ctx, contactInfo, urlType);
                        break;
                        // 处理营销请求


                }
            }
            catch (Exception ex)
            {
                // The error is logged and the default operation returned, so the caller gets no
                // exception from here.
                Logger.Error("CY_OperatorFactory", "GetOperation", ex);         
            }


            return result;

        }
    }
}
