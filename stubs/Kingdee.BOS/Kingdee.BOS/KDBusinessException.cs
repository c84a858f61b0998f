// Stand-in for the host platform: a business rule refusal, shown to the user as its message.
using System;

namespace Kingdee.BOS
{
    [Serializable]
    public class KDBusinessException : KDException
    {
        public KDBusinessException(string code, string message) : base(code, message)
        {
        }
    }
}
