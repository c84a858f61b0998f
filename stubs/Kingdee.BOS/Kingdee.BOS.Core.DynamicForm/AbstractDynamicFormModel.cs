// Stand-in for the host platform: the base of a form's data model.
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    public abstract class AbstractDynamicFormModel
    {
        public abstract Context Context { get; }
        public abstract BusinessInfo BillBusinessInfo { get; }
        public abstract object GetValue(string key);
        public abstract DynamicObject DataObject { get; set; }
        public abstract void CreateNewEntryRow(Entity entity, int row);

        public object GetValue(Field field)
        {
            return GetValue(field.Key);
        }
    }
}
