// Stand-in for the host platform: the platform's JSON converter. An entity (DynamicObject) is
// written as its properties' values by name.
using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Newtonsoft.Json;

namespace Kingdee.BOS.JSON
{
    public static class KDObjectConverter
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new DynamicObjectConverter() } };

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        public static T DeserializeObject<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        private class DynamicObjectConverter : JsonConverter
        {
            public override bool CanRead { get { return false; } }

            public override bool CanConvert(Type objectType)
            {
                return typeof(DynamicObject).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var entity = (DynamicObject)value;
                writer.WriteStartObject();
                foreach (DynamicProperty p in entity.DynamicObjectType.Properties)
                {
                    writer.WritePropertyName(p.Name);
                    serializer.Serialize(writer, entity[p.Name]);
                }
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
