// Stand-in for the host platform: raised at the start of an operation's transaction.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeginOperationTransactionArgs : CancelEventArgs
    {
        public BeginOperationTransactionArgs(DynamicObject[] dataEntitys)
        {
            DataEntitys = dataEntitys;
        }

        public DynamicObject[] DataEntitys { get; set; }

        /// <summary>Set by a plug-in: the operation stops before its transaction.</summary>
        public bool CancelOperation { get; set; }

        /// <summary>Set by a plug-in with CancelOperation: the form's service after the operation is skipped too.</summary>
        public bool CancelFormService { get; set; }
    }
}
