// Stand-in for the host platform: how the business flow names an entity's table (t_BF_TableDefine).
using System;

namespace Kingdee.BOS.BusinessEntity.BusinessFlow
{
    [Serializable]
    public class TableDefine
    {
        public string FormId { get; set; }
        public string EntityKey { get; set; }
        public string TableNumber { get; set; }
    }
}
