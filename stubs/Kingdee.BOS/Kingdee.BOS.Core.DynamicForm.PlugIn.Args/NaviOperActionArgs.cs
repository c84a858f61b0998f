// Stand-in for the host platform: raised by a navigation action.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class NaviOperActionArgs : EventArgs
    {
        public NaviOperActionArgs(string operation)
        {
            Operation = operation;
        }

        public string Operation { get; set; }
    }
}
