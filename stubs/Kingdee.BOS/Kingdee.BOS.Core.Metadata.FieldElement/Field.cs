// Stand-in for the host platform: a field of a form entity.
using System;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class Field : Element
    {
        public string PropertyName { get; set; }
        public string FieldName { get; set; }
        public LocaleValue Name { get; set; }
        public Entity Entity { get; set; }
        /// <summary>The field's default value.</summary>
        public DefaultValue DefValue { get; set; } = new DefaultValue();
        /// <summary>The property of the field's value on its entity's data object.</summary>
        public DynamicProperty DynamicProperty { get { return Entity == null ? null : Entity.DynamicObjectType.Properties[PropertyName]; } }
    }

    /// <summary>A field's default value, as text.</summary>
    [Serializable]
    public class DefaultValue
    {
        public string Value { get; set; }
    }
}
