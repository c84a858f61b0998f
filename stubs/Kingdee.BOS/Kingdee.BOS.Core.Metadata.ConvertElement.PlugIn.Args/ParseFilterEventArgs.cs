// Stand-in for the host platform: raised so a conversion plug-in adds a SQL condition of its own
// policy to the filter the source rows are read with.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class ParseFilterEventArgs : EventArgs
    {
        public string FilterPolicySQL { get; set; }
    }
}
