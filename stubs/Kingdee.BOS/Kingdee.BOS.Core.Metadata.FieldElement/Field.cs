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
        public Entity Entity { get; set; }

        private string entityKey;

        /// <summary>The key of the field's entity: the one set, else its entity's.</summary>
        public string EntityKey
        {
            get { return entityKey ?? (Entity == null ? null : Entity.Key); }
            set { entityKey = value; }
        }

        /// <summary>The business services run when the field's value changes.</summary>
        public System.Collections.Generic.List<Kingdee.BOS.Core.Metadata.FormElement.FormBusinessService> UpdateActions { get; private set; } = new System.Collections.Generic.List<Kingdee.BOS.Core.Metadata.FormElement.FormBusinessService>();

        /// <summary>The field's element kind (22: a quantity field), the kind of filter condition it
        /// offers, and whether a change runs its update events (1).</summary>
        public int ElementType { get; set; }
        public string ConditionType { get; set; }
        public int FireUpdateEvent { get; set; }

        /// <summary>The property of the field on its entity's objects.</summary>
        public DynamicProperty DynamicProperty
        {
            get { return Entity == null ? null : Entity.DynamicObjectType.Properties[PropertyName]; }
        }

        /// <summary>The field's value on a row of its entity.</summary>
        public object GetFieldValue(Kingdee.BOS.Orm.DataEntity.DynamicObject data)
        {
            return data[PropertyName];
        }

        /// <summary>The field's default value.</summary>
        public DefaultValue DefValue { get; set; } = new DefaultValue();

        /// <summary>What the field allows: flags (FUNCONTROL_*).</summary>
        public int FunControl { get; set; }
        /// <summary>Key of the field governing this one (a unit's material, a quantity's unit, a lot's material).</summary>
        public string ControlFieldKey { get; set; }
        /// <summary>The field may be changed on many bills at once.</summary>
        public const int FUNCONTROL_BULK_EDIT = 32;
    }

    /// <summary>A field's default value, as text.</summary>
    [Serializable]
    public class DefaultValue
    {
        public string Value { get; set; }

        public static implicit operator DefaultValue(string value)
        {
            return new DefaultValue { Value = value };
        }
    }
}
