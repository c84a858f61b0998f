// Stand-in for the host platform: the lines of an operation's result.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Kingdee.BOS.Core.DynamicForm
{
    [Serializable]
    public class OperateResultCollection : Collection<OperateResult>
    {
        public void AddRange(IEnumerable<OperateResult> results)
        {
            foreach (OperateResult r in results) Add(r);
        }
    }
}
