// Stand-in for the host platform: how grave a validation failure is.
using System;

namespace Kingdee.BOS.Core.Validation
{
    public enum ErrorLevel
    {
        Warning = 0,
        Error = 1,
        SYS = 2,
        FatalError = 3,
        SimpleWarning = 4,
        SuccessWithWarning = 5,
        CannotSave = 6
    }
}
