// Stand-in for the host platform: a form's dependency rules. The stand-in host describes no rules:
// while suspended, changes are only counted; resuming hands them back to the view.
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.DependencyRules
{
    public class RuleContainer
    {
        public bool IsSuspended { get; private set; }

        public void Suspend()
        {
            IsSuspended = true;
        }

        public void Resume(BOSActionExecuteContext context)
        {
            IsSuspended = false;
        }
    }

    /// <summary>The view the suspended rules run against.</summary>
    public class BOSActionExecuteContext
    {
        public BOSActionExecuteContext(IDynamicFormView view)
        {
            View = view;
        }

        public IDynamicFormView View { get; private set; }
    }
}
