// Stand-in for the host platform: raised before a form action.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeDoActionEventArgs : CancelEventArgs
    {
        public BeforeDoActionEventArgs(string action)
        {
            Action = action;
        }

        public string Action { get; set; }
    }
}
