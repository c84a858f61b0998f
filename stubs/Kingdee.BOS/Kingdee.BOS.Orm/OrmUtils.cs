// Stand-in for the host platform: ORM helpers.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Orm
{
    public static class OrmUtils
    {
        /// <summary>The value of the object's primary key property (Id when its type names none).</summary>
        public static object GetPrimaryKeyValue(DynamicObject dataEntity)
        {
            var pk = dataEntity.DynamicObjectType.PrimaryKey;
            return dataEntity[pk == null ? "Id" : pk.Name];
        }

        /// <summary>The same; the second argument (the platform's own choice of key form) changes nothing here.</summary>
        public static object GetPrimaryKeyValue(DynamicObject dataEntity, bool throwOnNull)
        {
            return GetPrimaryKeyValue(dataEntity);
        }

        /// <summary>A copy of an entity with copies of its entries' rows; clearPrimaryKeyValue empties the
        /// keys of the copy and its rows (a new entity to save).</summary>
        public static DynamicObject Clone(DynamicObject dataEntity, bool onlyDbProperty, bool clearPrimaryKeyValue)
        {
            var copy = new DynamicObject(dataEntity.DynamicObjectType);
            foreach (var p in dataEntity.DynamicObjectType.Properties)
            {
                var rows = dataEntity[p.Name] as DynamicObjectCollection;
                if (rows == null)
                {
                    copy[p.Name] = dataEntity[p.Name];
                    continue;
                }
                var copies = (DynamicObjectCollection)copy[p.Name];
                foreach (DynamicObject row in rows) copies.Add((DynamicObject)Clone(row, onlyDbProperty, clearPrimaryKeyValue));
            }
            var pk = dataEntity.DynamicObjectType.PrimaryKey;
            if (clearPrimaryKeyValue && pk != null) copy[pk.Name] = pk.PropertyType.IsValueType ? Activator.CreateInstance(pk.PropertyType) : null;
            return copy;
        }
    }
}
