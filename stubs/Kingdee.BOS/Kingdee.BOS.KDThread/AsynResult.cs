// Stand-in for the host platform: how a queued background task ended.
using System;

namespace Kingdee.BOS.KDThread
{
    public class AsynResult
    {
        public Exception Exception { get; set; }
    }
}
