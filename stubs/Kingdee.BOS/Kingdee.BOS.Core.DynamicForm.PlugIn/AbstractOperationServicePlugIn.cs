// Stand-in for the host platform: the base of operation service plug-ins; the host raises its
// events while it runs an operation (save, submit, audit...).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn
{
    public abstract class AbstractOperationServicePlugIn
    {
        public Context Context { get; set; }
        public BusinessInfo BusinessInfo { get; set; }
        public FormOperation FormOperation { get; set; }
        public OperateOption Option { get; set; }
        public IOperationResult OperationResult { get; set; }

        public virtual void OnPrepareOperationServiceOption(OnPrepareOperationServiceEventArgs e) { }
        public virtual void OnPreparePropertys(PreparePropertysEventArgs e) { }
        public virtual void OnAddValidators(AddValidatorsEventArgs e) { }
        public virtual void BeforeDoSaveExecute(Kingdee.BOS.Core.DynamicForm.BeforeDoSaveExecuteEventArgs e) { }
        public virtual void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e) { }
        public virtual void BeginOperationTransaction(BeginOperationTransactionArgs e) { }
        public virtual void EndOperationTransaction(EndOperationTransactionArgs e) { }
        public virtual void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e) { }
    }
}
