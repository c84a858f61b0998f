// Stand-in for the host platform: the views open in one user session, by page id.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Web.Core
{
    public class SessionManager
    {
        private readonly Dictionary<string, IDynamicFormView> views = new Dictionary<string, IDynamicFormView>();

        public void Add(string pageId, IDynamicFormView view)
        {
            lock (views) views[pageId] = view;
        }

        public IDynamicFormView Get(string pageId)
        {
            lock (views)
            {
                IDynamicFormView v;
                return pageId != null && views.TryGetValue(pageId, out v) ? v : null;
            }
        }
    }
}
