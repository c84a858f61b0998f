// Stand-in for the host platform: a group of a mobile list view.
using System;

namespace Kingdee.BOS.Mobile
{
    [Serializable]
    public class ListViewGroupItem
    {
    }
}
