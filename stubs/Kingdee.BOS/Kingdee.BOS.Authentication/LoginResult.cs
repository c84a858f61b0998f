// Stand-in for the host platform: the answer to a sign-in: the session context, or why not.
using System;

namespace Kingdee.BOS.Authentication
{
    [Serializable]
    public class LoginResult
    {
        public bool IsSuccessByAPI { get; set; }
        public string Message { get; set; }
        public Context Context { get; set; }
    }
}
