// Stand-in for the host platform: an exception raised when an operation's validation fails.
using System;

namespace Kingdee.BOS
{
    [Serializable]
    public class KDExceptionValidate : KDException
    {
        public KDExceptionValidate(string code, string message) : base(code, message) { }

        /// <summary>A validation failure of a named field or step: its code, caption and message.</summary>
        public KDExceptionValidate(string code, string caption, string message) : base(code, message)
        {
            Caption = caption;
        }

        public string Caption { get; private set; }
        /// <summary>The text of what failed the validation (the caption).</summary>
        public string ValidateString { get { return Caption; } }
    }
}
