// Stand-in for the host platform: an exception raised when an operation's validation fails.
using System;

namespace Kingdee.BOS
{
    [Serializable]
    public class KDExceptionValidate : KDException
    {
        public KDExceptionValidate(string code, string message) : base(code, message) { }
    }
}
