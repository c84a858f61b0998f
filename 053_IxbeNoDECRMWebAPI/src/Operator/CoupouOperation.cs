/*
 * Serves coupon requests for a logged-in session by passing the session context and parsed body to
 * CoupouServiceHelper.Process and serializing its result. An exception becomes a failure JSON
 * carrying the message. The reply is written, a rate-limit header is added and the response is
 * ended on the thread-pool thread, and completion is signalled after that.
 */
using System;
using System.Web;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper.CRM;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.CRM.Web.API.Operator
{
    /// <summary>
    /// 处理优惠券请求(包括用户已发放,可用,不可用优惠券；创建新券并发放)
    /// </summary>
    public   class CoupouOperation:BaseAsyncOperation
    {
       
        public CoupouOperation(AsyncCallback callback, HttpContext context, Object state,Context ctx,ContactInfo contact,string urlType)
            : base(callback, context, state,ctx,contact,urlType) 
        { 
        
        }

        public override void StartAsyncTask(Object workItemState)
        {

            string result = string.Empty;

            try
            {
                  
                var rp = CoupouServiceHelper.Process(_ctx, _ci);

                result = KDObjectConverter.SerializeObject(rp);
                
            }
            catch (Exception ex)
            {
                result = BuildJsonResult(false, ex.Message);
            }
            _context.Response.Write(result);
            // Every coupon reply, success or failure, carries a Ratelimit header of 60.
            _context.Response.Headers.Add("Ratelimit", "60");
            _context.Response.End();
            //重置为完成
            _completed = true;

            _callback(this);

        }
       
      
  
    }
}
