// Stand-in for the host platform: a mobile list to show, with its fixed filter.
using System;
using Kingdee.BOS.Core.List;

namespace Kingdee.BOS.Mobile
{
    [Serializable]
    public class MobileListShowParameter : ListShowParameter
    {
    }
}
