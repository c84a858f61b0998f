// Stand-in for the host platform: raised when a bill is copied.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Bill.PlugIn.Args
{
    public class CopyDataEventArgs : CancelEventArgs
    {
        public CopyDataEventArgs(DynamicObject dataObject)
        {
            DataObject = dataObject;
        }

        public DynamicObject DataObject { get; set; }
    }
}
