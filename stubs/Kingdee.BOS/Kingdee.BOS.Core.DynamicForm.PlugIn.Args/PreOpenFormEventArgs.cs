// Stand-in for the host platform: raised before a form opens; the plug-in may cancel it or change how it opens.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class PreOpenFormEventArgs : CancelEventArgs
    {
        public PreOpenFormEventArgs(Context context, DynamicFormOpenParameter openParameter)
        {
            Context = context;
            OpenParameter = openParameter;
        }

        public Context Context { get; set; }
        public DynamicFormOpenParameter OpenParameter { get; set; }
        /// <summary>The view the form is opened from; messages of a cancelled open are shown there.</summary>
        public IDynamicFormView ParentView { get; set; }
    }
}
