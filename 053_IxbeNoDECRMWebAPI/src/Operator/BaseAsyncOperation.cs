/*
 * Acts both as the IAsyncResult returned to ASP.NET for each request and as the base class of the
 * business operations. StartAsyncWork queues StartAsyncTask on the thread pool. The base task only
 * marks itself complete and invokes the callback, while subclasses write their reply first.
 * Completion is reported only through the callback, because no wait handle is provided.
 */
using System;
using System.Web;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper.CRM;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Threading;

namespace IxbeNo.DE.CRM.Web.API.Operator
{
    public class BaseAsyncOperation : System.IAsyncResult, System.Web.SessionState.IRequiresSessionState
    {  
        #region IAsyncResult Members

        protected object _state;
        protected bool _completed;
        protected AsyncCallback _callback;

        protected HttpContext _context;

        protected Context _ctx;

        protected ContactInfo _ci;

        protected string _actionName;

        public object AsyncState { get { return _state; } }

        /// <summary>
        /// Callers must rely on the callback or on IsCompleted, since no wait handle exists.
        /// </summary>
        public System.Threading.WaitHandle AsyncWaitHandle { get { return null; } }

        public bool CompletedSynchronously { get { return false; } }

        //是否完成
        public bool IsCompleted { get { return _completed; } }

        #endregion

        /// <summary>
        /// Hidden so that every instance has a callback and an HttpContext.
        /// </summary>
        private BaseAsyncOperation() { }

        /// <summary>
        /// Used when the handler has already written the reply; _ctx, _ci and _actionName stay
        /// null.
        /// </summary>
        public BaseAsyncOperation(AsyncCallback callback, HttpContext context, Object state)
        {
            this._callback = callback;
            this._context = context;
            this._state = state;
            this._completed = false;
        }

        public BaseAsyncOperation(AsyncCallback callback, HttpContext context, Object state, Context ctx,ContactInfo contactInfo,string urlType)
        {
            this._callback = callback;
            this._context = context;
            this._state = state;
            this._completed = false;
            _ctx = ctx;
            _ci = contactInfo;
            _actionName = urlType;
         }


        //启动异步操作
        //(Mono's System.Web aborts the thread at an operation's Response.End() while the pipeline is still in
        // BeginProcessRequest: the operation completes the request all the same)
        public void StartAsyncWork()
        {
            // If the task's thread is aborted, for example by Response.End, the steps after End
            // are skipped. This catch therefore resets the abort and does the completion itself.
            System.Threading.ThreadPool.QueueUserWorkItem(s =>
            {
                try { StartAsyncTask(s); }
                catch (ThreadAbortException) { Thread.ResetAbort(); _completed = true; _callback(this); }
            }, _state);
        }



        //启动异步任务        
        public virtual void StartAsyncTask(Object workItemState)
        {

                   
            // Marking complete before the callback lets IsCompleted read true when ASP.NET ends
            // the request.
            _completed = true;

            _callback(this);
        }


        //构建返回json
        public static string BuildJsonResult(bool result, object res)
        {
            var response = new JSONObject();
            response.Put("Result", result);
            response.Put("ReturnValue", res);

            return KDObjectConverter.SerializeObject(response);
        }
    }
}
