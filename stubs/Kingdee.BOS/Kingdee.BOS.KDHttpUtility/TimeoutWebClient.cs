// Stand-in for the host platform: a web client with a time limit, for Get and Post.
using System;
using System.Net;

namespace Kingdee.BOS.KDHttpUtility
{
    internal class TimeoutWebClient : WebClient
    {
        private readonly int timeout;

        public TimeoutWebClient(int timeout)
        {
            this.timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest r = base.GetWebRequest(address);
            if (timeout > 0) r.Timeout = timeout;
            return r;
        }
    }
}
