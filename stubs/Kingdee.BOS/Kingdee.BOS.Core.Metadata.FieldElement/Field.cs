// Stand-in for the host platform: a field of a form entity.
using System;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class Field : Element
    {
        public string PropertyName { get; set; }
        public string FieldName { get; set; }
        public LocaleValue Name { get; set; }
        public Entity Entity { get; set; }
    }
}
