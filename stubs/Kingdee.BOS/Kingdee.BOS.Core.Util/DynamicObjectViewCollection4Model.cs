// Stand-in for the host platform: the typed rows of an entity of an open form's model; each row
// view is made from the collection's DynamicObject and bound to the model.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.Util
{
    public class DynamicObjectViewCollection4Model<T> : DynamicObjectViewCollection<T> where T : DynamicObjectView
    {
        public DynamicObjectViewCollection4Model(IDynamicFormModel model, string entityKey, DynamicObjectCollection collection)
            : base(collection)
        {
            Model = model;
            EntityKey = entityKey;
        }

        public DynamicObjectViewCollection4Model(DynamicObjectCollection collection)
            : this(null, null, collection)
        {
        }

        public DynamicObjectViewCollection4Model(IDynamicFormModel model, DynamicObjectCollection collection)
            : this(model, null, collection)
        {
        }

        public IDynamicFormModel Model { get; private set; }

        /// <summary>The key of the form's entity the rows belong to.</summary>
        public string EntityKey { get; private set; }
    }
}
