// Stand-in for the host platform: raised at the end of an operation's transaction.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class EndOperationTransactionArgs : OperationTransactionArgs
    {
        public EndOperationTransactionArgs(DynamicObject[] dataEntitys) : base(dataEntitys)
        {
        }
    }
}
