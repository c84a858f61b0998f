// Stand-in for the maker's manufacturing module: the show parameter of a list opened to pick bill rows.
using System;
using Kingdee.BOS.Core.List;

namespace IxbeNo.MFG.BusinessCommon
{
    [Serializable]
    public class ListSelBillShowParameter : ListShowParameter
    {
    }
}
