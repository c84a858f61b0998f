/*
 * Serves common-data requests for a logged-in session. CRMCommonServiceHelper.Process receives the
 * session context and the parsed body, and its result is serialized as the reply. Any exception
 * becomes a failure JSON with its message. The reply is written and the response ended on the
 * thread-pool thread, and completion is signalled after that.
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
    /// 处理餐厅、地址、品类、标签请求
    /// </summary>
    public   class CRMCommonOperation : BaseAsyncOperation
    {
       
        public CRMCommonOperation(AsyncCallback callback, HttpContext context, Object state, Context ctx, ContactInfo contact, string urlType)
            : base(callback, context, state, ctx, contact, urlType)
        { 
        
        }

        public override void StartAsyncTask(Object workItemState)
        {

            string result = string.Empty;

            try
            {
                  
                var rp = CRMCommonServiceHelper.Process(_ctx, _ci);

                result = KDObjectConverter.SerializeObject(rp);
              
            
            }
            catch (Exception ex)
            {
                result = BuildJsonResult(false, ex.Message);
            }

            _context.Response.Write(result);
            // If End aborts the thread, the two steps below are skipped, and StartAsyncWork's
            // catch completes the operation instead.
            _context.Response.End();
            
            _completed = true;

            _callback(this);

        }

        
    }
}
