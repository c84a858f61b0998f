// Stand-in for the host platform: a column the filter shows.
using System;

namespace Kingdee.BOS.Core.CommonFilter
{
    [Serializable]
    public class DspInstance
    {
    }
}
