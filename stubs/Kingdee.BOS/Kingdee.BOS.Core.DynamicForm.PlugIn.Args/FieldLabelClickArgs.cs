// Stand-in for the host platform: raised when a field label is clicked.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class FieldLabelClickArgs : EventArgs
    {
        public FieldLabelClickArgs(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
    }
}
