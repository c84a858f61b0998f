// Stand-in for the host platform: an operation's transaction event: the data entities it runs on.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class OperationTransactionArgs : EventArgs
    {
        public OperationTransactionArgs(DynamicObject[] dataEntitys)
        {
            DataEntitys = dataEntitys;
        }

        public DynamicObject[] DataEntitys { get; set; }
    }
}
