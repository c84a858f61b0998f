// Stand-in for the host platform: raised when the conversion chooses a business service to run.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class ConvertBusinessServiceEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
