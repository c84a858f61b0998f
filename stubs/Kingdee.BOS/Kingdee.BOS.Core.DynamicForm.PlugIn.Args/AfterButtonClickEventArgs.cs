// Stand-in for the host platform: raised after a button click was handled.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AfterButtonClickEventArgs : EventArgs
    {
        public AfterButtonClickEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
    }
}
