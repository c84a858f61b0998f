// Stand-in for the host platform: the base data of one form a user may see in a report, as a work
// table of their ids (column FID).
using System;

namespace Kingdee.BOS.Core.Permission.Objects
{
    [Serializable]
    public class BaseDataTempTable
    {
        public string BaseDataFormId { get; set; }
        public string TempTable { get; set; }
    }
}
