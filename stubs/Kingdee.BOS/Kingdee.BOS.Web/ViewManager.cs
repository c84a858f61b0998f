// Stand-in for the host platform: finds an open view of a session by its page id.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Web.Core;

namespace Kingdee.BOS.Web
{
    public static class ViewManager
    {
        public static IDynamicFormView GetView(SessionManager sessionManager, string pageId)
        {
            return sessionManager.Get(pageId);
        }
    }
}
