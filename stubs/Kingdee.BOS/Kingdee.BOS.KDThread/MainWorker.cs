// Stand-in for the host platform: the host's background task queue. The stand-in runs a queued
// task at once on the caller's thread, then hands its outcome to the callback: a failure as the
// platform's task result holds it, with the thrown exception as the inner one.
using System;

namespace Kingdee.BOS.KDThread
{
    public static class MainWorker
    {
        public static void QuequeTask(Action task, Action<AsynResult> callback)
        {
            var result = new AsynResult();
            try
            {
                task();
            }
            catch (Exception ex)
            {
                result.Exception = new Exception(ex.Message, ex);
            }
            if (callback != null) callback(result);
        }

        public static void QuequeTask(Context ctx, Action task, Action<AsynResult> callback)
        {
            QuequeTask(task, callback);
        }
    }
}
