// Stand-in for the host platform: raised after a form ran an operation.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AfterDoOperationEventArgs : EventArgs
    {
        public AfterDoOperationEventArgs(Kingdee.BOS.Core.Metadata.FormElement.FormOperation operation, IOperationResult operationResult=null)
        {
            Operation = operation;
            OperationResult = operationResult as OperationResult;
        }

        public Kingdee.BOS.Core.Metadata.FormElement.FormOperation Operation { get; set; }
        /// <summary>The operation's result (the host's results are OperationResult objects).</summary>
        public OperationResult OperationResult { get; set; }
        public bool ExecuteResult { get; set; }
    }
}
