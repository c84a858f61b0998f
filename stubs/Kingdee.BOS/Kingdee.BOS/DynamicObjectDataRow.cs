// Stand-in for the host platform: a list row's data (ListSelectedRow.DataRow) over the entity it
// shows: the row's values, and the entity itself.
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS
{
    public class DynamicObjectDataRow : DynamicObject
    {
        public DynamicObjectDataRow(DynamicObject dynamicObject) : base(dynamicObject.DynamicObjectType)
        {
            DynamicObject = dynamicObject;
            foreach (var p in dynamicObject.DynamicObjectType.Properties) this[p.Name] = dynamicObject[p.Name];
        }

        public DynamicObject DynamicObject { get; private set; }
    }
}
