// Stand-in for the host platform: base view of the entities whose type is built on IdViewType,
// with the property registrations generated views make in their field initializers.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Util
{
    public class IdView : DynamicObjectView4Model
    {
        /// <summary>The base type the generated entity types derive from.</summary>
        public static readonly DynamicObjectType IdViewType = new DynamicObjectType("IdView", null, null, DataEntityTypeFlag.Class);

        public IdView(DynamicObject dataEntity) : base(dataEntity)
        {
        }

        public IdView(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
        {
        }

        /// <summary>
        /// Registers the property on the entity type; while that type is not built yet (null) the
        /// property stands alone, to be registered again when the type is.
        /// </summary>
        protected static DynamicProperty RegisterProperty(string name, Type propertyType, DynamicObjectType entityType, int flag)
        {
            return entityType == null ? new DynamicProperty(name, propertyType, null) : entityType.RegisterSimpleProperty(name, propertyType);
        }

        protected static DynamicProperty RegisterProperty(string name, Type propertyType, DynamicObjectType entityType)
        {
            return RegisterProperty(name, propertyType, entityType, 0);
        }

        /// <summary>A property of the field fieldKey at the given slot of the row.</summary>
        protected static DynamicProperty RegisterProperty(string fieldKey, Type propertyType, int ordinal, MetaStruct metaStruct)
        {
            return new DynamicProperty(fieldKey, propertyType, null) { Ordinal = ordinal };
        }

        protected static DynamicProperty RegisterProperty(string fieldKey, Type propertyType, int ordinal)
        {
            return new DynamicProperty(fieldKey, propertyType, null) { Ordinal = ordinal };
        }
    }
}
