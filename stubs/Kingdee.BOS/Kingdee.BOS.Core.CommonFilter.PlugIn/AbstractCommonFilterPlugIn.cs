// Stand-in for the host platform: the base of filter form plug-ins.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace Kingdee.BOS.Core.CommonFilter.PlugIn
{
    [Serializable]
    public abstract class AbstractCommonFilterPlugIn : AbstractDynamicFormPlugIn
    {
        /// <summary>The filter with the condition added by AND; an empty condition leaves it as it is.</summary>
        protected string AppendFilter(string filter, string condition)
        {
            if (string.IsNullOrWhiteSpace(condition)) return filter;
            return string.IsNullOrWhiteSpace(filter) ? condition : filter + " AND " + condition;
        }
    }
}
