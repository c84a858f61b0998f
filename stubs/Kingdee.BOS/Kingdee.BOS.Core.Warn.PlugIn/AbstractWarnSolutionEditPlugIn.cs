// Stand-in for the host platform: a plug-in of a warning object's solution edit form.
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Warn.PlugIn.Args;

namespace Kingdee.BOS.Core.Warn.PlugIn
{
    public abstract class AbstractWarnSolutionEditPlugIn
    {
        public Context Context { get; private set; }
        /// <summary>The metadata of the warning's data object (null when none).</summary>
        public FormMetadata ObjectMetadata { get; private set; }
        public IDynamicFormView View { get; private set; }

        public void SetContext(Context ctx, FormMetadata objectMetadata, IDynamicFormView view)
        {
            Context = ctx;
            ObjectMetadata = objectMetadata;
            View = view;
        }

        public virtual void BeforeSetVeriableList(BeforeSetVeriableListEventArgs e)
        {
        }
    }
}
