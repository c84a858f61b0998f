// Stand-in for the host platform: raised just before the conversion reads its source rows.
using System;

namespace Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args
{
    public class BeforeGetSourceDataEventArgs : EventArgs
    {
    }
}
