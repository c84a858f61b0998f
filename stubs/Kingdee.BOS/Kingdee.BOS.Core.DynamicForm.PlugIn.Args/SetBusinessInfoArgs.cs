// Stand-in for the host platform: raised when the form's business metadata is set.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class SetBusinessInfoArgs : EventArgs
    {
        public SetBusinessInfoArgs(FormMetadata formMetadata)
        {
            FormMetadata = formMetadata;
        }

        public FormMetadata FormMetadata { get; set; }
        /// <summary>The business info the form's model takes, when a plug-in sets one.</summary>
        public BusinessInfo BusinessInfo { get; set; }
        public BusinessInfo BillBusinessInfo { get; set; }
    }
}
