// Stand-in for the host platform: entities read from JSON text (data a host was handed as text): an
// object is an entity of its properties, an array of objects a collection of them; whole numbers are
// long, others decimal. Writing is left to the serializer.
using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS.JSON
{
    public class DynamicObjectJsonConverter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DynamicObject) || objectType == typeof(DynamicObjectCollection);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            return token.Type == JTokenType.Null ? null : Value(token);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static object Value(JToken v)
        {
            switch (v.Type)
            {
                case JTokenType.Object:
                    var o = new DynamicObject(new DynamicObjectType("Row"));
                    foreach (JProperty p in ((JObject)v).Properties()) o[p.Name] = Value(p.Value);
                    return o;
                case JTokenType.Array:
                    var rows = new DynamicObjectCollection(new DynamicObjectType("Row"));
                    foreach (JToken r in (JArray)v) rows.Add((DynamicObject)Value(r));
                    return rows;
                case JTokenType.Integer: return v.Value<long>();
                case JTokenType.Float: return v.Value<decimal>();
                case JTokenType.Boolean: return v.Value<bool>();
                case JTokenType.Null: return null;
                default: return v.Value<string>();
            }
        }
    }
}
