// Stand-in for the host platform: the base of a form's data model.
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.DynamicForm
{
    public abstract class AbstractDynamicFormModel
    {
        public abstract Context Context { get; }
        public abstract BusinessInfo BillBusinessInfo { get; }
        public abstract object GetValue(string key);

        public object GetValue(Field field)
        {
            return GetValue(field.Key);
        }
    }
}
