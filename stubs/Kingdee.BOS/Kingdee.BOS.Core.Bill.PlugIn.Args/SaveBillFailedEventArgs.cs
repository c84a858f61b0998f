// Stand-in for the host platform: raised when saving a bill failed.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Bill.PlugIn.Args
{
    public class SaveBillFailedEventArgs : EventArgs
    {
        public SaveBillFailedEventArgs(IOperationResult operationResult=null)
        {
            OperationResult = operationResult;
        }

        public IOperationResult OperationResult { get; set; }
    }
}
