// Stand-in for the host platform: the rows chosen in a list.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.List
{
    [Serializable]
    public class ListSelectedRowCollection : List<ListSelectedRow>
    {
        public string[] GetPrimaryKeyValues()
        {
            return ConvertAll(x => x.PrimaryKeyValue).ToArray();
        }

        public string[] GetEntryPrimaryKeyValues()
        {
            return ConvertAll(x => x.EntryPrimaryKeyValue).ToArray();
        }
    }
}
