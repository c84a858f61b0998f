// Stand-in for the host platform: the state a form is opened in.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    public enum OperationStatus
    {
        ADDNEW = 0,
        EDIT = 1,
        VIEW = 2
    }
}
