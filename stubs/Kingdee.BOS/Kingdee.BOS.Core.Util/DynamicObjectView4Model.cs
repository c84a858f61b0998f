// Stand-in for the host platform: a typed view over a DynamicObject that may belong to an open
// form's model; values written through it go to the data entity (and so reach the model's data).
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Util
{
    public class DynamicObjectView4Model : DynamicObjectView
    {
        public DynamicObjectView4Model(DynamicObject dataEntity) : base(dataEntity)
        {
        }

        public DynamicObjectView4Model(IDynamicFormModel model, DynamicObject dataEntity) : base(dataEntity)
        {
            Model = model;
        }

        /// <summary>The form model the data entity belongs to, or null for a detached entity.</summary>
        public IDynamicFormModel Model { get; private set; }

        /// <summary>Writes value under the property; fieldKey names the form field it is bound to.</summary>
        protected void SetValue(DynamicProperty property, string fieldKey, DynamicObject dataEntity, object value)
        {
            property.SetValue(dataEntity, value);
        }
    }
}
