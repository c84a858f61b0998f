// Stand-in for the host platform: the base of filter form plug-ins.
using System;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace Kingdee.BOS.Core.CommonFilter.PlugIn
{
    [Serializable]
    public abstract class AbstractCommonFilterPlugIn : AbstractDynamicFormPlugIn
    {
    }
}
