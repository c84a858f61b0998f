// Stand-in for the host platform: raised when a menu bar item is clicked.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BarItemClickEventArgs : CancelEventArgs
    {
        public BarItemClickEventArgs(string barItemKey, string parentKey="")
        {
            BarItemKey = barItemKey;
            ParentKey = parentKey;
        }

        public string BarItemKey { get; set; }
        public string ParentKey { get; set; }
    }
}
