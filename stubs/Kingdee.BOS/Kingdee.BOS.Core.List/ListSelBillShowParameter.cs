// Stand-in for the host platform: the show parameter of a list opened to pick bills or bill rows.
using System;

namespace Kingdee.BOS.Core.List
{
    [Serializable]
    public class ListSelBillShowParameter : ListShowParameter
    {
    }
}
