// Stand-in for the host platform: a user session of the host, found by the user's token.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Web.Core
{
    public class CommonSession
    {
        private static readonly Dictionary<string, CommonSession> sessions = new Dictionary<string, CommonSession>();

        public CommonSession()
        {
            SessionManager = new SessionManager();
        }

        public SessionManager SessionManager { get; private set; }

        /// <summary>The context signed in under this session's token.</summary>
        public Context Context { get; private set; }

        /// <summary>Keeps a signed-in context under its token.</summary>
        public static void AddOrUpdateContext(string userToken, Context ctx)
        {
            GetCurrent(userToken).Context = ctx;
        }

        public static CommonSession GetCurrent(string userToken)
        {
            lock (sessions)
            {
                CommonSession s;
                string key = userToken ?? string.Empty;
                if (!sessions.TryGetValue(key, out s))
                {
                    s = new CommonSession();
                    sessions[key] = s;
                }
                return s;
            }
        }
    }
}
