// Stand-in for the platform maker's standard modules: the supply chain's mobile plug-in helpers:
// a page opened at a URL, handed to the client as the view's openUrl action.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.JSON;

namespace IxbeNo.SCM.Mobile.Business.PlugIn
{
    public static class MobileCommon
    {
        public static void LinkToUrl(IDynamicFormView view, string url, string title, bool openNewWindow)
        {
            var action = new JSONObject();
            action.Put("url", url);
            action.Put("title", title);
            action.Put("openNewWindow", openNewWindow);
            view.AddAction("openUrl", action);
        }
    }
}
