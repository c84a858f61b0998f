// Stand-in for the host platform: raised when the conversion gathers the business services it runs
// on the target bills, in order; a plug-in may add its own.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class ConvertBusinessServiceEventArgs : EventArgs
    {
        public List<FormBusinessService> FormBusinessServices { get; } = new List<FormBusinessService>();
    }
}
