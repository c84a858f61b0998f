// Stand-in for the host platform: the platform's error with a code, shown to the user by the host.
using System;

namespace Kingdee.BOS
{
    [Serializable]
    public class KDException : Exception
    {
        public KDException(string code, string message) : base(message)
        {
            Code = code;
        }

        public KDException(string code, string message, bool isShowToUser) : this(code, message)
        {
            IsShowToUser = isShowToUser;
        }

        public KDException(string code, string message, Exception inner) : base(message, inner)
        {
            Code = code;
        }

        public string Code { get; private set; }
        public bool IsShowToUser { get; private set; }
    }
}
