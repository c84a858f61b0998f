// Stand-in for the host platform: the platform's error with a code, shown to the user by the host.
using System;

namespace Kingdee.BOS
{
    [Serializable]
    public class KDException : Exception
    {
        public KDException(string code, string message) : base(message)
        {
        }
    }
}
