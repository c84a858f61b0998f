// Stand-in for the host platform: a drop-down field; its value is an item's Value.
using System;
using System.Linq;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class ComboField : Field
    {
        public object EnumObject { get; set; } = new EnumObject();

        /// <summary>The caption of the item whose value is given, or the value when there is none.</summary>
        public string GetEnumItemName(object value)
        {
            string v = value == null ? null : value.ToString();
            var item = ((EnumObject)EnumObject).Items.FirstOrDefault(x => x.Value == v);
            return item == null || item.Caption == null ? v : item.Caption.ToString();
        }
    }
}
