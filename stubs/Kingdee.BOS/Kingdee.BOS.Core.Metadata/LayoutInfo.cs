// Stand-in for the host platform: a form's layout; holds its appearance and its controls'
// appearances (the description's fields, entities and controls, and those added).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class LayoutInfo
    {
        private readonly FormAppearance appearance = new FormAppearance();

        public string Id { get; set; }

        [NonSerialized]
        internal BusinessInfo BusinessInfo;

        /// <summary>Adds a field's appearance; it is the one the layout gives for its key.</summary>
        public void Add(Kingdee.BOS.Core.Metadata.ControlElement.FieldAppearance appearance)
        {
            Appearances.Add(appearance);
        }

        /// <summary>Takes the control's appearance (that of its key) off the layout.</summary>
        public void Remove(Appearance appearance)
        {
            if (appearance != null) Appearances.RemoveAll(a => string.Equals(a.Key, appearance.Key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The appearance of the form's field of the key (an added one first); null when there is none.</summary>
        public Kingdee.BOS.Core.Metadata.ControlElement.FieldAppearance GetFieldAppearance(string key)
        {
            var added = GetAppearance(key) as Kingdee.BOS.Core.Metadata.ControlElement.FieldAppearance;
            if (added != null) return added;
            var field = BusinessInfo == null ? null : BusinessInfo.GetField(key);
            if (field == null) return null;
            return new Kingdee.BOS.Core.Metadata.ControlElement.FieldAppearance { Key = field.Key, EntityKey = field.Entity == null ? null : field.Entity.Key, Field = field };
        }

        /// <summary>The appearance of the form's entity of the key; null when there is none.</summary>
        public Kingdee.BOS.Core.Metadata.ControlElement.EntityAppearance GetEntityAppearance(string key)
        {
            var entity = BusinessInfo == null ? null : BusinessInfo.GetEntity(key);
            if (entity == null) return null;
            return new Kingdee.BOS.Core.Metadata.ControlElement.EntityAppearance { Key = entity.Key, Entity = entity };
        }

        public IEnumerable<Kingdee.BOS.Core.Metadata.ControlElement.EntityAppearance> GetEntityAppearances()
        {
            return Appearances.OfType<Kingdee.BOS.Core.Metadata.ControlElement.EntityAppearance>();
        }

        public IEnumerable<Kingdee.BOS.Core.Metadata.ControlElement.ToolbarCtrlAppearance> GetToolbarCtrlAppearances()
        {
            return Appearances.OfType<Kingdee.BOS.Core.Metadata.ControlElement.ToolbarCtrlAppearance>();
        }

        public FormAppearance GetFormAppearance()
        {
            return appearance;
        }

        /// <summary>The controls' appearances the layout holds (those added to it).</summary>
        public List<Appearance> Appearances { get; } = new List<Appearance>();

        /// <summary>The appearance of the control with the key (the one added last), or null when the layout has none.</summary>
        public Appearance GetAppearance(string key)
        {
            return Appearances.FindLast(a => string.Equals(a.Key, key, StringComparison.OrdinalIgnoreCase));
        }
    }
}
