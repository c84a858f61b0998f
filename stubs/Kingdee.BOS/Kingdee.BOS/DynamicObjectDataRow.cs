// Stand-in for the host platform: a list row's values as a data row: the row is its own entity (the
// namespace as 058 names it, Kingdee.BOS.DynamicObjectDataRow).
using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS
{
    [Serializable]
    public class DynamicObjectDataRow : DynamicObject
    {
        public DynamicObjectDataRow(DynamicObjectType dt) : base(dt) { }

        public DynamicObject DynamicObject { get { return this; } }
    }
}
