// Stand-in for the host platform: a form's dependency rules. The stand-in host describes no rules:
// while suspended, changes are only counted; resuming hands them back to the view. Rules a plug-in
// adds (AddPluginRule) run when one of their fields changes (an EntityChanged rule on any change):
// the action gets the changed row.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.DependencyRules
{
    public class RuleContainer
    {
        public bool IsSuspended { get; private set; }

        /// <summary>The form's own dependency rules.</summary>
        public System.Collections.ObjectModel.Collection<BOSRule> Rules { get; private set; } = new System.Collections.ObjectModel.Collection<BOSRule>();

        private readonly List<Tuple<RaiseEventType, Action<DynamicObject, object>, string[]>> pluginRules = new List<Tuple<RaiseEventType, Action<DynamicObject, object>, string[]>>();

        public void AddPluginRule(string entityKey, RaiseEventType raiseEventType, Action<DynamicObject, object> action, params string[] fieldKeys)
        {
            pluginRules.Add(Tuple.Create(raiseEventType, action, fieldKeys));
        }

        /// <summary>Runs the plug-in rules on a field's change, with the data row the field changed in.</summary>
        public void RaiseFieldChanged(string fieldKey, DynamicObject row)
        {
            if (IsSuspended || row == null) return;
            foreach (var r in pluginRules.Where(r => (r.Item1 == RaiseEventType.EntityChanged || r.Item3.Any(k => string.Equals(k, fieldKey, StringComparison.OrdinalIgnoreCase)))).ToList())
                r.Item2(row, null);
        }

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
