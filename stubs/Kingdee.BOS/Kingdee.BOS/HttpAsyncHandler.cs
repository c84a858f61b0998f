// Stand-in for the host platform: the base of the web site's asynchronous handlers. A handler
// writes its answer in BeginProcess and calls EndProcess when done; the request ends there.
using System;
using System.Threading;
using System.Web;
using System.Web.SessionState;

namespace Kingdee.BOS
{
    public abstract class HttpAsyncHandler : IHttpAsyncHandler, IRequiresSessionState
    {
        private Done done;

        public bool IsReusable { get { return false; } }

        /// <summary>Serves the request: BeginProcess writes the answer and calls EndProcess.</summary>
        public abstract void BeginProcess(HttpContext context);

        /// <summary>Ends the request begun by BeginProcess.</summary>
        public void EndProcess()
        {
            if (done != null) done.Complete();
        }

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            done = new Done(cb, extraData);
            try
            {
                BeginProcess(context);
            }
            finally
            {
                done.Complete();
            }
            return done;
        }

        public void EndProcessRequest(IAsyncResult result)
        {
        }

        public void ProcessRequest(HttpContext context)
        {
            BeginProcess(context);
        }

        private class Done : IAsyncResult
        {
            private readonly AsyncCallback callback;
            private readonly ManualResetEvent wait = new ManualResetEvent(false);

            public Done(AsyncCallback callback, object state)
            {
                this.callback = callback;
                AsyncState = state;
            }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return wait; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get; private set; }

            public void Complete()
            {
                if (IsCompleted) return;
                IsCompleted = true;
                wait.Set();
                if (callback != null) callback(this);
            }
        }
    }
}
