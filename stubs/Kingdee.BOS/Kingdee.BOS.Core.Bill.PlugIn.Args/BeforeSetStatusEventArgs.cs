// Stand-in for the host platform: raised before a bill's status is set.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Bill.PlugIn.Args
{
    public class BeforeSetStatusEventArgs : CancelEventArgs
    {
        public BeforeSetStatusEventArgs(OperationStatus status)
        {
            Status = status;
        }

        public OperationStatus Status { get; set; }
    }
}
