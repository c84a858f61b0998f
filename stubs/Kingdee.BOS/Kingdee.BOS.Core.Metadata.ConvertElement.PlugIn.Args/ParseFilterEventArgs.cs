// Stand-in for the host platform: raised so a conversion plug-in adds to the conversion policy's
// filter.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class ParseFilterEventArgs : EventArgs
    {
        public string FilterPolicySQL { get; set; }
    }
}
