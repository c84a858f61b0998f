// Stand-in for the host platform: an operation a form runs: its form operation (code, id) as the
// operation events see it.
using System;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core.DynamicForm
{
    public class DynamicFormOperation
    {
        public DynamicFormOperation(FormOperation formOperation)
        {
            FormOperation = formOperation;
        }

        public FormOperation FormOperation { get; private set; }
        /// <summary>The operation's code (Save, Submit...).</summary>
        public string Operation { get { return FormOperation.Operation; } }
    }
}
