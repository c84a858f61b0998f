// Stand-in for the platform maker's standard modules: what the stand-in validators read: an entity's
// rows of a bill (the header: the bill itself) and a field's property, by the keys they are given.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.SCM.App.Validator
{
    internal static class ValidatorRows
    {
        /// <summary>The rows of the entity (by key or property name) in the bill; none when it holds none.</summary>
        public static IList<DynamicObject> Of(DynamicObject bill, BusinessInfo info, string entityKey)
        {
            Entity entity = info == null ? null : info.GetEntity(entityKey);
            if (entity != null && info.Entrys.IndexOf(entity) == 0) return new[] { bill };
            var entry = entity as EntryEntity;
            string property = entry != null && entry.DynamicProperty != null ? entry.DynamicProperty.Name : entityKey;
            return bill.DynamicObjectType.Properties.Contains(property) ? ((DynamicObjectCollection)bill[property]).ToList() : new List<DynamicObject>();
        }

        /// <summary>The value of the field (by key, else as a property name) on the row; a base data
        /// field's object gives its id; null when the row has none.</summary>
        public static object Value(DynamicObject row, BusinessInfo info, string key)
        {
            var field = info == null ? null : info.GetField(key);
            string property = field != null ? field.PropertyName : key;
            if (!row.DynamicObjectType.Properties.Contains(property) && property.StartsWith("F")) property = property.Substring(1);
            if (!row.DynamicObjectType.Properties.Contains(property)) return null;
            object v = row[property];
            return v is DynamicObject && ((DynamicObject)v).DynamicObjectType.Properties.Contains("Id") ? ((DynamicObject)v)["Id"] : v;
        }

        public static bool IsEmpty(object v)
        {
            return v == null || v is DBNull || string.IsNullOrWhiteSpace(Convert.ToString(v)) || Convert.ToString(v) == "0";
        }
    }
}
