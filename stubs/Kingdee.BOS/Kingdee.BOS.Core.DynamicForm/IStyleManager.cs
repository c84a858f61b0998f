// Stand-in for the host platform: sets controls enabled or visible.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IStyleManager
    {
        void SetEnabled(string key, string reason, bool enabled);
    }
}
