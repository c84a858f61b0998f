// Stand-in for the host platform: the base of operation service plug-ins: the context and form
// the host runs an operation in.
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn
{
    public abstract class AbstractOperationServicePlugIn
    {
        public Context Context { get; set; }
        public BusinessInfo BusinessInfo { get; set; }
    }
}
