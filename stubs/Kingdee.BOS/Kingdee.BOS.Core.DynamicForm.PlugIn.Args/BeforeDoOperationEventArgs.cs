// Stand-in for the host platform: raised before a form runs an operation.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeDoOperationEventArgs : CancelEventArgs
    {
        public BeforeDoOperationEventArgs(DynamicFormOperation operation, Kingdee.BOS.Orm.OperateOption option=null)
        {
            Operation = operation;
            Option = option;
            Result = new OperationResult();
        }

        public DynamicFormOperation Operation { get; set; }
        public Kingdee.BOS.Orm.OperateOption Option { get; set; }
        /// <summary>The keys of the bills the operation runs on (a list's ticked rows).</summary>
        public object[] Ids { get; set; }
        /// <summary>The operation's result so far (successful until a handler fails it).</summary>
        public OperationResult Result { get; set; }
    }
}
