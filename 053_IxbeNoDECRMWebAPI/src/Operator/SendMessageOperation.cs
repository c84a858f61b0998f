/*
 * Serves notification-message requests by passing the session context and parsed body to
 * SendMessageServiceHelper.Process. Its serialized result, or a failure JSON carrying the
 * exception message, is written and the response ended on the thread-pool thread before completion
 * is signalled.
 */
using System;
using System.Web;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.ServiceHelper.CRM;
using Kingdee.BOS;
using Kingdee.BOS.JSON;

namespace IxbeNo.DE.CRM.Web.API.Operator
{
    /// <summary>
    /// 处理通知消息请求
    /// </summary>
    public class SendMessageOperation : BaseAsyncOperation
    {
        
        public SendMessageOperation(AsyncCallback callback, HttpContext context, Object state,Context ctx,ContactInfo contact,string urlType)
            : base(callback, context, state,ctx,contact,urlType) 
        { 
        
        }

        public override void StartAsyncTask(Object workItemState)
        {

            string result = string.Empty;

            try
            {
                var rp=SendMessageServiceHelper.Process(_ctx, _ci);
                result=KDObjectConverter.SerializeObject(rp);
            }
            catch (Exception ex)
            {
                result=BuildJsonResult(false, ex.Message);
            }
            _context.Response.Write(result);
            // If End aborts the thread, the completion below is done by StartAsyncWork's catch
            // instead.
            _context.Response.End();
            _completed = true;
            _callback(this);
        }
    }
}
