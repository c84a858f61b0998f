// Stand-in for the host platform: raised around an operation asked through the platform's web API.
using System;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AfterWebApiOperationArgs : EventArgs
    {
        public AfterWebApiOperationArgs(WebApiContext webContext)
        {
            WebContext = webContext;
        }

        public WebApiContext WebContext { get; private set; }
    }

    /// <summary>The web API call: the operation asked, the request it came with and the answer.</summary>
    public class WebApiContext
    {
        public Kingdee.BOS.Core.Metadata.FormElement.FormOperation FormOperation { get; set; }
        public object RequestDTO { get; set; }
        public object ResponseDTO { get; set; }
    }
}
