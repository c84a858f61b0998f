// Stand-in for the host platform: a table of a form: the entity stored in it.
using System;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class TableInfo
    {
        public Entity Entity { get; set; }
    }
}
