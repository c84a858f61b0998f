// Stand-in for the host platform: an event a plug-in can cancel.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class CancelEventArgs : EventArgs
    {
        public CancelEventArgs(bool cancel=false)
        {
            Cancel = cancel;
        }

        public bool Cancel { get; set; }
        public string CancelMessage { get; set; }
    }
}
