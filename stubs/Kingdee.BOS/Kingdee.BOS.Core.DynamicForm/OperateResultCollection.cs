// Stand-in for the host platform: the lines of an operation's result.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.DynamicForm
{
    [Serializable]
    public class OperateResultCollection : List<OperateResult>
    {
    }
}
