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

        /// <summary>The error with whether the host shows it as is (the stand-in shows every message).</summary>
        public KDException(string code, string message, bool isShowMessage) : base(message)
        {
        }

        public KDException(string code, string message, Exception innerException) : base(message, innerException)
        {
        }

        public KDException(string code, string message, Exception innerException, bool isShowMessage) : base(message, innerException)
        {
        }
    }
}
