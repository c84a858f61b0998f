// Stand-in for the host platform: raised when the form's layout is set.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class SetLayoutInfoArgs : EventArgs
    {
        public SetLayoutInfoArgs(FormMetadata formMetadata)
        {
            FormMetadata = formMetadata;
        }

        public FormMetadata FormMetadata { get; set; }
        /// <summary>The layout the form takes, when a plug-in sets one.</summary>
        public LayoutInfo LayoutInfo { get; set; }
        public LayoutInfo BillLayoutInfo { get; set; }
    }
}
