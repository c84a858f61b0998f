// Stand-in for the host platform: reads an object from the platform's XML data format. The
// stand-in reads the plain form: a root element whose child elements are the object's properties
// (<Root><FKey>value</FKey>...</Root>), each value converted to the property's type in the binder's
// culture.
using System;
using System.Xml.Linq;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Serialization
{
    public class DcxmlSerializer
    {
        private readonly DcxmlBinder binder;

        public DcxmlSerializer(DcxmlBinder binder)
        {
            this.binder = binder;
        }

        public object DeserializeFromString(string text, object existing)
        {
            var result = existing as DynamicObject ?? new DynamicObject(binder.RootType);
            foreach (XElement e in XElement.Parse(text).Elements())
            {
                DynamicProperty p = result.DynamicObjectType.Properties[e.Name.LocalName];
                Type t = p == null ? typeof(string) : Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                result[e.Name.LocalName] = t == typeof(string) || t == typeof(object) ? (object)e.Value : Convert.ChangeType(e.Value, t, binder.Culture);
            }
            return result;
        }
    }
}
